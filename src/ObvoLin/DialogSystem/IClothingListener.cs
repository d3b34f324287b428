namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Told by a Gear when the clothing in one of its slots changes.
    /// </summary>
    public interface IClothingListener
    {
        void OnClothingApplied(InventoryClothingSlot slot, Clothing c, ClothingSlotAction action);
    }
}
