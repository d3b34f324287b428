// Stand-in only (not FMOD's API): hands out the opaque native handles of the FMOD stand-in's objects.
using System;

namespace FMOD
{
    internal static class Handles
    {
        private static long s_last;

        internal static IntPtr Next()
        {
            s_last++;
            return new IntPtr(s_last);
        }
    }
}
