// Stand-in for FMOD's MODE flags (FMOD core API): how a sound is opened.
using System;

namespace FMOD
{
    [Flags]
    public enum MODE : uint
    {
        DEFAULT = 0x00000000,
    }
}
