// Stand-in for UnityEngine.Experimental.Rendering's DefaultFormat and TextureCreationFlags enums.
using System;

namespace UnityEngine.Experimental.Rendering
{
    public enum DefaultFormat
    {
        LDR = 0,
        HDR = 1
    }

    [Flags]
    public enum TextureCreationFlags
    {
        None = 0,
        MipChain = 1,
        Crunch = 64
    }
}
