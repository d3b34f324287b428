namespace ObvoLin.Localization
{
    /// <summary>
    /// Registered with Localization.AddListener; told when the selected locale changed, before any
    /// ILanguageListener.
    /// </summary>
    public interface IFontChangeListener
    {
        void PreLanguageChanged();
    }
}
