namespace ObvoLin.Localization
{
    using UnityEngine;
    using UnityEngine.Localization;

    /// <summary>
    /// Shared font asset that reloads its localized data before text listeners update.
    /// </summary>
    [CreateAssetMenu(menuName = "ObvoLin/Localization/FontData Container")]
    public class LocalizedFontContainer : ScriptableObject, IFontChangeListener
    {
        [SerializeField]
        private string _fontKey;
        [SerializeField]
        private LocalizedAsset<LocalizedFontData> _font;
        [SerializeField]
        private LocalizedFontData _defaultData;

        [System.NonSerialized]
        private LocalizedFontData _data;

        /// <summary>
        /// Falls back to the default data until a localized asset has been loaded.
        /// </summary>
        public LocalizedFontData data => _data ? _data : _defaultData;

        private void OnEnable()
        {
            // Registers only in play mode, so edit-time enabling does not add listeners.
            if (!Application.isPlaying) return;
            Localization.AddListener(this);
        }

        private void OnDestroy()
        {
            Localization.RemoveListener(this);
        }

        public void ForceLoad()
        {
            // LoadAsset is called synchronously here, so it blocks until the asset is available.
            _data = _font.LoadAsset();
        }

        void IFontChangeListener.PreLanguageChanged()
        {
            _data = _font.LoadAsset();
        }

        public LocalizedFontData GetFontByLanguage(string language)
        {
            string mainTrans = Localization.GetLocalizedText(_fontKey, language);
            return Localization.GetFontObject(ref mainTrans);
        }
    }
}
