// Stand-in for UnityEngine.CanvasRenderer: keeps the colour, mesh, materials, texture and cull flag set on it; draws nothing.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;
        private Material[] m_Materials = new Material[0];
        private Texture m_Texture;
        private Mesh m_Mesh;

        /// <summary>Set when a clipping rect hides the element entirely.</summary>
        public bool cull { get; set; }

        public int materialCount
        {
            get { return m_Materials.Length; }
            set { System.Array.Resize(ref m_Materials, Mathf.Max(0, value)); }
        }

        public void SetColor(Color color)
        {
            m_Color = color;
        }

        public Color GetColor()
        {
            return m_Color;
        }

        /// <summary>Sets the first material and the main texture, growing the material count to one if needed.</summary>
        public void SetMaterial(Material material, Texture texture)
        {
            if (m_Materials.Length < 1)
                materialCount = 1;
            m_Materials[0] = material;
            m_Texture = texture;
        }

        public void SetMesh(Mesh mesh)
        {
            m_Mesh = mesh;
        }
    }
}
