// Stand-in for Spine's TransformConstraintData (spine-csharp): constrained bones, target bone and setup translate mix.
using System.Collections.Generic;

namespace Spine
{
    internal class TransformConstraintData
    {
        internal readonly string name;
        internal readonly List<BoneData> bones = new List<BoneData>();
        internal readonly BoneData target;
        internal readonly float mixX, mixY;

        internal TransformConstraintData(string name, BoneData target, float mixX, float mixY)
        {
            this.name = name;
            this.target = target;
            this.mixX = mixX;
            this.mixY = mixY;
        }
    }
}
