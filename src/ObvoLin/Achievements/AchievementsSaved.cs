/*
 * Serializable container holding a list of saved achievement entries, initially empty.
 */
using System;
using System.Collections.Generic;

namespace ObvoLin.Achievements
{
    [Serializable]
    public class AchievementsSaved
    {
        public List<AchievementSaveData> Data = new List<AchievementSaveData>();
    }
}
