using System;

namespace UnityEngine.UI
{
    /// <summary>
    /// Layers of cursor selection. A selection group only hovers entries that share a flag with its mask, and a
    /// CursorBlocker hides the entries that share a flag with its own.
    /// </summary>
    [Flags]
    public enum SelectionMask
    {
        Mask_1 = 1 << 0,
        Mask_2 = 1 << 1,
        Mask_3 = 1 << 2,
        Mask_4 = 1 << 3,
        Mask_5 = 1 << 4,
        Mask_6 = 1 << 5,
        Mask_7 = 1 << 6,
        Mask_8 = 1 << 7
    }
}
