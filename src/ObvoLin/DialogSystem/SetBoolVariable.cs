/*
 * Sets a bool variable asset to a fixed value as a zero-length step. The value is set when the
 * step starts, when the node is scrubbed past, and when a fast-forward skip lands before the step
 * started. With no variable set, nothing changes, but the step still finishes.
 */
using System;
using ObvoLin.Lipsync;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [Serializable]
    [DialogMenuItem("Variables/Set bool")]
    [DialogNameItem("Set Bool")]
    public class SetBoolVariable : NodeSequence
    {
        public BoolVariable Variable;
        public bool IsTrue = false;

        public override string displayTitle => "Set Bool: ";

        public override string displayInfo
        {
            get
            {
                if (!Variable) return "Unset";
                return $"{Variable.name} to {IsTrue}";
            }
        }

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            if (Variable)
            {
                Variable.boolValue = IsTrue;
            }
            // Finishes even when no variable is set, so the node is not held up.
            isFinished = true;
        }

        public override void TriggerInstant()
        {
            if (Variable)
            {
                Variable.boolValue = IsTrue;
            }
        }

        /// <summary>
        /// The base calls this only when triggerOnScrubbed is set, so scrubbing past the node still
        /// applies the value.
        /// </summary>
        protected override void OnNodeScrubbedPast(ISequenceNode owner, ISequenceController controller)
        {
            TriggerInstant();
        }


        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // Applies the value only if OnStart has not already set it on this entry.
            if (!started && skipType == ObvoLin.Skipping.SkipTypeInternal.FastForward)
            {
                TriggerInstant();
            }
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if(copyFrom is SetBoolVariable)
            {
                var other = copyFrom as SetBoolVariable;
                Variable = other.Variable;
                IsTrue = other.IsTrue;
            }
        }
    }
}
