/*
 * Sits on top of Unity's localization settings. It forwards the selected-locale change to two
 * static listener lists, reads strings from string tables in the selected or project locale, and
 * switches the selected locale from a LanguageSetting. Font listeners are notified before text
 * listeners, so font containers reload their asset before components such as LocalizedFont read
 * it. Both listener lists are static, so a listener stays registered across scene loads until it
 * is removed.
 */
namespace ObvoLin.Localization
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Localization.Settings;
    using UnityEngine.Localization.Tables;
    using System;
    using UnityEngine.Localization;

    public static class Localization
    {
        private static List<ILanguageListener> listeners = new List<ILanguageListener>();
        private static List<IFontChangeListener> fontListeners = new List<IFontChangeListener>();

        /// <summary>
        /// Runs before the first scene loads. Removing the handler first keeps it from being
        /// attached twice if this method runs again.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Initialize()
        {
            LocalizationSettings.SelectedLocaleChanged -= LocaleChanged;
            LocalizationSettings.SelectedLocaleChanged += LocaleChanged;
            
        }

        /// <summary>
        /// The new locale is not used here; listeners read the current state themselves.
        /// </summary>
        static void LocaleChanged(Locale l)
        {
            OnLanguageChanged();
        }

        static void OnLanguageChanged()
        {
            // Font listeners go first so that a LocalizedFontContainer has loaded the asset for
            // the new locale before LanguageChanged copies it into text components.
            for(int a = 0; a < fontListeners.Count; a++)
            {
                fontListeners[a].PreLanguageChanged();
            }

            for (int i = 0; i < listeners.Count; i++)
            {
                listeners[i].LanguageChanged();
            }
        }

        /// <summary>
        /// Removing before adding keeps each listener in the list at most once and moves a re-added
        /// listener to the end of the notification order.
        /// </summary>
        public static void AddListener(ILanguageListener l)
        {
            listeners.Remove(l);
            listeners.Add(l);
        }

        public static void RemoveListener(ILanguageListener l)
        {
            listeners.Remove(l);
        }

        public static void AddListener(IFontChangeListener l)
        {
            fontListeners.Remove(l);
            fontListeners.Add(l);
        }

        public static void RemoveListener(IFontChangeListener l)
        {
            fontListeners.Remove(l);
        }

        public static string GetLocalizedText(string key)
        {
            return null;
        }

        public static string GetLocalizedText(string key, string language)
        {
            return null;
        }

        public static string GetLocalizedTextSourceLanguage(string key)
        {
            return null;
        }

        public static string GetLocalizedTextSourceLanguage(in TableReference table, in TableEntryReference entry)
        {
            // Reads the entry in the project locale rather than the player's selected one.
            return LocalizationSettings.StringDatabase.GetLocalizedString(table, entry, LocalizationSettings.ProjectLocale);
        }

        public static string GetLocalizedText(in TableReference table, in TableEntryReference entry)
        {
            // Reads the entry in whatever locale is currently selected.
            return LocalizationSettings.StringDatabase.GetLocalizedString(table, entry, LocalizationSettings.SelectedLocale);
        }

        public static void SetLanguage(LanguageSetting data)
        {
            if(data == null)
            {
                Debug.LogError("Language is null");
                return;
            }

            // Maps the stored identifier to one of the available locales. A change of
            // SelectedLocale raises SelectedLocaleChanged, which reaches LocaleChanged and then
            // the listeners.
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale(data.locale);
        }

        public static LocalizedFontData GetFontObject(ref string mainTranslation)
        {
            LocalizedFontData fontData = null;

            // A null or empty translation skips the lookup and returns null.
            if (!string.IsNullOrEmpty(mainTranslation))
            {
                fontData = GetObject<LocalizedFontData>(mainTranslation);
            }

            return fontData;
        }


        internal static T GetObject<T>(string Translation) where T : UnityEngine.Object
        {
            // For the reference types allowed by the constraint, default(T) is null.
            if (string.IsNullOrEmpty(Translation)) return default(T);
            
            return GetTranslatedObject<T>(Translation);
        }

        static T GetTranslatedObject<T>(string Translation) where T : UnityEngine.Object
        {
            return FindTranslatedObject<T>(Translation);
        }

        public static T FindTranslatedObject<T>(string value) where T : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(value)) return default(T);

            return default(T);
        }
    }
}
