// Stand-in for Spine's PointAttachment (spine-csharp): a point in its bone's space.
namespace Spine
{
    public class PointAttachment : Attachment
    {
        public float X { get; set; }

        public float Y { get; set; }

        /// <summary>The point in skeleton space, through the bone's world transform.</summary>
        internal void ComputeWorldPosition(Bone bone, out float ox, out float oy)
        {
            bone.LocalToWorld(X, Y, out ox, out oy);
        }
    }
}
