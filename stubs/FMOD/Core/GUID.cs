// Stand-in for FMOD's GUID (FMOD core API): the 16-byte id of an event; all zero means none.
using System.Runtime.InteropServices;

namespace FMOD
{
    [StructLayout(LayoutKind.Sequential)]
    public struct GUID
    {
        public int Data1;
        public int Data2;
        public int Data3;
        public int Data4;
    }
}
