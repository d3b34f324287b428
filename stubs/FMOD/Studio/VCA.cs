// Stand-in for FMOD Studio's VCA (FMOD for Unity): a volume control kept by path.
using System;

namespace FMOD.Studio
{
    public struct VCA
    {
        public IntPtr handle;

        public VCA(IntPtr ptr)
        {
            handle = ptr;
        }

        public bool isValid()
        {
            return StudioHost.s_vcaVolumes.ContainsKey(handle);
        }

        public RESULT setVolume(float volume)
        {
            if (!isValid())
                return RESULT.ERR_INVALID_HANDLE;
            StudioHost.s_vcaVolumes[handle] = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            if (!StudioHost.s_vcaVolumes.TryGetValue(handle, out volume))
                return RESULT.ERR_INVALID_HANDLE;
            return RESULT.OK;
        }
    }
}
