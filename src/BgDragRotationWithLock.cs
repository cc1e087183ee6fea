/*
 * Rotates this object by dragging around it, but only in the direction set by side, and finishes
 * when it comes within allowedAngleOffset of correctAngle. Pressed on this object records the
 * press rotation and the pointer angle. Each pointer move in Drag computes a target from the swept
 * angle and, if reaching it takes the allowed direction, replaces the running GoToRotation tween
 * with a new one. The tween tests the angle every frame and calls Win, which locks rotation, snaps
 * to correctAngle and raises the finish events. Releasing, or moving over onHitStopRotate, stops
 * the tween and ends the drag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgDragRotationWithLock : MiniGameInputController
{

    public enum Side
    {
       CW,
       CCW
    }

    public bool canPlay = true;
    public bool CanPlay
    {
        get { return canPlay; }
        set { canPlay = value;}
    }


    /// <summary>
    /// goToMouseDirTime is the length in seconds of each tween toward the pointer.
    /// </summary>
    [Header("Rotation")]
    public float goToMouseDirTime = .25f;
    [Space]
    public Side side;
    public float correctAngle;
    public float allowedAngleOffset;
    /// <summary>
    /// Optional collider; moving the pointer over it ends the drag at once.
    /// </summary>
    [Space]
    public Collider2D onHitStopRotate;

    [Header("Events")]
    public BgEventSystem onClick;
    public BgEventSystem onStartDrag;
    public BgEventSystem onEndDrag;
    public BgEventSystem onFinish;

    private Camera cam;
    private float camZ;

    private bool canRotate;
    private Vector3 currentMousePos;
    private Quaternion startRot;
    private Quaternion toMouseRot;
    private Ray ray;
    private Vector3 direction;

    private void Start() {
        cam = Camera.main;
        camZ = cam.transform.position.z;
        canRotate = true;
    }

    private bool rotate;
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!canPlay || !canRotate || !hitObject) return;
        // The hit must be this object's own transform; colliders on other transforms do not start
        // a drag.
        if (transform != hitObject.transform) return;

        rotate = true;

        onClick.InvokeEvents();
        SetRotationObject(position);
        onStartDrag.InvokeEvents();
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);

        if (!canPlay || !rotate) return;

        if (onHitStopRotate != null) {
            // A zero direction makes the raycast a point test at the pointer's world position.
            RaycastHit2D hit = Physics2D.Raycast(cam.ScreenToWorldPoint(position), Vector3.zero);
            if (hit && hit.collider == onHitStopRotate) {
                if (rot != null)
                    StopCoroutine(rot);
                rotate = false;
                onEndDrag.InvokeEvents();
                return;
            }
        }


        Drag(position);
    }
    
    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);

        if (!canPlay || !rotate) return;

        rotate = false;

        if (rot != null)
                StopCoroutine(rot);
    
        onEndDrag.InvokeEvents();
    }

    private void SetRotationObject(Vector3 mousePos)
    {
        if (!canRotate) return;

        currentMousePos = mousePos;

        // Stopping any tween first keeps startRot from being captured while the object is still
        // moving.
        if (rot != null)
            StopCoroutine(rot);

        startRot = transform.rotation;

        ray = cam.ScreenPointToRay(mousePos);
        direction = ray.GetPoint(-camZ) - transform.position;
        direction.z = transform.position.z;
        Vector3 newDir = Quaternion.Euler(0,0,90) * direction;

        toMouseRot = Quaternion.LookRotation(Vector3.forward, newDir);
    }
    
    private void Win()
    {
        if (!canRotate) return;
        canRotate = false;

        // The final snap lasts 0.1 seconds, and the finish events wait the same time.
        float rotFinalTime = .1f;
        
        StartCoroutine(RotateFinish(transform, Quaternion.Euler(0, 0, correctAngle), rotFinalTime));
        StartCoroutine(WaitToFinish(rotFinalTime));
    }

    private IEnumerator WaitToFinish(float time)
    {
        yield return new WaitForSeconds(time);
        InputManager.instance.EnableInputs();
        onFinish.InvokeEvents();
        if (GetComponent<MinigameObject>())
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }

    private IEnumerator RotateFinish(Transform obj, Quaternion newAngle, float time)
    {
        Quaternion startAngle = obj.rotation;
        float elapsed = 0f;
        while (elapsed < time)
        {
            elapsed += Time.deltaTime;
            obj.rotation = Quaternion.Lerp(startAngle, newAngle, elapsed / time);
            yield return new WaitForEndOfFrame();
        }
    }
    
    /// <summary>
    /// d1 is the turn from `from` to `to` with z increasing, and d2 the turn with z decreasing; the
    /// result is true when the decreasing way, clockwise in the usual 2D view, is shorter. From 10
    /// to 30 gives d1 20 and d2 340, so false; from 30 to 10 gives true. Equal rotations, or
    /// rotations 180 apart, give false.
    /// </summary>
    private bool IsCwRot(Quaternion from, Quaternion to)
    {
        float fromVal = from.eulerAngles.z;
        float toVal = to.eulerAngles.z;

        float d1, d2;
        if (fromVal <= toVal)
        {
            d1 = toVal - fromVal;
            d2 = fromVal + (360 - toVal);
        }
        else
        {
            d1 = 360 - fromVal + toVal;
            d2 = fromVal - toVal;
        }

        return d1 > d2;
    }

    /// <summary>
    /// Handle of the running GoToRotation tween, kept so that a new move, a release or a
    /// stop-collider hit can stop it.
    /// </summary>
    Coroutine rot;
    private void Drag(Vector3 mousePos)
    {
        if (!canRotate || currentMousePos == mousePos) return;

        currentMousePos = mousePos;

        ray = cam.ScreenPointToRay(mousePos);
        direction = ray.GetPoint(-camZ) - transform.position;
        direction.z = transform.position.z;        
        Vector3 newDir = Quaternion.Euler(0,0,90) * direction;

        Quaternion mouseRot = Quaternion.LookRotation(Vector3.forward, newDir);

        // The target is relative to startRot from the press, so it holds the whole angle swept
        // since then, while each tween starts from wherever the object currently is.
        Quaternion targetRot = startRot * (mouseRot * Quaternion.Inverse(toMouseRot));

        // The previous tween is stopped on every move; if the move goes the disallowed way no new
        // tween starts, and the object stays where it is.
        if (rot != null)
            StopCoroutine(rot);

        // CCW accepts moves whose shortest turn increases z, and CW accepts moves that decrease
        // it.
        if (side == Side.CCW)
        {
            if (!IsCwRot(transform.rotation, targetRot))
            {
                rot = StartCoroutine(GoToRotation(targetRot));
            }
        }
        else
        {
            if (IsCwRot(transform.rotation, targetRot))
            {
                rot = StartCoroutine(GoToRotation(targetRot));
            }
        }
     
    }

    private IEnumerator GoToRotation(Quaternion q)
    {
        float elapsed = 0f;
        Quaternion start = transform.rotation;
        Quaternion correct = Quaternion.Euler(0, 0, correctAngle);

        while (elapsed < goToMouseDirTime)
        {
            elapsed += Time.deltaTime;
            transform.rotation = Quaternion.Lerp(start, q, elapsed / goToMouseDirTime);
            // Quaternion.Angle gives the unsigned gap in degrees, so the win triggers from either
            // side; with correctAngle 90 and an offset of 5, any angle from 85 to 95 counts.
            if (Quaternion.Angle(transform.rotation, correct) <= allowedAngleOffset)
            {
                // Win starts the snap, and the yield break ends this tween, so from here only the
                // snap moves the object.
                Win();
                yield break;
            }
            yield return null;
        }
    }
    
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }


    /// <summary>
    /// Ends the minigame from outside without the angle test; onFinish fires only when
    /// includeEvents is set.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
                onFinish.InvokeEvents();

            MinigameController.instance.Finish();
        }
    }
}
