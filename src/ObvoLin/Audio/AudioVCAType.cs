namespace ObvoLin.Audio
{
    /// <summary>
    /// Which volume control a VCA setup stands for; AudioManagerInternal sets volumes by it.
    /// </summary>
    public enum AudioVCAType
    {
        Master,
        Music,
        Ambience,
        Sfx,
        Dialog
    }
}
