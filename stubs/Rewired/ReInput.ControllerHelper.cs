// Stand-in for Rewired's ReInput.ControllerHelper: all connected controllers and joystick auto-assignment.
using System.Collections.Generic;

namespace Rewired
{
    public static partial class ReInput
    {
        public class ControllerHelper
        {
            internal ControllerHelper()
            {
            }

            /// <summary>
            /// The keyboard, then the connected joysticks in connection order.
            /// </summary>
            public IList<Controller> Controllers => new List<Controller>(allControllers).AsReadOnly();

            /// <summary>
            /// The keyboard controller (used by the host as an input source).
            /// </summary>
            public Controller Keyboard => keyboard;

            /// <summary>
            /// Gives each joystick that no player holds to the first playing player without one.
            /// </summary>
            public void AutoAssignJoysticks()
            {
                IList<Controller> all = allControllers;
                for (int i = 0; i < all.Count; i++)
                {
                    Joystick joystick = all[i] as Joystick;
                    if (joystick != null)
                        AssignJoystick(joystick);
                }
            }
        }
    }
}
