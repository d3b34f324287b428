// Stand-in for UnityEngine.Renderer: the enabled switch and the property block kept per renderer.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private readonly MaterialPropertyBlock m_block = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;

        /// <summary>Copies the renderer's current overrides into dest, replacing what dest held.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.CopyFrom(m_block);
        }

        /// <summary>Stores a copy of the block's values; later changes to the block are not seen until set again.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_block.CopyFrom(properties);
        }
    }
}
