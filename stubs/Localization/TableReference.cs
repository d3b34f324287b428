// Stand-in for Unity Localization's TableReference: names a table collection (made from its name).
using System;

namespace UnityEngine.Localization.Tables
{
    [Serializable]
    public struct TableReference
    {
        [SerializeField]
        private string m_TableCollectionName;

        public string TableCollectionName => m_TableCollectionName;

        public static implicit operator TableReference(string tableCollectionName)
        {
            TableReference reference = new TableReference();
            reference.m_TableCollectionName = tableCollectionName;
            return reference;
        }
    }
}
