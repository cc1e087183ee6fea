/*
 * Holds one timed animation step, editable in the Unity inspector: a duration that cannot go below
 * zero and an easing curve, which default to one second and a linear ramp from 0 to 1.
 */
using System;
using UnityEngine;

namespace Bezier.BezierAnimation
{
    [Serializable]
    public class BezierCurveAnimationSegment
    {
        public float duration
        {
            get => m_Duration;
            // Negative input is stored as zero, so -2 becomes 0; the inspector writes the
            // serialized field directly and skips this check.
            set => m_Duration = value >= 0 ? value : 0;
        }    
        public AnimationCurve curve 
        {
            get => m_Curve;
            set => m_Curve = value;
        }

        [SerializeField] private float m_Duration = 1f;
        [SerializeField] private AnimationCurve m_Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    }
}
