// Stand-in for UnityEngine.EdgeCollider2D: an open chain of local points (plus offset) in its transform.
using System;

namespace UnityEngine
{
    public class EdgeCollider2D : Collider2D
    {
        private Vector2[] m_points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        /// <summary>Read and written as copies, as in Unity.</summary>
        public Vector2[] points
        {
            get => (Vector2[])m_points.Clone();
            set => m_points = value == null ? new Vector2[0] : (Vector2[])value.Clone();
        }

        internal override bool isClosed => false;

        internal override Vector2[] GetWorldPoints()
        {
            return Array.ConvertAll(m_points, ToWorld);
        }
    }
}
