global using ObvoLin.Skipping;

namespace ObvoLin.Skipping
{
    /// <summary>
    /// How a node is skipped: Stop ends its running steps and drops the ones not started yet;
    /// FastForward also applies the effects of the steps not started yet.
    /// </summary>
    public enum SkipTypeInternal
    {
        Stop,
        FastForward
    }
}
