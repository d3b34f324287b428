// Stand-in for FMOD Studio's System (FMOD for Unity's StudioSystem): global parameters and the audio table's sound info.
using System;
using System.Runtime.InteropServices;

namespace FMOD.Studio
{
    public struct System
    {
        public IntPtr handle;

        public System(IntPtr ptr)
        {
            handle = ptr;
        }

        public bool isValid()
        {
            return handle != IntPtr.Zero && handle == StudioHost.s_studio.handle;
        }

        /// <summary>
        /// Only the id is filled in; FMOD also fills the name, range, default value and flags.
        /// </summary>
        public RESULT getParameterDescriptionByName(string name, out PARAMETER_DESCRIPTION parameter)
        {
            parameter = new PARAMETER_DESCRIPTION();
            if (!isValid())
                return RESULT.ERR_INVALID_HANDLE;
            parameter.id = StudioHost.ParameterId(name);
            return RESULT.OK;
        }

        /// <summary>
        /// The value is stored at once, so ignoreseekspeed has no effect.
        /// </summary>
        public RESULT setParameterByID(PARAMETER_ID id, float value, bool ignoreseekspeed = false)
        {
            if (!isValid())
                return RESULT.ERR_INVALID_HANDLE;
            if (!StudioHost.IsParameter(id))
                return RESULT.ERR_INVALID_PARAM;
            StudioHost.s_globalParameters[id] = value;
            return RESULT.OK;
        }

        /// <summary>Finds a programmer sound key in the audio tables of the loaded banks (or of no bank).</summary>
        public RESULT getSoundInfo(string key, out SOUND_INFO info)
        {
            info = new SOUND_INFO();
            if (!isValid())
                return RESULT.ERR_INVALID_HANDLE;
            if (key == null || !StudioHost.s_sounds.TryGetValue(key, out var entry)
                || (entry.bank != null && !StudioHost.s_loadedBanks.Contains(entry.bank)))
                return RESULT.ERR_EVENT_NOTFOUND;
            info.name_or_data = entry.name;
            info.mode = MODE.DEFAULT;
            info.exinfo.cbsize = Marshal.SizeOf<CREATESOUNDEXINFO>();
            info.subsoundindex = -1;
            return RESULT.OK;
        }
    }
}
