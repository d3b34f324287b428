/*
 * Links Rewired to the game's input state: it tracks which kind of device player 0 last used,
 * whether any joystick is connected and which keyboard layout is loaded. It notifies subscribers
 * when the device type or the keyboard layout changes. Awake initializes the button mapping asset
 * and a GUID table of known pad families. Start hooks Rewired's last-active-controller and
 * connection events and seeds the current type. DoControllerChanged passes each change to both the
 * OnControllerTypeChanged event and the registered IInputListener objects. The class also runs
 * timed rumble on the last active joystick, with one coroutine per request, priority per rumble
 * group and a shared list of active handles.
 */
using UnityEngine;
using Rewired;
using ObvoLin.Input;
using System;
using System.Collections.Generic;

namespace ObvoLin.Input
{
	public class InputWrapper : MonoBehaviour
    {
        #region definitions
        /// <summary>
        /// Coarse device family; OnLastControllerChanged treats joysticks missing from the GUID
        /// table as XBox.
        /// </summary>
        public enum JoystickType
        {
            None,
            Keyboard,
            XBox,
            Playstation,
            Switch
        }

        public enum KeyboardLayout
        {
            QWERTY, 
            AZERTY
        }

        public delegate void    OnControllerTypeChangedDelegate();
        #endregion

        #region static searchable
        /// <summary>
        /// Set by the first instance to wake; VibrateController starts its coroutines on it, so
        /// rumble needs a live instance.
        /// </summary>
        static InputWrapper         m_instance;
        /// <summary>
        /// Shared by all instances; a listener stays registered until RemoveListener is called.
        /// </summary>
        static List<IInputListener> listeners = new List<IInputListener>();
        /// <summary>
        /// A value of -1 means no primary controller yet; SetPrimaryController assigns it only
        /// while it is negative.
        /// </summary>
        static int                  m_primaryControllerID = -1;
        #endregion

        [SerializeField]
        InputButtonMapping          _buttonMapping;

        /// <summary>
        /// Rewired player 0, assigned in Start and null until then, so SetKeyboardMap and
        /// VibrateController need Start to have run.
        /// </summary>
        public static Player        player { get; private set; }
		
        public static IInputOptionProvider  optionProvider;

        public static bool      lastUsedKeyboard { get; private set; }

        public static bool      hasControllerConnected { get; private set; }

        static bool gamePaused { get => false; }     
        /// <summary>
        /// Vibration counts as on when no option provider is set.
        /// </summary>
        static bool vibrationOn { get => optionProvider != null ? optionProvider.vibrationOn : true; }

        public static JoystickType  lastUsedControllerType { get; private set; }
        

        public static event OnControllerTypeChangedDelegate OnControllerTypeChanged;

        static Dictionary<Guid, JoystickType>  m_controllerLookup;

        public static void       AddListener(IInputListener l)
        {
            // Removing first keeps each listener in the list once and moves a re-added listener to
            // the end, so it is notified last.
            listeners.Remove(l);
            listeners.Add(l);
        }

        public static void       RemoveListener(IInputListener l)
        {
            listeners.Remove(l);
        }

        void Awake()
        {
            // Only the first instance is recorded, but every instance still initializes the
            // mapping and rebuilds the shared GUID table.
            if (m_instance == null)
                m_instance = this;
            // Needs _buttonMapping assigned; Init returns early if the asset already ran it from
            // its own OnEnable.
            _buttonMapping.Init();
            // Initialize the controller lookup and link controller GUIDs to your own Controller ID enum values
            m_controllerLookup = new Dictionary<Guid, JoystickType>();
            // Known hardware GUIDs, grouped by family; a duplicate entry here would make Add
            // throw.
            m_controllerLookup.Add(new Guid("d74a350e-fe8b-4e9e-bbcd-efff16d34115"), JoystickType.XBox);
            m_controllerLookup.Add(new Guid("19002688-7406-4f4a-8340-8d25335406c8"), JoystickType.XBox);
            m_controllerLookup.Add(new Guid("28e8a061-b376-4f1d-b6c6-6ca4a406059c"), JoystickType.XBox);
            m_controllerLookup.Add(new Guid("04c23ab3-2b99-4404-a5c4-f0df7e62938f"), JoystickType.XBox);
            m_controllerLookup.Add(new Guid("c3ad3cad-c7cf-4ca8-8c2e-e3df8d9960bb"), JoystickType.Playstation);
            m_controllerLookup.Add(new Guid("c309ca09-51d6-4458-aca5-f506f5a8c1e2"), JoystickType.Playstation);
            m_controllerLookup.Add(new Guid("71dfe6c8-9e81-428f-a58e-c7e664b7fbed"), JoystickType.Playstation);
            m_controllerLookup.Add(new Guid("cd9718bf-a87a-44bc-8716-60a0def28a9f"), JoystickType.Playstation);
            
        }

