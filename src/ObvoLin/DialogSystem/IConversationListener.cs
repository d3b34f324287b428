namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Receives the events of a conversation it was added to with Conversation.AddListener.
    /// </summary>
    public interface IConversationListener
    {
        void OnConversationEvent(Conversation conversation, Conversation.ConversationEventData eventData);
        void OnNodeEntered(int nodeID);
        void OnNodeFinished(int nodeID);
        void OnBranchFinished(string branchName);
        void OnDisplayChoicesEvent(int nodeID, ChoiceDisplayData d);
    }
}
