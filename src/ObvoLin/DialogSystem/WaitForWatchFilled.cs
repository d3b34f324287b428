using System;
using UnityEngine;

namespace ObvoLin.DialogSystem {
    /// <summary>
    /// Dialog node that waits until the controller reports the watch filled with accepted items.
    /// FailNode is passed along as the failure target.
    /// </summary>
    [Serializable, DialogMenuItem("Inventory/Wait For Watch Filled"), DialogNameItem("Wait For Watch Filled")]
    public class WaitForWatchFilled : NodeSequence
    {
        /// <summary>
        /// In the situation where the previous node is expected to have given an item, these are the IDs we want to wait for.
        /// </summary>
        public ItemDescriptor[] AcceptedItems;
        
        /// <summary>
        /// Which node to go to if something is wrong with the items, or the wait times out.
        /// </summary>
        public int FailNode = -1;
        
        [System.NonSerialized]
        private ISequenceNode m_owner;
        
        [System.NonSerialized]
        private WaitForItemsData _waitData;

        public override string displayTitle
        {
            get
            {
                return string.Format("Wait For Watch Filled");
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
            // With no accepted items the node finishes at once instead of waiting.
            if ((AcceptedItems == null || AcceptedItems.Length == 0))
            {
                isFinished = true;
                return;
            }
            _waitData = controller.WaitForWatchFilled(AcceptedItems, FailNode);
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
            // Skipping the sequence cancels the pending inventory wait.
            controller.AbortWaitForInventoryEvent();
        }
        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if (copyFrom is WaitForWatchFilled)
            {
                WaitForWatchFilled src = copyFrom as WaitForWatchFilled;
                // The array reference is shared with the source.
                AcceptedItems = src.AcceptedItems;
                FailNode = src.FailNode;
            }
        }
    }
}
