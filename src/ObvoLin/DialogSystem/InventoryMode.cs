namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Which opening of the inventory screen ends a wait for it: any, the items view, or the watch
    /// slots.
    /// </summary>
    public enum InventoryMode
    {
        Any,
        Items,
        Watch
    }
}
