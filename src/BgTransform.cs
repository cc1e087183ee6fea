/*
 * Drives a sprite object's motion from inspector switches and mouse input. Play starts the
 * configured tweens, and each tween is a coroutine that interpolates rotation, scale or position
 * over a set time. Each kind of tween keeps its own coroutine handle, so starting a kind again
 * stops its previous run. Play also computes the drag box that MouseDrag later clamps to. The
 * MouseDown, MouseDrag and MouseUp overrides handle dragging within that box, following the cursor
 * and following another object; they raise the sprite's sorting order while it is pressed and
 * restore it on release.
 */
using Interfaces.Interactable;
using MyBox;
using System.Collections;
using UnityEngine;

public class BgTransform : InteractableObject
{

    public enum Direction { CCW, CW }
    public enum Space { Local, Global }

    /// <summary>
    /// Gates MouseDown and MouseUp only, and is set through CanFollowCursor; MouseDrag runs
    /// whatever its value.
    /// </summary>
    private bool canFollowCursor = true;

    public bool playOnStart;
    public bool playOnEnable;
    public float delayOnStart;

    public BgEventSystem onPlay;

    public BgEventSystem onMouseDown;
    public BgEventSystem onMouseUp;

    [Space(20f), Header("Rotate once for degree")]
    public bool rotateOnce;
    [ConditionalField("rotateOnce")]
    public float rotateOnceDegree;
    [ConditionalField("rotateOnce")]
    public float rotateOnceTime;

    [Header("Rotate to degree")]
    public bool rotateToDegree;
    [ConditionalField("rotateToDegree")]
    public Space rotateToDegreeSpace;
    [ConditionalField("rotateToDegree")]
    public float rotateToDegreeDegree;
    [ConditionalField("rotateToDegree")]
    public float rotateToDegreeTime;

    [Header("Rotate full circle")]
    public bool rotateFullCircle;
    [ConditionalField("rotateFullCircle")]
    public Direction fullRotateDir;
    [ConditionalField("rotateFullCircle")]
    public bool rotateFullCircleDontStop;
    [ConditionalField("rotateFullCircle")]
    public int numberOfRotations;
    [ConditionalField("rotateFullCircle")]
    public float rotateFullCircleTime;

    [Header("Scale to")]
    public bool scaleTo;
    [ConditionalField("scaleTo")]
    public Vector3 scale;
    [ConditionalField("scaleTo")]
    public float scaleToTime;
    [ConditionalField("scaleTo")]
    public BgEventSystem onScaleToFinish;

    [Header("Move to position")]
    public bool moveToPosition;
    [ConditionalField("moveToPosition")]
    public Space moveToPositionSpace;
    [ConditionalField("moveToPosition")]
    public Vector3 newPosition;
    [ConditionalField("moveToPosition")]
    public float moveToPositionTime;

    [Header("Move for")]
    public bool moveFor;
    [ConditionalField("moveFor")]
    public Vector3 moveForPosition;
    [ConditionalField("moveFor")]
    public float moveForTime;

    [Header("Draggable On Line")]
    public bool dragg;
    [ConditionalField("dragg")]
    public Transform startPosition;
    [ConditionalField("dragg")]
    public Transform endPosition;

    private Vector3 mouseStartPosition;
    private Vector3 objectStartPosition;
    /// <summary>
    /// Axis-aligned world-space box set by Play: x holds the minimum and y the maximum of each
    /// axis. Until Play runs with dragg set, both keep their default of zero.
    /// </summary>
    private Vector2 xLimits;
    private Vector2 yLimits;

    [Header("Follow Currsor")]
    public bool followCursor;
    [ConditionalField("followCursor")]
    public Transform resetPosition;
    [Tooltip("Set inactive object that will act as bounds, if it is not set there will be no boundaries")]
    [ConditionalField("followCursor")]
    public BoxCollider2D bounds;

    [Header("Follow Object")]
    public bool followObject;
    [ConditionalField("followObject")]
    public bool followIfObjectIsActive;
    [ConditionalField("followObject")]
    public bool copyVisibility;
    [ConditionalField("followObject")]
    public Transform objToFollow;

