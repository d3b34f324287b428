/*
 * Achievement API that keeps unlocks in a JSON file under the save root. Every unlock rewrites the
 * file from the lookup's current save data. Loading reads the file back and applies the flags by
 * ID, and reset deletes the file.
 */
using ObvoLin.Save;
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.Achievements
{
    public class Local : IAchievementAPI
    {
        #region Variables
        /// <summary>
        /// Joined to rootPath() by plain string concatenation wherever a path is built.
        /// </summary>
        const string FILE_NAME = "achievements.hgd";

        AchievementLookup _manager;
        #endregion

        #region Init
        void IAchievementAPI.Initialize(AchievementLookup l)
        {
            _manager = l;
        }
        #endregion

        #region Load/Save
        /// <summary>
        /// Writes every achievement present on this platform, not just the new one, so each save is
        /// a full snapshot.
        /// </summary>
        private void Save()
        {
            AchievementsSaved saveData = _manager.GetAchievementSaveData();
            string save = JsonUtility.ToJson(saveData);
            string filePath = ObvoLin.Save.SaveUtility.rootPath() + FILE_NAME;
            ObvoLin.Save.SaveTask s = new ObvoLin.Save.SaveTask(filePath, save);
            s.RunInstant();
        }

        /// <summary>
        /// When the file is missing, nothing changes and the current flags stay as they are.
        /// </summary>
        void IAchievementAPI.LoadAchievements()
        {
            string filePath = ObvoLin.Save.SaveUtility.rootPath() + FILE_NAME;
            if (System.IO.File.Exists(filePath))
            {
                string save = System.IO.File.ReadAllText(filePath);
                AchievementsSaved loadData = UnityEngine.JsonUtility.FromJson<AchievementsSaved>(save);
                RefreshAchievements(loadData.Data);
            }
        }
        #endregion
        #region Achievement
        /// <summary>
        /// Ignores d: AchievementData has already set its flag, and Save captures it along with the
        /// others.
        /// </summary>
        void IAchievementAPI.UnlockAchievement(AchievementData d)
        {
            Save();
        }
        #endregion

        #region Reset
        /// <summary>
        /// Deletes only the file; the unlocked flags held in memory stay set.
        /// </summary>
        void IAchievementAPI.ResetAchievements()
        {
            string filePath = ObvoLin.Save.SaveUtility.rootPath() + FILE_NAME;
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }
        }
        #endregion

        #region Data Refresh
        /// <summary>
        /// Saved IDs with no matching achievement are skipped. A match takes its saved flag even
        /// when it is not present on this platform.
        /// </summary>
        private void RefreshAchievements(List<AchievementSaveData> d)
        {
            foreach (var save in d)
            {
                AchievementData a = _manager.achievements.Find(item => item.ID == save.ID);
                if (a != null)
                    a.LoadAchievement(save.U);
            }
        }
        #endregion
    }
}
