// Stand-in for Spine-Unity's SkeletonExtensions: bone and point positions between bone, skeleton and Unity world space.
using UnityEngine;

namespace Spine.Unity
{
    public static class SkeletonExtensions
    {
        /// <summary>The bone's position in skeleton space, from the last world transform.</summary>
        public static Vector2 GetSkeletonSpacePosition(this Bone bone)
        {
            return new Vector2(bone.worldX, bone.worldY);
        }

        /// <summary>A point given in the bone's space, in skeleton space.</summary>
        public static Vector2 GetSkeletonSpacePosition(this Bone bone, Vector2 boneLocal)
        {
            bone.LocalToWorld(boneLocal.x, boneLocal.y, out float x, out float y);
            return new Vector2(x, y);
        }

        /// <summary>Moves the bone so that it sits at the skeleton-space point at the next world transform; returns its new local position.</summary>
        public static Vector2 SetPositionSkeletonSpace(this Bone bone, Vector2 skeletonSpacePosition)
        {
            if (bone.parent == null)
            {
                bone.x = skeletonSpacePosition.x;
                bone.y = skeletonSpacePosition.y;
                return skeletonSpacePosition;
            }
            bone.parent.WorldToLocal(skeletonSpacePosition.x, skeletonSpacePosition.y, out float x, out float y);
            bone.x = x;
            bone.y = y;
            return new Vector2(x, y);
        }

        /// <summary>The point in Unity world space, through the skeleton's GameObject transform.</summary>
        public static Vector3 GetWorldPosition(this PointAttachment attachment, Bone bone, Transform spineGameObjectTransform)
        {
            attachment.ComputeWorldPosition(bone, out float x, out float y);
            return spineGameObjectTransform.TransformPoint(new Vector3(x, y, 0));
        }
    }
}
