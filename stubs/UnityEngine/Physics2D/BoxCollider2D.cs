// Stand-in for UnityEngine.BoxCollider2D: a rectangle of the given size around the offset, turned and scaled by its transform.
namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override bool isClosed => true;

        internal override Vector2[] GetWorldPoints()
        {
            Vector2 h = size * 0.5f;
            return new[]
            {
                ToWorld(new Vector2(-h.x, -h.y)),
                ToWorld(new Vector2(h.x, -h.y)),
                ToWorld(new Vector2(h.x, h.y)),
                ToWorld(new Vector2(-h.x, h.y)),
            };
        }
    }
}
