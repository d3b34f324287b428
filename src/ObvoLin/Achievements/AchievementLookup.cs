/*
 * ScriptableObject asset that holds the achievement list and ties it to an IAchievementAPI.
 * Initialize creates a Local API, gives every achievement this lookup as its manager, then
 * initializes the API. Unlocks then run from an achievement through AchievementUnlocked to the
 * API, and loading runs through the same API. Initialize must run before AchievementUnlocked or
 * LoadAchievements.
 */
using ObvoLin.Save;
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.Achievements
{
    [CreateAssetMenu(menuName = "ObvoLin/Achievements/AchievementLookup")]
    public class AchievementLookup : ScriptableObject
    {
        #region Variables
        [SerializeField]
        List<AchievementData> _achievements = new List<AchievementData>();
        IAchievementAPI _achievementAPI;
        #endregion

        #region Accessors
        public List<AchievementData> achievements { get => _achievements; }

        /// <summary>
        /// Always true, so the early exit in Initialize is never taken.
        /// </summary>
        public bool readyToInitialize
        {
            get => true;
        }
        #endregion

        #region Events
        public void Initialize()
        {
            if (!readyToInitialize)
            {
                Debug.LogError("AchievementLookup.Initialize was called too early!");
                return;
            }

            _achievementAPI = new Local();

            for(int i = 0; i < _achievements.Count; i++)
            {
                _achievements[i].Initialize(this);
            }
            _achievementAPI.Initialize(this);

        }
        #endregion

        #region Achievements
        public void AchievementUnlocked(AchievementData d)
        {
            _achievementAPI.UnlockAchievement(d);
        }

        #endregion

        #region Load/Save
        public void LoadAchievements()
        {
            _achievementAPI.LoadAchievements();
        }

        /// <summary>
        /// Builds one entry of ID and unlocked flag for each achievement present on the current
        /// platform and skips the rest; Local turns this into JSON.
        /// </summary>
        public AchievementsSaved GetAchievementSaveData()
        {
            AchievementsSaved saveData = new AchievementsSaved();
            foreach (AchievementData a in _achievements)
            {
                if (!a.existForPlatform)
                    continue;
                saveData.Data.Add(new AchievementSaveData() { ID = a.ID, U = a.isUnlocked });
            }
            return saveData;
        }
        #endregion
    }
}
