// Stand-in for Rewired's ControllerStatusChangedEventArgs: the argument of the controller connected / disconnected events.
namespace Rewired
{
    public class ControllerStatusChangedEventArgs
    {
    }
}
