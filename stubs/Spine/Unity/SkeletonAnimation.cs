// Stand-in for Spine-Unity's SkeletonAnimation: a SkeletonRenderer whose AnimationState it advances each frame, firing the bone update events.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation
    {
        /// <summary>Made anew by each Initialize that builds a skeleton; null while invalid.</summary>
        public Spine.AnimationState state;

        /// <summary>After the world transform is computed; the world transform is computed again after the handlers, so bone changes made here show.</summary>
        public event UpdateBonesDelegate UpdateWorld;

        /// <summary>Last, after the final world transform.</summary>
        public event UpdateBonesDelegate UpdateComplete;

        public override void Initialize(bool overwrite, bool quiet = false)
        {
            if (valid && !overwrite) return;
            state = null;
            base.Initialize(overwrite, quiet);
            if (!valid) return;
            state = new Spine.AnimationState(skeletonDataAsset.GetSkeletonData(false));
        }

        /// <summary>The Unity message: advances by the frame's delta time.</summary>
        protected virtual void Update()
        {
            Update(Time.deltaTime);
        }

        /// <summary>Advances the state by deltaTime, then computes the world transform and fires UpdateWorld and UpdateComplete. Does nothing while invalid.</summary>
        public virtual void Update(float deltaTime)
        {
            if (!valid || state == null) return;
            state.Update(deltaTime);
            skeleton.UpdateWorldTransform();
            if (UpdateWorld != null)
            {
                UpdateWorld(this);
                skeleton.UpdateWorldTransform();
            }
            UpdateComplete?.Invoke(this);
        }
    }
}
