// Stand-in for FMOD Studio's Bus (FMOD for Unity): stops or pauses every event routed through it (sub-buses included).
using System;
using System.Linq;

namespace FMOD.Studio
{
    public struct Bus
    {
        public IntPtr handle;

        public Bus(IntPtr ptr)
        {
            handle = ptr;
        }

        public RESULT stopAllEvents(STOP_MODE stopmode)
        {
            if (!StudioHost.s_busPaths.TryGetValue(handle, out string path))
                return RESULT.ERR_INVALID_HANDLE;
            foreach (InstanceModel i in StudioHost.s_instances.Values.ToArray())
            {
                if (StudioHost.IsRoutedThrough(i.Event.Bus, path))
                    i.Stop(stopmode);
            }
            return RESULT.OK;
        }

        /// <summary>Events routed through a paused bus keep their own pause flag but do not advance.</summary>
        public RESULT setPaused(bool paused)
        {
            if (!StudioHost.s_busPaths.TryGetValue(handle, out string path))
                return RESULT.ERR_INVALID_HANDLE;
            if (paused)
                StudioHost.s_pausedBuses.Add(path);
            else
                StudioHost.s_pausedBuses.Remove(path);
            return RESULT.OK;
        }
    }
}
