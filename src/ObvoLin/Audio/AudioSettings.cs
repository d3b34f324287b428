/*
 * Holds the audio configuration asset read by AudioManagerInternal: the dialog lookup, the VCA and
 * bus setups, and the spoken languages with their banks. The language lookups fall back to the
 * language whose key equals DefaultLanguageCode and return null when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;
using ObvoLin.Audio;

namespace ObvoLin.Audio 
{
    [CreateAssetMenu(menuName = "ObvoLin/Audio/Settings")]
    public class AudioSettings : ScriptableObject
    {
        [SerializeField] DialogLookup _dialogLookup;
        public DialogLookup dialogLookup => _dialogLookup;
        
        public float ZScaleDistance = 10;
        
        public AudioVCASetup[] VCAs;
        public AudioBusSetup[] Buses;

        [SerializeField] List<SpokenLanguageSetting> _spokenLanguages;

        public List<SpokenLanguageSetting> spokenLanguages => _spokenLanguages;
        
        public string DefaultLanguageCode = "default";

        /// <summary>
        /// A null or empty code means the default language; an unknown code gives null.
        /// </summary>
        public SpokenLanguageSetting GetLanguageByCode(string languageCode)
        {
            if (string.IsNullOrEmpty(languageCode))
            {
                return _spokenLanguages.Find(item => item.LanguageKey == DefaultLanguageCode);
            }
            else
                return _spokenLanguages.Find(item => item.LanguageKey == languageCode);
        }

        public int GetIndexOfLanguage(SpokenLanguageSetting l)
        {
            return _spokenLanguages.IndexOf(l);
        }
        
        /// <summary>
        /// Out-of-range indices fall back to the default language.
        /// </summary>
        public SpokenLanguageSetting GetLanguageByIndex(int index)
        {
            if(index < 0 || index >= _spokenLanguages.Count)
                return _spokenLanguages.Find(item => item.LanguageKey == DefaultLanguageCode);

            return _spokenLanguages[index];
        }
    }

    [System.Serializable]
    public class SpokenLanguageSetting
    {
        public string LanguageName;
        public string LanguageKey;
        public string DisplayName;

        public AudioManagerInternal.BankData Bank;
    }

    /// <summary>
    /// Runtime copy of a language setting; Bank is a struct, so it is copied by value.
    /// </summary>
    public class SpokenLanguage
    {
        public string LanguageName;
        public string LanguageKey;
        public AudioManagerInternal.BankData Bank;

        public SpokenLanguage(SpokenLanguageSetting s)
        {
            LanguageName = s.LanguageName;
            LanguageKey = s.LanguageKey;
            Bank = s.Bank;
        }
    }

    [System.Serializable]
    public class DialogDictionary : SerializableDictionary<string, DialogReference> { }
}
