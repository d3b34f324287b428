// Stand-in for Unity Localization's LocalizedAsset<T>: a table and entry reference that loads the asset of the selected locale.
using System;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedAsset<TObject> where TObject : Object
    {
        [SerializeField]
        private TableReference m_TableReference;
        [SerializeField]
        private TableEntryReference m_TableEntryReference;

        public TableReference TableReference
        {
            get { return m_TableReference; }
            set { m_TableReference = value; }
        }

        public TableEntryReference TableEntryReference
        {
            get { return m_TableEntryReference; }
            set { m_TableEntryReference = value; }
        }

        /// <summary>
        /// The asset registered for this entry and the selected locale, or null.
        /// </summary>
        public TObject LoadAsset()
        {
            return LocalizationSettings.GetAsset(m_TableReference, m_TableEntryReference, LocalizationSettings.SelectedLocale) as TObject;
        }
    }
}
