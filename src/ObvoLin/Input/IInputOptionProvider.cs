namespace ObvoLin.Input
{
    /// <summary>
    /// The player's input options, read by InputWrapper through InputWrapper.optionProvider.
    /// </summary>
    public interface IInputOptionProvider
    {
        bool vibrationOn { get; }
    }
}
