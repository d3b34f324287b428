using System;

namespace ObvoLin.Achievements
{
    /// <summary>
    /// The platforms an achievement exists on, as a flag set. Every platform is its own bit, so
    /// HasFlag tests one platform.
    /// </summary>
    [Flags]
    public enum Platform
    {
        None = 0,
        Local = 1 << 0,
        Steam = 1 << 1,
        Epic = 1 << 2,
        XBox = 1 << 3,
        Playstation = 1 << 4,
        Switch = 1 << 5,
    }
}
