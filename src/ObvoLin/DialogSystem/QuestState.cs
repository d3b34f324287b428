using ObvoLin.Quests;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Checks if the selected quest is currently in the selected state
    /// </summary>
    [DialogMenuItem("Variables/QuestState")]
    [DialogNameItem("Quest State")]
    public class QuestState : Condition
    {
        /// <summary>
        /// The Quest to check
        /// </summary>
        public Quest Quest;
        
        /// <summary>
        /// Equal or Not Equal?
        /// </summary>
        public bool IsEqual = true;
        
        /// <summary>
        /// The target state to compare to
        /// </summary>
        public ObvoLin.Quests.QuestState State;
        
        /// <summary>
        /// Returns true if this condition is met, otherwise it returns false.
        /// </summary>
        /// <param name="nodeID">The NodeID of this Condition's DialogRow</param>
        /// <param name="data">The event data passed to this Conditional's Evaluate method</param>
        public override bool Evaluate(int nodeID, in ConditionEvaluationData data)
        {
            // Quest is dereferenced without a null check, so this must only run once a Quest is
            // assigned; the description shows "Unset" for that case.
            if(IsEqual)
                return Quest.questState == State;
        
            // IsEqual false inverts the test, so the condition holds for every state except State.
            return Quest.questState != State;
        }

        public override string GetConditionDescription()
        {
            // Unity's boolean conversion is false for an unassigned or destroyed Quest.
            if(!Quest)
            {
                return $"Unset";
            }
            return $"{Quest.name} is {(IsEqual? "equal" : "not equal")} to {State}";
        }

        protected override void OnCopyValues(Condition copyFrom)
        {
            // Only a QuestState source is copied; other types leave this unchanged.
            if (copyFrom is QuestState)
            {
                QuestState copy = copyFrom as QuestState;
                Quest = copy.Quest;
                IsEqual = copy.IsEqual;
                State = copy.State;

            }
        }
    }
}
