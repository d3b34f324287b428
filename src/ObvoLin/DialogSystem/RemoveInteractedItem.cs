/*
 * Removes the item the controller is currently interacting with from an actor's inventory. The
 * amount comes from the IntVariable when one is set and otherwise from Amount. OnStart checks the
 * actor, the interacted item and the inventory, removes the item, reports a RemoveItem
 * conversation event named after the item, and finishes in the same frame. A fast-forward skip
 * before the step started removes the item without sending the event. TriggerInstant does nothing,
 * so instant triggering leaves the inventory as it is.
 */
using System;

namespace ObvoLin.DialogSystem
{
    [Serializable]
    [DialogMenuItem("Inventory/Remove Interacted Item")]
    [DialogNameItem("Remove Interacted Item")]
    public class RemoveInteractedItem : NodeSequence
    {
        public DialogActor Actor;
        public IntVariable AmountVariable;
        public int Amount = 1;
        /// <summary>
        /// Captured on node entry because OnStart gets no owner, and the event it sends needs the
        /// owner's conversation and node ID.
        /// </summary>
        [NonSerialized] private ISequenceNode m_owner;
        private int GetAmount()
        {
            // A set variable always wins over the fixed Amount, whatever its value.
            return AmountVariable ? AmountVariable.intValue : Amount;
        }
        
        public override string displayTitle => "Remove interacted item: ";

        public override string displayInfo
        {
            get
            {
                return $"x{(AmountVariable ? AmountVariable.name : Amount.ToString() )} from {(Actor ? Actor.name : "Missing")}";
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
            if (!Actor || !(controller.interactedItem) || !Actor.inventory)
            {
                isFinished = true;
                return;
            }

            Do(controller);

            m_owner.conversation.SendConversationEvent(new Conversation.ConversationEventData()
            {
                NodeID = m_owner.nodeID,
                EventType = Conversation.ConversationEventType.RemoveItem,
                StringData = controller.interactedItem.name
            });
            // A zero-length step, so it finishes as soon as it starts.
            isFinished = true;
        }
        /// <summary>
        /// Overridden as empty, so the base error log is not written.
        /// </summary>
        public override void TriggerInstant()
        {
        }

        private void Do(ISequenceController controller)
        {
            Actor.inventory.RemoveItem(controller.interactedItem, GetAmount(), true);
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // Only a fast-forward skip that lands before the step started removes the item, so it
            // is never removed twice in one entry; this path sends no conversation event.
            if (!started && skipType == ObvoLin.Skipping.SkipTypeInternal.FastForward)
            {
                Do(controller);
            }
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if (copyFrom is RemoveInteractedItem)
            {
                var other = copyFrom as RemoveInteractedItem;
                Actor = other.Actor;
                AmountVariable = other.AmountVariable;
                Amount = other.Amount;
            }
        }
    }
}
