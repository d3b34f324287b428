using System;
using UnityEngine;

namespace ObvoLin.DialogSystem {
    /// <summary>
    /// Dialog node that waits until an item is collected: any item when AnyItem is set, otherwise
    /// one of AcceptedItems. FailNode is passed to the controller, which decides where to go on
    /// failure.
    /// </summary>
    [Serializable, DialogMenuItem("Inventory/Wait For Item"), DialogNameItem("Wait For Item")]
    public class WaitForItem : NodeSequence
    {
        /// <summary>
        /// In the situation where the previous node is expected to have given an item, these are the IDs we want to wait for.
        /// </summary>
        public ItemDescriptor[] AcceptedItems;
        
        /// <summary>
        /// Which node to go to if something is wrong with the items, or the wait times out.
        /// </summary>
        public int FailNode = -1;
        
        /// <summary>
        /// Set true if we want to trigger when any item is collected however false means we only trigger on items in the accepted list.
        /// </summary>
        public bool AnyItem = false;
        
        [System.NonSerialized]
        private ISequenceNode m_owner;
        
        [System.NonSerialized]
        private WaitForItemsData _waitData;

        public override string displayInfo
        {
            get
            {
                string str = "";
                // AcceptedItems is read without a null check here, though OnStart allows it to be
                // null.
                for (int i = 0; i < AcceptedItems.Length; i++)
                {
                    if (AcceptedItems[i].Item != null)
                        str += AcceptedItems[i].Item.DisplayName + ", ";
                }
                return str;
            }
        }
        /// <summary>
        /// Duration of the wait is considered unknown, dynamic based on user input at run time.
        /// </summary>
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
            // If only listed items count and the list is null or empty, nothing could satisfy the
            // wait, so the node finishes at once.
            if (!AnyItem && (AcceptedItems == null || AcceptedItems.Length == 0))
            {
                isFinished = true;
                return;
            }
            _waitData = controller.WaitForItems(AcceptedItems, AnyItem, FailNode);
        }
        protected override void OnUpdate(float nodeLocalTime, float prevTime,
            ISequenceController controller)
        {
           // Also called right after an OnStart that finished early and left _waitData unset.
           if (isFinished) return;

           if(_waitData.Finished)
            {
                isFinished = true;
            }
        }

        protected override void OnSequenceSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // Skipping the sequence cancels the pending wait on the controller.
            controller.AbortWaitForInventoryEvent();
        }
        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if (copyFrom is WaitForItem)
            {
                WaitForItem src = copyFrom as WaitForItem;
                // The array reference is shared with the source.
                AcceptedItems = src.AcceptedItems;
                AnyItem = src.AnyItem;
                FailNode = src.FailNode;
            }
        }
    }
}
