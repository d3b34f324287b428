namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// How the current choices are shown: pointed at or in the menu, from which choice preset, and
    /// at which position when the preset overrides it.
    /// </summary>
    public struct ChoiceDisplayData
    {
        public bool IsToPoint;
        public int ChoicePreset;
        public SubtitlePositionReference PositionOverride;
    }
}
