namespace ObvoLin.UpdateManager
{
    /// <summary>
    /// Called every SceneUpdateManager.DoUpdate after DoStart, while active and enabled.
    /// </summary>
    public interface IRequireUpdate
    {
        bool isActiveAndEnabled { get; }
        void GameUpdate();
    }
}
