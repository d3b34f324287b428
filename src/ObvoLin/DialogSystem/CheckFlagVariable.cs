using System.Collections.Generic;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Checks if the selected flags are currently on the FlagVariable selected
    /// </summary>
    [DialogMenuItem("Variables/CheckFlagVariable")]
    [DialogNameItem("CheckFlagVariable")]
    public class CheckFlagVariable : Condition
    {
        /// <summary>
        /// The FlagVariable to check
        /// </summary>
        public FlagReference Flag;
        
        /// <summary>
        /// The type of comparison to use
        /// </summary>
        public ConditionUtils.FlagsComparison Mode;

        /// <summary>
        /// Returns true if this condition is met, otherwise it returns false.
        /// </summary>
        /// <param name="nodeID">The NodeID of this Condition's DialogRow</param>
        /// <param name="data">The event data passed to this Conditional's Evaluate method</param>
        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // An unset flag variable always fails the condition rather than matching.
            if (Flag.Variable == null)
                return false;
            
            return ConditionUtils.EvaluateFlags(Flag.Variable, Flag.FlagValue, Mode);
        }

        public override string GetConditionDescription()
        {
            // Unity's boolean conversion also treats a destroyed variable as unset, so the
            // description shows "Unset" there too.
            if(Flag.Variable)
            {
                List<string> names = Flag.Variable.GetFlagNames(Flag.FlagValue);
                string say = "";
                for (int i = 0; i < names.Count; i++)
                {
                    // Each selected flag name goes on its own line, with a trailing newline after
                    // the last.
                    say += $"{names[i]}\n";    
                }
                return $"{Flag.Variable.name} <color={ColorSecondary}>{Mode}:</color><color={ColorTertiary}> \n{say}";
            }
            return $"Unset";
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            if (copyFrom is CheckFlagVariable)
            {
                CheckFlagVariable copy = copyFrom as CheckFlagVariable;
                // Flag is assigned as a whole, so whether the copy shares state with the source
                // depends on FlagReference being a value or reference type.
                Flag = copy.Flag;
                Mode = copy.Mode;
            }
        }
    }
}
