// Stand-in for Rewired's Player: action values per frame (set by the host for the next frame), button edges and its controllers.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// The host sets action values with <see cref="SetButton"/> / <see cref="SetAxis"/> (the stand-in's own
    /// methods). The values the code reads are frozen once per frame, at the first read of the frame (or at
    /// the end of the frame when nothing read them), so a button set before <c>Host.Step</c> reads as held,
    /// and as down on the frame where it was not held the frame before. Input counts only while the player
    /// is playing and its source controller is assigned to this player and enabled.
    /// A positive value is the action's button, a negative value its negative button.
    /// </summary>
    public partial class Player
    {
        private readonly int m_id;
        private readonly ControllerHelper m_controllers;

        private readonly Dictionary<int, float> m_pendingValues = new Dictionary<int, float>();
        private readonly Dictionary<int, Controller> m_pendingSources = new Dictionary<int, Controller>();
        private Dictionary<int, float> m_currentValues = new Dictionary<int, float>();
        private Dictionary<int, float> m_previousValues = new Dictionary<int, float>();
        private readonly Dictionary<int, Controller> m_currentSources = new Dictionary<int, Controller>();
        private Controller m_lastInputSource;
        private int m_frame = -1;

        public bool isPlaying { get; set; } = true;

        public ControllerHelper controllers => m_controllers;

        internal int id => m_id;

        internal Player(int id)
        {
            m_id = id;
            m_controllers = new ControllerHelper(this);
        }

        public bool GetButton(int actionId)
        {
            return Current(actionId) > 0f;
        }

        public bool GetNegativeButton(int actionId)
        {
            return Current(actionId) < 0f;
        }

        public bool GetButtonDown(int actionId)
        {
            Sync();
            return Value(m_currentValues, actionId) > 0f && Value(m_previousValues, actionId) <= 0f;
        }

        public float GetAxis(int actionId)
        {
            return Current(actionId);
        }

        /// <summary>
        /// Host side (the stand-in's own): presses or releases a button action from a controller (the
        /// keyboard when none is given); the frames that follow read it.
        /// </summary>
        public void SetButton(int actionId, bool down, Controller source = null)
        {
            SetAxis(actionId, down ? 1f : 0f, source);
        }

        /// <summary>
        /// Host side (the stand-in's own): sets an action's axis value (-1..1) from a controller (the
        /// keyboard when none is given); the frames that follow read it.
        /// </summary>
        public void SetAxis(int actionId, float value, Controller source = null)
        {
            if (source == null)
                source = ReInput.controllers.Keyboard;
            m_pendingValues[actionId] = Mathf.Clamp(value, -1f, 1f);
            m_pendingSources[actionId] = source;
            if (value != 0f)
                m_lastInputSource = source;
        }

        internal Controller GetCurrentSource(int actionId)
        {
            Sync();
            Controller source;
            if (Value(m_currentValues, actionId) != 0f && m_currentSources.TryGetValue(actionId, out source))
                return source;
            return null;
        }

        private float Current(int actionId)
        {
            Sync();
            return Value(m_currentValues, actionId);
        }

        private static float Value(Dictionary<int, float> values, int actionId)
        {
            float v;
            return values.TryGetValue(actionId, out v) ? v : 0f;
        }

        private bool Counts(Controller source)
        {
            return isPlaying && source != null && source.enabled && m_controllers.IsAssigned(source);
        }

        /// <summary>
        /// Freezes this frame's values: the last frame's become the previous ones, the host's pending
        /// values the current ones, and the last active controller follows the latest input.
        /// </summary>
        internal void Sync()
        {
            int frame = Time.frameCount;
            if (frame == m_frame)
                return;
            m_frame = frame;

            Dictionary<int, float> previous = m_currentValues;
            m_currentValues = m_previousValues;
            m_previousValues = previous;
            m_currentValues.Clear();
            m_currentSources.Clear();
            foreach (KeyValuePair<int, float> pair in m_pendingValues)
            {
                Controller source = m_pendingSources[pair.Key];
                m_currentValues[pair.Key] = Counts(source) ? pair.Value : 0f;
                m_currentSources[pair.Key] = source;
            }

            if (m_lastInputSource != null && Counts(m_lastInputSource))
                m_controllers.SetLastActive(m_lastInputSource);
            m_lastInputSource = null;
        }
    }
}
