namespace ObvoLin.Easing
{
    /// <summary>
    /// The curve a blend follows from start to end.
    /// </summary>
    public enum EaseMode
    {
        Linear,
        EaseInQuad,
        EaseOutQuad,
        EaseInOutQuad,
        EaseInCubic,
        EaseOutCubic,
        EaseInOutCubic
    }
}
