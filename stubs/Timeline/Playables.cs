// Stand-in for UnityEngine.Playables (Unity core), written for this project: PlayableDirector, PlayableAsset,
// PlayableGraph, Playable, PlayableOutput, PlayableBinding, DirectorWrapMode and PlayState.
// A played asset advances on the stand-in clock (Host.AfterUpdate, Time.deltaTime times the root playable's speed).
// Signal emitters on its tracks send their signals to the SignalReceivers on the track's bound object when their
// time is reached. At the end: wrap mode None stops the director and raises stopped, Hold keeps the last time
// (still Playing), Loop starts over. Stop() raises stopped too.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;
using UnityStandIn;

namespace UnityEngine.Playables
{
    /// <summary>
    /// The director keeps a static list of playing instances that the Host.AfterUpdate hook moves
    /// forward. Play builds a fresh PlayableGraph whenever none is valid, and that graph holds
    /// nothing but a shared speed and a validity flag. Every Playable and PlayableGraph copy sees
    /// the same flag, so a teardown or rebuild invalidates all of them. A generation counter that
    /// Play and TearDown bump lets signal sending stop as soon as a receiver restarts or stops the
    /// director.
    /// </summary>
    public enum DirectorWrapMode
    {
        Hold = 0,
        Loop = 1,
        None = 2
    }

    public enum PlayState
    {
        Paused = 0,
        Playing = 1
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration => double.PositiveInfinity;

        public virtual IEnumerable<PlayableBinding> outputs => Array.Empty<PlayableBinding>();
    }

    public struct PlayableBinding
    {
        public string streamName { get; set; }
        public Object sourceObject { get; set; }
    }

    internal sealed class PlayableGraphState
    {
        internal double speed = 1d;
        internal bool valid = true;
    }

    public struct PlayableGraph
    {
        internal PlayableGraphState m_State;

        public bool IsValid() => m_State != null && m_State.valid;

        public Playable GetRootPlayable(int index) => new Playable { m_State = m_State };

        /// <summary>The stand-in builds no animation outputs: the output returned is never valid.</summary>
        public PlayableOutput GetOutputByType<T>(int index) where T : struct => PlayableOutput.Null;
    }

    public struct Playable
    {
        internal PlayableGraphState m_State;

        public static Playable Null => default;

        public void SetSpeed(double value)
        {
            if (m_State != null)
            {
                m_State.speed = value;
            }
        }

        public double GetSpeed() => m_State?.speed ?? 0d;
    }

    public struct PlayableOutput
    {
        public static PlayableOutput Null => default;
    }

    public sealed class PlayableDirector : Behaviour
    {
        static readonly List<PlayableDirector> s_Playing = new List<PlayableDirector>();

        [SerializeField] PlayableAsset m_PlayableAsset;
        [SerializeField] DirectorWrapMode m_WrapMode = DirectorWrapMode.Hold;
        readonly Dictionary<Object, Object> m_Bindings = new Dictionary<Object, Object>();
        readonly HashSet<SignalEmitter> m_Emitted = new HashSet<SignalEmitter>();
        PlayableGraph m_Graph;
        PlayState m_State;
        bool m_Started;
        int m_Generation;
        double m_Time;

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> stopped;

        static PlayableDirector()
        {
            Host.AfterUpdate += AdvanceAll;
            Host.Resetting += s_Playing.Clear;
        }

        public PlayableAsset playableAsset
        {
            get => m_PlayableAsset;
            set
            {
                if (value != m_PlayableAsset)
                {
                    TearDown();
                    m_PlayableAsset = value;
                }
            }
        }

        public DirectorWrapMode extrapolationMode
        {
            get => m_WrapMode;
            set => m_WrapMode = value;
        }

        public PlayState state => m_State;

        public PlayableGraph playableGraph => m_Graph;

        public double time => m_Time;

        public double duration => m_PlayableAsset != null ? m_PlayableAsset.duration : 0d;

        public void Play(PlayableAsset asset)
        {
            if (asset == null)
            {
                throw new ArgumentNullException(nameof(asset));
            }
            playableAsset = asset;
            Play();
        }

