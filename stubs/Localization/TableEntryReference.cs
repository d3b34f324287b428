// Stand-in for Unity Localization's TableEntryReference: names an entry of a table by its key (made from the key).
using System;

namespace UnityEngine.Localization.Tables
{
    [Serializable]
    public struct TableEntryReference : IEquatable<TableEntryReference>
    {
        [SerializeField]
        private string m_Key;

        public string Key => m_Key;

        public static implicit operator TableEntryReference(string key)
        {
            TableEntryReference reference = new TableEntryReference();
            reference.m_Key = key;
            return reference;
        }

        /// <summary>
        /// Two references are equal when their keys are (an empty key equals a missing one).
        /// </summary>
        public bool Equals(TableEntryReference other)
        {
            return string.Equals(m_Key ?? string.Empty, other.m_Key ?? string.Empty, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return obj is TableEntryReference && Equals((TableEntryReference)obj);
        }

        public override int GetHashCode()
        {
            return (m_Key ?? string.Empty).GetHashCode();
        }
    }
}
