/*
 * Pairs a TextMeshPro font with an optional material preset; consumers use the preset when it is
 * set and the font's own material otherwise.
 */
namespace ObvoLin.Localization
{
    using TMPro;
    using UnityEngine;

    [CreateAssetMenu(menuName = "ObvoLin/Localization/FontData")]
    public class LocalizedFontData : ScriptableObject
    {
        [SerializeField]
        private TMP_FontAsset _font;
        [SerializeField]
        private Material _materialPreset;

        public TMP_FontAsset font => _font;

        public Material materialPreset => _materialPreset;
    }
}
