/*
 * Removes a configured item from an actor's inventory as a zero-length dialog step. The amount
 * comes from the IntVariable when one is set and otherwise from Amount. OnStart checks the actor,
 * the item and the inventory, removes the item, and reports a RemoveItem conversation event named
 * after the item. TriggerInstant does the same removal without the event, and a fast-forward skip
 * before the step started uses it. Any missing piece makes the step finish without removing
 * anything.
 */
using System;

namespace ObvoLin.DialogSystem
{
    [Serializable]
    [DialogMenuItem("Inventory/Remove Item")]
    [DialogNameItem("Remove Item")]
    public class RemoveItem : NodeSequence
    {
        public DialogActor Actor;
        public InventoryItem Item;
        public IntVariable AmountVariable;
        public int Amount = 1;
        /// <summary>
        /// Captured on node entry because OnStart gets no owner, and the event it sends needs the
        /// owner's conversation and node ID.
        /// </summary>
        [NonSerialized] private ISequenceNode m_owner;
        private int GetAmount()
        {
            return AmountVariable ? AmountVariable.intValue : Amount;
        }
        
        public override string displayTitle => "Remove Item: ";

        public override string displayInfo
        {
            get
            {
                // For example, no item, an Amount of 2 and no actor give "missing x2 from
                // Missing".
                return $"{(Item ? Item.name : "missing")} x{(AmountVariable ? AmountVariable.name : Amount.ToString() )} from {(Actor ? Actor.name : "Missing")}";
            }
        }

        public override float length
        {
            get
            {
                return 0;
            }
        }

        protected override void OnNodeEntered(ISequenceNode owner, ISequenceController controller)
        {
            m_owner = owner;
        }

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            if (!Actor || !Item || !Actor.inventory)
            {
                isFinished = true;
                return;
            }

            Actor.inventory.RemoveItem(Item, GetAmount(), true);

            // The event is sent only after a successful removal call, never on the early-exit
            // path.
            m_owner.conversation.SendConversationEvent(new Conversation.ConversationEventData()
            {
                NodeID = m_owner.nodeID,
                EventType = Conversation.ConversationEventType.RemoveItem,
                StringData = Item.name
            });
            // Finishes in the frame it starts.
            isFinished = true;
        }
        /// <summary>
        /// Like OnStart, a missing actor, item or inventory removes nothing.
        /// </summary>
        public override void TriggerInstant()
        {
            if (!Actor || !Item || !Actor.inventory)
                return;
            Actor.inventory.RemoveItem(Item, GetAmount(), true);
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // Only a skip that lands before the step started removes the item, so a removal
            // already done by OnStart is not repeated.
            if (!started && skipType == ObvoLin.Skipping.SkipTypeInternal.FastForward)
            {
                TriggerInstant();
            }
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if(copyFrom is RemoveItem)
            {
                var other = copyFrom as RemoveItem;
                Actor = other.Actor;
                Item = other.Item;
                AmountVariable = other.AmountVariable;
                Amount = other.Amount;
            }
        }
    }
}
