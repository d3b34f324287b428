namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// The scene side of a running conversation: whether an actor's lines are shown and heard, and
    /// how its audio is played.
    /// </summary>
    public interface IConversationBinding
    {
        bool ShouldDisplaySubtitle(DialogActor a);
        DialogAudioOverrideData GetAudioOverrideData(DialogActor a);
    }
}
