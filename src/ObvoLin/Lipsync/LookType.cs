namespace ObvoLin.Lipsync
{
    /// <summary>
    /// Which look slot of an actor an eye-dart key drives, in the order of the slots that
    /// LipsyncActorData keeps and saves.
    /// </summary>
    public enum LookType
    {
        Primary = 0,
        Secondary,
        Dart
    }
}
