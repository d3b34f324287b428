// Stand-in for UnityEngine.Physics2D queries: point, circle and ray tests against the shapes of the enabled, active 2D colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        private const int DefaultRaycastLayers = -5;

        private static readonly List<Collider2D> s_colliders = new List<Collider2D>();

        internal static void Register(Collider2D c)
        {
            if (!s_colliders.Contains(c))
                s_colliders.Add(c);
        }

        internal static void Unregister(Collider2D c)
        {
            s_colliders.Remove(c);
        }

        /// <summary>Fills results with colliders containing the point, up to its length; returns the count.</summary>
        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            var filter = ContactFilter2D.Legacy(layerMask, minDepth, maxDepth);
            int n = 0;
            foreach (var c in Live(filter))
            {
                if (n >= results.Length)
                    break;
                if (c.ContainsPoint(point))
                    results[n++] = c;
            }
            return n;
        }

        /// <summary>Fills results with colliders touching the circle, up to its length; returns the count.</summary>
        public static int OverlapCircle(Vector2 point, float radius, ContactFilter2D contactFilter, Collider2D[] results)
        {
            int n = 0;
            foreach (var c in Live(contactFilter))
            {
                if (n >= results.Length)
                    break;
                if (c.OverlapsCircle(point, radius))
                    results[n++] = c;
            }
            return n;
        }

        /// <summary>Hits along the ray up to distance, nearest first, as many as results holds; returns the count.</summary>
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            if (direction.sqrMagnitude == 0f)
                return 0;
            Vector2 dir = direction.normalized;
            var filter = ContactFilter2D.Legacy(layerMask, minDepth, maxDepth);
            var hits = new List<RaycastHit2D>();
            foreach (var c in Live(filter))
            {
                if (c.Raycast(origin, dir, distance, out var hit))
                    hits.Add(hit);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++)
                results[i] = hits[i];
            return n;
        }

        private static List<Collider2D> Live(ContactFilter2D filter)
        {
            var list = new List<Collider2D>();
            foreach (var c in s_colliders)
            {
                if (c.isActiveAndEnabled && filter.Keeps(c))
                    list.Add(c);
            }
            return list;
        }
    }
}