        void Start()
        {
            // Get a reference to the Player. Make sure Player Id is correct.
            player = ReInput.players.GetPlayer(0);
            // Listen for changes of the last active controller.
            player.controllers.AddLastActiveControllerChangedDelegate(OnLastControllerChanged);
            // Connect and disconnect only recount joysticks and do not raise the change event.
            ReInput.ControllerConnectedEvent += ControllerConnected;
            ReInput.ControllerDisconnectedEvent += ControllerDisconnected;

            // default the controller type to primary based on what is first connected
            lastUsedControllerType = JoystickType.None;
            // Seeds the state from the first connected joystick, or from the keyboard when none is
            // connected, so the type is set before any input arrives.
            hasControllerConnected = player.controllers.joystickCount > 0;
            if (hasControllerConnected)
            {
                // Runs the same classification as a real device switch and raises the change
                // event.
                OnLastControllerChanged(player, player.controllers.Joysticks[0]);
            }
            else
                lastUsedControllerType = JoystickType.Keyboard;
        }

        public static KeyboardLayout    keyboardLayout { get; private set; }

        /// <summary>
        /// Returns early when the layout is unchanged; otherwise it loads the keyboard map in
        /// category "Default" with layout "Default" for QWERTY or "AZERTY" for AZERTY, enables only
        /// those maps and notifies subscribers.
        /// </summary>
        public static void  SetKeyboardMap(KeyboardLayout l)
        {
            if (keyboardLayout == l)
                return;
            string mapName = l == KeyboardLayout.QWERTY ? "Default" : "AZERTY"; 
            player.controllers.maps.LoadMap<KeyboardMap>(0, "Default", mapName);
            // Disabling all keyboard maps first leaves only the chosen layout enabled, so QWERTY
            // and AZERTY bindings are not both active.
            player.controllers.maps.SetAllMapsEnabled(false, ControllerType.Keyboard);
            player.controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, "Default", mapName);
            // Set before notifying, so handlers that read keyboardLayout see the new value.
            keyboardLayout = l;
            DoControllerChanged();
        }

        void    ControllerConnected(ControllerStatusChangedEventArgs a)
        {
            // Recounted from Rewired on each event instead of being incremented or decremented.
            hasControllerConnected = player.controllers.joystickCount > 0;
            CheckForPrimaryController();
        }

        void    ControllerDisconnected(ControllerStatusChangedEventArgs a)
        {
            hasControllerConnected = player.controllers.joystickCount > 0;
            CheckForPrimaryController();
        }

        #region Primary Controller
        public static int       primaryControllerID => m_primaryControllerID;
        /// <summary>
        /// Takes the first joystick source of the given action event as primary and skips other
        /// sources; once set, the value stays fixed.
        /// </summary>
        public static void      SetPrimaryController(InputActionEventData d)
        {
            if (m_primaryControllerID >= 0)
                return;
            IList<InputActionSourceData> src = d.GetCurrentInputSources();
            for (int i = 0; i < src.Count; i ++)
            {
                if (src[i].controllerType == ControllerType.Joystick)
                {
                    m_primaryControllerID = src[i].controller.identifier.controllerId;
                    return;
                }
            }
        }

        static void     SetEnabledController(int id)
        {
            for (int i = 0; i < ReInput.controllers.Controllers.Count; i ++)
            {
                ReInput.controllers.Controllers[i].enabled = ReInput.controllers.Controllers[i].identifier.controllerId == id ? true : false;
            }
        }

