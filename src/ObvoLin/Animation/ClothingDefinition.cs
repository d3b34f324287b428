using System;
using ObvoLin.DialogSystem;

namespace ObvoLin.Animation
{
    /// <summary>
    /// The skin a mapping adds while the clothing item is worn; matched by the item's ItemID.
    /// </summary>
    [Serializable]
    public class ClothingDefinition
    {
        public Clothing Item;
        public DirectionalSkin Skin;
    }
}
