using System;
using ObvoLin.DialogSystem;

namespace ObvoLin.Animation
{
    /// <summary>
    /// The skin a mapping adds for a clothing slot while nothing is worn in it.
    /// </summary>
    [Serializable]
    public class ClothingSlotDefault
    {
        [ClothingSlot]
        public int Slot;
        public DirectionalSkin Skin;
    }
}
