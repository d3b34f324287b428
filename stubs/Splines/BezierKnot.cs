// Stand-in for UnityEngine.Splines.BezierKnot: a spline point with in and out tangents in the knot's own rotated space.
using Unity.Mathematics;

namespace UnityEngine.Splines
{
    public struct BezierKnot
    {
        public float3 Position;
        public float3 TangentIn;
        public float3 TangentOut;
        public quaternion Rotation;

        public BezierKnot(float3 position, float3 tangentIn, float3 tangentOut, quaternion rotation)
        {
            Position = position;
            TangentIn = tangentIn;
            TangentOut = tangentOut;
            Rotation = rotation;
        }
    }
}
