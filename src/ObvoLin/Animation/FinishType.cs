namespace ObvoLin.Animation
{
    /// <summary>
    /// When a state counts as finished: after its fixed duration, after a duration drawn between
    /// its duration and max duration on entry, or, while bound, when the binding reports that its
    /// animation completed.
    /// </summary>
    public enum FinishType
    {
        Duration = 0,
        DurationRandom,
        Animation
    }
}
