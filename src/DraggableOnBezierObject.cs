/*
 * Lets the player drag an object along a cubic Bezier curve. Start samples the curve into a
 * polyline of precision + 1 points, can draw it with an added LineRenderer, and snaps the object
 * to the first point. MouseDown records the position and turns dragging on; while it is on, Update
 * moves the object each frame to the polyline point that the follow type selects. MouseUp turns
 * dragging off, and ReturnToStartPosition puts the object back where the last drag began.
 */
using System.Collections.Generic;
using UnityEngine;

public class DraggableOnBezierObject : Interfaces.Interactable.InteractableObject
{
    /// <summary>
    /// The four curve points are absolute positions, used as control points in the order start,
    /// start tangent, end tangent, end.
    /// </summary>
    [HideInInspector]
    public Vector3 startPoint = new Vector3(-0, 0f, 0f);
    [HideInInspector]
    public Vector3 endPoint = new Vector3(-2f, 2f, 0f);
    [HideInInspector]
    public Vector3 startTangent = Vector3.zero;
    [HideInInspector]
    public Vector3 endTangent = Vector3.zero;

    public enum BezierFollowType
    {
        Unrestricted,
        PinToX,
        PinToY
    }

    /// <summary>
    /// Number of curve segments; 100 gives 101 sampled points.
    /// </summary>
    public int precision = 100;

    private Vector3 mouseStartPosition, objectStartPosition;
    private List<Vector3> linePoints;

    private LineRenderer _lr;
    public bool drawLine = false;


    public BezierFollowType bezierFollowType;

    bool dragStarted = false;

    /// <summary>
    /// An editor reset lays the control points on a straight line one unit to the right, with the
    /// tangents at a quarter and three quarters of the way.
    /// </summary>
    private void Reset()
    {
        startPoint = transform.position;
        endPoint = startPoint + new Vector3(1f, 0f, 0f);
        startTangent = startPoint + new Vector3(0.25f, 0f, 0f);
        endTangent = startPoint + new Vector3(0.75f, 0f, 0f);
    }


    // Start is called before the first frame update
    void Start()
    {
        if (drawLine)
        {
            _lr = gameObject.AddComponent<LineRenderer>();
            _lr.startWidth = 0.1f;
            _lr.endWidth = 0.1f;
            _lr.positionCount = precision + 1;
        }

        linePoints = new List<Vector3>();

        for (int i = 0; i <= precision; i++)
        {
            float t = (float)i / (float)precision;
            Vector3 position = CalculatePosition(t, startPoint, startTangent, endTangent, endPoint);
            linePoints.Add(position);
            if (drawLine)
                _lr.SetPosition(i, position);
        }

        transform.position = linePoints[0];
    }

    public override void MouseDown(Vector3 mousePosition)
    {
        objectStartPosition = transform.position;
        dragStarted = true;
    }

    public override void MouseUp(Vector3 mousePosition)
    {
        base.MouseUp(mousePosition);
        dragStarted = false;
    }

    void Update()
    {
        if (dragStarted)
        {
            switch (bezierFollowType)
            {
                default:
                    break;

                case BezierFollowType.Unrestricted:
                    Unrestricted();
                    break;

                case BezierFollowType.PinToX:
                    PinToX();
                    break;

                case BezierFollowType.PinToY:
                    PinToY();
                    break;
            }
        }
    }


    /// <summary>
    /// Projects the mouse onto each polyline segment and keeps the nearest projection; the object's
    /// z becomes 0 because the result is a Vector2.
    /// </summary>
    void Unrestricted()
    {
        Vector2 mousePosition = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);

        Vector2 closestPoint = Vector2.zero;

        float smallestPointDistance = float.MaxValue;
        for (int i = 0; i < linePoints.Count - 1; i++)
        {
            Vector2 p1 = (Vector2)linePoints[i];
            Vector2 p2 = (Vector2)linePoints[i + 1];
            Vector2 closestPointOnLine = GetClosestPoint(p1, p2, mousePosition);
            float distance = Vector2.Distance(closestPointOnLine, mousePosition);
            if (distance < smallestPointDistance)
            {
                smallestPointDistance = distance;
                closestPoint = closestPointOnLine;
            }
        }
        transform.position = (Vector3)closestPoint;
    }

    void PinToX()
    {
        Vector2 mousePosition = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector2 closestPoint = Vector2.zero;

        float smallestPointDistance = float.MaxValue;
        for (int i = 0; i < linePoints.Count - 1; i++)
        {
            // Only the x distance counts, and the comparison is strict, so on a tie the earlier
            // sample wins.
            float distance = Mathf.Abs(mousePosition.x - linePoints[i].x);
            if (distance < smallestPointDistance)
            {
                smallestPointDistance = distance;
                closestPoint = (Vector2)linePoints[i];
            }
        }
        transform.position = (Vector3)closestPoint;
    }

    void PinToY()
    {
        Vector2 mousePosition = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector2 closestPoint = Vector2.zero;

        float smallestPointDistance = float.MaxValue;
        for (int i = 0; i < linePoints.Count - 1; i++)
        {
            float distance = Mathf.Abs(mousePosition.y - linePoints[i].y);
            if (distance < smallestPointDistance)
            {
                smallestPointDistance = distance;
                closestPoint = (Vector2)linePoints[i];
            }
        }
        transform.position = (Vector3)closestPoint;
    }

    /// <summary>
    /// Projects p3 onto segment p1-p2 and clamps the result to its ends: for p1 (0,0), p2 (2,0) and
    /// p3 (1,5), the dot product 1 divided by length 2 gives t = 0.5 and the point (1,0).
    /// </summary>
    Vector2 GetClosestPoint(Vector2 p1, Vector2 p2, Vector2 p3)
    {
        Vector2 line1 = p3 - p1;
        Vector2 line2 = p2 - p1;
        float t = Mathf.Clamp01(Vector2.Dot(line1, line2.normalized) / line2.magnitude);
        return p1 + line2 * t;
    }

    /// <summary>
    /// Movement comes from Update reading the mouse itself, so the position passed here is only
    /// forwarded to the base class.
    /// </summary>
    public override void MouseDrag(Vector3 mousePosition)
    {
        base.MouseDrag(mousePosition);
    }

    /// <summary>
    /// Cubic Bezier in Bernstein form; at t = 0.5 the weights are 0.125, 0.375, 0.375 and 0.125, so
    /// the Reset points give x = 0.5 from startPoint.
    /// </summary>
    Vector3 CalculatePosition(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        float u = 1 - t;
        float tt = t * t;
        float uu = u * u;
        float uuu = uu * u;
        float ttt = tt * t;

        return (uuu * p0) + (3 * uu * t * p1) + (3 * u * tt * p2) + (ttt * p3);
    }

    public void ReturnToStartPosition()
    {
        transform.position = objectStartPosition;
    }
}
