// Stand-in for Unity Localization's LocalizedStringDatabase: string lookups in the string tables the host registers per locale.
using System.Collections.Generic;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization.Settings
{
    public class LocalizedStringDatabase
    {
        private readonly Dictionary<string, Dictionary<string, string>> m_Tables = new Dictionary<string, Dictionary<string, string>>();

        internal LocalizedStringDatabase()
        {
        }

        /// <summary>
        /// The entry's string in the table of this collection for the locale (the selected locale when none
        /// is given). A missing table or entry gives Unity's default missing-translation message.
        /// </summary>
        public string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference, Locale locale = null)
        {
            if (locale == null)
                locale = LocalizationSettings.SelectedLocale;
            Dictionary<string, string> table;
            string value;
            if (locale != null
                && tableEntryReference.Key != null
                && m_Tables.TryGetValue(TableKey(tableReference.TableCollectionName, locale.Identifier.Code), out table)
                && table.TryGetValue(tableEntryReference.Key, out value))
            {
                return value;
            }
            return "No translation found for '" + tableEntryReference.Key + "' in " + tableReference.TableCollectionName;
        }

        internal void SetTable(string tableCollectionName, string localeCode, IDictionary<string, string> entries)
        {
            m_Tables[TableKey(tableCollectionName, localeCode)] = new Dictionary<string, string>(entries);
        }

        private static string TableKey(string tableCollectionName, string localeCode)
        {
            return tableCollectionName + "\n" + localeCode;
        }
    }
}