    /// <summary>
    /// There is one handle per kind of tween. Starting a tween of a kind stops the run already
    /// stored here, so two rotations or two moves never fight over the transform.
    /// </summary>
    private Coroutine rotationCo;
    private Coroutine scaleCo;
    private Coroutine moveCo;
    /// <summary>
    /// Captured in Start in the same space that MoveToPositionCo will use, so ReturnToStartPosition
    /// can pass it straight back.
    /// </summary>
    private Vector3 originalPosition;

    public int mouseDownSortingOrder = 10;
    /// <summary>
    /// Sorting order saved on MouseDown and put back on MouseUp.
    /// </summary>
    private int mouseUpSortingOrder = 0;

    private void Start()
    {
        if (moveToPositionSpace == Space.Global)
            originalPosition = transform.position;
        else
            originalPosition = transform.localPosition;

        // A delay of exactly zero plays in this frame; any other delay goes through PlayCo, which
        // waits that many seconds first.
        if (playOnStart)
            if (delayOnStart == 0)
                Play();
            else
                StartCoroutine(PlayCo());
    }

    private void OnEnable()
    {
        // Same delay rule as Start, applied every time the object is enabled.
        if (playOnEnable)
            if (delayOnStart == 0)
                Play();
            else
                StartCoroutine(PlayCo());
    }

    IEnumerator PlayCo()
    {
        yield return new WaitForSeconds(delayOnStart);
        Play();
    }

    public void Play()
    {
        onPlay.InvokeEvents();

        // The three rotation modes share rotationCo, so only one is started: rotateOnce wins over
        // rotateToDegree, which wins over rotateFullCircle. Scaling runs alongside whichever
        // rotation is chosen.
        if (rotateOnce)
            RotateOnce();
        else if (rotateToDegree)
            RotateToDegree();
        else if (rotateFullCircle)
            RotateFullCircle();

        if (scaleTo)
            Scale();

        // The two moves share moveCo in the same way, with moveToPosition taking priority over
        // moveFor.
        if (moveToPosition)
            MoveToPosition();
        else if (moveFor)
            MoveFor();

        // The drag box spans the world positions of the two end transforms. For example, start
        // (0,0) and end (4,2) give x 0..4 and y 0..2.
        if (dragg)
        {
            xLimits.x = Mathf.Min(startPosition.position.x, endPosition.position.x);
            xLimits.y = Mathf.Max(startPosition.position.x, endPosition.position.x);
            yLimits.x = Mathf.Min(startPosition.position.y, endPosition.position.y);
            yLimits.y = Mathf.Max(startPosition.position.y, endPosition.position.y);
        }
    }

    public void RotateOnce()
    {
        if (rotationCo != null)
            StopCoroutine(rotationCo);

        rotationCo = StartCoroutine(RotateOnceCo());
    }

    IEnumerator RotateOnceCo()
    {
        float elapsed = 0;

        Quaternion startRotation = transform.localRotation;
        // Multiplying on the right turns the object by rotateOnceDegree about its own z axis,
        // relative to its current rotation.
        Quaternion endRotation = startRotation * Quaternion.Euler(0, 0, rotateOnceDegree);
        // A zero or negative time snaps to the end and skips the loop, which would otherwise
        // divide by that time.
        if (rotateOnceTime <= 0)
        {
            transform.localRotation = endRotation;
            yield break;
        }

        while (elapsed < rotateOnceTime)
        {
            elapsed += Time.deltaTime;
            // The last frame pushes elapsed past the time, e.g. 1.2 of 1.0 after deltas of 0.3.
            // Quaternion.Lerp clamps t to 1, so the run ends exactly on endRotation.
            transform.localRotation = Quaternion.Lerp(startRotation, endRotation, elapsed / rotateOnceTime);
            yield return null;
        }
    }
    /// <summary>
    /// Begins a press at the current cursor position, subject to all of MouseDown's guards.
    /// </summary>
    public void FollowCurosr()
    {
        MouseDown(Input.mousePosition);
    }
    public void RotateToDegree()
    {
        if (rotationCo != null)
            StopCoroutine(rotationCo);

        rotationCo = StartCoroutine(RotateToDegreeCo());
    }

