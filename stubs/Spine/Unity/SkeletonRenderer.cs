// Stand-in for Spine-Unity's SkeletonRenderer: builds the Skeleton from its SkeletonDataAsset and initial skin; draws nothing.
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// Awake calls Initialize(false), so skeletonDataAsset must be set before the component wakes
    /// (add it to an inactive GameObject, set the fields, then activate), or Initialize is called
    /// after setting them. Reading <see cref="Skeleton"/> also initializes.
    /// </summary>
    public class SkeletonRenderer : MonoBehaviour
    {
        public delegate void SkeletonRendererDelegate(SkeletonRenderer skeletonRenderer);

        /// <summary>Fired at the end of each (re)build, with the new skeleton in place.</summary>
        public event SkeletonRendererDelegate OnRebuild;

        public SkeletonDataAsset skeletonDataAsset;

        /// <summary>A skin of the data applied when the skeleton is built; empty or "default" applies none.</summary>
        public string initialSkinName;

        [NonSerialized]
        public bool valid;

        [NonSerialized]
        public Skeleton skeleton;

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public virtual void Awake()
        {
            Initialize(false);
        }

        /// <summary>
        /// Builds a new skeleton from the data asset unless one is already valid and overwrite is
        /// false. Without an asset or data the component stays invalid. An initial skin name the
        /// data lacks throws.
        /// </summary>
        public virtual void Initialize(bool overwrite, bool quiet = false)
        {
            if (valid && !overwrite) return;

            valid = false;
            skeleton = null;
            if (skeletonDataAsset == null) return;
            SkeletonData skeletonData = skeletonDataAsset.GetSkeletonData(false);
            if (skeletonData == null) return;
            valid = true;

            skeleton = new Skeleton(skeletonData);
            if (!string.IsNullOrEmpty(initialSkinName) && !string.Equals(initialSkinName, "default", StringComparison.Ordinal))
            {
                Skin skin = skeletonData.FindSkin(initialSkinName);
                if (skin == null) throw new ArgumentException("Skin not found: " + initialSkinName, "skinName");
                skeleton.SetSkin(skin);
            }
            skeleton.UpdateWorldTransform();

            OnRebuild?.Invoke(this);
        }
    }
}
