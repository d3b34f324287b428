using ObvoLin.TimeManagement;
namespace ObvoLin.DialogSystem
{
    public interface ITimeManager
    {
        /// <summary>
        /// Static interface member; callers read it through the interface type, not an instance.
        /// </summary>
        public static float                     currentTime { get;}
    }
}
