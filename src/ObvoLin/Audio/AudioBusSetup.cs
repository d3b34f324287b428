namespace ObvoLin.Audio
{
    /// <summary>
    /// One bus of the audio settings: its FMOD path, its group, and whether pausing the game
    /// pauses it.
    /// </summary>
    [System.Serializable]
    public class AudioBusSetup
    {
        public string BusName;
        public BusType Type;
        public bool PauseOnGamePaused;
    }
}
