// Stand-in for Rewired's ReInput: the players, controllers and actions of the input manager, and controller connect events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// The host defines the input manager with the stand-in's own methods: <see cref="SetActions"/> (action
    /// names; an action's id is its index), <see cref="ConnectJoystick"/> and <see cref="DisconnectJoystick"/>.
    /// Players are made on first request; player 0 owns the keyboard. A connected joystick goes to the first
    /// playing player (by id) that has none.
    /// </summary>
    public static partial class ReInput
    {
        private static readonly List<Player> s_players = new List<Player>();
        private static readonly List<InputAction> s_actions = new List<InputAction>();
        private static readonly List<Controller> s_controllers = new List<Controller>();
        private static readonly Controller s_keyboard;
        private static int s_nextJoystickId;

        private static readonly PlayerHelper s_playerHelper = new PlayerHelper();
        private static readonly ControllerHelper s_controllerHelper = new ControllerHelper();
        private static readonly MappingHelper s_mappingHelper = new MappingHelper();

        public static PlayerHelper players => s_playerHelper;
        public static ControllerHelper controllers => s_controllerHelper;
        public static MappingHelper mapping => s_mappingHelper;

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        static ReInput()
        {
            s_keyboard = new Controller(ControllerType.Keyboard, 0);
            s_controllers.Add(s_keyboard);
            Host.AddFrameCallback(SyncPlayers);
            Host.AddResetCallback(Restart);
        }

        /// <summary>Players, joysticks and event handlers go, as when the program starts again.</summary>
        private static void Restart()
        {
            s_players.Clear();
            s_controllers.RemoveAll(c => c != s_keyboard);
            ControllerConnectedEvent = null;
            ControllerDisconnectedEvent = null;
        }

        /// <summary>
        /// Host side (the stand-in's own): the input manager's actions; action i has id i.
        /// </summary>
        public static void SetActions(params string[] names)
        {
            s_actions.Clear();
            for (int i = 0; i < names.Length; i++)
                s_actions.Add(new InputAction(i, names[i]));
        }

        /// <summary>
        /// Host side (the stand-in's own): plugs in a joystick, assigns it, then raises ControllerConnectedEvent.
        /// </summary>
        public static Joystick ConnectJoystick(Guid hardwareTypeGuid, bool supportsVibration)
        {
            Joystick joystick = new Joystick(s_nextJoystickId++, hardwareTypeGuid, supportsVibration);
            s_controllers.Add(joystick);
            AssignJoystick(joystick);
            if (ControllerConnectedEvent != null)
                ControllerConnectedEvent(new ControllerStatusChangedEventArgs());
            return joystick;
        }

        /// <summary>
        /// Host side (the stand-in's own): unplugs a joystick, removes it from its player, then raises
        /// ControllerDisconnectedEvent.
        /// </summary>
        public static void DisconnectJoystick(Joystick joystick)
        {
            if (!s_controllers.Remove(joystick))
                return;
            for (int i = 0; i < s_players.Count; i++)
                s_players[i].controllers.RemoveJoystick(joystick);
            if (ControllerDisconnectedEvent != null)
                ControllerDisconnectedEvent(new ControllerStatusChangedEventArgs());
        }

        internal static Player GetOrCreatePlayer(int playerId)
        {
            if (playerId < 0)
                return null;
            for (int i = 0; i < s_players.Count; i++)
            {
                if (s_players[i].id == playerId)
                    return s_players[i];
            }
            Player player = new Player(playerId);
            player.controllers.hasKeyboard = playerId == 0;
            s_players.Add(player);
            s_players.Sort((a, b) => a.id.CompareTo(b.id));
            return player;
        }

        internal static Controller keyboard => s_keyboard;

        internal static IList<Controller> allControllers => s_controllers;

        internal static InputAction FindAction(string name)
        {
            for (int i = 0; i < s_actions.Count; i++)
            {
                if (s_actions[i].name == name)
                    return s_actions[i];
            }
            return null;
        }

        internal static void AssignJoystick(Joystick joystick)
        {
            GetOrCreatePlayer(0);
            for (int i = 0; i < s_players.Count; i++)
            {
                if (s_players[i].controllers.IsAssigned(joystick))
                    return;
            }
            for (int i = 0; i < s_players.Count; i++)
            {
                if (s_players[i].isPlaying && s_players[i].controllers.joystickCount == 0)
                {
                    s_players[i].controllers.AddJoystick(joystick);
                    return;
                }
            }
        }

        private static void SyncPlayers(float deltaTime)
        {
            for (int i = 0; i < s_players.Count; i++)
                s_players[i].Sync();
        }
    }
}
