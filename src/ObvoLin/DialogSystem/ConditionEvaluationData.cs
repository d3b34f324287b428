namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Context a condition is evaluated in; default carries no controller and no item.
    /// </summary>
    public struct ConditionEvaluationData
    {
        public ConversationController controller;
        public Inventory.ItemData interactedItem;
    }
}
