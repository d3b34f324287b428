/*
 * Zero-length node that makes an actor's inventory ensure it holds an item, in an amount read from
 * an IntVariable when one is assigned and from Amount otherwise. OnStart does the work once and
 * marks the node finished even when the actor, the item or the inventory is missing.
 * TriggerInstant makes the same call without touching the finished flag. A fast-forward skip of a
 * node that never started goes through TriggerInstant, so the effect still applies.
 */
using System;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [Serializable, DialogMenuItem("Inventory/Ensure Has Item"), DialogNameItem("Ensure Has Item")]
    public class EnsureHasItem : NodeSequence
    {
        public DialogActor Actor;
        public Inventory.GiveItemData ItemData;
        public int Amount = 1;
        public IntVariable AmountVariable;
        [NonSerialized]
        private ISequenceNode m_owner;

        /// <summary>
        /// An assigned AmountVariable overrides Amount. For example, with Amount 1 and a variable
        /// holding 5, the request is for 5.
        /// </summary>
        private int GetAmount() => (AmountVariable) ? AmountVariable.intValue : Amount;

        public override string displayTitle => "Ensure Has Item: ";

        public override string displayInfo => $"{((ItemData.Item) ? ItemData.Item.name : "missing")} x{((AmountVariable) ? AmountVariable.name : Amount.ToString())} to {((Actor) ? Actor.name : "Missing")}";
        public override float length => 0;
        

        protected override void OnNodeEntered(ISequenceNode owner, ISequenceController controller)
        {
            m_owner = owner;
        }

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            // Any missing reference finishes the node with no inventory change, so the sequence
            // does not stall on it.
            if (!Actor || !ItemData.Item || !Actor.inventory)
            {
                isFinished = true;
                return;
            }
            Actor.inventory.EnsureHasItem(ItemData, GetAmount());
            isFinished = true;
        }

        public override void TriggerInstant()
        {
            if (!Actor || !ItemData.Item || !Actor.inventory)
                return;
            Actor.inventory.EnsureHasItem(ItemData, GetAmount());
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // Only a fast-forward skip of a node that never started applies the effect. Other skip
            // types, and skips after OnStart already ran, do nothing here, which keeps the item
            // from being handled twice.
            if (!started && skipType == SkipTypeInternal.FastForward)
            {
                TriggerInstant();
            }
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {

            if (copyFrom is EnsureHasItem)
            {
                var other = copyFrom as EnsureHasItem;
                Actor = other.Actor;
                // Copy() gives this node its own item data rather than a reference to the source
                // node's.
                ItemData = other.ItemData.Copy();
                AmountVariable = other.AmountVariable;
                Amount = other.Amount;
            }
        }
    }
}
