// Stand-in for TextMeshPro's FontStyles: the style flags of a character.
using System;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1
    }
}
