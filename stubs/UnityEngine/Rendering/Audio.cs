// Stand-in for UnityEngine.AudioSource, AudioClip and UnityEngine.Audio (AudioMixer, AudioMixerSnapshot,
// AudioMixerGroup), written for this project; not Unity's code. Nothing is heard: an AudioSource plays for its
// clip's length on the stand-in's unscaled clock (for ever when looping); TransitionTo records the mixer's
// current snapshot (UnityStandIn.Host.CurrentSnapshot reads it). Mixers are made by the host (Host.CreateAudioMixer).
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        float m_Volume = 1f;
        bool m_Playing;
        float m_StartTime;

        public AudioClip clip { get; set; }

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        public bool loop { get; set; }

        public bool mute { get; set; }

        public bool playOnAwake { get; set; } = true;

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying => m_Playing && clip != null && isActiveAndEnabled && (loop || Time.unscaledTime - m_StartTime < clip.length);

        public void Play()
        {
            m_Playing = true;
            m_StartTime = Time.unscaledTime;
        }

        public void Stop() => m_Playing = false;
    }

    public sealed class AudioClip : Object
    {
        int m_Samples;
        int m_Channels;
        int m_Frequency;

        AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency };
        }

        public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f;

        public int samples => m_Samples;

        public int channels => m_Channels;

        public int frequency => m_Frequency;

        /// <summary>No sound data is kept: fills the buffer with silence.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Clear(data, 0, data.Length);
            return true;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        internal readonly List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();
        internal readonly List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();
        internal AudioMixerSnapshot m_Current;

        internal AudioMixer()
        {
        }

        public AudioMixerSnapshot FindSnapshot(string name) => m_Snapshots.Find(s => s.name == name);

        /// <summary>The groups whose name contains subPath (ignoring case), in the order they were made.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return m_Groups.FindAll(g => g.name.IndexOf(subPath ?? "", StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
        }
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixerSnapshot()
        {
        }

        public AudioMixer audioMixer { get; internal set; }

        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null)
            {
                audioMixer.m_Current = this;
            }
        }
    }

    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup()
        {
        }

        public AudioMixer audioMixer { get; internal set; }
    }
}
