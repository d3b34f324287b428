namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Outcome of a start request. FinishedDuration is how long a conversation started past its
    /// end had run when it finished.
    /// </summary>
    public struct ConversationStartData
    {
        public ConversationStartResult Result;
        public bool Joined;
        public float FinishedDuration;
    }
}
