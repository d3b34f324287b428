using System;
using UnityEngine;

namespace ObvoLin.Lipsync
{
    /// <summary>
    /// The project's moods and mouth sets. Mood and mouth fields hold indices into these lists.
    /// The asset makes itself the current preferences when it is loaded.
    /// </summary>
    [CreateAssetMenu(menuName = "ObvoLin/Lipsync/LipsyncPreferences")]
    public class LipsyncPreferences : ScriptableObject
    {
        [Serializable]
        public class Mood
        {
            public string Name;
            /// <summary>
            /// Blend time used when the mood is entered without one of its own.
            /// </summary>
            public float DefaultMix;
            [MouthDefinition]
            public int DefaultMouth;
        }

        [SerializeField]
        private Mood[] _moods = new Mood[0];
        [SerializeField]
        private string[] _mouths = new string[0];

        [NonSerialized]
        private static LipsyncPreferences _preferences;

        private void OnEnable()
        {
            _preferences = this;
        }

        /// <summary>
        /// The last preferences asset loaded; null before any.
        /// </summary>
        public static LipsyncPreferences GetPreferences()
        {
            return _preferences;
        }

        public Mood GetMood(int mood)
        {
            return _moods[mood];
        }

        /// <summary>
        /// Unknown moods give the "&lt;None&gt;" placeholder.
        /// </summary>
        public string GetMoodName(int mood)
        {
            if (mood < 0 || mood >= _moods.Length)
                return "<None>";
            return _moods[mood].Name;
        }

        /// <summary>
        /// A negative mouth means the mood's default mouth; unknown mouths give the "&lt;None&gt;"
        /// placeholder.
        /// </summary>
        public string GetMouthName(int mouth)
        {
            if (mouth < 0)
                return "Default";
            if (mouth >= _mouths.Length)
                return "<None>";
            return _mouths[mouth];
        }
    }
}
