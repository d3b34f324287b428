namespace ObvoLin.Audio
{
    /// <summary>
    /// Plays and stops music tracks for MusicReference and AudioArea; registered through
    /// AudioManagerInternal.RegisterMusicManager.
    /// </summary>
    public interface IMusicManager
    {
        void PlayMusic(MusicReference track, bool skipIntro = false, int timelinePosition = 0);
        void StopMusic(MusicReference track, bool stopInstant = false);
    }
}
