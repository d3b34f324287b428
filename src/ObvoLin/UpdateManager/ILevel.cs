namespace ObvoLin.UpdateManager
{
    /// <summary>
    /// A loaded level (scene or area) whose SceneUpdateManager passes lifecycle calls to its components.
    /// </summary>
    public interface ILevel
    {
        bool sceneFocused { get; }
    }
}
