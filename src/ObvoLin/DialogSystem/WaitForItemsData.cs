namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Shared between the conversation and the item-select UI, which fills in the picked item and
    /// sets Finished.
    /// </summary>
    public class WaitForItemsData
    {
        public WaitForItemsData(ConversationController c)
        {
            waitingController = c;
        }

        public ConversationController waitingController;
        public bool AnyItem;
        public ItemDescriptor[] AcceptedItems;
        public InventoryItem InteractedItem;
        public Inventory.ItemData Item;
        public bool Finished;
        /// <summary>
        /// Stays -1 unless a caller assigns a node to go to when the pick fails.
        /// </summary>
        public int FailNode = -1;
    }
}
