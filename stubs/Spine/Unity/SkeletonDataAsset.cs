// Stand-in for Spine-Unity's SkeletonDataAsset: an asset holding a SkeletonData that the host built in code (no file or atlas loading).
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        private SkeletonData skeletonData;

        /// <summary>The host's and tests' way in: an asset for a <see cref="SkeletonData"/> built with its builder methods.</summary>
        public static SkeletonDataAsset CreateRuntimeInstance(SkeletonData skeletonData)
        {
            var asset = CreateInstance<SkeletonDataAsset>();
            asset.skeletonData = skeletonData;
            return asset;
        }

        /// <returns>The same shared data on every call, or null when none was given.</returns>
        public SkeletonData GetSkeletonData(bool quiet)
        {
            return skeletonData;
        }
    }
}
