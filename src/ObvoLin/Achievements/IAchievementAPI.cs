namespace ObvoLin.Achievements
{
    /// <summary>
    /// A platform back-end for achievements: AchievementLookup hands it the unlocks and asks it to
    /// load or reset the stored state.
    /// </summary>
    public interface IAchievementAPI
    {
        void Initialize(AchievementLookup l);
        void LoadAchievements();
        /// <summary>
        /// Called after d's unlocked flag is already set.
        /// </summary>
        void UnlockAchievement(AchievementData d);
        void ResetAchievements();
    }
}
