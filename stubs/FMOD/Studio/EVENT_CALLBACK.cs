// Stand-in for FMOD Studio's event callback (FMOD for Unity): the callback delegate and its type flags.
using System;

namespace FMOD.Studio
{
    /// <summary>instance is the event instance's handle; parameters points to the type's struct (or is zero).</summary>
    public delegate RESULT EVENT_CALLBACK(EVENT_CALLBACK_TYPE type, IntPtr instance, IntPtr parameters);

    [Flags]
    public enum EVENT_CALLBACK_TYPE : uint
    {
        DESTROYED = 0x00000002,
        CREATE_PROGRAMMER_SOUND = 0x00000080,
        DESTROY_PROGRAMMER_SOUND = 0x00000100,
        SOUND_PLAYED = 0x00002000,
        SOUND_STOPPED = 0x00004000,
        ALL = 0xFFFFFFFF,
    }
}
