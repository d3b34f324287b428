namespace ObvoLin.Audio
{
    /// <summary>
    /// A zone that AudioAreaFinder finds on a 2D collider under the camera point. Lower priority
    /// values run first; OnZoneExited returns false to stay tracked and be exited again on the
    /// next check.
    /// </summary>
    public interface IAudioArea
    {
        int enterPriority { get; }
        int exitPriority { get; }
        void OnEnterZone();
        bool OnZoneExited();
    }
}
