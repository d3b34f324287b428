/*
 * Pauses a dialog sequence until the inventory is opened in the chosen mode. On start it asks the
 * controller to begin the wait and keeps the returned wait data. Each update then finishes the
 * step once that data reports Finished, and skipping the sequence aborts the controller's
 * inventory wait. Its length is zero because the wait depends on the player.
 */
using System;
using UnityEngine;

namespace ObvoLin.DialogSystem {
    [Serializable, DialogMenuItem("Inventory/Wait For Inventory Opened"), DialogNameItem("Wait For Inventory Opened")]
    public class WaitForInventoryOpened : NodeSequence
    {
        
        /// <summary>
        /// What opening modes are we waiting for before finishing the node?
        /// </summary>
        public InventoryMode Mode;
        
        [System.NonSerialized]
        private ISequenceNode m_owner;
        
        [System.NonSerialized]
        private InventoryOpenData _waitData;

        public override string displayTitle
        {
            get
            {
                return string.Format("Wait For Inventory Opened");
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
            _waitData = controller.WaitForInventoryOpened(Mode);
        }
        protected override void OnUpdate(float nodeLocalTime, float prevTime,
            ISequenceController controller)
        {
           // This relies on OnStart having stored the wait data before the first update.
           if(_waitData.Finished)
            {
                isFinished = true;
            }
        }

        protected override void OnSequenceSkipped(ISequenceNode owner, ISequenceController controller)
        {
            controller.AbortWaitForInventoryEvent();
        }
        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if (copyFrom is WaitForInventoryOpened)
            {
                WaitForInventoryOpened src = copyFrom as WaitForInventoryOpened;
                // Only Mode is copied, because the owner and the wait data are runtime state that
                // is set on each run.
                Mode = src.Mode;
            }
        }
    }
}
