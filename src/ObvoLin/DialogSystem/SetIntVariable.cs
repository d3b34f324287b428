using System;
using UnityEngine;

namespace ObvoLin.DialogSystem {
    /// <summary>
    /// Dialog node that changes an IntVariable once when it starts, or at once when scrubbed past
    /// or fast-forwarded. A missing Variable makes every path a no-op, yet the node still finishes.
    /// </summary>
    [Serializable, DialogMenuItem("Variables/Set Int"), DialogNameItem("Set Int")]
    public class SetIntVariable : NodeSequence
    {

        /// <summary>
        /// A reference to the Int Variable field to modify (eg: set or add).
        /// </summary>
        public IntVariable Variable;

        /// <summary>
        /// The set mode.
        /// </summary>
        public VariableUtils.SetNumberMode Mode;

        /// <summary>
        /// The Int value to set.
        /// </summary>
        public int Value;

        public override string displayTitle
        {
            get
            {
                return "Set Int: ";
            }
        }

        public override string displayInfo
        {
            get
            {
                // Any Mode that is not Set, Add or Subtract falls through to the plain "{0} to
                // {1}" text.
                if (!Variable) return "Unset";
                else if (Mode == VariableUtils.SetNumberMode.Set)
                    return string.Format("Set {0} to {1}", Variable.name,
                        Value);
                else if (Mode == VariableUtils.SetNumberMode.Add)
                    return string.Format("Add {1} to {0}", Variable.name, Value);
                else if (Mode == VariableUtils.SetNumberMode.Subtract)
                    return string.Format("Subtract {1} from {0}", Variable.name, Value);
                else
                    return string.Format("{0} to {1}", Variable.name, Value);
            }
        }

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            if (Variable)
            {
                // The new value is worked out from the current value, so with Add, Value 5 and a
                // current 10 the result is 15. Running the node twice applies the change twice.
                Variable.intValue = VariableUtils.SetNumber(Variable.intValue, Value, Mode);
            }
            isFinished = true;
        }

        public override void TriggerInstant()
        {
            if (Variable)
            {
                Variable.intValue = VariableUtils.SetNumber(Variable.intValue, Value, Mode);
            }
        }

        protected override void OnNodeScrubbedPast(ISequenceNode owner, ISequenceController controller)
        {
            // A change already made in the node the branch is still in is not made again; a node
            // passed without being entered makes it, so Add and Subtract count each pass.
            if (!started || !(nodeController is ActiveNode node) || node.nodeLeft)
                TriggerInstant();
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
            if (copyFrom is SetIntVariable)
            {
                SetIntVariable src = copyFrom as SetIntVariable;
                Variable = src.Variable;
                Value = src.Value;
                Mode = src.Mode;
            }
        }
    }
}
