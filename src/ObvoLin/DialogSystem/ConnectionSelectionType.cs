namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// How a node picks the next node among its connections (see ConversationNode.GetNext).
    /// </summary>
    public enum ConnectionSelectionType
    {
        Priority,
        Random,
        RandomNoRepeat,
        Sequence,
        SequenceLoop,
        Sequence_Displayed,
        Sequence_Ever_Displayed
    }
}
