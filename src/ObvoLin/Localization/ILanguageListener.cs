namespace ObvoLin.Localization
{
    /// <summary>
    /// Registered with Localization.AddListener; told after the selected locale changed, once the
    /// font listeners have reloaded.
    /// </summary>
    public interface ILanguageListener
    {
        void LanguageChanged();
    }
}
