// Stand-in for Spine's AnimationState and TrackEntry, written for this project; it is not Spine's code.
// Each track plays one entry; entries queued by AddAnimation follow it. Time is given by the owning component
// (SkeletonAnimation/SkeletonGraphic) on the stand-in clock. No mixing: an entry ends the instant the next starts.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        internal TrackEntry next;
        internal float wait;
        internal bool completed;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            TrackIndex = trackIndex;
            Animation = animation;
            Loop = loop;
        }

        public int TrackIndex { get; }
        public Animation Animation { get; }
        public bool Loop { get; set; }

        /// <summary>Speed multiplier of this entry (0 stops it: it never completes).</summary>
        public float TimeScale { get; set; } = 1f;

        /// <summary>Seconds played, in this entry's own time.</summary>
        public float TrackTime { get; set; }

        /// <summary>For a queued entry: the previous entry's TrackTime at which this one starts.</summary>
        public float Delay { get; set; }

        /// <summary>Raised when the entry reaches its animation's end (each loop end if it loops).</summary>
        public event AnimationState.TrackEntryDelegate Complete;

        internal void OnComplete() => Complete?.Invoke(this);
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);

        /// <summary>An entry became current.</summary>
        public event TrackEntryDelegate Start;

        /// <summary>An entry stopped being current (replaced, or followed by its queued entry).</summary>
        public event TrackEntryDelegate End;

        public event TrackEntryDelegate Complete;

        public event TrackEntryEventDelegate Event;

        // Times within Epsilon of an end count as reaching it (float frame times add up slightly short).
        const float Epsilon = 1e-5f;

        readonly SkeletonData data;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        internal AnimationState(SkeletonData data)
        {
            this.data = data;
        }

        Animation Find(string animationName)
        {
            Animation a = data.FindAnimation(animationName);
            if (a == null)
            {
                throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            }
            return a;
        }

        TrackEntry Current(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }
            TrackEntry old = tracks[trackIndex];
            tracks[trackIndex] = entry;
            if (old != null)
            {
                old.next = null;
                End?.Invoke(old);
            }
            Start?.Invoke(entry);
        }

        /// <summary>Plays the animation now on the track, ending the current entry and dropping the queued ones.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry(trackIndex, Find(animationName), loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>
        /// Queues the animation after the track's last entry. delay &lt;= 0: it starts when that entry ends (its next
        /// loop end if it loops) plus delay; delay &gt; 0: that many seconds after that entry started. On an empty
        /// track it starts now (after delay seconds).
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = new TrackEntry(trackIndex, Find(animationName), loop);
            TrackEntry last = Current(trackIndex);
            if (last == null)
            {
                entry.wait = Math.Max(delay, 0f);
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.next != null)
            {
                last = last.next;
            }
            if (delay <= 0f)
            {
                float d = last.Animation.Duration;
                delay += last.Loop && d > 0f ? d * (1 + (int)(Math.Max(last.TrackTime, 0f) / d)) : Math.Max(d, last.TrackTime);
            }
            entry.Delay = delay;
            last.next = entry;
            return entry;
        }

        /// <summary>Advances every track by delta seconds (the component's time scale already applied).</summary>
        internal void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry e = tracks[i];
                if (e == null)
                {
                    continue;
                }
                float d = delta;
                if (e.wait > 0f)
                {
                    e.wait -= d;
                    if (e.wait >= 0f)
                    {
                        continue;
                    }
                    d = -e.wait;
                    e.wait = 0f;
                }
                Advance(e, d);
            }
        }

        void Advance(TrackEntry e, float delta)
        {
            float from = e.TrackTime;
            float to = from + delta * e.TimeScale;
            e.TrackTime = to;
            Fire(e, from, to);
            TrackEntry next = e.next;
            if (tracks[e.TrackIndex] != e || next == null || to + Epsilon < next.Delay)
            {
                return;
            }
            float rest = e.TimeScale == 0f ? 0f : (to - next.Delay) / e.TimeScale;
            SetCurrent(e.TrackIndex, next);
            if (tracks[e.TrackIndex] == next)
            {
                Advance(next, rest);
            }
        }

        /// <summary>Raises the events keyed in [from, to) of the entry's time (per loop), then Complete if an end was reached.</summary>
        void Fire(TrackEntry e, float from, float to)
        {
            float dur = e.Animation.Duration;
            if (to > from && e.Animation.Events.Count > 0)
            {
                int first = e.Loop && dur > 0f ? (int)Math.Floor(Math.Max(from, 0f) / dur) : 0;
                int last = e.Loop && dur > 0f ? (int)Math.Floor(to / dur) : 0;
                for (int c = first; c <= last; c++)
                {
                    foreach (Spine.Event ev in e.Animation.Events.ToArray())
                    {
                        float t = c * dur + ev.Time;
                        if (t >= from && t < to)
                        {
                            Event?.Invoke(e, ev);
                        }
                    }
                }
            }
            int completes;
            if (e.Loop)
            {
                completes = dur > 0f ? (int)Math.Floor((to + Epsilon) / dur) - (int)Math.Floor((Math.Max(from, 0f) + Epsilon) / dur) : (to > from ? 1 : 0);
            }
            else
            {
                completes = !e.completed && to + Epsilon >= dur ? 1 : 0;
                e.completed |= completes > 0;
            }
            for (int i = 0; i < completes; i++)
            {
                e.OnComplete();
                Complete?.Invoke(e);
            }
        }
    }
}
