// Stand-in for Unity.Mathematics.math: the scalar and vector functions the project and the spline stand-in use.
#pragma warning disable CS8981 // Unity.Mathematics names its types in lower case.
using System;

namespace Unity.Mathematics
{
    public static class math
    {
        public static float lerp(float start, float end, float t) => start + t * (end - start);
        public static float3 lerp(float3 start, float3 end, float t) => start + t * (end - start);

        /// <summary>The fractional part, x - floor(x), so frac(-0.25) is 0.75.</summary>
        public static float frac(float x) => x - (float)Math.Floor(x);

        public static float clamp(float x, float a, float b) => Math.Max(a, Math.Min(b, x));

        public static float dot(float3 x, float3 y) => x.x * y.x + x.y * y.y + x.z * y.z;
        public static float3 cross(float3 x, float3 y) => new float3(x.y * y.z - x.z * y.y, x.z * y.x - x.x * y.z, x.x * y.y - x.y * y.x);
        public static float lengthsq(float3 x) => dot(x, x);
        public static float length(float3 x) => (float)Math.Sqrt(dot(x, x));
        public static float distance(float3 x, float3 y) => length(y - x);

        /// <summary>x over its length; a zero vector gives NaN components, as in Unity.Mathematics.</summary>
        public static float3 normalize(float3 x) => x * (1f / (float)Math.Sqrt(dot(x, x)));

        /// <summary>Rotates a vector by a unit quaternion.</summary>
        public static float3 rotate(quaternion q, float3 v)
        {
            var u = new float3(q.value.x, q.value.y, q.value.z);
            float3 t = 2f * cross(u, v);
            return v + q.value.w * t + cross(u, t);
        }
    }
}
