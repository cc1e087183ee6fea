/*
 * Adds start and end path points to a timed animation step and can swap them in place. The
 * duration and curve come from the base class.
 */
using System;
using UnityEngine;

namespace Bezier.BezierAnimation
{
    [Serializable]
    public class BezierCurveTransformSegment : BezierCurveAnimationSegment
    {
        [SerializeField] private BezierCurveTransformPathPoint m_StartPoint;
        [SerializeField] private BezierCurveTransformPathPoint m_EndPoint;
        public BezierCurveTransformPathPoint startPoint
        {
            get => m_StartPoint;
            set => m_StartPoint = value;
        }
        public BezierCurveTransformPathPoint endPoint
        {
            get => m_EndPoint;
            set => m_EndPoint = value;
        }

        /// <summary>
        /// Swaps the two points through a temporary, so a second call restores the original order;
        /// the duration and curve stay unchanged.
        /// </summary>
        public void Reverse()
        {
            var tempStartPoint = m_StartPoint;
            m_StartPoint = m_EndPoint;
            m_EndPoint = tempStartPoint;
        }
    }
}
