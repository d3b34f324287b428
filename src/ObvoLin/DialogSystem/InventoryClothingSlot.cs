/*
 * Holds one clothing slot's type and the clothing worn there; the worn item isn't serialized, so
 * it is set at runtime.
 */
using System;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [System.Serializable]
    public class InventoryClothingSlot
    {
        [ClothingSlotAttribute]
        public int SlotType;
        [NonSerialized]
        Clothing _equippedItem;

        public Clothing equippedItem { get { return _equippedItem; } }

        public void SetItem(Clothing c)
        {
            _equippedItem = c;
        }

        public void SetItem(int id)
        {
            // An unknown ID equips null; ItemDatabase.Init must have run first.
            _equippedItem = ItemDatabase.GetClothingTemplate(id);
        }

    }
}
