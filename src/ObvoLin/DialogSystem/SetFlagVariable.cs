/*
 * Adds or removes a set of flags on a flag variable as an instant step of a dialog sequence.
 * Playing the step, scrubbing past it and fast-forward skipping before it starts all apply the
 * same add-or-remove change. It reports zero length, so it never lengthens the conversation's
 * timing. With no variable assigned, the change is skipped on every path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.DialogSystem {
    [Serializable, DialogMenuItem("Variables/Set Flag"), DialogNameItem("Set Flag")]
    public class SetFlagVariable : NodeSequence
    {

        /// <summary>
        /// The Flag Variable to set.
        /// </summary>
        public FlagReference Flag;

        /// <summary>
        /// True to add the given flags to the Flag, or false to remove the given flags.
        /// </summary>
        public bool Add = true;
        
        public override string displayInfo
        {
            get
            {

                // Without a variable, the else branch can only print unset, because its own check
                // repeats this one.
                if (Flag.Variable)
                {
                    // Each name is followed by a comma and a space, so a trailing separator
                    // remains. For example, names A and B give "Add flag(s) A, B, ".
                    List<string> names = Flag.Variable.GetFlagNames(Flag.FlagValue);
                    string str = "";
                    for (int i = 0; i < names.Count; i++)
                    {
                        str += names[i] + ", ";
                    }

                    if(Add) return string.Format("Add flag(s) {0}", str);
                    else return string.Format("Remove flag(s) {0}", str);
                }
                else return string.Format("{0}", Flag.Variable ? Flag.Variable.name : "unset");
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

        }
        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {
            if (Flag.Variable)
            {
                if (Add) Flag.Variable.AddFlags(Flag.FlagValue);
                else Flag.Variable.RemoveFlags(Flag.FlagValue);
            }
            // This is set even when no variable is assigned, so the sequence never waits on this
            // step.
            isFinished = true;

        }


        public override void TriggerInstant()
        {
            if (Flag.Variable)
            {
                if (Add) Flag.Variable.AddFlags(Flag.FlagValue);
                else Flag.Variable.RemoveFlags(Flag.FlagValue);
            }
        }

        protected override void OnNodeScrubbedPast(ISequenceNode owner, ISequenceController controller)
        {
            // The change is applied without checking started, so a step that already ran applies
            // it again when scrubbed past.
            TriggerInstant();
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {
            // Only trigger if we haven't already been triggered.
            if (!started && skipType == SkipTypeInternal.FastForward)
            {
                // Only a fast-forward skip before the step has started applies the change. Other
                // skip types leave the variable untouched.
                TriggerInstant();
                isFinished = true;
            }
        }

        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if (copyFrom is SetFlagVariable)
            {
                SetFlagVariable src = copyFrom as SetFlagVariable;
                Flag = src.Flag;
                Add = src.Add;
            }
        }
    }
}
