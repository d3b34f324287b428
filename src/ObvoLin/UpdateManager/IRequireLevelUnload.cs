namespace ObvoLin.UpdateManager
{
    /// <summary>
    /// Told when its level is about to be unloaded.
    /// </summary>
    public interface IRequireLevelUnload
    {
        void LevelWillUnload();
    }
}
