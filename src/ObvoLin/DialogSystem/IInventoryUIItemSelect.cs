namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// The item picker. When the player picks an item it fills the wait data's InteractedItem and
    /// Item and calls the controller's OnItemsInteracted, or OnItemFailInteract for an item the
    /// wait does not accept.
    /// </summary>
    public interface IInventoryUIItemSelect
    {
        void WaitForItem(WaitForItemsData d);
        void AbortWaitForItem();
    }
}
