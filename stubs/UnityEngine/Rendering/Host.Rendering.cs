// Host controls for the rendering, animation and audio stand-ins (not a Unity API), written for this project:
// the assets a scene would hold (clips, animator controllers, mixers, atlases) and what tests read back.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.U2D;

namespace UnityStandIn
{
    public static partial class Host
    {
        /// <summary>Every trigger SetTrigger was called with on this animator, in order (ResetTrigger does not remove them).</summary>
        public static IReadOnlyList<string> AnimatorTriggers(Animator animator) => animator.m_TriggerLog;

        /// <summary>Whether the trigger is set and not reset (no state machine consumes triggers here).</summary>
        public static bool IsTriggerSet(Animator animator, string trigger) => animator.IsTriggerSet(trigger);

        public static AnimationClip CreateAnimationClip(string name, float length)
        {
            return new AnimationClip { name = name, m_Length = length };
        }

        public static RuntimeAnimatorController CreateAnimatorController(string name, params AnimationClip[] clips)
        {
            return new RuntimeAnimatorController { name = name, m_Clips = clips ?? new AnimationClip[0] };
        }

        /// <summary>A mixer with the named snapshots and groups (none is current until a TransitionTo).</summary>
        public static AudioMixer CreateAudioMixer(string name, string[] snapshots, string[] groups)
        {
            AudioMixer mixer = new AudioMixer { name = name };
            foreach (string s in snapshots ?? new string[0])
            {
                mixer.m_Snapshots.Add(new AudioMixerSnapshot { name = s, audioMixer = mixer });
            }
            foreach (string g in groups ?? new string[0])
            {
                mixer.m_Groups.Add(new AudioMixerGroup { name = g, audioMixer = mixer });
            }
            return mixer;
        }

        /// <summary>The snapshot of the last TransitionTo on this mixer, or null.</summary>
        public static AudioMixerSnapshot CurrentSnapshot(AudioMixer mixer) => mixer.m_Current;

        public static SpriteAtlas CreateSpriteAtlas(string name, params Sprite[] sprites)
        {
            SpriteAtlas atlas = new SpriteAtlas { name = name };
            atlas.m_Sprites.AddRange(sprites ?? new Sprite[0]);
            return atlas;
        }

        /// <summary>Raises SpriteAtlasManager.atlasRequested as Unity does for a late-bound atlas; false when nobody listens.</summary>
        public static bool RequestAtlas(string tag, Action<SpriteAtlas> callback) => SpriteAtlasManager.Request(tag, callback);
    }
}
