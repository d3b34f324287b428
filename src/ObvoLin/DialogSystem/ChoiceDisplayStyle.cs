namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// When a node adds or removes choices: at its end, the given time after its dialog ends, or
    /// the given time after it starts.
    /// </summary>
    public enum ChoiceDisplayStyle
    {
        Node_End,
        After_Dialog,
        Node_Start
    }
}