    IEnumerator RotateToDegreeCo()
    {
        float elapsed = 0;

        Quaternion startRotation = transform.localRotation;
        if (rotateToDegreeSpace == Space.Global)
            startRotation = transform.rotation;
        // The target is absolute: z becomes rotateToDegreeDegree and x and y become zero, in world
        // or local space according to rotateToDegreeSpace.
        Quaternion endRotation = Quaternion.Euler(0, 0, rotateToDegreeDegree);
        if (rotateToDegreeTime <= 0)
        {
            if (rotateToDegreeSpace == Space.Global)
                transform.rotation = endRotation;
            else
                transform.localRotation = endRotation;

            yield break;
        }

        while (elapsed < rotateToDegreeTime)
        {
            elapsed += Time.deltaTime;
            if (rotateToDegreeSpace == Space.Global)
                transform.rotation = Quaternion.Lerp(startRotation, endRotation, elapsed / rotateToDegreeTime);
            else
                transform.localRotation = Quaternion.Lerp(startRotation, endRotation, elapsed / rotateToDegreeTime);
            yield return null;
        }
    }

    public void RotateFullCircle()
    {
        if (rotationCo != null)
            StopCoroutine(rotationCo);

        rotationCo = StartCoroutine(RotateFullCircleCo());
    }

    IEnumerator RotateFullCircleCo()
    {
        // Each turn is split into two 180 degree half-turns, each lasting half of
        // rotateFullCircleTime, because a single interpolation from a rotation back to itself
        // would not move.
        Quaternion startRotation = transform.localRotation;

        int rotatedTime = 0;
        float halfTime = rotateFullCircleTime / 2;

        // With rotateFullCircleDontStop set, it keeps turning until the coroutine is stopped;
        // otherwise it ends after numberOfRotations full turns.
        while (rotateFullCircleDontStop || rotatedTime < numberOfRotations)
        {
            float elapsed = 0;

            Quaternion endRotation;
            if (fullRotateDir == Direction.CCW)
                endRotation = startRotation * Quaternion.Euler(0, 0, -180);
            else
                endRotation = startRotation * Quaternion.Euler(0, 0, 180);

            while (elapsed < halfTime)
            {
                elapsed += Time.deltaTime;
                transform.localRotation = Quaternion.Lerp(startRotation, endRotation, elapsed / halfTime);
                yield return null;
            }

            // Carries the overshoot of the first half into the second. With halfTime 0.5, an
            // elapsed of 0.52 starts the second half at 0.02.
            elapsed %= halfTime;

            Quaternion newStart = endRotation;
            if (fullRotateDir == Direction.CCW)
                endRotation *= Quaternion.Euler(0, 0, -180);
            else
                endRotation *= Quaternion.Euler(0, 0, 180);

            while (elapsed < halfTime)
            {
                elapsed += Time.deltaTime;
                transform.localRotation = Quaternion.Lerp(newStart, endRotation, elapsed / halfTime);
                yield return null;
            }

            rotatedTime++;

            // When the time is zero or negative, both inner loops are skipped, so this yield makes
            // every turn take at least one frame and keeps an endless loop from running without
            // ever yielding.
            if (halfTime <= 0)
                yield return null;
        }
    }

    public void Scale()
    {
        if (scaleCo != null)
            StopCoroutine(scaleCo);

        scaleCo = StartCoroutine(ScaleCo());
    }

    IEnumerator ScaleCo()
    {
        float elapsed = 0;
        Vector3 startScale = transform.localScale;

        // A zero or negative time sets the scale at once. In both cases onScaleToFinish fires
        // after the target is reached, but not when a later Scale call stops this run.
        if (scaleToTime <= 0)
        {
            transform.localScale = scale;
        }
        else
            while (elapsed < scaleToTime)
            {
                elapsed += Time.deltaTime;
                transform.localScale = Vector3.Lerp(startScale, scale, elapsed / scaleToTime);
                yield return null;
            }

        onScaleToFinish.InvokeEvents();
    }

