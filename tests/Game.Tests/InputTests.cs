/*
 * Builds an InputWrapper on an inactive GameObject and gives it a button mapping assembled through
 * private fields. The tests then drive it by connecting joysticks and pressing action 0 between
 * host steps. The first test follows the last-used controller from an Xbox pad to an unknown pad
 * to the keyboard, checking the listener notifications and the glyph picked from the matching map.
 * The second checks that a vibration handle stops once its requested duration has passed. Both
 * tests release the button and disconnect their joysticks at the end, because this input state is
 * reached through static members.
 */
using System;
using ObvoLin.Input;
using Rewired;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class InputTests : HostTest
    {
        /// <summary>
        /// Counts OnControllerTypeChanged notifications, so the test can check how many controller
        /// changes were reported.
        /// </summary>
        class Listener : IInputListener
        {
            public int calls;
            public void OnControllerTypeChanged() => calls++;
        }

        /// <summary>
        /// This GUID is listed in the mapping's only controller definition, so a joystick connected
        /// with it resolves to controller ID 1, the Xbox map.
        /// </summary>
        static readonly Guid XboxPad = new Guid("d74a350e-fe8b-4e9e-bbcd-efff16d34115");

        /// <summary>
        /// Action 0 shows "kb" on the QWERTY map (0), "az" on the AZERTY map (3), "xb" on the Xbox map
        /// (1), which the Xbox pad's GUID selects, and "pad" on the map of other pads (2).
        /// </summary>
        static InputButtonMapping CreateMapping()
        {
            var mapping = ScriptableObject.CreateInstance<InputButtonMapping>();
            Host.SetField(mapping, "_defaultXB1Map", 1);
            Host.SetField(mapping, "_defaultJoystickMap", 2);
            Host.SetField(mapping, "_defaultAzertyMap", 3);
            var pad = new InputButtonMapping.ControllerDefinition();
            Host.SetField(pad, "_controllerID", 1);
            Host.SetField(pad, "_guidStrings", new[] { new InputButtonMapping.GuidStringPairs { GuidString = XboxPad.ToString() } });
            Host.SetField(mapping, "_controllerDefinitions", new[] { pad });
            var def = new InputButtonMapping.InputDef();
            Host.SetField(def, "_defaultVisuals", Visual(0, "kb"));
            Host.SetField(def, "_visualDefinitions", new[] { Visual(1, "xb"), Visual(2, "pad"), Visual(3, "az") });
            Host.SetField(mapping, "_inputDefinitions", new[] { def });
            // The clone returned here, not the asset built above, is what the test gives the
            // wrapper and expects GetMapping to return.
            return UnityEngine.Object.Instantiate(mapping);
        }

        static InputButtonMapping.VisualDef Visual(int controller, string glyph)
        {
            var v = new InputButtonMapping.VisualDef();
            Host.SetField(v, "_controllerID", controller);
            Host.SetField(v, "_representation", glyph);
            return v;
        }

        [Fact]
        public void ControllerChangeReachesListenersAndPicksThatControllersGlyph()
        {
            var go = new GameObject("input");
            // The object is deactivated before AddComponent, so Unity holds back the wrapper's
            // Awake and OnEnable until SetActive(true), after _buttonMapping has been set.
            go.SetActive(false);
            InputButtonMapping mapping = CreateMapping();
            Host.SetField(go.AddComponent<InputWrapper>(), "_buttonMapping", mapping);
            go.SetActive(true);
            // Activating the wrapper makes this exact mapping the one that InputButtonMapping's
            // static lookups use.
            Assert.Same(mapping, InputButtonMapping.GetMapping());
            var listener = new Listener();
            InputWrapper.AddListener(listener);
            Host.Step(0.1f);
            Joystick xbox = ReInput.ConnectJoystick(XboxPad, true);
            InputWrapper.player.SetButton(0, true, xbox);
            Host.Step(0.1f);
            // One press from the Xbox pad is one controller change, so there is exactly one
            // notification.
            Assert.Equal(1, listener.calls);
            Assert.Equal(InputWrapper.JoystickType.XBox, InputWrapper.lastUsedControllerType);
            Assert.Equal("xb", InputButtonMapping.GetSpriteTagForAction(0));
            ReInput.DisconnectJoystick(xbox);

            // A fresh GUID matches no controller definition, so the mapping falls back to
            // _defaultJoystickMap (2) and its "pad" glyph.
            Joystick other = ReInput.ConnectJoystick(Guid.NewGuid(), false);
            InputWrapper.player.SetButton(0, true, other);
            Host.Step(0.1f);
            Assert.Equal("pad", InputButtonMapping.GetSpriteTagForAction(0));
            ReInput.DisconnectJoystick(other);

            InputWrapper.player.SetButton(0, true);
            Host.Step(0.1f);
            // Three changes so far: the Xbox pad, the unknown pad, then the keyboard, which is a
            // press with no joystick.
            Assert.Equal(3, listener.calls);
            Assert.True(InputWrapper.lastUsedKeyboard);
            Assert.Equal("kb", InputButtonMapping.GetSpriteTagForAction(0));
            InputWrapper.SetKeyboardMap(InputWrapper.KeyboardLayout.AZERTY);
            // Changing the keyboard layout also notifies listeners, as the fourth call, and
            // switches the keyboard glyph to the AZERTY map (3).
            Assert.Equal(4, listener.calls);
            Assert.Equal("az", InputButtonMapping.GetSpriteTagForAction(0));

            // Resets the layout, the held button and the listener, so later tests start from
            // QWERTY with nothing pressed or registered.
            InputWrapper.SetKeyboardMap(InputWrapper.KeyboardLayout.QWERTY);
            InputWrapper.player.SetButton(0, false);
            InputWrapper.RemoveListener(listener);
        }

        [Fact]
        public void RumbleRunsForTheDurationAskedFor()
        {
            var go = new GameObject("input");
            go.SetActive(false);
            Host.SetField(go.AddComponent<InputWrapper>(), "_buttonMapping", CreateMapping());
            go.SetActive(true);
            Host.Step(0.1f);
            Joystick pad = ReInput.ConnectJoystick(XboxPad, true);
            InputWrapper.player.SetButton(0, true, pad);
            Host.Step(0.1f);
            var rumble = ScriptableObject.CreateInstance<RumbleData>();
            rumble.IntensityCurve = AnimationCurve.Linear(0, 1, 1, 1);
            // The asset's own Time is 2, longer than the whole run below.
            rumble.Time = 2;

            // The 0.3 passed here sets the length, not the asset's Time of 2: after 0.5 of
            // stepping, the handle must already have stopped.
            var handle = InputWrapper.VibrateController(rumble, 0.3f);
            Assert.True(handle.ShouldPlay);
            Host.Run(0.5f, 0.1f);
            Assert.False(handle.ShouldPlay);

            InputWrapper.player.SetButton(0, false);
            ReInput.DisconnectJoystick(pad);
        }
    }
}
