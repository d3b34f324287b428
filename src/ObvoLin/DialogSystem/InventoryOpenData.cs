namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Passed to the inventory UI, which sets Finished when the requested mode is done.
    /// </summary>
    public class InventoryOpenData
    {
        public InventoryOpenData(ConversationController c)
        {
            Controller = c;
        }
        public ConversationController Controller;
        public InventoryMode OpenMode;
        public bool Finished = false;
    }
}
