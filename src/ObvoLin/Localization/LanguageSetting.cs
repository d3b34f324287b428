/*
 * Holds one selectable language as an asset: a display name, a name used for lookup, codes for two
 * other text systems, and the Unity locale identifier that Localization.SetLanguage uses to pick
 * the active locale.
 */
namespace ObvoLin.Localization
{
    using UnityEngine;
    using UnityEngine.Localization;

    [CreateAssetMenu(menuName = "ObvoLin/Localization/LanguageData")]
    public class LanguageSetting : ScriptableObject
    {
        [SerializeField]
        private string _displayName;
        [SerializeField]
        private string _languageName;
        [SerializeField]
        private string _i2LanguageCode;
        [SerializeField]
        private string _dialogSystemLanguageCode;
        [SerializeField]
        private LocaleIdentifier _locale;

        public string displayName => _displayName;
        public string languageName => _languageName;
        public string i2LanguageCode => _i2LanguageCode;
        public string dialogSystemLanguageCode => _dialogSystemLanguageCode;
        public LocaleIdentifier locale => _locale;
    }
}
