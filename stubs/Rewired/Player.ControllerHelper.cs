// Stand-in for Rewired's Player.ControllerHelper: the controllers assigned to a player, its last active controller and its maps.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public partial class Player
    {
        public partial class ControllerHelper
        {
            private readonly Player m_player;
            private readonly List<Joystick> m_joysticks = new List<Joystick>();
            private readonly MapHelper m_maps = new MapHelper();
            private Action<Player, Controller> m_lastActiveChanged;
            private Controller m_lastActive;

            /// <summary>
            /// Unlike Rewired, where hasKeyboard is a public property the game can set to assign
            /// the keyboard, here it is an internal field that ReInput sets to true only for player
            /// 0 when it creates the player.
            /// </summary>
            internal bool hasKeyboard;

            public int joystickCount => m_joysticks.Count;
            public IList<Joystick> Joysticks => m_joysticks.AsReadOnly();
            public MapHelper maps => m_maps;

            internal ControllerHelper(Player player)
            {
                m_player = player;
            }

            /// <summary>
            /// The controller that last gave this player input; null until one has.
            /// </summary>
            public Controller GetLastActiveController()
            {
                m_player.Sync();
                return m_lastActive;
            }

            public void AddLastActiveControllerChangedDelegate(Action<Player, Controller> callback)
            {
                m_lastActiveChanged += callback;
            }

            internal bool IsAssigned(Controller controller)
            {
                if (controller.type == ControllerType.Keyboard)
                    return hasKeyboard;
                return m_joysticks.Contains(controller as Joystick);
            }

            internal void AddJoystick(Joystick joystick)
            {
                m_joysticks.Add(joystick);
            }

            internal void RemoveJoystick(Joystick joystick)
            {
                m_joysticks.Remove(joystick);
                if (m_lastActive == joystick)
                    m_lastActive = null;
            }

            internal void SetLastActive(Controller controller)
            {
                if (controller == m_lastActive)
                    return;
                m_lastActive = controller;
                if (m_lastActiveChanged != null)
                    m_lastActiveChanged(m_player, controller);
            }
        }
    }
}
