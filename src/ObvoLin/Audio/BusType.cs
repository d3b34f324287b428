namespace ObvoLin.Audio
{
    /// <summary>
    /// Groups buses for pausing and stopping: GameLoop buses pause with the game loop and stop
    /// with its audio, GameLoop_Timedependant buses pause with game time, GameLoop_Loading buses
    /// stop only when a level loads. Default buses are left to the game pause alone.
    /// </summary>
    public enum BusType
    {
        Default,
        GameLoop,
        GameLoop_Timedependant,
        GameLoop_Loading
    }
}