        /// <summary>Plays playableAsset from the start, or on from where Pause left it; nothing if it is playing already.</summary>
        public void Play()
        {
            if (m_PlayableAsset == null)
            {
                return;
            }
            if (!m_Graph.IsValid())
            {
                BuildGraph();
                m_Time = 0d;
                m_Emitted.Clear();
            }
            if (m_Started && m_State == PlayState.Playing)
            {
                return;
            }
            m_Started = true;
            m_State = PlayState.Playing;
            m_Generation++;
            if (!s_Playing.Contains(this))
            {
                s_Playing.Add(this);
            }
            played?.Invoke(this);
        }

        public void Pause()
        {
            m_State = PlayState.Paused;
        }

        public void Resume()
        {
            if (m_Started)
            {
                m_State = PlayState.Playing;
            }
        }

        public void Stop()
        {
            TearDown();
        }

        public void RebuildGraph()
        {
            if (m_PlayableAsset != null)
            {
                BuildGraph();
            }
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which rebinds the graph's outputs to the director's
        /// current bindings.
        /// </summary>
        public void RebindPlayableGraphOutputs()
        {
        }

        public void SetGenericBinding(Object key, Object value)
        {
            if (key != null)
            {
                m_Bindings[key] = value;
            }
        }

        public Object GetGenericBinding(Object key)
        {
            return key != null && m_Bindings.TryGetValue(key, out Object value) ? value : null;
        }

        void BuildGraph()
        {
            if (m_Graph.m_State != null)
            {
                m_Graph.m_State.valid = false;
            }
            m_Graph = new PlayableGraph { m_State = new PlayableGraphState() };
        }

        void TearDown()
        {
            if (m_Graph.m_State != null)
            {
                m_Graph.m_State.valid = false;
            }
            m_Graph = default;
            m_State = PlayState.Paused;
            m_Time = 0d;
            s_Playing.Remove(this);
            if (m_Started)
            {
                m_Started = false;
                m_Generation++;
                stopped?.Invoke(this);
            }
        }

        static void AdvanceAll()
        {
            foreach (PlayableDirector director in s_Playing.ToArray())
            {
                if (director.m_Destroyed)
                {
                    s_Playing.Remove(director);
                }
                else if (director.m_State == PlayState.Playing && director.isActiveAndEnabled)
                {
                    director.Advance();
                }
            }
        }

        void Advance()
        {
            int generation = m_Generation;
            double length = m_PlayableAsset.duration;
            double t = m_Time + Time.deltaTime * m_Graph.m_State.speed;
            if (!Emit(Math.Min(t, length), generation))
            {
                return;
            }
            if (t >= length)
            {
                if (m_WrapMode == DirectorWrapMode.None)
                {
                    TearDown();
                    return;
                }
                if (m_WrapMode == DirectorWrapMode.Hold || length <= 0d)
                {
                    t = length;
                }
                else
                {
                    t %= length;
                    m_Emitted.Clear();
                    if (!Emit(t, generation))
                    {
                        return;
                    }
                }
            }
            m_Time = t;
        }

        /// <summary>Sends every signal not sent yet up to time t, in time order. False if a receiver restarted or stopped this director.</summary>
        bool Emit(double t, int generation)
        {
            if (!(m_PlayableAsset is TimelineAsset timeline))
            {
                return true;
            }
            List<(SignalEmitter emitter, TrackAsset track)> due = new List<(SignalEmitter, TrackAsset)>();
            for (int i = 0; i < timeline.outputTrackCount; i++)
            {
                TrackAsset track = timeline.GetOutputTrack(i);
                if (track.muted)
                {
                    continue;
                }
                foreach (IMarker marker in track.GetMarkers())
                {
                    if (marker is SignalEmitter emitter && emitter.time <= t && !m_Emitted.Contains(emitter))
                    {
                        due.Add((emitter, track));
                    }
                }
            }
            due.Sort((a, b) => a.emitter.time.CompareTo(b.emitter.time));
            foreach ((SignalEmitter emitter, TrackAsset track) in due)
            {
                m_Emitted.Add(emitter);
                Object bound = GetGenericBinding(track);
                GameObject target = bound as GameObject ?? (bound as Component)?.gameObject;
                if (target != null && emitter.asset != null)
                {
                    // Only SignalReceiver components on the bound object get the signal, and only
                    // their reaction to that asset runs; Unity passes the notification to every
                    // INotificationReceiver on the target.
                    foreach (SignalReceiver receiver in target.GetComponents<SignalReceiver>())
                    {
                        receiver.GetReaction(emitter.asset)?.Invoke();
                        if (generation != m_Generation)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
    }
}
