/*
 * Resolves a localized font entry from the asset tables and caches the result for the selected
 * locale. During play it registers as a font listener, so it reloads ahead of the language
 * listeners. Until a load succeeds, data falls back to the assigned default.
 */
namespace ObvoLin.Localization
{
    using UnityEngine;
    using UnityEngine.Localization;
    using UnityEngine.Localization.Settings;

    [CreateAssetMenu(menuName = "ObvoLin/Localization/FontData Container")]
    public class LocalizedFontContainer : ScriptableObject, IFontChangeListener
    {
        [SerializeField]
        private string _fontKey;
        [SerializeField]
        private LocalizedAsset<LocalizedFontData> _font;
        [SerializeField]
        private LocalizedFontData _defaultData;

        /// <summary>
        /// Not serialized, so the cached asset is never written into the asset file and starts
        /// empty on each load.
        /// </summary>
        [System.NonSerialized]
        private LocalizedFontData _data;

        /// <summary>
        /// Unity's object test treats null or destroyed objects as false, so a failed load also
        /// shows the default.
        /// </summary>
        public LocalizedFontData data => _data ? _data : _defaultData;

        private void OnEnable()
        {
            // Skipped in edit mode, so only containers enabled during play join the static
            // listener list.
            if (!Application.isPlaying) return;
            Localization.AddListener(this);
        }

        private void OnDestroy()
        {
            Localization.RemoveListener(this);
        }

        public void ForceLoad()
        {
            // Loads the asset for the currently selected locale on the calling thread.
            _data = _font.LoadAsset();
        }

        void IFontChangeListener.PreLanguageChanged()
        {
            _data = _font.LoadAsset();
        }

        /// <summary>
        /// language is a locale code, for example "fr"; the font comes from the same table entry
        /// as data, in that locale.
        /// </summary>
        public LocalizedFontData GetFontByLanguage(string language)
        {
            // Builds an identifier from the code, such as "fr", and looks up the same table and
            // entry as _font, but in that locale instead of the selected one.
            Locale locale = LocalizationSettings.AvailableLocales.GetLocale(new LocaleIdentifier(language));
            return LocalizationSettings.AssetDatabase.GetLocalizedAsset<LocalizedFontData>(_font.TableReference, _font.TableEntryReference, locale);
        }
    }
}
