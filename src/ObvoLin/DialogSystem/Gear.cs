using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// What an actor wears: one InventoryClothingSlot per slot type, each holding the clothing
    /// equipped in it. Listeners (the animation tree) are told when a slot changes.
    /// </summary>
    [CreateAssetMenu(menuName = "ObvoLin/DialogSystem/Gear")]
    public class Gear : ScriptableObject
    {
        [SerializeField] private List<InventoryClothingSlot> _clothingSlots = new List<InventoryClothingSlot>();

        [NonSerialized]
        List<IClothingListener> _listeners = new List<IClothingListener>();

        public List<InventoryClothingSlot> clothingSlots => _clothingSlots;

        public void AddListener(IClothingListener l)
        {
            // Removing before adding keeps each listener in the list once.
            _listeners.Remove(l);
            _listeners.Add(l);
        }

        /// <summary>
        /// Puts the clothing in the slot of the given type; null takes off what the slot holds. A
        /// slot type this gear does not have changes nothing.
        /// </summary>
        public void ApplyClothing(Clothing c, int slotID, bool doEvent)
        {
            InventoryClothingSlot slot = _clothingSlots.Find(s => s.SlotType == slotID);
            if (slot == null)
                return;
            slot.SetItem(c);
            if (doEvent)
                Notify(slot, c, c != null ? ClothingSlotAction.Equip : ClothingSlotAction.Unequip);
        }

        public bool IsWearingClothing(Clothing c)
        {
            return _clothingSlots.Exists(s => s.equippedItem == c);
        }

        public void ClearClothing(bool doEvent)
        {
            for (int i = 0; i < _clothingSlots.Count; i++)
            {
                _clothingSlots[i].SetItem(null);
                if (doEvent)
                    Notify(_clothingSlots[i], null, ClothingSlotAction.Clear);
            }
        }

        /// <summary>
        /// One entry per slot; an empty slot is saved with ItemID -1.
        /// </summary>
        public List<ClothingSlotSaveData> Save()
        {
            List<ClothingSlotSaveData> data = new List<ClothingSlotSaveData>();
            for (int i = 0; i < _clothingSlots.Count; i++)
            {
                Clothing c = _clothingSlots[i].equippedItem;
                data.Add(new ClothingSlotSaveData { SlotType = _clothingSlots[i].SlotType, ItemID = c ? c.ItemID : -1 });
            }
            return data;
        }

        /// <summary>
        /// Sets each saved slot from the clothing template with the saved ID (none for an unknown
        /// ID) and tells the listeners. Needs ItemDatabase.Init to have run.
        /// </summary>
        public void Load(List<ClothingSlotSaveData> data)
        {
            for (int i = 0; i < data.Count; i++)
            {
                InventoryClothingSlot slot = _clothingSlots.Find(s => s.SlotType == data[i].SlotType);
                if (slot == null)
                    continue;
                slot.SetItem(data[i].ItemID);
                Notify(slot, slot.equippedItem, slot.equippedItem != null ? ClothingSlotAction.Equip : ClothingSlotAction.Unequip);
            }
        }

        void Notify(InventoryClothingSlot slot, Clothing c, ClothingSlotAction action)
        {
            for (int i = 0; i < _listeners.Count; i++)
            {
                _listeners[i].OnClothingApplied(slot, c, action);
            }
        }
    }
}
