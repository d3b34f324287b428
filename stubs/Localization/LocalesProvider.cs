// Stand-in for Unity Localization's LocalesProvider: the locales the project makes available.
using System.Collections.Generic;

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        private readonly List<Locale> m_Locales = new List<Locale>();

        internal LocalesProvider()
        {
        }

        /// <summary>
        /// The available locale with this identifier, or null.
        /// </summary>
        public Locale GetLocale(LocaleIdentifier id)
        {
            for (int i = 0; i < m_Locales.Count; i++)
            {
                if (m_Locales[i] != null && m_Locales[i].Identifier.Equals(id))
                    return m_Locales[i];
            }
            return null;
        }

        internal Locale GetFirst()
        {
            return m_Locales.Count > 0 ? m_Locales[0] : null;
        }

        /// <summary>
        /// Makes a locale available (host side); a locale with the same identifier is not added twice.
        /// </summary>
        public void AddLocale(Locale locale)
        {
            if (GetLocale(locale.Identifier) == null)
                m_Locales.Add(locale);
        }
    }
}
