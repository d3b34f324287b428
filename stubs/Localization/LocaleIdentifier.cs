// Stand-in for Unity Localization's LocaleIdentifier: a locale's code (for example "en" or "fr-CA").
using System;

namespace UnityEngine.Localization
{
    [Serializable]
    public struct LocaleIdentifier : IEquatable<LocaleIdentifier>
    {
        [SerializeField]
        private string m_Code;

        public string Code => m_Code;

        public LocaleIdentifier(string code)
        {
            m_Code = code;
        }

        public bool Equals(LocaleIdentifier other)
        {
            return string.Equals(m_Code ?? string.Empty, other.m_Code ?? string.Empty, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return obj is LocaleIdentifier && Equals((LocaleIdentifier)obj);
        }

        public override int GetHashCode()
        {
            return (m_Code ?? string.Empty).GetHashCode();
        }
    }
}
