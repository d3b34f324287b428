namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Told by the ResponseMenu when the player picked a choice (after the conversation has been told) and
    /// when a dialog line was skipped.
    /// </summary>
    public interface IResponseMenuListener
    {
        void ResponseSelected(DialogChoice choice);
        void DialogSkipped(SkipType type);
    }
}
