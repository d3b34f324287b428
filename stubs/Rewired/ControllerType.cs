// Stand-in for Rewired's ControllerType: the kinds of controller that src tells apart.
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Joystick = 2
    }
}
