// Stand-in for UnityEngine.Rigidbody2D: the body's velocity as set (no simulation).
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
    }
}
