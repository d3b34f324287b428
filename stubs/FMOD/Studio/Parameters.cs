// Stand-in for FMOD Studio's parameter id and description (FMOD for Unity).
using System.Runtime.InteropServices;

namespace FMOD.Studio
{
    [StructLayout(LayoutKind.Sequential)]
    public struct PARAMETER_ID
    {
        public uint data1;
        public uint data2;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PARAMETER_DESCRIPTION
    {
        public PARAMETER_ID id;
    }
}
