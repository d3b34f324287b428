/*
 * Implemented by listeners that add themselves to an EventObject, such as EventObjectListener.
 */
namespace ObvoLin.Events
{
    public interface IEventObjectListener
    {
        void EventTriggered();
    }
}
