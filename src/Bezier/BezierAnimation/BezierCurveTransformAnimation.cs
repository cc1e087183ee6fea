using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Bezier.BezierAnimation
{
    /// <summary>
    /// Moves target along the cubic segments in list order, each over its duration and eased by
    /// its curve, on the frame clock. Play snaps the target to the first point; the end event is
    /// raised once the last segment is done.
    /// </summary>
    public class BezierCurveTransformAnimation : BezierCurveAnimation
    {
        /// <summary>
        /// Per-axis min (x) and max (y) of a random tangent offset.
        /// </summary>
        [Serializable]
        public struct RandomTangent
        {
            public Vector2 minMaxX;
            public Vector2 minMaxY;
            public Vector2 minMaxZ;
        }

        public Transform target
        {
            get => m_Target;
            set => m_Target = value;
        }
        public List<BezierCurveTransformSegment> segments
        {
            get => m_Segments;
            set => m_Segments = value;
        }
        /// <summary>
        /// The segment being played, or the first one before Play; null without segments.
        /// </summary>
        public BezierCurveTransformSegment activeSegment =>
            m_ActiveSegmentIndex < m_Segments.Count ? m_Segments[m_ActiveSegmentIndex] : null;
        /// <summary>
        /// Duration of the active segment, e.g. to wait for a one-segment path to finish.
        /// </summary>
        public float segmentTime => activeSegment != null ? activeSegment.duration : 0f;

        [SerializeField] private Transform m_Target;
        [SerializeField] private List<BezierCurveTransformSegment> m_Segments = new List<BezierCurveTransformSegment>();

        private int m_ActiveSegmentIndex;
        private float m_SegmentElapsed;
        private bool m_IsPlaying;
        /// <summary>
        /// Set for the temporary paths of CreateRandomBezier, which remove themselves at the end.
        /// </summary>
        private bool m_DestroyOnEnd;

        /// <summary>
        /// Restarts from the first segment; does nothing without a target or segments.
        /// </summary>
        public override void Play()
        {
            m_ActiveSegmentIndex = 0;
            m_SegmentElapsed = 0f;
            if (m_Target == null || m_Segments.Count == 0)
            {
                return;
            }

            m_IsPlaying = true;
            m_Target.position = Evaluate(m_Segments[0], 0f);
        }

        private void Update()
        {
            if (!m_IsPlaying)
            {
                return;
            }
            if (m_Target == null)
            {
                m_IsPlaying = false;
                return;
            }

            BezierCurveTransformSegment segment = m_Segments[m_ActiveSegmentIndex];
            m_SegmentElapsed += Time.deltaTime;
            float t = segment.duration > 0f ? Mathf.Clamp01(m_SegmentElapsed / segment.duration) : 1f;
            if (segment.curve != null && segment.curve.length > 0)
            {
                t = segment.curve.Evaluate(t);
            }
            m_Target.position = Evaluate(segment, t);

            if (m_SegmentElapsed < segment.duration)
            {
                return;
            }

            // The time left over carries into the next segment.
            if (m_ActiveSegmentIndex < m_Segments.Count - 1)
            {
                m_SegmentElapsed -= segment.duration;
                m_ActiveSegmentIndex++;
                return;
            }

            m_IsPlaying = false;
            RaiseAnimationEnd();
            if (m_DestroyOnEnd)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Cubic Bezier from the start point to the end point through their tangent handles.
        /// </summary>
        private static Vector3 Evaluate(BezierCurveTransformSegment segment, float t)
        {
            Vector3 p0 = segment.startPoint.transform.position;
            Vector3 p1 = segment.startPoint.outTangentPosition;
            Vector3 p2 = segment.endPoint.inTangentPosition;
            Vector3 p3 = segment.endPoint.transform.position;
            float u = 1f - t;

            return (u * u * u) * p0 + (3f * u * u * t) * p1 + (3f * u * t * t) * p2 + (t * t * t) * p3;
        }

        /// <summary>
        /// Animates target from one point to another along a one-segment path whose tangents are
        /// random offsets within the given ranges. The path is a new object that destroys itself
        /// when the animation ends.
        /// </summary>
        public static BezierCurveTransformAnimation CreateRandomBezier(Transform target, Vector3 from, Vector3 to,
            RandomTangent startTangent, RandomTangent endTangent, float duration)
        {
            var pathObject = new GameObject("RandomBezier");

            var startPoint = new GameObject("StartPoint").AddComponent<BezierCurveTransformPathPoint>();
            startPoint.transform.SetParent(pathObject.transform);
            startPoint.transform.position = from;
            startPoint.outTangent = RandomOffset(startTangent);

            var endPoint = new GameObject("EndPoint").AddComponent<BezierCurveTransformPathPoint>();
            endPoint.transform.SetParent(pathObject.transform);
            endPoint.transform.position = to;
            endPoint.inTangent = RandomOffset(endTangent);

            var segment = new BezierCurveTransformSegment();
            segment.startPoint = startPoint;
            segment.endPoint = endPoint;
            segment.duration = duration;

            var animation = pathObject.AddComponent<BezierCurveTransformAnimation>();
            animation.m_DestroyOnEnd = true;
            animation.target = target;
            animation.segments.Add(segment);
            animation.Play();
            return animation;
        }

        private static Vector3 RandomOffset(RandomTangent tangent)
        {
            return new Vector3(
                Random.Range(tangent.minMaxX.x, tangent.minMaxX.y),
                Random.Range(tangent.minMaxY.x, tangent.minMaxY.y),
                Random.Range(tangent.minMaxZ.x, tangent.minMaxZ.y));
        }
    }
}
