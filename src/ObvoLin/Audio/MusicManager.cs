namespace ObvoLin.Audio
{
    /// <summary>
    /// Keeps one current music track. Playing a track fades out the current one (the same track
    /// too, which then starts again) and starts the new one; stopping a track stops it and clears
    /// it if it was current.
    /// </summary>
    public class MusicManager : IMusicManager
    {
        private MusicReference _currentTrack;

        public void PlayMusic(MusicReference track, bool skipIntro = false, int timelinePosition = 0)
        {
            if (_currentTrack != null)
                _currentTrack.StopMusic();
            _currentTrack = track;
            track.PlayMusic(skipIntro, timelinePosition);
        }

        public void StopMusic(MusicReference track, bool stopInstant = false)
        {
            track.StopMusic(stopInstant);
            if (_currentTrack == track)
                _currentTrack = null;
        }
    }
}
