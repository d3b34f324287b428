namespace ObvoLin.UpdateManager
{
    /// <summary>
    /// Called every SceneUpdateManager.DoLateUpdate after DoStart, while active and enabled.
    /// </summary>
    public interface IRequireLateUpdate
    {
        bool isActiveAndEnabled { get; }
        void GameLateUpdate();
    }
}
