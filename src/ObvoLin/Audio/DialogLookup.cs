/*
 * Maps dialog keys to DialogReference assets and builds the localized .wav paths that those assets
 * point at. SetLanguage passes a language code to every stored reference so each one can pick its
 * length for that language. GetLocalizedPath builds paths as DIALOG_AUDIO_PATH, then language key,
 * folder and name.
 */
using System;
using UnityEngine;

namespace ObvoLin.Audio
{
    public class DialogLookup : ScriptableObject
    {
        public const string ASSET_CREATE_FOLDER = "Assets/Audio/Dialog/";
        public const string ASSET_CREATE_PATH = "Assets/Audio/Dialog/Dialog_Lookup.asset";

        public const string DIALOG_AUDIO_PATH_DEFAULT = "Assets/Audio/Dialog/Dialog/default/";
        public const string DIALOG_AUDIO_PATH = "Assets/Audio/Dialog/Dialog/";
        public const string DIALOG_PATH = "/Audio/Dialog/Dialog/default/";
        public const string DIALOG_REF_PATH = "/Audio/Dialog/DialogRefs/";

        public const string ADDRESSABLE_ASSETS_GROUP = "dialog-assets";
        public DialogDictionary m_dialogEntries;

        public void SetLanguage(in string languageCode)
        {
            foreach (var kv in m_dialogEntries.Values)
            {
                kv.SetLanguage(languageCode);
            }
        }

        [ContextMenu("Find dash")]
        void FindCharacters()
        {
            foreach (var kv in m_dialogEntries.Keys)
            {
                // Editor context-menu check that logs each key where either the key or its asset's
                // name contains a dash.
                if (m_dialogEntries[kv].name.Contains("-") || kv.Contains("-")) Debug.Log(kv);
            }
        }

        public DialogReference GetDialogReference(string key)
        {
            // On a missing key, TryGetValue leaves d at its default, so callers get null rather
            // than an exception.
            m_dialogEntries.TryGetValue(key, out DialogReference d);
            return d;
        }

        public static string GetLocalizedPath(in string folderPath, in string dialogName)
        {
            // Initializes languages first if none is current yet, then reads the current
            // LanguageKey. Example: language "en", folder "Intro" and name "L01" give
            // "Assets/Audio/Dialog/Dialog/en/Intro/L01.wav".
            if(AudioManagerInternal.currentLanguage == null) AudioManagerInternal.InitializeLanguages();
            return String.Format("{0}{1}/{2}/{3}.wav", DIALOG_AUDIO_PATH, AudioManagerInternal.currentLanguage.LanguageKey, folderPath, dialogName);
        }

        /// <summary>
        /// Uses the same layout with an explicit language code, so it skips the current-language
        /// lookup.
        /// </summary>
        public static string GetLocalizedPath(in string languageCode, in string folderPath, in string dialogName)
        {
            return String.Format("{0}{1}/{2}/{3}.wav", DIALOG_AUDIO_PATH, languageCode, folderPath, dialogName);
        }
    }
}
