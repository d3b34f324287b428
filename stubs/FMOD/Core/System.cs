// Stand-in for FMOD's core System (FMOD for Unity's CoreSystem): creates sounds from the sound files it knows (name -> length in ms).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FMOD
{
    public struct System
    {
        /// <summary>Sound files by name with their length in ms; Studio's RegisterSound adds them, as a bank holds them.</summary>
        internal static readonly Dictionary<string, int> s_files = new Dictionary<string, int>();
        /// <summary>Created sounds by handle with their length in ms, until released.</summary>
        internal static readonly Dictionary<IntPtr, int> s_soundLengths = new Dictionary<IntPtr, int>();
        /// <summary>The one core system's handle (FMOD for Unity makes one).</summary>
        internal static readonly IntPtr s_handle = Handles.Next();

        public IntPtr handle;

        public System(IntPtr ptr)
        {
            handle = ptr;
        }

        /// <summary>name_or_data points to the file name as a UTF-8 string; exinfo.cbsize must be the struct's size.</summary>
        public RESULT createSound(IntPtr name_or_data, MODE mode, ref CREATESOUNDEXINFO exinfo, out Sound sound)
        {
            sound = new Sound();
            if (handle == IntPtr.Zero || handle != s_handle)
                return RESULT.ERR_INVALID_HANDLE;
            if (exinfo.cbsize != Marshal.SizeOf<CREATESOUNDEXINFO>())
                return RESULT.ERR_INVALID_PARAM;
            string name = Marshal.PtrToStringUTF8(name_or_data);
            if (name == null || !s_files.TryGetValue(name, out int length))
                return RESULT.ERR_FILE_NOTFOUND;
            sound.handle = Handles.Next();
            s_soundLengths.Add(sound.handle, length);
            return RESULT.OK;
        }

        /// <summary>A stream plays the same file; the stand-in keeps no audio data, so it is made like a sound.</summary>
        public RESULT createStream(IntPtr name_or_data, MODE mode, ref CREATESOUNDEXINFO exinfo, out Sound sound)
        {
            return createSound(name_or_data, mode, ref exinfo, out sound);
        }

        internal static bool TryGetSoundLength(IntPtr sound, out int lengthMs)
        {
            return s_soundLengths.TryGetValue(sound, out lengthMs);
        }
    }
}
