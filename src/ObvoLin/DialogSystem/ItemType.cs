namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Clothing items can be equipped through the clothing they are bound to.
    /// </summary>
    public enum ItemType
    {
        Item,
        Clothing
    }
}
