// Stand-in for Spine's TransformConstraint (spine-csharp): moves its bones toward the target bone by the translate mix.
using System.Collections.Generic;

namespace Spine
{
    public class TransformConstraint
    {
        internal readonly TransformConstraintData data;
        internal readonly List<Bone> bones = new List<Bone>();
        private readonly Bone target;

        internal TransformConstraint(TransformConstraintData data, Skeleton skeleton)
        {
            this.data = data;
            foreach (BoneData boneData in data.bones)
                bones.Add(skeleton.bones[boneData.index]);
            target = skeleton.bones[data.target.index];
            SetToSetupPose();
        }

        public Bone Target => target;

        public float MixX { get; set; }

        public float MixY { get; set; }

        internal void SetToSetupPose()
        {
            MixX = data.mixX;
            MixY = data.mixY;
        }

        /// <summary>Moves the bone's world position toward the target's by MixX and MixY (0 keeps it, 1 puts it on the target).</summary>
        internal void Apply(Bone bone)
        {
            if (MixX != 0) bone.worldX += (target.worldX - bone.worldX) * MixX;
            if (MixY != 0) bone.worldY += (target.worldY - bone.worldY) * MixY;
        }
    }
}
