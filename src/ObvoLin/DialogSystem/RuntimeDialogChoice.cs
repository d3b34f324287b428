namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// A choice offered to the player now; HasBeenSaid tells whether its target node was ever
    /// displayed.
    /// </summary>
    public struct RuntimeDialogChoice
    {
        public DialogChoice Choice;
        public bool HasBeenSaid;
    }
}
