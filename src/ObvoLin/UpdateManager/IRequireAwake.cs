namespace ObvoLin.UpdateManager
{
    /// <summary>
    /// Called by SceneUpdateManager.DoAwake, whether or not the component is enabled.
    /// </summary>
    public interface IRequireAwake
    {
        void GameAwake();
    }
}
