// Stand-in for UnityEngine.Material: a shader reference and property values kept by property id so they can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Color> m_colors = new Dictionary<int, Color>();

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>A copy with the source's shader and property values, as Unity's copy constructor and Instantiate make.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_floats = new Dictionary<int, float>(source.m_floats);
            m_colors = new Dictionary<int, Color>(source.m_colors);
        }

        public void SetFloat(int nameID, float value) => m_floats[nameID] = value;
        public float GetFloat(int nameID) => m_floats.TryGetValue(nameID, out var v) ? v : 0f;

        public void SetColor(int nameID, Color value) => m_colors[nameID] = value;
        public Color GetColor(int nameID) => m_colors.TryGetValue(nameID, out var v) ? v : new Color(0f, 0f, 0f, 0f);

        /// <summary>Integers are kept as floats, as Unity's SetInt does.</summary>
        public void SetInt(string name, int value) => m_floats[Shader.PropertyToID(name)] = value;
        public int GetInt(string name) => (int)GetFloat(Shader.PropertyToID(name));
    }
}
