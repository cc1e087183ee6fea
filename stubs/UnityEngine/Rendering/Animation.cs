// Stand-in for UnityEngine.Animator, AnimatorStateInfo, RuntimeAnimatorController, Animation and AnimationClip,
// written for this project; not Unity's code. No animation data exists: the Animator records its parameters,
// the triggers set (UnityStandIn.Host.AnimatorTriggers reads them) and the state that Play names; the state's
// normalizedTime runs on Time.time x speed over the length of the controller's clip of the same name (else 1 s).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        Dictionary<string, float> m_Parameters = new Dictionary<string, float>();
        HashSet<string> m_PendingTriggers = new HashSet<string>();
        internal List<string> m_TriggerLog = new List<string>();
        string m_State = "";
        float m_StateTime;
        float m_LastTime;
        float m_Speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public bool keepAnimatorControllerStateOnDisable { get; set; }

        public float speed
        {
            get => m_Speed;
            set
            {
                Advance();
                m_Speed = value;
            }
        }

        /// <summary>
        /// Triggers stay set until ResetTrigger or Rebind, unlike Unity, where a transition that
        /// uses a trigger clears it.
        /// </summary>
        public void SetTrigger(string name)
        {
            m_PendingTriggers.Add(name);
            m_TriggerLog.Add(name);
        }

        public void ResetTrigger(string name) => m_PendingTriggers.Remove(name);

        internal bool IsTriggerSet(string name) => m_PendingTriggers.Contains(name);

        public void SetBool(string name, bool value) => m_Parameters[name] = value ? 1f : 0f;

        public bool GetBool(string name) => m_PendingTriggers.Contains(name) || (m_Parameters.TryGetValue(name, out float v) && v != 0f);

        public void SetInteger(string name, int value) => m_Parameters[name] = value;

        public int GetInteger(string name) => m_Parameters.TryGetValue(name, out float v) ? (int)v : 0;

        public void SetFloat(string name, float value) => m_Parameters[name] = value;

        public float GetFloat(string name) => m_Parameters.TryGetValue(name, out float v) ? v : 0f;

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);

        /// <summary>Enters the state; an infinite normalizedTime restarts only a different state.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            Advance();
            if (float.IsInfinity(normalizedTime))
            {
                if (stateName == m_State)
                {
                    return;
                }
                normalizedTime = 0f;
            }
            m_State = stateName ?? "";
            m_StateTime = normalizedTime;
        }

        /// <summary>Hash 0 means the current state: only its time is set.</summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            Advance();
            if (stateNameHash != 0)
            {
                // The state becomes the hash's decimal text, so IsName with the state's real name
                // is false afterwards, unlike Unity.
                m_State = stateNameHash.ToString();
            }
            m_StateTime = float.IsInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        /// <summary>
        /// layerIndex is ignored: every layer reports the one recorded state, unlike Unity, which
        /// keeps a state per layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            return new AnimatorStateInfo(m_State, m_StateTime, StateLength());
        }

        /// <summary>Back to the default state with default parameters.</summary>
        public void Rebind()
        {
            m_Parameters.Clear();
            m_PendingTriggers.Clear();
            m_State = "";
            m_StateTime = 0f;
            m_LastTime = Time.time;
        }

        float StateLength()
        {
            AnimationClip[] clips = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : null;
            if (clips != null)
            {
                foreach (AnimationClip clip in clips)
                {
                    if (clip != null && clip.name == m_State && clip.length > 0f)
                    {
                        return clip.length;
                    }
                }
            }
            return 1f;
        }

        void Advance()
        {
            float now = Time.time;
            if (isActiveAndEnabled && now > m_LastTime)
            {
                m_StateTime += (now - m_LastTime) * m_Speed / StateLength();
            }
            m_LastTime = now;
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_Name;
        readonly float m_NormalizedTime;
        readonly float m_Length;

        internal AnimatorStateInfo(string name, float normalizedTime, float length)
        {
            m_Name = name;
            m_NormalizedTime = normalizedTime;
            m_Length = length;
        }

        /// <summary>Matches the state's name or its path on the base layer.</summary>
        public bool IsName(string name) => !string.IsNullOrEmpty(m_Name) && (name == m_Name || name == "Base Layer." + m_Name);

        public float normalizedTime => m_NormalizedTime;

        public float length => m_Length;
    }

    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] m_Clips = new AnimationClip[0];

        internal RuntimeAnimatorController()
        {
        }

        public AnimationClip[] animationClips => (AnimationClip[])m_Clips.Clone();
    }

    public sealed class AnimationClip : Object
    {
        internal float m_Length;

        public AnimationClip()
        {
        }

        public float length => m_Length;
    }

    /// <summary>The legacy Animation component: Play starts its clip, which plays for the clip's length.</summary>
    public sealed class Animation : Behaviour
    {
        float m_StartTime = float.NegativeInfinity;

        public AnimationClip clip { get; set; }

        public bool Play()
        {
            if (clip == null)
            {
                return false;
            }
            m_StartTime = Time.time;
            return true;
        }

        /// <summary>
        /// The clip's wrap mode is ignored, so a looping clip stops playing after one length,
        /// unlike Unity.
        /// </summary>
        public bool isPlaying => clip != null && isActiveAndEnabled && Time.time - m_StartTime < clip.length;
    }
}
