// Stand-in for Unity Localization's LocalizedAssetDatabase: asset lookups in the asset tables the host registers per locale.
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization.Settings
{
    public class LocalizedAssetDatabase
    {
        internal LocalizedAssetDatabase()
        {
        }

        /// <summary>
        /// The asset registered for the entry and the locale (the selected locale when none is given), or null.
        /// </summary>
        public TObject GetLocalizedAsset<TObject>(TableReference tableReference, TableEntryReference tableEntryReference, Locale locale = null) where TObject : Object
        {
            return LocalizationSettings.GetAsset(tableReference, tableEntryReference, locale != null ? locale : LocalizationSettings.SelectedLocale) as TObject;
        }
    }
}
