// Stand-in for FMOD Studio's marshalled sound structs (FMOD for Unity): programmer sound properties and sound info.
using System;
using System.Runtime.InteropServices;

namespace FMOD.Studio
{
    /// <summary>What a CREATE/DESTROY_PROGRAMMER_SOUND callback's parameters point to; the callback writes sound back.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PROGRAMMER_SOUND_PROPERTIES
    {
        public IntPtr sound;
        public int subsoundIndex;
    }

    /// <summary>Where a key of an audio table is found: pass name_or_data, mode and exinfo to createSound.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SOUND_INFO
    {
        public IntPtr name_or_data;
        public MODE mode;
        public CREATESOUNDEXINFO exinfo;
        public int subsoundindex;
    }
}
