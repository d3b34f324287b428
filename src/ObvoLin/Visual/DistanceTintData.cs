using System;
using UnityEngine;
using ObvoLin.TimeManagement;

namespace ObvoLin.Visual
{
    /// <summary>
    /// Distance and background tint gradients by time of day. Each entry holds the gradients at
    /// its start; through the entry they blend toward the next entry's (the first one after the
    /// last), so the tint changes smoothly with game time.
    /// </summary>
    [CreateAssetMenu(menuName = "ObvoLin/Visual/DistanceTint Data")]
    public class DistanceTintData : ScriptableObject
    {
        [Serializable]
        public class Entry : ITimedData
        {
            [SerializeField]
            private GameTime _from;
            [SerializeField]
            private GameTime _to;
            /// <summary>
            /// Tint by distance, sampled from 0 (near) to 1 (far).
            /// </summary>
            [SerializeField]
            private Gradient _distanceGradient;
            /// <summary>
            /// Background tint, sampled from 0 (bottom) to 1 (top).
            /// </summary>
            [SerializeField]
            private Gradient _backgroundGradient;

            public GameTime from => _from;
            public GameTime to => _to;
            public Gradient distanceGradient => _distanceGradient;
            public Gradient backgroundGradient => _backgroundGradient;
        }

        [SerializeField]
        private TimedData<Entry> _entries = new TimedData<Entry>();

        /// <summary>
        /// The entry after the current one; the first entry follows the last.
        /// </summary>
        private Entry next => _entries.data[(_entries.data.IndexOf(_entries.currentData) + 1) % _entries.data.Count];

        /// <summary>
        /// Picks the entry for t; GetColor and GetBackgroundColor need it to have run.
        /// </summary>
        public void RefreshCurrent(in GameTime t)
        {
            _entries.RefreshCurrent(in t);
        }

        public Color GetColor(float t)
        {
            return Color.Lerp(_entries.currentData.distanceGradient.Evaluate(t), next.distanceGradient.Evaluate(t), _entries.currentDelta);
        }

        public Color GetBackgroundColor(float t)
        {
            return Color.Lerp(_entries.currentData.backgroundGradient.Evaluate(t), next.backgroundGradient.Evaluate(t), _entries.currentDelta);
        }
    }
}
