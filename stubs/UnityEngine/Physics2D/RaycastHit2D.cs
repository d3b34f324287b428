// Stand-in for UnityEngine.RaycastHit2D: the distance at which a 2D ray hit a collider.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        private float m_Distance;

        internal RaycastHit2D(float distance)
        {
            m_Distance = distance;
        }

        public float distance => m_Distance;
    }
}
