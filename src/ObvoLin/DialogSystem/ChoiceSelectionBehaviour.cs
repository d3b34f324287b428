namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// How the player picks a node's choices: from the menu, or by pointing at them.
    /// </summary>
    public enum ChoiceSelectionBehaviour
    {
        Default,
        To_Point
    }
}
