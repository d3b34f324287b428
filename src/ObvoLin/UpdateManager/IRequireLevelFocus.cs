namespace ObvoLin.UpdateManager
{
    /// <summary>
    /// Told when its level gains or loses focus.
    /// </summary>
    public interface IRequireLevelFocus
    {
        void OnLevelFocused(ILevel level);
        void OnLevelUnfocused(ILevel level);
    }
}
