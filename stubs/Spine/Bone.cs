// Stand-in for Spine's Bone (spine-csharp): local position and scale, and a world transform from its parent (no rotation).
namespace Spine
{
    /// <summary>
    /// The world transform is plain math: a root bone sits at its position times the skeleton's
    /// ScaleX; a child sits at the parent's world position plus its position times the parent's
    /// world scale. Scales multiply down the hierarchy. Bones have no rotation here.
    /// </summary>
    public class Bone
    {
        internal readonly BoneData data;
        internal readonly Skeleton skeleton;
        internal readonly Bone parent;
        internal float x, y;
        internal float worldX, worldY, worldScaleX, worldScaleY;

        internal Bone(BoneData data, Skeleton skeleton, Bone parent)
        {
            this.data = data;
            this.skeleton = skeleton;
            this.parent = parent;
            SetToSetupPose();
        }

        public float ScaleX { get; set; }

        public float ScaleY { get; set; }

        internal void SetToSetupPose()
        {
            x = data.x;
            y = data.y;
            ScaleX = data.scaleX;
            ScaleY = data.scaleY;
        }

        internal void UpdateWorldTransform()
        {
            if (parent == null)
            {
                worldX = x * skeleton.ScaleX;
                worldY = y;
                worldScaleX = ScaleX * skeleton.ScaleX;
                worldScaleY = ScaleY;
            }
            else
            {
                worldX = parent.worldX + x * parent.worldScaleX;
                worldY = parent.worldY + y * parent.worldScaleY;
                worldScaleX = parent.worldScaleX * ScaleX;
                worldScaleY = parent.worldScaleY * ScaleY;
            }
        }

        internal bool IsDescendantOf(Bone ancestor)
        {
            for (Bone b = parent; b != null; b = b.parent)
            {
                if (b == ancestor) return true;
            }
            return false;
        }

        /// <summary>A point in this bone's space to skeleton space.</summary>
        internal void LocalToWorld(float localX, float localY, out float wx, out float wy)
        {
            wx = worldX + localX * worldScaleX;
            wy = worldY + localY * worldScaleY;
        }

        /// <summary>A point in skeleton space to this bone's space.</summary>
        internal void WorldToLocal(float wx, float wy, out float localX, out float localY)
        {
            localX = (wx - worldX) / worldScaleX;
            localY = (wy - worldY) / worldScaleY;
        }
    }
}
