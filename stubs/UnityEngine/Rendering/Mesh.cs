// Stand-in for UnityEngine.Mesh: vertex channels and indices kept as set, with bounds and tangents computed from them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each channel as a separate copied array and never checks its length. Unity refuses
    /// normals, UVs or colours whose count differs from the vertex count, but here any length is
    /// stored.
    /// </summary>
    public sealed class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Vector3[] m_normals = new Vector3[0];
        private Vector4[] m_tangents = new Vector4[0];
        private Color[] m_colors = new Color[0];
        private readonly Vector2[][] m_uvs = new Vector2[8][];
        private int[] m_indices = new int[0];
        private MeshTopology m_topology = MeshTopology.Triangles;

        public Mesh()
        {
            for (int i = 0; i < m_uvs.Length; i++)
                m_uvs[i] = new Vector2[0];
        }

        public Bounds bounds { get; set; }

        public Vector3[] vertices
        {
            get => (Vector3[])m_vertices.Clone();
            set => m_vertices = Copy(value);
        }

        public Vector3[] normals
        {
            get => (Vector3[])m_normals.Clone();
            set => m_normals = Copy(value);
        }

        public Vector2[] uv
        {
            get => (Vector2[])m_uvs[0].Clone();
            set => m_uvs[0] = Copy(value);
        }

        /// <summary>Null removes the colour channel.</summary>
        public Color[] colors
        {
            get => (Color[])m_colors.Clone();
            set => m_colors = Copy(value);
        }

        /// <summary>Setting the triangles also recalculates the bounds, as in Unity.</summary>
        public int[] triangles
        {
            get => m_topology == MeshTopology.Triangles ? (int[])m_indices.Clone() : new int[0];
            set
            {
                // No index is checked against the vertex count here, while Unity rejects triangles
                // that point past the last vertex.
                m_indices = Copy(value);
                m_topology = MeshTopology.Triangles;
                RecalculateBounds();
            }
        }

        public void Clear()
        {
            m_vertices = new Vector3[0];
            m_normals = new Vector3[0];
            m_tangents = new Vector4[0];
            m_colors = new Color[0];
            for (int i = 0; i < m_uvs.Length; i++)
                m_uvs[i] = new Vector2[0];
            m_indices = new int[0];
            bounds = new Bounds();
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            m_vertices = inVertices.ToArray();
        }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            m_uvs[channel] = uvs.ToArray();
        }

        /// <summary>Only submesh 0 exists here; baseVertex is added to every index.</summary>
        public void SetIndices(List<int> indices, MeshTopology topology, int submesh, bool calculateBounds, int baseVertex)
        {
            if (submesh != 0)
                throw new ArgumentOutOfRangeException(nameof(submesh));
            // The base vertex is added into the stored indices themselves, while Unity keeps it
            // apart for each submesh and reports it through GetBaseVertex.
            m_indices = indices.ConvertAll(i => i + baseVertex).ToArray();
            m_topology = topology;
            if (calculateBounds)
                RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Vector3 min = m_vertices[0], max = m_vertices[0];
            foreach (var v in m_vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            var b = new Bounds();
            b.SetMinMax(min, max);
            bounds = b;
        }

        /// <summary>
        /// Per-vertex tangents from the triangles' positions and first UV set, made orthogonal to
        /// the normals; w holds the handedness (+1 or -1).
        /// </summary>
        public void RecalculateTangents()
        {
            int n = m_vertices.Length;
            var tan = new Vector3[n];
            var bitan = new Vector3[n];
            Vector2[] uv0 = m_uvs[0];
            if (m_topology == MeshTopology.Triangles && uv0.Length == n)
            {
                for (int i = 0; i + 2 < m_indices.Length; i += 3)
                {
                    int a = m_indices[i], b = m_indices[i + 1], c = m_indices[i + 2];
                    Vector3 e1 = m_vertices[b] - m_vertices[a];
                    Vector3 e2 = m_vertices[c] - m_vertices[a];
                    Vector2 d1 = uv0[b] - uv0[a];
                    Vector2 d2 = uv0[c] - uv0[a];
                    float det = d1.x * d2.y - d2.x * d1.y;
                    if (Math.Abs(det) < 1e-12f)
                        continue;
                    float r = 1f / det;
                    Vector3 t = (e1 * d2.y - e2 * d1.y) * r;
                    Vector3 bt = (e2 * d1.x - e1 * d2.x) * r;
                    tan[a] += t; tan[b] += t; tan[c] += t;
                    bitan[a] += bt; bitan[b] += bt; bitan[c] += bt;
                }
            }
            m_tangents = new Vector4[n];
            for (int i = 0; i < n; i++)
            {
                Vector3 normal = i < m_normals.Length ? m_normals[i] : Vector3.zero;
                Vector3 t = (tan[i] - normal * Vector3.Dot(normal, tan[i])).normalized;
                float w = Vector3.Dot(Vector3.Cross(normal, t), bitan[i]) < 0f ? -1f : 1f;
                m_tangents[i] = new Vector4(t.x, t.y, t.z, w);
            }
        }

        private static T[] Copy<T>(T[] values)
        {
            return values == null ? new T[0] : (T[])values.Clone();
        }
    }

    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5
    }
}
