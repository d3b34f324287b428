/*
 * Sets up English and French locales with string tables and per-language font assets. It then
 * checks that a LocalizedFont swaps its text's font and material when the language changes, and
 * that localized text objects read the selected table. Font builds the per-language data object
 * around a named TMP font whose material has no shader.
 */
using System.Collections.Generic;
using ObvoLin.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using Xunit;

namespace Game.Tests
{
    public class LocalizationTests : HostTest
    {
        /// <summary>
        /// Wraps a TMP font asset named after its language in a LocalizedFontData, writing the
        /// private _font field directly.
        /// </summary>
        static LocalizedFontData Font(string name)
        {
            var data = ScriptableObject.CreateInstance<LocalizedFontData>();
            var font = ScriptableObject.CreateInstance<TMP_FontAsset>();
            font.name = name;
            font.material = new Material((Shader)null);
            Host.SetField(data, "_font", font);
            return data;
        }

        [Fact]
        public void SwitchingLanguageReloadsFontsBeforeTextsAndReadsTheSelectedTable()
        {
            // Boot is given the Localization assembly before any locale or table is registered.
            Host.Boot(typeof(Localization).Assembly);
            Locale en = Locale.CreateLocale("en"), fr = Locale.CreateLocale("fr");
            LocalizationSettings.AvailableLocales.AddLocale(en);
            LocalizationSettings.AvailableLocales.AddLocale(fr);
            LocalizationSettings.ProjectLocale = en;
            LocalizationSettings.SelectedLocale = en;
            LocalizationSettings.RegisterStringTable("UI", "en", new Dictionary<string, string> { { "hello", "Hello" } });
            LocalizationSettings.RegisterStringTable("UI", "fr", new Dictionary<string, string> { { "hello", "Bonjour" } });
            LocalizedFontData enFont = Font("en"), frFont = Font("fr");
            LocalizationSettings.RegisterAsset("Fonts", "main", "en", enFont);
            LocalizationSettings.RegisterAsset("Fonts", "main", "fr", frFont);

            var container = ScriptableObject.CreateInstance<LocalizedFontContainer>();
            // Points at the "main" entry of the "Fonts" table, which holds enFont for "en" and
            // frFont for "fr".
            var asset = new LocalizedAsset<LocalizedFontData> { TableReference = "Fonts", TableEntryReference = "main" };
            Host.SetField(container, "_font", asset);
            var go = new GameObject("label");
            // Kept inactive until _text and _font are assigned. Enabling it then applies the
            // English font, as the assert after activation shows.
            go.SetActive(false);
            var text = go.AddComponent<TMP_Text>();
            var localizedFont = go.AddComponent<LocalizedFont>();
            Host.SetField(localizedFont, "_text", text);
            Host.SetField(localizedFont, "_font", container);
            go.SetActive(true);
            Assert.Same(enFont.font, text.font);

            var french = ScriptableObject.CreateInstance<LanguageSetting>();
            Host.SetField(french, "_locale", new LocaleIdentifier("fr"));
            Localization.SetLanguage(french);

            Assert.Same(frFont.font, text.font);
            Assert.Same(frFont.font.material, text.fontSharedMaterial);
            // Forcing English on the component changes only its font. The selected locale stays
            // French, so hello below still reads "Bonjour".
            localizedFont.SetFontByLanguage("en");
            Assert.Same(enFont.font, text.font);
            var hello = new LocalizedTextObject("raw", "UI", "hello");
            Assert.Equal("Bonjour", hello.text);
            // textSourceLanguage reads the entry from the project locale, which is English here.
            Assert.Equal("Hello", hello.textSourceLanguage);
            // With an empty table name, the raw fallback string is returned.
            Assert.Equal("raw", new LocalizedTextObject("raw", "", "hello").text);
        }
    }
}
