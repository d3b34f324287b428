/*
 * Applies a localized TextMeshPro font and material to the text component on the same GameObject,
 * and reapplies them whenever the language changes. Awake loads the container's font for the
 * current locale and applies it, then registers this component as a language listener until it is
 * destroyed.
 */
namespace ObvoLin.Localization
{
    using TMPro;
    using UnityEngine;

    public class LocalizedFont : MonoBehaviour, ILanguageListener
    {
        [SerializeField]
        private TMP_Text _text;
        [SerializeField]
        private LocalizedFontContainer _font;

        public bool InitUnityAwake = false;
        public bool Log = false;

        /// <summary>
        /// Binds the sibling TMP_Text when the component is added or reset in the editor.
        /// </summary>
        void Reset()
        {
            _text = GetComponent<TMP_Text>();
        }

        /// <summary>
        /// Rebinds on every inspector change, so the reference always follows the TMP_Text on this
        /// object.
        /// </summary>
        private void OnValidate()
        {
            _text = GetComponent<TMP_Text>();
        }

        void Awake()
        {
            Init();
        }


        void Init()
        {
            // Loads before the first LanguageChanged call, because otherwise the container only
            // refreshes its data on a locale change.
            _font.ForceLoad();
            LanguageChanged();

            Localization.AddListener(this);
        }

        public void LanguageChanged()
        {
            _text.font = _font.data.font;
            // An assigned material preset wins; otherwise the font asset's own material is used.
            _text.fontSharedMaterial = _font.data.materialPreset ? _font.data.materialPreset : _font.data.font.material;
        }

        /// <summary>
        /// language is a locale code, for example "fr".
        /// </summary>
        public void SetFontByLanguage(string language)
        {
            LocalizedFontData newData = _font.GetFontByLanguage(language);
            _text.font = newData.font;
            _text.fontSharedMaterial = newData.materialPreset ? newData.materialPreset : newData.font.material;
        }

        /// <summary>
        /// Applies another container's current data once; the next language change switches back to
        /// this component's own container.
        /// </summary>
        public void SetFont(LocalizedFontContainer data)
        {
            _text.font = data.data.font;
            _text.fontSharedMaterial = data.data.materialPreset ? data.data.materialPreset : data.data.font.material;
        }

        private void OnDestroy()
        {
            Localization.RemoveListener(this);
        }
    }
}
