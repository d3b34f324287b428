// Stand-in for UnityEngine.Material: a shader reference and property values kept by property id.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [Serializable]
        private struct FloatProperty
        {
            public int id;
            public float value;
        }

        [Serializable]
        private struct ColorProperty
        {
            public int id;
            public Color value;
        }

        // Serialized, as Unity keeps a material's saved properties, so Instantiate copies them.
        [SerializeField]
        private Shader m_Shader;
        [SerializeField]
        private List<FloatProperty> m_Floats = new List<FloatProperty>();
        [SerializeField]
        private List<ColorProperty> m_Colors = new List<ColorProperty>();

        private Material()
        {
        }

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        /// <summary>A copy with the source's shader and property values.</summary>
        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            name = source.name;
            m_Floats = new List<FloatProperty>(source.m_Floats);
            m_Colors = new List<ColorProperty>(source.m_Colors);
        }

        public void SetFloat(int nameID, float value)
        {
            int i = m_Floats.FindIndex(p => p.id == nameID);
            var p = new FloatProperty { id = nameID, value = value };
            if (i < 0)
                m_Floats.Add(p);
            else
                m_Floats[i] = p;
        }

        public void SetColor(int nameID, Color value)
        {
            int i = m_Colors.FindIndex(p => p.id == nameID);
            var p = new ColorProperty { id = nameID, value = value };
            if (i < 0)
                m_Colors.Add(p);
            else
                m_Colors[i] = p;
        }

        /// <summary>The value set for the property, or 0 when none was set.</summary>
        public float GetFloat(int nameID)
        {
            int i = m_Floats.FindIndex(p => p.id == nameID);
            return i < 0 ? 0f : m_Floats[i].value;
        }

        /// <summary>The colour set for the property, or clear black when none was set.</summary>
        public Color GetColor(int nameID)
        {
            int i = m_Colors.FindIndex(p => p.id == nameID);
            return i < 0 ? default : m_Colors[i].value;
        }

        /// <summary>Integers are kept as floats, as Unity's SetInt does.</summary>
        public void SetInt(string name, int value) => SetFloat(Shader.PropertyToID(name), value);
    }
}
