/*
 * Zero-length node that holds a text mode, key, value and replacement for the interacted item's
 * metadata. OnStart finishes at once when the controller reports no interacted item; otherwise it
 * calls Do and then finishes. A fast-forward skip before start calls Do as well, and OnCopyValues
 * carries over all four settings.
 */
using System;
using ObvoLin.DialogSystem;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [Serializable, DialogMenuItem("Inventory/Set Interacted Item Metadata"), DialogNameItem("Set Interacted Item Metadata")]
    public class SetInteractedItemMetaData : NodeSequence
    {
        public VariableUtils.SetTextMode Mode;
        public string Key;
        public string Value;
        public string Replacement;
        
        [NonSerialized]
        private ISequenceNode m_owner;
        
        /// <summary>
        /// The title shows the chosen SetTextMode by its enum name.
        /// </summary>
        public override string displayTitle => $"{Mode} MetaData ";


        public override string displayInfo => $"{Key} from interacted item";
        public override float length => 0;
        

        protected override void OnNodeEntered(ISequenceNode owner, ISequenceController controller)
        {
            m_owner = owner;
        }

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            // With no interacted item, the node finishes without calling Do.
            if (controller.interactedItem == null)
            {
                isFinished = true;
                return;
            }

            Do(controller);
            isFinished = true;
        }

        private void Do(ISequenceController controller)
        {
            
        }

        public override void TriggerInstant()
        {
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // Only a fast-forward skip of a node that never started reaches Do.
            if (!started && skipType == SkipTypeInternal.FastForward)
            {
                Do(controller);
            }
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {

            if (copyFrom is SetInteractedItemMetaData)
            {
                var other = copyFrom as SetInteractedItemMetaData;
                Key = other.Key;
                Value = other.Value;
                Mode = other.Mode;
                Replacement = other.Replacement;
            }
        }
    }
}
