namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// The node that owns a sequence step, as the step sees it. ConversationNode implements it.
    /// </summary>
    public interface ISequenceNode
    {
        int nodeID { get; }
        DialogActor Actor { get; }
        bool alwaysUpdate { get; }
        Conversation conversation { get; }

        NodeSequence GetSequenceByID(int id);
        float GetSequenceStartTime(NodeSequence node);
    }
}
