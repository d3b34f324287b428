namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// What a subtitle reads from the conversation that shows it.
    /// </summary>
    public interface IConversationController
    {
        float skipPercent { get; }
        bool playerInConversation { get; }
    }
}
