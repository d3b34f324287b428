using UnityEngine;

namespace ObvoLin.Visual
{
    [CreateAssetMenu(menuName = "ObvoLin/Visual/ColorPreset Data")]
    // Color preset for quick independent inspector prefab adjustments without adding more points to gradients
    public class ColorPreset : ScriptableObject
    {
        /// <summary>
        /// Shared by reference, so editing this asset changes every prefab that uses it.
        /// </summary>
        public Color Color;
    }
}
