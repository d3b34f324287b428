// Stand-in for Rewired's ControllerStatusChangedEventArgs: the argument of the controller connected / disconnected events.
namespace Rewired
{
    public class ControllerStatusChangedEventArgs
    {
        private readonly Controller m_controller;

        internal ControllerStatusChangedEventArgs(Controller controller)
        {
            m_controller = controller;
        }
    }
}
