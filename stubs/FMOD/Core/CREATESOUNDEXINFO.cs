// Stand-in for FMOD's CREATESOUNDEXINFO (FMOD core API): extra sound-creation info; cbsize must hold the struct's size.
using System.Runtime.InteropServices;

namespace FMOD
{
    [StructLayout(LayoutKind.Sequential)]
    public struct CREATESOUNDEXINFO
    {
        public int cbsize;
    }
}