        static void     CheckForPrimaryController()
        {
        }
        #endregion

        void    LateUpdate()
        {
        }

        public static bool      isConnectedControllerValid()
        {
            return hasControllerConnected;
        }

        /// <summary>
        /// Called whenever the most recently active Controller changes, including other Controllers like Mice and Keyboards.
        /// </summary>
        /// <param name="player"></param>
        /// <param name="controller"></param>
        void OnLastControllerChanged(Player player, Controller controller)
        {
            // A null controller is ignored, so the last known type is kept.
            if (controller == null) return;
            lastUsedKeyboard = controller.type == ControllerType.Keyboard;
            JoystickType joystickType;
            if (controller is Joystick)
            {
                Joystick joy = controller as Joystick;
                // Unknown joystick hardware falls back to XBox.
                if (!m_controllerLookup.TryGetValue(joy.hardwareTypeGuid, out joystickType))
                    joystickType = JoystickType.XBox;
            }
            else
                joystickType = JoystickType.Keyboard;
            // Any non-joystick device counts as Keyboard here, so a mouse sets the type to
            // Keyboard while leaving lastUsedKeyboard false.
            lastUsedControllerType = joystickType;
            // Notifies on every device switch, even one between two devices of the same type.
            DoControllerChanged();
        }

   

        /// <summary>
        /// The event fires before the IInputListener list; ForceControllerChanged raises only the
        /// event.
        /// </summary>
        static void DoControllerChanged()
        {
            if (OnControllerTypeChanged != null)
                OnControllerTypeChanged();
            for (int i = 0; i < listeners.Count; i ++)
            {
                listeners[i].OnControllerTypeChanged();
            }
        }


#region Debug
        public static void DebugCameraEnabled(bool e)
        {
            Player p = ReInput.players.GetPlayer(1);
            p.isPlaying = e;
            ReInput.controllers.AutoAssignJoysticks();
        }
#endregion
#region virbration

        /// <summary>
        /// Handle for one rumble request; the coroutine checks isValid and ShouldPlay each frame,
        /// so clearing ShouldPlay from outside ends the rumble on the next frame.
        /// </summary>
        public class ControllerVibrationReference
        {
            public Controller   controller;
            public Joystick     joystick;
            public RumbleData   data;
            public bool         ShouldPlay;
            bool m_switchVib;
            public bool         switchVib
            {
                get => m_switchVib;
            }
            bool                paused = false;

            /// <summary>
            /// Valid only while a joystick is attached, so handles created for devices that cannot
            /// vibrate stay invalid.
            /// </summary>
            public bool isValid()
            {
                return joystick != null;
            }
                    
            public void    SetVibration(RumbleData d)
            {
                data = d;
                m_switchVib = false;
                StartVibration();
            }
            public void    SetVibration(float l, float r)
            {
                if (m_switchVib)
                    return;
                if (joystick != null)
                {
                    // Does nothing when no joystick is attached.
                    joystick.SetVibration(l, r);
                }
            }



            public void    StartVibration()
            {

            }

            public void     PauseVibration(bool p)
            {
                if (!m_switchVib)
                    return;
                if (p == paused)
                    return;
                paused = p;
            }

            public void    StopVibration()
            {
                // Clearing ShouldPlay also lets a running coroutine exit at its next check.
                ShouldPlay = false;
                if (m_switchVib)
                {
                    
                }
                else if (joystick != null)
                {
                    joystick.StopVibration();
                }
            }
        }

        /// <summary>
        /// Active rumble handles; ShouldPlay scans this list for priority, and
        /// StopVibrateController empties it.
        /// </summary>
        static List<ControllerVibrationReference>   vibrationReference = new List<ControllerVibrationReference>();

        /// <summary>
        /// After the list is cleared, running coroutines see ShouldPlay false and exit, and their
        /// Remove calls find nothing.
        /// </summary>
        public static void  StopVibrateController()
        {
            for (int i = 0; i < vibrationReference.Count; i++)
            {
                vibrationReference[i].StopVibration();
            }
            vibrationReference.Clear();
        }

