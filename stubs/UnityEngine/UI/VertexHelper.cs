// Stand-in for Unity UI's VertexHelper: collects a graphic's vertices and triangles and fills a Mesh with them.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<Vector3> m_Positions = new List<Vector3>();
        private readonly List<Vector2> m_Uv0S = new List<Vector2>();
        private readonly List<int> m_Indices = new List<int>();

        public void Clear()
        {
            m_Positions.Clear();
            m_Uv0S.Clear();
            m_Indices.Clear();
        }

        /// <summary>The colour is not kept: nothing reads a UI mesh's colours here.</summary>
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            m_Positions.Add(position);
            m_Uv0S.Add(uv0);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        /// <summary>Replaces the mesh's vertices, uvs and triangles with the collected ones.</summary>
        public void FillMesh(Mesh mesh)
        {
            mesh.SetVertices(m_Positions);
            mesh.SetUVs(0, m_Uv0S);
            mesh.SetIndices(m_Indices, MeshTopology.Triangles, 0, true, 0);
        }
    }
}
