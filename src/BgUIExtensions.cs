/*
 * Extension methods for Unity UI scroll views. TransformBoundsTo turns a RectTransform's four
 * world corners into a box in another transform's local space. NormalizeScrollDistance turns a
 * distance into a fraction of the scrollable range. ScrollToCenter combines both to set the
 * normalized position that centres a target. The corners buffer is shared and overwritten by each
 * call.
 */
using UnityEngine;
using UnityEngine.UI;

public static class BgUIExtensions
{

    public static Bounds TransformBoundsTo(this RectTransform source, Transform target)
    {
        var bounds = new Bounds();
        // A null source returns an empty box centred at the origin.
        if (source != null)
        {
            source.GetWorldCorners(corners);

            var vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

            var matrix = target.worldToLocalMatrix;
            for (int i = 0; i < 4; i++)
            {
                var v = matrix.MultiplyPoint3x4(corners[i]);
                vMin = Vector3.Min(v, vMin);
                vMax = Vector3.Max(v, vMax);
            }

            // Starting from a zero-size box at vMin and encapsulating vMax gives exactly the
            // min..max box.
            bounds = new Bounds(vMin, Vector3.zero);
            bounds.Encapsulate(vMax);
        }

        return bounds;
    }

    public static float NormalizeScrollDistance(this ScrollRect scrollRect, int axis, float distance)
    {
        var viewport = scrollRect.viewport ?? scrollRect.GetComponent<RectTransform>();
        var viewRect = new Bounds(viewport.rect.center, viewport.rect.size);

        var contentBounds = scrollRect.content != null
            ? scrollRect.content.TransformBoundsTo(viewport)
            : new Bounds();

        // This is the scrollable range, which is content minus view. If the content is no larger
        // than the view it is zero or negative, and there is nothing to scroll, so zero is returned.
        var contentSize = contentBounds.size[axis] - viewRect.size[axis];
        if (contentSize <= 0f)
            return 0f;
        return distance / contentSize;
    }

    public static void ScrollToCenter(
        this ScrollRect scrollRect,
        RectTransform target,
        RectTransform.Axis axis = RectTransform.Axis.Vertical
        )
    {
        var viewport = scrollRect.viewport ?? scrollRect.GetComponent<RectTransform>();
        var viewRect = viewport.rect;

        var targetBounds = target.TransformBoundsTo(viewport);

        if (axis == RectTransform.Axis.Vertical)
        {
            // For example, content 1000 tall in a 400 view leaves 600 to scroll. A target 150
            // below the centre gives 0.25, so a position of 1 becomes 0.75. The clamp keeps
            // targets near the ends within 0..1.
            var distToCenter = viewRect.center.y - targetBounds.center.y;
            var difference = scrollRect.verticalNormalizedPosition - scrollRect.NormalizeScrollDistance(1, distToCenter);
            scrollRect.verticalNormalizedPosition = Mathf.Clamp(difference, 0, 1);
        }
        else
        {
            var distToCenter = viewRect.center.x - targetBounds.center.x;
            var difference = scrollRect.horizontalNormalizedPosition - scrollRect.NormalizeScrollDistance(0, distToCenter);
            scrollRect.horizontalNormalizedPosition = Mathf.Clamp(difference, 0, 1);
        }
    }

    /// <summary>
    /// Reused by each call of TransformBoundsTo instead of allocating a new array.
    /// </summary>
    static readonly Vector3[] corners = new Vector3[4];


}
