// Stand-in for FMOD's VECTOR (FMOD core API): a position or direction in FMOD's space.
using System.Runtime.InteropServices;

namespace FMOD
{
    [StructLayout(LayoutKind.Sequential)]
    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }
}
