// Stand-in for UnityEngine.AnimationCurve and UnityEngine.Keyframe, written for this project (not Unity's code).
// Keys sorted by time; between two keys the value is a cubic Hermite spline on their tangents;
// outside the keys the curve holds the first or last value (clamped wrap mode).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set
            {
                m_Keys.Clear();
                if (value != null)
                {
                    m_Keys.AddRange(value);
                    m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
                }
            }
        }

        public int length => m_Keys.Count;

        public Keyframe this[int index] => m_Keys[index];

        /// <summary>A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0)
            {
                return 0f;
            }
            if (time <= m_Keys[0].time)
            {
                return m_Keys[0].value;
            }
            if (time >= m_Keys[n - 1].time)
            {
                return m_Keys[n - 1].value;
            }
            int i = 1;
            while (m_Keys[i].time < time)
            {
                i++;
            }
            Keyframe a = m_Keys[i - 1];
            Keyframe b = m_Keys[i];
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
            {
                return a.value; // stepped
            }
            float dt = b.time - a.time;
            float s = (time - a.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }

        /// <summary>Adds a key with a smooth tangent (the mean slope to its neighbours).
        /// Returns its index, or -1 when a key already sits at that time.</summary>
        public int AddKey(float time, float value)
        {
            int i = AddKey(new Keyframe(time, value));
            if (i >= 0)
            {
                float slope = NeighbourSlope(i);
                m_Keys[i] = new Keyframe(time, value, slope, slope);
            }
            return i;
        }

        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time < key.time)
            {
                i++;
            }
            if (i < m_Keys.Count && m_Keys[i].time == key.time)
            {
                return -1;
            }
            m_Keys.Insert(i, key);
            return i;
        }

        public void RemoveKey(int index)
        {
            if (index < 0 || index >= m_Keys.Count)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            m_Keys.RemoveAt(index);
        }

        /// <summary>Makes the key's tangents equal; weight 0 gives the mean of its in and out tangents,
        /// -1 keeps the in tangent and 1 the out tangent.</summary>
        public void SmoothTangents(int index, float weight)
        {
            if (index < 0 || index >= m_Keys.Count)
            {
                return;
            }
            Keyframe k = m_Keys[index];
            float w = Mathf.Clamp(weight, -1f, 1f);
            float t = ((1f - w) * k.inTangent + (1f + w) * k.outTangent) * 0.5f;
            k.inTangent = t;
            k.outTangent = t;
            m_Keys[index] = k;
        }

        float NeighbourSlope(int i)
        {
            Keyframe k = m_Keys[i];
            bool hasPrev = i > 0;
            bool hasNext = i < m_Keys.Count - 1;
            float before = hasPrev ? (k.value - m_Keys[i - 1].value) / (k.time - m_Keys[i - 1].time) : 0f;
            float after = hasNext ? (m_Keys[i + 1].value - k.value) / (m_Keys[i + 1].time - k.time) : 0f;
            if (hasPrev && hasNext)
            {
                return (before + after) * 0.5f;
            }
            return hasPrev ? before : after;
        }
    }
}
