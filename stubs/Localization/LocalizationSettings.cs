// Stand-in for Unity Localization's LocalizationSettings: available, project and selected locales, the locale change event and the string and asset databases.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization.Settings
{
    /// <summary>
    /// The host fills it with its own static methods: <see cref="RegisterStringTable"/> and
    /// <see cref="RegisterAsset"/>, and locales through <c>AvailableLocales.AddLocale</c>. The project
    /// locale is the one set, else the first available; the selected locale is the one set, else the project
    /// locale (as Unity's startup selectors end on it).
    /// </summary>
    public static class LocalizationSettings
    {
        private static readonly LocalesProvider s_AvailableLocales = new LocalesProvider();
        private static readonly LocalizedStringDatabase s_StringDatabase = new LocalizedStringDatabase();
        private static readonly LocalizedAssetDatabase s_AssetDatabase = new LocalizedAssetDatabase();
        private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        private static Locale s_ProjectLocale;
        private static Locale s_SelectedLocale;

        public static event Action<Locale> SelectedLocaleChanged;

        public static LocalesProvider AvailableLocales => s_AvailableLocales;

        public static LocalizedStringDatabase StringDatabase => s_StringDatabase;

        public static LocalizedAssetDatabase AssetDatabase => s_AssetDatabase;

        public static Locale ProjectLocale
        {
            get
            {
                if (s_ProjectLocale == null)
                    s_ProjectLocale = s_AvailableLocales.GetFirst();
                return s_ProjectLocale;
            }
            set { s_ProjectLocale = value; }
        }

        /// <summary>
        /// Setting another locale raises SelectedLocaleChanged with it.
        /// </summary>
        public static Locale SelectedLocale
        {
            get { return s_SelectedLocale != null ? s_SelectedLocale : ProjectLocale; }
            set
            {
                if (value == SelectedLocale)
                    return;
                s_SelectedLocale = value;
                if (SelectedLocaleChanged != null)
                    SelectedLocaleChanged(value);
            }
        }

        /// <summary>
        /// Host side (the stand-in's own): the string table of a collection for one locale (key to text).
        /// </summary>
        public static void RegisterStringTable(string tableCollectionName, string localeCode, IDictionary<string, string> entries)
        {
            s_StringDatabase.SetTable(tableCollectionName, localeCode, entries);
        }

        /// <summary>
        /// Host side (the stand-in's own): the asset of an asset table entry for one locale.
        /// </summary>
        public static void RegisterAsset(string tableCollectionName, string key, string localeCode, Object asset)
        {
            s_Assets[AssetKey(tableCollectionName, key, localeCode)] = asset;
        }

        internal static Object GetAsset(TableReference table, TableEntryReference entry, Locale locale)
        {
            Object asset;
            if (locale == null || entry.Key == null)
                return null;
            return s_Assets.TryGetValue(AssetKey(table.TableCollectionName, entry.Key, locale.Identifier.Code), out asset) ? asset : null;
        }

        private static string AssetKey(string tableCollectionName, string key, string localeCode)
        {
            return tableCollectionName + "\n" + key + "\n" + localeCode;
        }
    }
}
