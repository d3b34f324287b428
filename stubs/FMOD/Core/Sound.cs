// Stand-in for FMOD's Sound (FMOD core API): a handle to a created sound, freed with release().
using System;

namespace FMOD
{
    public struct Sound
    {
        public IntPtr handle;

        public RESULT release()
        {
            if (!System.s_soundLengths.Remove(handle))
                return RESULT.ERR_INVALID_HANDLE;
            handle = IntPtr.Zero;
            return RESULT.OK;
        }
    }
}
