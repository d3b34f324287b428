/*
 * Lists the selectable languages and maps names and list positions to LanguageSetting assets. A
 * lookup that fails falls back to a default entry and logs a warning.
 */
namespace ObvoLin.Localization
{
    using UnityEngine;

    [CreateAssetMenu(menuName = "ObvoLin/Localization/LanguageDataLookup")]
    public class LanguageSettingLookup : ScriptableObject 
    {
        [SerializeField]
        private LanguageSetting _defaultLanguage;
        [SerializeField]
        private LanguageSetting[] _languages;

        public LanguageSetting defaultLanguage => _defaultLanguage;
        public LanguageSetting[] languages => _languages;

        public LanguageSetting GetLanguageByName(string languageName)
        {
            // A null or empty name returns the default and logs no warning.
            if(string.IsNullOrEmpty(languageName))
            {
                return _defaultLanguage;
            }

            for(int i = 0; i < _languages.Length; i++)
            {
                // Matching is exact and case-sensitive; when names repeat, the first entry in
                // array order wins.
                if (_languages[i].languageName == languageName) return _languages[i];
            }

            Log.Warning("Language {0} not found, returning default language.", languageName);
            return _defaultLanguage;
        }

        public int GetIndexOfLanguage(LanguageSetting data)
        {
            for(int i = 0; i < _languages.Length; i++)
            {
                if (_languages[i] == data) return i;
            }

            // An unknown or null setting yields 0, the same value as the first entry.
            Log.Warning("Index for language {0} not found, returning 0.", data);
            return 0;
        }

        public LanguageSetting GetLanguageByIndex(int languageindex)
        {
            // The range check also covers negative values: for example, both -1 and Length fall
            // through to the default.
            if(languageindex >= 0 && languageindex < _languages.Length)
            return _languages[languageindex];

            Log.Warning("Language index {0} not found, returning default language.", languageindex);

            return _defaultLanguage;
        }
    }
}
