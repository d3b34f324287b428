// Stand-in for Unity Localization's TableReference: names a table collection (made from its name).
using System;
using UnityEngine;

namespace UnityEngine.Localization.Tables
{
    [Serializable]
    public struct TableReference : IEquatable<TableReference>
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

        public bool Equals(TableReference other)
        {
            return string.Equals(m_TableCollectionName ?? string.Empty, other.m_TableCollectionName ?? string.Empty, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return obj is TableReference && Equals((TableReference)obj);
        }

        public override int GetHashCode()
        {
            return (m_TableCollectionName ?? string.Empty).GetHashCode();
        }

        public override string ToString()
        {
            return m_TableCollectionName;
        }
    }
}
