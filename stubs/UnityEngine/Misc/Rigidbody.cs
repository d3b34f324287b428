// Stand-in for UnityEngine.Rigidbody: the body's velocity as set (no simulation).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
    }
}
