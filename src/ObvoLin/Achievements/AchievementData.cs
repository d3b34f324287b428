/*
 * ScriptableObject for one achievement: store IDs, platform flags, localized title and description
 * with per-platform overrides, and an icon. The lookup hands itself in through Initialize. Unlock
 * sets the unlocked flag and reports to that lookup, which passes the achievement on to the active
 * achievement API. The unlocked flag is not serialized into the asset; LoadAchievement sets it
 * from saved data.
 */
using ObvoLin.Localization;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.Achievements
{
    public class AchievementData : ScriptableObject
    {
        [Serializable]
        public struct PlatformTextOverride
        {
            public Platform TargetPlatform;
            public LocalizedTextObject Text;
        }

        /// <summary>
        /// Hidden in the Inspector and written only through OnCreated.
        /// </summary>
        [HideInInspector, SerializeField]
        private int _ID;

        /// <summary>
        /// A flag set; existForPlatform tests it against the current platform with HasFlag.
        /// </summary>
        [SerializeField]
        private Platform _platform;

        [SerializeField]
        private string _steamID;

        [SerializeField]
        private string _epicID;

        [SerializeField]
        private string _xboxID;

        [SerializeField]
        private int _playstationID;

        [SerializeField]
        private bool _hidden;

        [SerializeField]
        string _devDescription;

        [SerializeField]
        private LocalizedTextObject _title;
        [SerializeField]
        List<PlatformTextOverride> _titleOverrides;

        [SerializeField]
        private LocalizedTextObject _description;
        [SerializeField]
        List<PlatformTextOverride> _descriptionOverrides;

        [SerializeField]
        private Sprite _icon;

        /// <summary>
        /// NonSerialized, so each run starts locked until LoadAchievement or Unlock sets it.
        /// </summary>
        [NonSerialized]
        private bool _unlocked = false;

        [NonSerialized]
        private AchievementLookup _manager = null;

        #region Accessors
        public int ID { get => _ID; }        
        public bool existForPlatform { get => _platform.HasFlag(platform); }
        /// <summary>
        /// Returns Platform.Local in every case, so an achievement counts as present only when its
        /// _platform flags include Local.
        /// </summary>
        public static Platform platform
        {
            get
            {
                return Platform.Local;
            }
        }
        public string steamID { get => _steamID; }
        public string epicID { get => _epicID; }
        public string xboxID { get => _xboxID; }
        public int playstationID { get => _playstationID; }
        public string title { get => _title.text; }
        public Sprite icon { get => _icon; }   
        public bool isUnlocked { get=>_unlocked; }
        #endregion



        #region Events
        public void OnCreated(int id)
        {
            _ID = id;
        }

        public void Initialize(AchievementLookup l)
        {
            _manager = l;
        }
        #endregion

        #region Achievement
        /// <summary>
        /// Returns false with no side effects when the achievement is already unlocked or absent on
        /// this platform; otherwise it sets the flag and notifies the lookup. Initialize must have
        /// set _manager before this point.
        /// </summary>
        public bool Unlock()
        {
            if (_unlocked)
                return false;

            if (!existForPlatform)
                return false;

            _unlocked = true;
            _manager.AchievementUnlocked(this);
            return true;
        }
        #endregion

        #region Load/Save
        /// <summary>
        /// Sets the flag directly, with no platform check and no call back to the lookup, so
        /// loading does not pass through the achievement API.
        /// </summary>
        public void LoadAchievement(bool loadedValue)
        {
            _unlocked = loadedValue;
        }
        #endregion
    }
}
