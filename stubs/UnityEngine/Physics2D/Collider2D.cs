// Stand-in for UnityEngine.Collider2D: a 2D shape in its transform, registered with Physics2D while enabled, with point, circle and ray tests.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Runs every query against the outline's world points, which each call recomputes from the
    /// transform, where Unity asks its physics engine for the shapes. A collider joins the query
    /// list in OnEnable and leaves it in OnDisable.
    /// </summary>
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        /// <summary>The world-space box around the shape, at the transform's depth.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2[] pts = GetWorldPoints();
                if (pts.Length == 0)
                    return new Bounds(transform.position, Vector3.zero);
                Vector2 min = pts[0], max = pts[0];
                for (int i = 1; i < pts.Length; i++)
                {
                    min = Vector2.Min(min, pts[i]);
                    max = Vector2.Max(max, pts[i]);
                }
                var b = new Bounds();
                b.SetMinMax(new Vector3(min.x, min.y, transform.position.z), new Vector3(max.x, max.y, transform.position.z));
                return b;
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            return isActiveAndEnabled && ContainsPoint(point);
        }

        private void OnEnable()
        {
            Physics2D.Register(this);
        }

        private void OnDisable()
        {
            Physics2D.Unregister(this);
        }

        /// <summary>The outline's corners in world space (z dropped), in order.</summary>
        internal abstract Vector2[] GetWorldPoints();

        /// <summary>Whether the outline closes into an area (box, polygon) or is an open chain (edge).</summary>
        internal abstract bool isClosed { get; }

        internal Vector2 ToWorld(Vector2 local)
        {
            return transform.TransformPoint(local + offset);
        }

        internal bool ContainsPoint(Vector2 p)
        {
            Vector2[] pts = GetWorldPoints();
            if (!isClosed)
                return DistanceToOutline(pts, p) <= 0f;
            return Inside(pts, p);
        }

        internal bool OverlapsCircle(Vector2 center, float radius)
        {
            Vector2[] pts = GetWorldPoints();
            if (isClosed && Inside(pts, center))
                return true;
            return DistanceToOutline(pts, center) <= radius;
        }

        /// <summary>
        /// The nearest crossing of the ray with the outline within maxDistance. A ray that starts
        /// inside an area hits at distance 0, as Unity's queries that start in colliders do.
        /// </summary>
        internal bool Raycast(Vector2 origin, Vector2 direction, float maxDistance, out RaycastHit2D hit)
        {
            hit = default;
            Vector2[] pts = GetWorldPoints();
            if (isClosed && Inside(pts, origin))
            {
                if (maxDistance < 0f)
                    return false;
                hit = new RaycastHit2D(0f);
                return true;
            }
            float best = float.PositiveInfinity;
            int count = isClosed ? pts.Length : pts.Length - 1;
            for (int i = 0; i < count; i++)
            {
                Vector2 a = pts[i];
                Vector2 b = pts[(i + 1) % pts.Length];
                Vector2 e = b - a;
                float denom = Cross(direction, e);
                if (Math.Abs(denom) < 1e-12f)
                    continue;
                Vector2 ao = a - origin;
                float t = Cross(ao, e) / denom;
                float u = Cross(ao, direction) / denom;
                if (t < 0f || t > maxDistance || u < 0f || u > 1f || t >= best)
                    continue;
                best = t;
            }
            if (float.IsPositiveInfinity(best))
                return false;
            // The hit carries only the distance, while Unity's RaycastHit2D also gives the
            // collider, point, normal and fraction.
            hit = new RaycastHit2D(best);
            return true;
        }

        private static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }

        /// <summary>Even-odd point-in-polygon test.</summary>
        private static bool Inside(Vector2[] pts, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
            {
                if ((pts[i].y > p.y) != (pts[j].y > p.y)
                    && p.x < (pts[j].x - pts[i].x) * (p.y - pts[i].y) / (pts[j].y - pts[i].y) + pts[i].x)
                    inside = !inside;
            }
            return inside;
        }

        private float DistanceToOutline(Vector2[] pts, Vector2 p)
        {
            if (pts.Length == 1)
                return Vector2.Distance(pts[0], p);
            float best = float.PositiveInfinity;
            int count = isClosed ? pts.Length : pts.Length - 1;
            for (int i = 0; i < count; i++)
            {
                Vector2 a = pts[i];
                Vector2 b = pts[(i + 1) % pts.Length];
                Vector2 ab = b - a;
                float len2 = ab.sqrMagnitude;
                float t = len2 > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len2) : 0f;
                best = Math.Min(best, Vector2.Distance(a + ab * t, p));
            }
            return best;
        }
    }
}
