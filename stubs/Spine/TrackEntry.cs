// Stand-in for Spine's TrackEntry (spine-csharp): one animation playing or queued on a track, with its times and Start event.
namespace Spine
{
    /// <summary>
    /// Times follow Spine: TrackTime runs from 0 while the entry is current; the entry completes
    /// when its animation reaches its end (or each loop); an entry queued with a delay becomes
    /// current once the previous entry's track time has reached it. Mixing poses nothing here,
    /// but an entry mixing out stays until the mix duration has passed.
    /// </summary>
    public class TrackEntry
    {
        internal Animation animation;
        internal TrackEntry next, mixingFrom;
        internal bool loop;
        internal float delay, trackTime, trackLast, nextTrackLast, trackEnd;
        internal float animationLast, nextAnimationLast;
        internal float mixTime, mixDuration;

        /// <summary>Fired when the entry becomes the track's current entry.</summary>
        public event AnimationState.TrackEntryDelegate Start;

        public Animation Animation => animation;

        /// <summary>Kept for the mix; no timelines are applied here, so it changes no pose.</summary>
        public bool HoldPrevious { get; set; }

        /// <summary>Seconds to mix from the previous entry; the previous entry stays as mixing-from until then.</summary>
        public float MixDuration
        {
            get { return mixDuration; }
            set { mixDuration = value; }
        }

        public float TrackTime
        {
            get { return trackTime; }
            set { trackTime = value; }
        }

        /// <summary>The animation time at the last update; the Complete test of a non-looping entry needs it below the end.</summary>
        public float AnimationLast
        {
            get { return animationLast; }
            set
            {
                animationLast = value;
                nextAnimationLast = value;
            }
        }

        /// <summary>The track time wrapped into the animation for looping entries, clamped to its end otherwise.</summary>
        internal float AnimationTime
        {
            get
            {
                float duration = animation.Duration;
                if (loop)
                {
                    if (duration == 0) return 0;
                    return trackTime % duration;
                }
                return System.Math.Min(trackTime, duration);
            }
        }

        /// <summary>The track time at which the current loop or the animation ends.</summary>
        internal float TrackComplete
        {
            get
            {
                float duration = animation.Duration;
                if (duration != 0)
                {
                    if (loop) return duration * (1 + (int)(trackTime / duration));
                    if (trackTime < duration) return duration;
                }
                return trackTime;
            }
        }

        internal void OnStart()
        {
            Start?.Invoke(this);
        }
    }
}
