namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Whether a node offers a skip, and of which kind.
    /// </summary>
    public struct DialogSkipData
    {
        public SkipType Type;
        public bool IsValid;
    }
}
