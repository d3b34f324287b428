namespace ObvoLin.UpdateManager
{
    /// <summary>
    /// Called by SceneUpdateManager.DoStart for each active and enabled component.
    /// </summary>
    public interface IRequireStart
    {
        bool isActiveAndEnabled { get; }
        void GameStart(ILevel level);
    }
}