        public static ControllerVibrationReference VibrateController(RumbleData data)
        {
            // Uses the asset's own Time as the duration.
            return VibrateController(data, data.Time);
        }

        /// <summary>
        /// A request loses only to an active one in the same RumbleGroup with strictly higher
        /// Priority. Example: with group 1 at priority 5 playing, a new group 1 request at priority
        /// 3 is refused, one at priority 5 plays alongside it, and any other group is unaffected.
        /// </summary>
        static bool ShouldPlay(RumbleData d)
        {
            for (int i = 0; i < vibrationReference.Count; i ++)
            {
                if (d.RumbleGroup != vibrationReference[i].data.RumbleGroup)
                    continue;
                if (d.Priority < vibrationReference[i].data.Priority)
                    return false;
            }
            return true;
        }

         public static ControllerVibrationReference VibrateController(RumbleData data, float time)
         {
            // Returns null when vibration is off, when the request is outranked or when player 0
            // has no last active controller.
            if (!vibrationOn)
                return null;
            if (!ShouldPlay(data))
                return null;
            Controller c = player.controllers.GetLastActiveController();
            if (c == null)
                return null;
            ControllerVibrationReference cref = new ControllerVibrationReference();
            cref.controller = c;
            cref.ShouldPlay = false;
            // A non-joystick device or one without vibration support still gets a handle, but with
            // no joystick, ShouldPlay false, no list entry and no coroutine.
            if (c.type == ControllerType.Joystick)
            {
                Joystick j = c as Joystick;
                if (j.supportsVibration)
                {
                    cref.joystick = j;
                    cref.ShouldPlay = true;
                    cref.SetVibration(data);
                    vibrationReference.Add(cref);
                    // The coroutine runs on m_instance, so vibration requires an InputWrapper to
                    // have woken.
                    m_instance.StartCoroutine(m_instance.VibrateController(cref, data, time));
                }
            }
            return cref;
        }

        /// <summary>
        /// Plays the curve for time seconds, then stops the motors and removes the handle from the
        /// active list.
        /// </summary>
        System.Collections.IEnumerator  VibrateController(ControllerVibrationReference cref, RumbleData data, float time)
        {
            float t = 0;
            if (cref.switchVib && !cref.data.IsLooped)
            {
                vibrationReference.Remove(cref);
                yield break;
            }
            
            while ( t < time)
            {
                // Stops and unregisters once the handle no longer has a joystick.
                if (!cref.isValid())
                {
                    cref.StopVibration();
                    vibrationReference.Remove(cref);
                    yield break;
                }
                if (cref.data.Pausable && gamePaused)
                {
                    if (cref.switchVib)
                    {
                        cref.PauseVibration(true);
                    }
                    else
                        cref.SetVibration(0, 0);
                }
                else
                {
                    if (cref.switchVib)
                    {
                        cref.PauseVibration(false);
                    }
                    else
                    {
                        float l, r;
                        // Samples the curve at elapsed time divided by the asset's duration,
                        // scaled per motor.
                        cref.data.GetIntensity(t, out l, out r);
                        cref.SetVibration(l, r);
                    }
                }
                // Waits until the end of the frame and then checks ShouldPlay, so StopVibration
                // called elsewhere ends the loop within one frame.
                yield return new WaitForEndOfFrame();
                if (!cref.ShouldPlay)
                {
                    cref.StopVibration();
                    vibrationReference.Remove(cref);
                    yield break;
                }
                // Pausable rumble advances on scaled time and so slows or stops with
                // Time.timeScale, while other rumble uses unscaled time.
                t += cref.data.Pausable ? Time.deltaTime : Time.unscaledDeltaTime;
                
            }
            cref.StopVibration();
            vibrationReference.Remove(cref);
        }
#endregion

        /// <summary>
        /// Raises only the event and not the IInputListener list; InputButtonMapping's force
        /// setters call it to refresh icons.
        /// </summary>
        public static void    ForceControllerChanged()
        {
            if (OnControllerTypeChanged != null)
                OnControllerTypeChanged();
        }

        public static int     ActionNameToID(string actionName)
        {
            // Resolves the name through Rewired's mapping and returns that action's id.
            return ReInput.mapping.GetAction(actionName).id;
        }

	}
}