    public void MoveToPosition()
    {
        if (moveCo != null)
            StopCoroutine(moveCo);

        moveCo = StartCoroutine(MoveToPositionCo(newPosition));
    }
    public void ReturnToStartPosition()
    {
        // Unity cannot start a coroutine on an inactive object, so the call is skipped then. The
        // move uses moveToPositionSpace and moveToPositionTime, like MoveToPosition.
        if(gameObject.activeSelf)
            StartCoroutine(MoveToPositionCo(originalPosition));
    }

    /// <summary>
    /// Inside this method the Vector3 parameter hides the Transform field endPosition. The target
    /// is read in world or local space according to moveToPositionSpace, and the start position is
    /// read in that same space.
    /// </summary>
    IEnumerator MoveToPositionCo(Vector3 endPosition)
    {
        Debug.Log("Move to position CO: " + endPosition.x.ToString() + " " + endPosition.y.ToString());
        float elapsed = 0;

        Vector3 startPos = transform.localPosition;
        if (moveToPositionSpace == Space.Global)
            startPos = transform.position;


        if (moveToPositionTime <= 0)
        {
            if (moveToPositionSpace == Space.Global)
                transform.position = endPosition;
            else
                transform.localPosition = endPosition;
            yield break;
        }

        while (elapsed < moveToPositionTime)
        {
            elapsed += Time.deltaTime;
            if (moveToPositionSpace == Space.Global)
                transform.position = Vector3.Lerp(startPos, endPosition, elapsed / moveToPositionTime);
            else
                transform.localPosition = Vector3.Lerp(startPos, endPosition, elapsed / moveToPositionTime);
            yield return null;
        }
    }

    public void MoveFor()
    {
        if (moveCo != null)
            StopCoroutine(moveCo);

        moveCo = StartCoroutine(MoveForCo());
    }

    IEnumerator MoveForCo()
    {
        float elapsed = 0;

        Vector3 startPos = transform.localPosition;
        // The offset is added in local space to wherever the object is when the run starts, so
        // each call moves it a further moveForPosition.
        Vector3 endPos = startPos + moveForPosition;

        if (moveForTime <= 0)
        {
            transform.localPosition = endPos;
            yield break;
        }

        while (elapsed < moveForTime)
        {
            elapsed += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(startPos, endPos, elapsed / moveForTime);
            yield return null;
        }
    }

    public void CanFollowCursor(bool state)
    {
        canFollowCursor = state;
    }

    public override void MouseDown(Vector3 mousePosition)
    {
        if (!canFollowCursor)
            return;

        // A BgInteractableObject on the same object can veto the press. Either guard drops the
        // press before the base call and the onMouseDown events.
        if (GetComponent<BgInteractableObject>() && !GetComponent<BgInteractableObject>().allowAction)
            return;

        base.MouseDown(mousePosition);
        onMouseDown.InvokeEvents();

        if (dragg)
        {
            mouseStartPosition = InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
            // Snaps the object to the drag start point's x and y while keeping its own z.
            transform.localPosition = new Vector3(startPosition.position.x, startPosition.position.y, transform.localPosition.z);
            objectStartPosition = transform.localPosition;
        }

        // The object's own renderer takes precedence over a child's. Its order is saved for
        // MouseUp and raised to mouseDownSortingOrder, so the held object draws over others in the
        // same layer.
        if (GetComponent<SpriteRenderer>())
        {
            mouseUpSortingOrder = GetComponent<SpriteRenderer>().sortingOrder;
            GetComponent<SpriteRenderer>().sortingOrder = mouseDownSortingOrder;
        }
        else if (GetComponentInChildren<SpriteRenderer>())
        {
            mouseUpSortingOrder = GetComponentInChildren<SpriteRenderer>().sortingOrder;
            GetComponentInChildren<SpriteRenderer>().sortingOrder = mouseDownSortingOrder;
        }
    }

