using System;
using UnityEngine;

namespace ObvoLin.DialogSystem {
    /// <summary>
    /// Dialog node that equips, unequips or toggles an item in an actor's inventory. It has zero
    /// length, so it adds nothing to the conversation's timing.
    /// </summary>
    [Serializable, DialogMenuItem("Inventory/Set Item Equipped"), DialogNameItem("Set Item Equipped")]
    public class SetItemEquipped : NodeSequence
    {
        
        /// <summary>
        /// The actor will get/add/get the item.
        /// </summary>
        public DialogActor Actor;

        /// <summary>
        /// The item to give (equip) to the actor.
        /// </summary>
        public InventoryItem Item;

        /// <summary>
        /// When toggling, the checkbox is not considered
        /// </summary>
        public bool Toggle = true;

        /// <summary>
        /// If NOT toggling, then this value is used to determine the equipped state.
        /// </summary>
        public bool Equip = true;
        
        
        [System.NonSerialized]
        private ISequenceNode m_owner;

        public override string displayTitle
        {
            get
            {
                // Only Item's name shows in the title. The info line shows Equip even when Toggle
                // is on and Equip is ignored.
                return string.Format("Equip Item {0}: ", Item ? Item.name : "missing");
            }
        }

        public override string displayInfo
        {
            get
            {
                return string.Format("Equipped: {0} on {1}", Equip, Actor ? Actor.name : "Missing");
            }
        }

        public override float length
        {
            // We don't consider this to have any length, it doesn't impact the overall time the
            // sequence takes for the conversation.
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
            // With no actor, item or inventory the node finishes at once and changes nothing.
            if(!(Actor && Item) || !Actor.inventory)
            {
                isFinished = true;
                return;
            }

            // A toggle reads the current equipped state and flips it. Each run flips again, so two
            // runs restore the starting state.
            if (Toggle)
            {
                Actor.inventory.SetItemEquipped(Item, !Actor.inventory.IsItemEquipped(Item));

            }
            else
            {
                Actor.inventory.SetItemEquipped(Item, Equip);
            }
            
            isFinished = true;
        }

        public override void TriggerInstant()
        {
            // Same guard as OnStart, but with no finish flag: callers use this outside the normal
            // start path.
            if(!(Actor && Item) || !Actor.inventory) return;
            
            if (Toggle)
            {
                Actor.inventory.SetItemEquipped(Item, !Actor.inventory.IsItemEquipped(Item));

            }
            else
            {
                Actor.inventory.SetItemEquipped(Item, Equip);
            }
            
        }

        

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // Only trigger if we haven't already been triggered.
            if (!started && skipType == SkipTypeInternal.FastForward)
            {
                TriggerInstant();
            }
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if (copyFrom is SetItemEquipped)
            {
                SetItemEquipped src = copyFrom as SetItemEquipped;
                Actor = src.Actor;
                Item = src.Item;
                Toggle = src.Toggle;
                Equip = src.Equip;
            }
        }
    }
}
