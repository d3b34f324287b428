// Stand-in for Spine's AnimationState (spine-csharp): tracks of set, queued and empty animations advanced by Update, with Start and Complete.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// Follows Spine's track rules: SetAnimation replaces the current entry (which mixes out, or is
    /// dropped if it was never updated) and clears the queue; AddAnimation queues after the last
    /// entry, a delay &lt;= 0 meaning the previous entry's end (its duration, or its next loop end)
    /// plus the delay; the empty animations mix the track out and then clear it. Events fire the way
    /// Spine fires them: Start when an entry becomes current (at once inside SetAnimation, or during
    /// Update for a queued entry), Complete at each loop end or at the animation's end. Events raised
    /// inside another event's handler fire after that handler returns.
    /// Update(delta) does both halves of Spine's Update and Apply: the pose is not computed (there are
    /// no timelines), but the times and events are.
    /// </summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        private static readonly Animation EmptyAnimation = new Animation("<empty>", 0);

        private enum EventType
        {
            Start,
            Complete
        }

        private readonly SkeletonData skeletonData;
        private readonly List<TrackEntry> tracks = new List<TrackEntry>();
        private readonly List<(EventType type, TrackEntry entry)> queue = new List<(EventType, TrackEntry)>();
        private bool drainDisabled;

        /// <summary>Fired when an entry completes a loop or reaches its animation's end.</summary>
        public event TrackEntryDelegate Complete;

        /// <summary>String overloads look their animations up in this data.</summary>
        internal AnimationState(SkeletonData skeletonData)
        {
            this.skeletonData = skeletonData;
        }

        /// <returns>The entry playing on the track, or null.</returns>
        public TrackEntry GetCurrent(int trackIndex)
        {
            if (trackIndex >= tracks.Count) return null;
            return tracks[trackIndex];
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, FindAnimation(animationName), loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException("animation", "animation cannot be null.");
            TrackEntry current = ExpandToIndex(trackIndex);
            if (current != null)
            {
                if (current.nextTrackLast == -1)
                {
                    // Don't mix from an entry that was never updated.
                    tracks[trackIndex] = current.mixingFrom;
                    ClearNext(current);
                    current = current.mixingFrom;
                }
                else
                    ClearNext(current);
            }
            TrackEntry entry = NewTrackEntry(animation, loop);
            SetCurrent(trackIndex, entry);
            Drain();
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return AddAnimation(trackIndex, FindAnimation(animationName), loop, delay);
        }

        /// <param name="delay">Seconds after the previous entry starts; &lt;= 0 counts from the previous entry's end.</param>
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null) throw new ArgumentNullException("animation", "animation cannot be null.");
            TrackEntry last = ExpandToIndex(trackIndex);
            if (last != null)
            {
                while (last.next != null)
                    last = last.next;
            }
            TrackEntry entry = NewTrackEntry(animation, loop);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                Drain();
                if (delay < 0) delay = 0;
            }
            else
            {
                last.next = entry;
                if (delay <= 0) delay = Math.Max(delay + last.TrackComplete - entry.mixDuration, 0);
            }
            entry.delay = delay;
            return entry;
        }

        /// <summary>Mixes the track out over mixDuration, after which the track is cleared.</summary>
        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            TrackEntry entry = SetAnimation(trackIndex, EmptyAnimation, false);
            entry.mixDuration = mixDuration;
            entry.trackEnd = mixDuration;
            return entry;
        }

        /// <summary>Queues a mix out over mixDuration; with delay &lt;= 0 the mix ends when the previous entry ends.</summary>
        public TrackEntry AddEmptyAnimation(int trackIndex, float mixDuration, float delay)
        {
            TrackEntry entry = AddAnimation(trackIndex, EmptyAnimation, false, delay);
            if (delay <= 0) entry.delay = Math.Max(entry.delay + entry.mixDuration - mixDuration, 0);
            entry.mixDuration = mixDuration;
            entry.trackEnd = mixDuration;
            return entry;
        }

        /// <summary>Removes every entry from every track at once.</summary>
        public void ClearTracks()
        {
            tracks.Clear();
        }

        /// <summary>
        /// Advances every track by delta: delays count down, a queued entry becomes current once the
        /// current one has reached it, a finished empty mix clears its track, entries mixing out are
        /// dropped when their mix is done; then Complete is fired for entries that ended a loop or
        /// their animation.
        /// </summary>
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks[i];
                if (current == null) continue;

                current.animationLast = current.nextAnimationLast;
                current.trackLast = current.nextTrackLast;

                float currentDelta = delta;
                if (current.delay > 0)
                {
                    current.delay -= currentDelta;
                    if (current.delay > 0) continue;
                    currentDelta = -current.delay;
                    current.delay = 0;
                }

                TrackEntry next = current.next;
                if (next != null)
                {
                    // When the next entry's delay is passed, it becomes current; the time past the
                    // delay carries over.
                    float nextTime = current.trackLast - next.delay;
                    if (nextTime >= 0)
                    {
                        next.delay = 0;
                        next.trackTime += nextTime + delta;
                        current.trackTime += currentDelta;
                        SetCurrent(i, next);
                        while (next.mixingFrom != null)
                        {
                            next.mixTime += delta;
                            next = next.mixingFrom;
                        }
                        continue;
                    }
                }
                else if (current.trackLast >= current.trackEnd && current.mixingFrom == null)
                {
                    tracks[i] = null;
                    continue;
                }

                if (current.mixingFrom != null && UpdateMixingFrom(current, delta))
                    current.mixingFrom = null;

                current.trackTime += currentDelta;
            }
            Drain();

            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks[i];
                if (current == null || current.delay > 0) continue;
                if (current.mixingFrom != null) ApplyMixingFrom(current);
                float animationTime = current.AnimationTime;
                QueueEvents(current, animationTime);
                current.nextAnimationLast = animationTime;
                current.nextTrackLast = current.trackTime;
            }
            Drain();
        }

        /// <returns>True when no entry is mixing out from this one any more.</returns>
        private bool UpdateMixingFrom(TrackEntry to, float delta)
        {
            TrackEntry from = to.mixingFrom;
            if (from == null) return true;

            bool finished = UpdateMixingFrom(from, delta);

            from.animationLast = from.nextAnimationLast;
            from.trackLast = from.nextTrackLast;

            // The mixing-out entry is dropped once the new entry was updated and its mix is done.
            if (to.nextTrackLast != -1)
            {
                bool discard = to.mixTime == 0 && from.mixTime == 0;
                if (to.mixTime >= to.mixDuration || discard)
                {
                    to.mixingFrom = from.mixingFrom;
                    return finished;
                }
            }

            from.trackTime += delta;
            to.mixTime += delta;
            return false;
        }

        private void ApplyMixingFrom(TrackEntry to)
        {
            TrackEntry from = to.mixingFrom;
            if (from.mixingFrom != null) ApplyMixingFrom(from);
            float animationTime = from.AnimationTime;
            if (to.mixDuration > 0) QueueEvents(from, animationTime);
            from.nextAnimationLast = animationTime;
            from.nextTrackLast = from.trackTime;
        }

        private void QueueEvents(TrackEntry entry, float animationTime)
        {
            float duration = entry.animation.Duration;
            bool complete;
            if (entry.loop)
            {
                if (duration == 0)
                    complete = true;
                else
                {
                    int cycles = (int)(entry.trackTime / duration);
                    complete = cycles > 0 && cycles > (int)(entry.trackLast / duration);
                }
            }
            else
                complete = animationTime >= duration && entry.animationLast < duration;
            if (complete) queue.Add((EventType.Complete, entry));
        }

        private void SetCurrent(int index, TrackEntry current)
        {
            TrackEntry from = ExpandToIndex(index);
            tracks[index] = current;
            if (from != null)
            {
                current.mixingFrom = from;
                current.mixTime = 0;
            }
            queue.Add((EventType.Start, current));
        }

        private static void ClearNext(TrackEntry entry)
        {
            entry.next = null;
        }

        private TrackEntry ExpandToIndex(int index)
        {
            if (index < tracks.Count) return tracks[index];
            while (tracks.Count <= index)
                tracks.Add(null);
            return null;
        }

        /// <summary>The mix from the previous entry defaults to 0 (there is no mix table).</summary>
        private static TrackEntry NewTrackEntry(Animation animation, bool loop)
        {
            return new TrackEntry
            {
                animation = animation,
                loop = loop,
                delay = 0,
                trackTime = 0,
                trackLast = -1,
                nextTrackLast = -1,
                trackEnd = float.MaxValue,
                animationLast = -1,
                nextAnimationLast = -1,
                mixTime = 0,
                mixDuration = 0
            };
        }

        private Animation FindAnimation(string animationName)
        {
            Animation animation = skeletonData.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
            return animation;
        }

        /// <summary>Fires the queued events in order; events queued by a handler are fired in the same pass.</summary>
        private void Drain()
        {
            if (drainDisabled) return;
            drainDisabled = true;
            for (int i = 0; i < queue.Count; i++)
            {
                var (type, entry) = queue[i];
                if (type == EventType.Start)
                    entry.OnStart();
                else
                    Complete?.Invoke(entry);
            }
            queue.Clear();
            drainDisabled = false;
        }
    }
}
