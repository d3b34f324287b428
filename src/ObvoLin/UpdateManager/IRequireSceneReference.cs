namespace ObvoLin.UpdateManager
{
    /// <summary>
    /// Told when its level has been loaded, with the level it belongs to.
    /// </summary>
    public interface IRequireSceneReference
    {
        void OnSceneLoaded(ILevel level);
    }
}
