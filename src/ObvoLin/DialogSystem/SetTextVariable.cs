using System;
using UnityEngine;

namespace ObvoLin.DialogSystem {
    /// <summary>
    /// Dialog node that rewrites a TextVariable through VariableUtils.SetText using the chosen
    /// Mode.
    /// </summary>
    [Serializable, DialogMenuItem("Variables/Set Text"), DialogNameItem("Set Text")]
    public class SetTextVariable : NodeSequence
    {

        /// <summary>
        /// A reference to the Text Variable field to modify (eg: set or add).
        /// </summary>
        public TextVariable Variable;

        /// <summary>
        /// The set mode.
        /// </summary>
        public VariableUtils.SetTextMode Mode;

        /// <summary>
        /// The Text value to set.
        /// </summary>
        public string Value;

        public override string displayTitle
        {
            get
            {
                return string.Format("Set Text: ");
            }
        }

        public override string displayInfo
        {
            get
            {
                // The info line leaves out Mode, so Set and any other text mode look the same in
                // the editor.
                if (!Variable) return "Unset";
                else
                    return string.Format("{0} to {1}", Variable.name,
                        Value);
            }
        }

        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            if (Variable)
            {
                // The new text comes from the current text, so modes that build on it repeat their
                // effect on every run. The last argument is always null here.
                Variable.textValue = VariableUtils.SetText(Variable.textValue, Value, Mode, null);
            }
            isFinished = true;
        }

        public override void TriggerInstant()
        {
            if (Variable)
            {
                Variable.textValue = VariableUtils.SetText(Variable.textValue, Value, Mode, null);
            }
        }

        protected override void OnNodeScrubbedPast(ISequenceNode owner, ISequenceController controller)
        {
            // A change already made in the node the branch is still in is not made again; a node
            // passed without being entered makes it, so Add counts each pass. No skip override
            // exists, unlike the int and flag nodes.
            if (!started || !(nodeController is ActiveNode node) || node.nodeLeft)
                TriggerInstant();
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if (copyFrom is SetTextVariable)
            {
                SetTextVariable src = copyFrom as SetTextVariable;
                Variable = src.Variable;
                Value = src.Value;
                Mode = src.Mode;
            }
        }
    }
}
