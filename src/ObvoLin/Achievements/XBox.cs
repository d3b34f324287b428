/*
 * Achievement API that stores the lookup in Initialize while its load, unlock and reset methods do
 * nothing.
 */
namespace ObvoLin.Achievements
{
    public class XBox : IAchievementAPI
    {
        #region Variables
        AchievementLookup _manager;
        #endregion

        #region Init
        void IAchievementAPI.Initialize(AchievementLookup l)
        {
            _manager = l;
        }
        #endregion

        #region Load/Save
        void IAchievementAPI.LoadAchievements()
        {
        }
        #endregion

        #region Achievement
        void IAchievementAPI.UnlockAchievement(AchievementData d)
        {
        }
        #endregion

        #region Reset
        void IAchievementAPI.ResetAchievements()
        {
        }
        #endregion

        #region Data Refresh
        /// <summary>
        /// Clears the unlocked flag on each achievement present on this platform and leaves the
        /// others alone.
        /// </summary>
        private void RefreshAchievements()
        {
            foreach (AchievementData a in _manager.achievements)
            {
                if (!a.existForPlatform)
                    continue;
                a.LoadAchievement(false);
            }
        }
        #endregion
    }
}
