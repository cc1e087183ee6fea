// Stand-in for the Timeline package (UnityEngine.Timeline), written for this project: TimelineAsset, TrackAsset,
// SignalTrack, AnimationTrack, AudioTrack, IMarker, SignalEmitter, SignalAsset and the SignalReceiver component.
// Content is built in code as in Unity's editor API: ScriptableObject.CreateInstance<TimelineAsset>(),
// timeline.CreateTrack<SignalTrack>("Signal Track"), track.CreateMarker<SignalEmitter>(0.5).asset = signal.
// A timeline lasts fixedDuration when that is set, otherwise until its last marker.
// PlayableDirector (Playables.cs) plays them and sends the signals.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public interface IMarker
    {
        double time { get; set; }
    }

    public class TimelineAsset : PlayableAsset
    {
        readonly List<TrackAsset> m_Tracks = new List<TrackAsset>();

        public double fixedDuration { get; set; }

        public override double duration
        {
            get
            {
                if (fixedDuration > 0d)
                {
                    return fixedDuration;
                }
                double end = 0d;
                foreach (TrackAsset track in m_Tracks)
                {
                    foreach (IMarker marker in track.GetMarkers())
                    {
                        end = Math.Max(end, marker.time);
                    }
                }
                return end;
            }
        }

        public int outputTrackCount => m_Tracks.Count;

        public TrackAsset GetOutputTrack(int index) => m_Tracks[index];

        public override IEnumerable<PlayableBinding> outputs
        {
            get
            {
                foreach (TrackAsset track in m_Tracks)
                {
                    yield return new PlayableBinding { streamName = track.name, sourceObject = track };
                }
            }
        }

        public T CreateTrack<T>(string trackName) where T : TrackAsset, new()
        {
            T track = ScriptableObject.CreateInstance<T>();
            track.name = trackName;
            m_Tracks.Add(track);
            return track;
        }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        readonly List<IMarker> m_Markers = new List<IMarker>();

        public bool muted { get; set; }

        public IEnumerable<IMarker> GetMarkers() => m_Markers.AsReadOnly();

        public T CreateMarker<T>(double time) where T : ScriptableObject, IMarker
        {
            T marker = ScriptableObject.CreateInstance<T>();
            marker.time = time;
            m_Markers.Add(marker);
            return marker;
        }
    }

    public class SignalTrack : TrackAsset
    {
    }

    public class AnimationTrack : TrackAsset
    {
    }

    public class AudioTrack : TrackAsset
    {
    }

    public class SignalAsset : ScriptableObject
    {
    }

    public class SignalEmitter : ScriptableObject, IMarker
    {
        public double time { get; set; }

        public SignalAsset asset { get; set; }
    }

    /// <summary>Runs the UnityEvent that belongs to a signal when a timeline bound to this object emits it.</summary>
    public class SignalReceiver : MonoBehaviour
    {
        [SerializeField] List<SignalAsset> m_Signals = new List<SignalAsset>();
        [SerializeField] List<UnityEvent> m_Reactions = new List<UnityEvent>();

        public void AddReaction(SignalAsset asset, UnityEvent reaction)
        {
            if (asset == null)
            {
                throw new ArgumentNullException(nameof(asset));
            }
            if (m_Signals.Contains(asset))
            {
                throw new ArgumentException("This signal asset already has a reaction.");
            }
            m_Signals.Add(asset);
            m_Reactions.Add(reaction);
        }

        public UnityEvent GetReaction(SignalAsset key)
        {
            int index = m_Signals.IndexOf(key);
            return index < 0 ? null : m_Reactions[index];
        }
    }
}
