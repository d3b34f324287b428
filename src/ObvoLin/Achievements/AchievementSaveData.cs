using System;

namespace ObvoLin.Achievements
{
    /// <summary>
    /// One achievement in the save file. The short field names keep the JSON small.
    /// </summary>
    [Serializable]
    public class AchievementSaveData
    {
        /// <summary>
        /// AchievementData.ID of the achievement.
        /// </summary>
        public int ID;
        /// <summary>
        /// Whether it is unlocked.
        /// </summary>
        public bool U;
    }
}