    public override void MouseDrag(Vector3 mousePosition)
    {
        base.MouseDrag(mousePosition);

        if (dragg)
        {
            Vector3 locMousePos = InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
            Vector3 mousePos = new Vector3(locMousePos.x, locMousePos.y, transform.position.z);
            // Clamping each axis keeps the object inside the box from Play rather than on the line
            // itself. With a box of 0..4 by 0..2, a cursor at (5,-1) puts the object at (4,0).
            mousePos.x = Mathf.Clamp(mousePos.x, xLimits.x, xLimits.y);
            mousePos.y = Mathf.Clamp(mousePos.y, yLimits.x, yLimits.y);
            transform.position = new Vector3(mousePos.x, mousePos.y, transform.position.z);
        }

        if (followCursor)
        {
            Vector3 locMousePos = InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
            Vector3 mousePos = new Vector3(locMousePos.x, locMousePos.y, transform.position.z);

            // Without bounds the object goes straight to the cursor. With bounds, a point outside
            // the collider's box moves to the nearest point on that box, and a point inside is
            // unchanged.
            if (bounds != null)
                mousePos = bounds.bounds.ClosestPoint(mousePos);

            transform.position = mousePos;
        }

        if (followObject)
        {
            // With copyVisibility, this object's active state mirrors the followed object's on
            // every drag. With followIfObjectIsActive, its position is left alone while the
            // followed object is inactive.
            if (copyVisibility)
                gameObject.SetActive(objToFollow.gameObject.activeInHierarchy);

            if (followIfObjectIsActive && !objToFollow.gameObject.activeInHierarchy)
                return;

            transform.position = objToFollow.position;
        }
    }

    public override void MouseUp(Vector3 mousePosition)
    {
        if (!canFollowCursor)
            return;

        if (GetComponent<BgInteractableObject>() && !GetComponent<BgInteractableObject>().allowAction)
            return;

        base.MouseUp(mousePosition);
        onMouseUp.InvokeEvents();

        // Release puts each mode back: dragging returns to the start point, following returns to
        // resetPosition, and visibility matches the followed object's state.
        if (dragg)
            transform.localPosition = startPosition.localPosition;

        if (followCursor)
            transform.localPosition = resetPosition.localPosition;
        if (followObject || copyVisibility)
            gameObject.SetActive(objToFollow.gameObject.activeInHierarchy);

        // Restores the order saved on MouseDown, on the same renderer that was chosen there.
        if (GetComponent<SpriteRenderer>())
            GetComponent<SpriteRenderer>().sortingOrder = mouseUpSortingOrder;
        else if (GetComponentInChildren<SpriteRenderer>())
            GetComponentInChildren<SpriteRenderer>().sortingOrder = mouseUpSortingOrder;
    }

    public void FollowObject(Transform obj)
    {
        // Moves the given transform onto this object's world position; this object stays where it
        // is.
        obj.position = transform.position;
    }

    public void SetScaleXAxis(float val)
    {
        transform.localScale = new Vector3(val, transform.localScale.y, transform.localScale.z);
    }

    public void SetScaleYAxis(float val)
    {
        transform.localScale = new Vector3(transform.localScale.x, val, transform.localScale.z);
    }

    public void RotateObjectToAngle(float angle)
    {
        // The angle is in degrees around the z axis; the x and y rotation are kept.
        transform.localRotation = Quaternion.Euler(transform.localEulerAngles.x, transform.localEulerAngles.y, angle);
    }

    /// <summary>
    /// Each mask method ignores a null or destroyed renderer and changes only its mask interaction.
    /// </summary>
    public void MaskInteractionNone(SpriteRenderer sr)
    {
        if (sr)
            sr.maskInteraction = SpriteMaskInteraction.None;
    }
    public void MaskInteractionVisibleOutsideMask(SpriteRenderer sr)
    {
        if (sr)
            sr.maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
    }
    public void MaskInteractionVisibleInsideMask(SpriteRenderer sr)
    {
        if (sr)
            sr.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
    }
}
