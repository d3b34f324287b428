using System;

namespace ObvoLin.TimeManagement
{
    /// <summary>
    /// What is currently allowed to update, as a flag set; TimeManager.ShouldUpdate tests it.
    /// </summary>
    [Flags]
    public enum UpdateMode
    {
        None = 0,
        MainLoop = 1 << 0,
    }
}
