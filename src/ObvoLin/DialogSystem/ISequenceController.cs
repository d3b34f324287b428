namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// What a sequence step may ask of whoever runs it: flow control of the conversation, its
    /// participants and the inventory waits. ConversationController implements it.
    /// </summary>
    public interface ISequenceController
    {
        InventoryItem interactedItem { get; }
        Inventory.ItemData interactedItemData { get; }

        bool IsActorPresent(DialogActor a);

        void StartBranch(int nodeID, string name, bool main = false);
        void StopBranch(string name);
        void StopAllBranches(int mainBranchTargetID);
        void SkipToNode(int targetNode, string branchName, bool setDynamicTransition = false, int transitionTarget = -1, Conversation.NodeSkipType skipMode = Conversation.NodeSkipType.SkipToNode);
        void SetDynamicTransitionTarget(int t);

        bool LeaveConversation(DialogActor a);

        InventoryOpenData WaitForInventoryOpened(InventoryMode mode);
        WaitForItemsData WaitForItems(ItemDescriptor[] d, bool anyItem, int failNode);
        WaitForItemsData WaitForWatchFilled(ItemDescriptor[] d, int failNode);
        void AbortWaitForInventoryEvent();
    }
}
