// Stand-in for UnityEngine.Collision2D: the other side of a 2D contact, as the physics step hands it to OnCollisionEnter2D and OnCollisionExit2D; the host builds it from the other collider.
namespace UnityEngine
{
    public class Collision2D
    {
        public Collision2D(Collider2D collider)
        {
            this.collider = collider;
        }

        public Collider2D collider { get; }

        public GameObject gameObject => collider.gameObject;
    }
}
