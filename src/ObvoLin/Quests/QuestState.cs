namespace ObvoLin.Quests
{
    /// <summary>
    /// A quest starts Inactive, becomes Active when given and Complete when completed.
    /// </summary>
    public enum QuestState
    {
        Inactive,
        Active,
        Complete
    }
}
