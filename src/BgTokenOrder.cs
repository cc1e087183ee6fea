/*
 * Data types for the token-ordering game: slot-token pairs for layouts and occupancy, links from
 * slots to path points, and the pair of path points that GetSegment builds.
 */
using System;
using Bezier.BezierAnimation;
using UnityEngine;

[Serializable]
public class BgTokenOrder
{
    public GameObject token;
    public GameObject slot;

    /// <summary>
    /// Copies both references into a new entry, so changing occupancy leaves the start list's
    /// entries untouched.
    /// </summary>
    public BgTokenOrder(BgTokenOrder t)
    {
        this.token = t.token;
        this.slot = t.slot;
    }
}

[Serializable]
public class BgSlotsOrder
{
    public GameObject slot;
    public BezierCurveTransformPathPoint BezierPathPoint;
}

[Serializable]
public class BgBezierSegment
{
    public BezierCurveTransformPathPoint start;
    public BezierCurveTransformPathPoint end;

    public BgBezierSegment(BezierCurveTransformPathPoint a, BezierCurveTransformPathPoint b)
    {
        start = a;
        end = b;
    }

    public override string ToString()
    {
        if (start != null && end != null)
            return "Segment";
        return "null";
    }
}
