using UnityEngine;

namespace Bezier.BezierAnimation
{
    /// <summary>
    /// A node of a Bezier path with two tangent handles, stored as world-space offsets from the
    /// node. A segment leaves its start point toward outTangent and arrives at its end point from
    /// inTangent; zero handles make a straight segment.
    /// </summary>
    public class BezierCurveTransformPathPoint : MonoBehaviour
    {
        public Vector3 inTangent
        {
            get => m_InTangent;
            set => m_InTangent = value;
        }
        public Vector3 outTangent
        {
            get => m_OutTangent;
            set => m_OutTangent = value;
        }

        public Vector3 inTangentPosition => transform.position + m_InTangent;
        public Vector3 outTangentPosition => transform.position + m_OutTangent;

        [SerializeField] private Vector3 m_InTangent;
        [SerializeField] private Vector3 m_OutTangent;
    }
}
