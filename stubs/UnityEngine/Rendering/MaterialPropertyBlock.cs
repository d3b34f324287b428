// Stand-in for UnityEngine.MaterialPropertyBlock: per-renderer property overrides kept by property id.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, Color> m_colors = new Dictionary<int, Color>();

        public void SetColor(string name, Color value) => m_colors[Shader.PropertyToID(name)] = value;

        /// <summary>Replaces this block's values with a copy of another's.</summary>
        internal void CopyFrom(MaterialPropertyBlock other)
        {
            m_colors.Clear();
            foreach (var kv in other.m_colors)
                m_colors[kv.Key] = kv.Value;
        }
    }
}
