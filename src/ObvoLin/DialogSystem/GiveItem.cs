/*
 * Zero-length node that adds an item to an actor's inventory and then raises a GiveItem
 * conversation event carrying EventID and the node's ID. The owner captured in OnNodeEntered
 * supplies both the conversation and the node ID, so OnNodeEntered has to run before OnStart.
 * TriggerInstant, and fast-forward skips that go through it, give the item but send no event.
 */
using System;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [Serializable, DialogMenuItem("Inventory/Give Item"), DialogNameItem("Give Item")]
    public class GiveItem : NodeSequence
    {
        public DialogActor Actor;
        public Inventory.GiveItemData ItemData;
        public int Amount = 1;
        public IntVariable AmountVariable;
        [NonSerialized]
        private ISequenceNode m_owner;
        /// <summary>
        /// Sent as the event's string data, so listeners can tell which give happened.
        /// </summary>
        public string EventID;

        /// <summary>
        /// An assigned AmountVariable overrides Amount. For example, with Amount 1 and a variable
        /// holding 3, three items are given.
        /// </summary>
        private int GetAmount() => (AmountVariable) ? AmountVariable.intValue : Amount;

        public override string displayTitle => "Give Item: ";

        public override string displayInfo => $"{((ItemData.Item) ? ItemData.Item.name : "missing")} x{((AmountVariable) ? AmountVariable.name : Amount.ToString())} to {((Actor) ? Actor.name : "Missing")}";
        public override float length => 0;
        

        protected override void OnNodeEntered(ISequenceNode owner, ISequenceController controller)
        {
            m_owner = owner;
        }

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            if (!Actor || !ItemData.Item || !Actor.inventory)
            {
                // A missing actor, item or inventory finishes the node with nothing given and no
                // event sent.
                isFinished = true;
                return;
            }
            Actor.inventory.GiveItem(ItemData, GetAmount());
            // The event is raised only after the inventory call and only on this path, so it
            // follows a completed give.
            m_owner.conversation.SendConversationEvent(new Conversation.ConversationEventData()
            {
                NodeID = m_owner.nodeID,
                EventType = Conversation.ConversationEventType.GiveItem,
                StringData = EventID
            });
            isFinished = true;
        }

        public override void TriggerInstant()
        {
            // Like OnStart, a missing actor, item or inventory gives nothing.
            if (!Actor || !ItemData.Item || !Actor.inventory)
                return;
            Actor.inventory.GiveItem(ItemData, GetAmount());
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // Only a fast-forward skip of a node that never started gives the item, which keeps it
            // from being given twice.
            if (!started && skipType == SkipTypeInternal.FastForward)
            {
                TriggerInstant();
            }
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {

            if (copyFrom is GiveItem)
            {
                var other = copyFrom as GiveItem;
                Actor = other.Actor;
                // The item data is copied so the two nodes do not share one instance.
                ItemData = other.ItemData.Copy();
                AmountVariable = other.AmountVariable;
                Amount = other.Amount;
                EventID = other.EventID;
            }
        }
    }
}
