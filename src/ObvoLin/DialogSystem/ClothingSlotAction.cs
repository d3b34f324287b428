namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// How a gear slot changed: clothing put on, taken off, or the whole gear cleared.
    /// </summary>
    public enum ClothingSlotAction
    {
        Equip,
        Unequip,
        Clear
    }
}
