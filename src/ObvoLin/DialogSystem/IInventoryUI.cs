namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// The game's inventory screen. It ends a wait through the waiting controller:
    /// InventoryWasOpened when opened in a requested mode, OnWatchFilled when the watch slots hold
    /// accepted items.
    /// </summary>
    public interface IInventoryUI
    {
        void WaitForInventoryOpened(InventoryOpenData d);
        void AbortWaitForInventoryOpened();
        void WaitForWatchFilled(WaitForItemsData d);
        void AbortWaitForWatchFilled();
    }
}
