// Stand-in for UnityEngine.BoundingSphere: a position and radius handed to a CullingGroup.
namespace UnityEngine
{
    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;
    }
}
