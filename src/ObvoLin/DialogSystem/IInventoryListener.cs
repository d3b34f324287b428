namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Told by an Inventory when its content changes (for example the inventory UI).
    /// </summary>
    public interface IInventoryListener
    {
        void OnItemRecieved(Inventory.RecievedItemData item, int num);
        void OnItemRemoved(InventoryItem item, int num);
        void OnInventoryRefreshed();
        void OnInventoryReset();
        void OnWatchSlotsChanged();
    }
}
