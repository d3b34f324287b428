// Stand-in for UnityEngine.PolygonCollider2D: one closed path of local points (plus offset) in its transform.
using System;

namespace UnityEngine
{
    public class PolygonCollider2D : Collider2D
    {
        private Vector2[] m_points = new Vector2[0];

        /// <summary>The first path; read and written as copies, as in Unity.</summary>
        public Vector2[] points
        {
            get => (Vector2[])m_points.Clone();
            set => m_points = value == null ? new Vector2[0] : (Vector2[])value.Clone();
        }

        internal override bool isClosed => true;

        internal override Vector2[] GetWorldPoints()
        {
            return Array.ConvertAll(m_points, ToWorld);
        }
    }
}
