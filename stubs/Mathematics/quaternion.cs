// Stand-in for Unity.Mathematics.quaternion: a rotation stored as a float4.
#pragma warning disable CS8981 // Unity.Mathematics names its types in lower case.

namespace Unity.Mathematics
{
    public struct quaternion
    {
        public float4 value;

        public quaternion(float x, float y, float z, float w)
        {
            value = new float4(x, y, z, w);
        }

        public static readonly quaternion identity = new quaternion(0f, 0f, 0f, 1f);
    }
}
