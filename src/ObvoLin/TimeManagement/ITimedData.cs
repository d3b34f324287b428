namespace ObvoLin.TimeManagement
{
    /// <summary>
    /// An entry of a TimedData list, valid from one game time to another.
    /// </summary>
    public interface ITimedData
    {
        GameTime from { get; }
        GameTime to { get; }
    }
}
