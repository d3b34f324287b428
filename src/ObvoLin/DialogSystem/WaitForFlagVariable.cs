using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.DialogSystem {
    /// <summary>
    /// Dialog node that blocks until a flag condition holds, checked on every update. It has zero
    /// length of its own, so the time it takes depends on the game state.
    /// </summary>
    [Serializable, DialogMenuItem("Variables/Wait For Flag Variable"), DialogNameItem("Wait For Flag Variable")]
    public class WaitForFlagVariable : NodeSequence
    {
        /// <summary>
        /// Reference to the Flag to check.
        /// </summary>
        public FlagReference Flag;

        /// <summary>
        /// Check if it has flags, doesn't have flags, has any flags or has no flags.
        /// </summary>
        public Mode CheckType;

        /// <summary>
        /// Check type of flag.
        /// </summary>
        public enum Mode
        {
            Has_Flags,
            Does_Not_Have_Flags,
            Any_Flags_Set,
            No_Flags_Set
        }

        public override string displayTitle
        {
            get
            {
                return "Wait For Flag Variable";
            }
        }
        public override string displayInfo
        {
            get
            {

                if (Flag.Variable)
                {
                    List<string> names = Flag.Variable.GetFlagNames(Flag.FlagValue);
                    string str = "";
                    for (int i = 0; i < names.Count; i++)
                    {
                        str += names[i] + ", ";
                    }
                    // The flag names appear only for Has_Flags and Does_Not_Have_Flags, because
                    // the Any and No modes ignore FlagValue.
                    if(CheckType == Mode.Has_Flags || CheckType == Mode.Does_Not_Have_Flags)
                        return string.Format("{0} - {1}: {2}", Flag.Variable ? Flag.Variable.name : "unset", CheckType, str);
                    else
                        return string.Format("{0} - {1}", Flag.Variable ? Flag.Variable.name : "unset", CheckType);
                }
                else
                    return string.Format("{0} - {1}", Flag.Variable ? Flag.Variable.name : "unset", CheckType);
            }
        }
        /// <summary>
        /// We don't have a fixed length since this is an interactive node.
        /// That also means you shouldn't put this and an alternate option in a parallel node without having a wait.
        /// </summary>
        public override float length
        {
            get
            {
                // We don't consider this to have any length, it doesn't impact the overall time the
                // sequence takes for the conversation.
                return 0;
            }
        }

        /// <summary>
        /// Override auto-finish so we always have to wait for the wait for event to be triggered; skipping just auto-triggers it.
        /// </summary>
        public override bool autoFinishOnSkip
        {
            get
            {
                // Skipping does not auto-finish this node. It finishes only when Check passes on
                // an update.
                return false;
            }
        }

        protected override void OnNodeEntered(ISequenceNode owner, ISequenceController controller)
        {

        }
        protected override void OnStart(ISequenceController controller, float nodeLocalTime)
        {

        
        }

        private bool Check()
        {
            // With no variable the wait passes at once rather than blocking for ever.
            if (Flag.Variable == null) return true;
            switch (CheckType)
            {
                case Mode.Has_Flags:
                    // HasFlags is given FlagValue, while AnyFlagSet checks the whole variable
                    // whatever FlagValue holds.
                    return Flag.Variable.HasFlags(Flag.FlagValue);
                case Mode.Does_Not_Have_Flags:
                    return !Flag.Variable.HasFlags(Flag.FlagValue);
                case Mode.Any_Flags_Set:
                    return Flag.Variable.AnyFlagSet();
                case Mode.No_Flags_Set:
                    return !Flag.Variable.AnyFlagSet();
            }
            // An enum value outside the four cases counts as satisfied.
            return true;
        }

        protected override void OnNodeScrubbedPast(ISequenceNode owner, ISequenceController controller)
        {
            //We don't trigger anything here, we want to force an update when scrubbing a wait (they're generally associated with click options.)
        }

        protected override void OnNodeSkipped(ISequenceNode owner, ISequenceController controller)
        {

        }

        protected override void OnUpdate(float nodeLocalTime, float prevTime, ISequenceController controller)
        {
            if (Check())
            {
                isFinished = true;
            }
        }
        protected override void OnCopyValues(NodeSequence copyFrom)
        {
            if (copyFrom is WaitForFlagVariable)
            {
                WaitForFlagVariable src = copyFrom as WaitForFlagVariable;
                Flag = src.Flag;
                CheckType = src.CheckType;
            }
        }
    }
}
