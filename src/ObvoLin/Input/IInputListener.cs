namespace ObvoLin.Input
{
    /// <summary>
    /// Registered with InputWrapper.AddListener; told when the last used controller type or the
    /// keyboard layout changes.
    /// </summary>
    public interface IInputListener
    {
        void OnControllerTypeChanged();
    }
}
