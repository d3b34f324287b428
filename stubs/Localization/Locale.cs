// Stand-in for Unity Localization's Locale: a language asset known by its identifier.
namespace UnityEngine.Localization
{
    public class Locale : ScriptableObject
    {
        [SerializeField]
        private LocaleIdentifier m_Identifier;

        public LocaleIdentifier Identifier => m_Identifier;

        /// <summary>
        /// A new locale asset with this code, named after it.
        /// </summary>
        public static Locale CreateLocale(string code)
        {
            Locale locale = CreateInstance<Locale>();
            locale.m_Identifier = new LocaleIdentifier(code);
            locale.name = code;
            return locale;
        }
    }
}
