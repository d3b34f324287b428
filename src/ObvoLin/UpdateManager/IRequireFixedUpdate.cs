namespace ObvoLin.UpdateManager
{
    /// <summary>
    /// Called every SceneUpdateManager.DoFixedUpdate after DoStart, while active and enabled.
    /// </summary>
    public interface IRequireFixedUpdate
    {
        bool isActiveAndEnabled { get; }
        void GameFixedUpdate();
    }
}
