/*
 * Holds the authored tables that tie each input action and each controller to the visuals shown
 * for it, and answers which visual fits the controller in use. Init copies the per-asset default
 * map IDs into static fields, builds static dictionaries from action ID to InputDef and from
 * hardware GUID to controller ID, and records the asset for GetMapping. GetControllerMapping picks
 * a controller ID from the dev-mode force setting, player 0's last active Rewired device and the
 * keyboard layout. GetVisualDef passes that ID to the action's InputDef to choose a per-controller
 * VisualDef or the default. The static lookups need Init to have run, since their dictionaries are
 * null before then.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ObvoLin.Input
{
    [CreateAssetMenu(menuName = "ObvoLin/Input/InputButtonMapping")]
	public class InputButtonMapping : ScriptableObject
	{
        #region definitions
        public enum KeyboardLayout
        {
            QWERTY, 
            AZERTY
        }
        /// <summary>
        /// Read only by GetControllerMapping while RuntimeSettings.isDevMode is set; None and PC
        /// are not matched there and fall through to real device detection.
        /// </summary>
        public enum DebugPlatformType
        {
            None,
            PC,
            Xbox,
            Switch,
            Playstation,
        }

        #endregion

        #region instance fields
        [SerializeField]
        ControllerDefinition[]      _controllerDefinitions = new ControllerDefinition[0];
        public ControllerDefinition[] controllerDefinitions => _controllerDefinitions;
        [SerializeField]
        InputDef[] _inputDefinitions = new InputDef[0];
        public InputDef[] inputDefinitions => _inputDefinitions;

        // need to move all the controllerID stuff to being hard coded constants because there's no way to access them inside here easily
        // but we also need access to them from within a gameplay callback context
        // dev can only add new defs
        [SerializeField]
        private int _defaultQwertyMap;
        [SerializeField]
        private int _defaultAzertyMap;
        [SerializeField]
        private int _defaultJoystickMap;
        [SerializeField]
        private int _defaultXB1Map;
        [SerializeField]
        private int _defaultPS4Map;
        [SerializeField]
        private int _defaultSwitchMap;

        /// <summary>
        /// Static copies of the serialized defaults, filled by Init so that the static
        /// GetControllerMapping and GetPCMap can reach them without an instance.
        /// </summary>
        static int defaultQwertyMap;
        static int defaultAzertyMap;
        static int defaultJoystickMap;
        static int defaultXB1Map;
        static int defaultPS4Map;
        static int defaultSwitchMap;

        [NonSerialized]
        static Dictionary<int, InputDef>        _inputDefs;
        [NonSerialized]
        static Dictionary<Guid, int>            _controllerDefs;
        [NonSerialized]
        bool                                    _initialized = false;

        static InputButtonMapping               loadedLookup;
        #endregion

        /// <summary>
        /// Written by the SetForce methods and read in GetControllerMapping only in dev mode.
        /// </summary>
        public static DebugPlatformType     platformDebugType { get; protected set; }

        public static KeyboardLayout keyboardLayout
        {
            // Converts InputWrapper's enum by numeric value, so the two enums must list their
            // members in the same order.
            get => (KeyboardLayout)InputWrapper.keyboardLayout;
        }

        /// <summary>
        /// Passing false resets the type to None whatever platform was forced, so
        /// SetForceXBox(false) also cancels a forced PS or Switch.
        /// </summary>
        public static void SetForceXBox(bool f)
        {
            platformDebugType = f ? DebugPlatformType.Xbox : DebugPlatformType.None;
            // Raises the change event so subscribers such as the action icons fetch their sprites
            // again under the new mapping.
            InputWrapper.ForceControllerChanged();
        }

        public static void SetForcePS(bool f)
        {
            platformDebugType = f ? DebugPlatformType.Playstation : DebugPlatformType.None;
            InputWrapper.ForceControllerChanged();
        }

        public static void SetForceSwitch(bool f)
        {
            platformDebugType = f ? DebugPlatformType.Switch : DebugPlatformType.None;
            InputWrapper.ForceControllerChanged();
        }

        /// <summary>
        /// Returns the asset recorded by the most recent Init, or null if no Init has run.
        /// </summary>
        public static InputButtonMapping GetMapping()
        {
            return loadedLookup;
        }

        #region serilaizable defs
        /// <summary>
        /// One controller ID with a display name and the hardware GUID strings that resolve to it;
        /// Init flattens those GUIDs into _controllerDefs.
        /// </summary>
        [Serializable]
        public class ControllerDefinition
        {
            [SerializeField]
            int _controllerID;
            public int controllerID => _controllerID;
            [SerializeField]
            string _controllerName;
            public string controllerName => _controllerName;
            [SerializeField]
            GuidStringPairs[] _guidStrings = new GuidStringPairs[0];
            public GuidStringPairs[] guidStrings => _guidStrings;
        }

        [Serializable]
        public class GuidStringPairs
        {
            public string ControllerName;
            public string GuidString;
        }

        [Serializable]
        public class InputDef
        {
            [SerializeField]
            string _actionName;
            public string actionName => _actionName;
            [SerializeField]
            int _actionId;
            public int actionID => _actionId;

            [SerializeField]
            VisualDef _defaultVisuals = new VisualDef();
            public VisualDef defaultVisuals => _defaultVisuals;
            [SerializeField]
            VisualDef[] _visualDefinitions = new VisualDef[0];
            public VisualDef[]  visualDefinitions => _visualDefinitions;

            [NonSerialized]
            Dictionary<int, VisualDef>    _lookup;

            /// <summary>
            /// Dictionary.Add throws if two visual definitions share a controller ID, so each
            /// controller ID may appear once per action.
            /// </summary>
            public void Init()
            {
                _lookup = new Dictionary<int, VisualDef>();
                for (int i = 0; i < _visualDefinitions.Length; i ++)
                {
                    _lookup.Add(_visualDefinitions[i].controllerID, _visualDefinitions[i]);
                }
            }

            /// <summary>
            /// Falls back to the default visuals when the controller has no entry of its own; this
            /// needs Init first, because _lookup is null until then.
            /// </summary>
            public VisualDef    GetVisualDef(int controllerID)
            {
                VisualDef d;
                if (_lookup.TryGetValue(controllerID, out d))
                {
                    return d;
                }
                return _defaultVisuals;
            }
        }

        [Serializable]
        public class VisualDef
        {
            [SerializeField]
            int _controllerID;
            public int controllerID => _controllerID;

            [SerializeField]
            string _representation;
            public string representation => _representation;

            [SerializeField]
            string _textRepresentation;
            public string textRepresentation => _textRepresentation;

            [SerializeField]
            Sprite _staticImage;
            public Sprite staticImage => _staticImage;
        }
        #endregion

        /// <summary>
        /// Unity calls this when the asset loads or is enabled; InputWrapper.Awake also calls Init,
        /// and the _initialized flag turns the second call into a no-op.
        /// </summary>
        void OnEnable()
        {
            Init();
        }

        /// <summary>
        /// Runs once per instance; a second instance still overwrites the shared static tables and
        /// the mapping GetMapping returns when it initializes.
        /// </summary>
        public void Init()
        {
            if (_initialized)
                return;
            loadedLookup = this;
            defaultAzertyMap = _defaultAzertyMap;
            defaultJoystickMap = _defaultJoystickMap;
            defaultPS4Map = _defaultPS4Map;
            defaultSwitchMap = _defaultSwitchMap;
            defaultXB1Map = _defaultXB1Map;
            defaultQwertyMap = _defaultQwertyMap;

            _inputDefs = new Dictionary<int, InputDef>();
            // A duplicate action ID makes Add throw partway through, which leaves _initialized
            // false and the tables only partly built.
            foreach (InputDef def in _inputDefinitions)
            {
                _inputDefs.Add(def.actionID, def);
                def.Init();
            }
            _controllerDefs = new Dictionary<Guid, int>();
            for (int i = 0; i < _controllerDefinitions.Length; i ++)
            {
                for (int j = 0; j < _controllerDefinitions[i].guidStrings.Length; j ++)
                {
                    // Several GUIDs may resolve to one controller ID, but a GUID listed under two
                    // definitions throws on Add.
                    _controllerDefs.Add(new Guid(_controllerDefinitions[i].guidStrings[j].GuidString), _controllerDefinitions[i].controllerID);
                }
            }
            _initialized = true;
        }

        // unity editor use
        public bool IsControllerIDAvailable(int id)
        {
            // An ID counts as free when no controller definition uses it.
            for (int i = 0; i < _controllerDefinitions.Length; i ++)
            {
                if (_controllerDefinitions[i].controllerID == id)
                    return false;
            }
            return true;
        }

        // unity editor use
        public int  GetNextAvailableControllerID()
        {
            // Counts up from 0 to the lowest unused ID; with IDs 0, 1 and 3 taken, the result is
            // 2.
            int r = 0;
            while(!IsControllerIDAvailable(r))
            {
                r ++;
            }

            return r;
        }

        public bool IsInputIDAvailable(int id)
        {
            for (int i = 0; i < _inputDefinitions.Length; i ++)
            {
                if (_inputDefinitions[i].actionID == id)
                    return false;
            }
            return true;
        }

        public int  GetNextAvailableInputID()
        {
            // Same search over action IDs; with no definitions the result is 0.
            int r = 0;
            while(!IsInputIDAvailable(r))
            {
                r ++;
            }
            return r;
        }

        public string GetControllerName(int id)
        {
            for (int i = 0; i < _controllerDefinitions.Length; i ++)
            {
                if (_controllerDefinitions[i].controllerID == id)
                    return _controllerDefinitions[i].controllerName;
            }
            // The string "missing" is returned, not null, when no definition has the ID.
            return "missing";
        }

        public static string GetSpriteTagForAction(int inputID)
        {
            return GetVisualDef(inputID)?.representation;
        }

        public static Sprite GetSpriteForAction(int inputID)
        {
            return GetVisualDef(inputID)?.staticImage;
        }

        public static string GetTextRepresentationForAction(int inputID)
        {
            return GetVisualDef(inputID)?.textRepresentation;
        }

        /// <summary>
        /// Logs and returns null for an unknown action, so the Sprite, tag and text helpers above
        /// then return null too.
        /// </summary>
        public static VisualDef GetVisualDef(int inputID)
        {
            InputDef def;
            if (_inputDefs.TryGetValue(inputID, out def))
            {
                // Resolves the current controller on each call, so the result follows device
                // changes without any cache.
                return def.GetVisualDef(GetControllerMapping());
            }
            else
            {
                Debug.LogError(string.Format("No input with ID {0} is defined", inputID));
                return null;
            }
        }

        public static int GetControllerMapping()
        {
            // In dev mode a forced console platform overrides device detection and returns that
            // platform's default map.
            if (RuntimeSettings.isDevMode)
            {
                if (platformDebugType == DebugPlatformType.Playstation)
                    return defaultPS4Map;
                if (platformDebugType == DebugPlatformType.Switch)
                    return defaultSwitchMap;
                if (platformDebugType == DebugPlatformType.Xbox)
                    return defaultXB1Map;
            }
            
            // Only player 0 is queried, and its last active controller decides the map.
            Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
            Rewired.Controller controller = player.controllers.GetLastActiveController();
            if (controller != null)
            {
                if (controller.type == Rewired.ControllerType.Keyboard)
                {
                    // A keyboard maps by layout: QWERTY gives defaultQwertyMap and AZERTY gives
                    // defaultAzertyMap.
                    return GetPCMap(keyboardLayout);
                }
                else if (controller.type == Rewired.ControllerType.Joystick)
                {
                    Rewired.Joystick joystick = controller as Rewired.Joystick;
                    int result;
                    // A joystick whose hardware GUID appears in the definitions gets that
                    // definition's controller ID; any other joystick gets defaultJoystickMap.
                    if (_controllerDefs.TryGetValue(joystick.hardwareTypeGuid, out result))
                        return result;
                    return defaultJoystickMap;
                }
                // Other controller types, such as a mouse, use the keyboard map for the current
                // layout.
                return GetPCMap(keyboardLayout);

            }
            // if we have managed to get to this point an no controller is defined, it has to be the keyboard.
            return GetPCMap(keyboardLayout);
        }

        public static int   GetPCMap(KeyboardLayout l)
        {
            // Any layout other than QWERTY resolves to the AZERTY default.
            return l == KeyboardLayout.QWERTY ? defaultQwertyMap : defaultAzertyMap;
        }
    }
}
