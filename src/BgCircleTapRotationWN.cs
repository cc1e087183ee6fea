/*
 * Rotates circles in fixed steps when tapped, turns linked neighbour circles along with them, and
 * finishes the minigame once every circle sits exactly at its correct angle. A tap reaches
 * RotateCircle either through Pressed, when isUsingSelfController is set, or from outside.
 * RotateCircle finds the tapped circle, starts one animation coroutine for it, which in turn
 * starts one per neighbour, and then starts WinCheck. Each animation coroutine appends a flag to
 * the shared rotationCheck list and sets it when done; WinCheck polls those flags, then re-enables
 * input and tests the angles. canRotate stays false from the tap until WinCheck ends, so taps
 * during a rotation are rejected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgCircleTapRotationWN : MiniGameInputController
{
    #region Variables

    /// <summary>
    /// Per-circle setup: tapRotation is the step applied when this circle is tapped, neighbour
    /// lists the circles turned with it, and currentAngle is the tracked angle that is compared
    /// with correctAngle.
    /// </summary>
    [System.Serializable]
    public struct CircleAngle
    {
        public GameObject circle;

        [Space]
        public float tapRotation;

        [Range(0, 360)]
        public float correctAngle;

        [Range(0, 360)]
        public float currentAngle;

        [Range(0, 360)]
        public float degreePerSec;

        [Space]
        public Neighbour[] neighbour;

        public BgEventSystem onCorrect, onWrong;

        [HideInInspector]
        public float originalAngle;
    }

    /// <summary>
    /// neighbourRotation is the step applied to the neighbour's circle when the owning circle is
    /// tapped; the neighbour is matched to a circle entry by comparing GameObjects.
    /// </summary>
    [System.Serializable]
    public struct Neighbour
    {
        public float neighbourRotation;
        public Transform neighbour; //center of the circle
    }

    public bool CanPlay
    {
        get { return canPlay; }
        set { canPlay = value; }
    }
    public bool canPlay = true;

    [Header("Bg Circle Tap Rotation With Neighbor")]
    public bool isUsingSelfController;
    public CircleAngle[] circle;

    [Space]
    public BgEventSystem onCompleted;


    public BgEventSystem onClick;
    public BgEventSystem onRotate;

    #endregion
    private bool canRotate=true;

    void Start()
    {
        for (int i = 0; i < circle.Length; i++)
        {
            // The C# remainder keeps the sign, so 450 becomes 90 and -450 becomes -90; negative
            // steps stay negative.
            circle[i].tapRotation = circle[i].tapRotation % 360;
            circle[i].originalAngle = circle[i].currentAngle;
            // Setting the transform from currentAngle makes the visual rotation and the tracked
            // angle start equal.
            circle[i].circle.transform.localRotation = Quaternion.Euler(0, 0, circle[i].currentAngle);
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        // Without a self controller or a hit the tap is ignored and input is untouched; otherwise
        // input is disabled here, and each path through RotateCircle or WinCheck re-enables it.
        if (!isUsingSelfController || !hitObject) return;
        InputManager.instance.DisableInputs();
        RotateCircle(hitObject.collider.transform);
    }

    public void RotateCircle(Transform circleToRotate)
    {
        // Rejected calls still re-enable input, because Pressed disabled it just before.
        if (!canRotate || !canPlay)
        {
            InputManager.instance.EnableInputs();
            return;
        }

        canRotate = false;
        // The flag list is replaced before any coroutine starts, so WinCheck only waits on the
        // rotations of this tap.
        rotationCheck = new List<bool>();
        for (int i = 0; i < circle.Length; i++)
        {
            if (circleToRotate.gameObject == circle[i].circle)
            {
                parentCircleId = i;
                onClick.InvokeEvents();
                onRotate.InvokeEvents();
                // StartCoroutine runs each coroutine up to its first yield, so the clicked circle
                // and all its neighbours have added their flags before WinCheck starts on the next
                // line and first reads the list.
                StartCoroutine(CircleRotationCo(i, rotNeighbour: true));
                StartCoroutine(WinCheck());
                return;
            }
        }

        // No circle matched the transform, so input is restored and taps are allowed again.
        InputManager.instance.EnableInputs();
        canRotate = true;
    }

    /// <summary>
    /// One entry per running rotation coroutine, false until it finishes; parentCircleId is the
    /// tapped circle, whose neighbour list the neighbour coroutines read.
    /// </summary>
    List<bool> rotationCheck;
    int parentCircleId;
    /// <summary>
    /// For a neighbour call, index is a position in the tapped circle's neighbour array, not in
    /// circle; the circle that actually turns is resolved into childId.
    /// </summary>
    IEnumerator CircleRotationCo(int index, bool isNeighbour = false, bool rotNeighbour = false)
    {
        rotationCheck.Add(false);
        int rotId = rotationCheck.Count - 1;

        int childId = 0;
        if (isNeighbour)
        {
            for (int i = 0; i < circle.Length; i++)
            {
                if (circle[parentCircleId].neighbour[index].neighbour.gameObject == circle[i].circle)
                {
                    // If no circle matches the neighbour, childId stays 0 and circle 0 is turned.
                    childId = i; //to get index of child object in circle array
                    break;
                }
            }
        }

        if (rotNeighbour) //activates also neighbour rotation
        {           
            // Neighbour coroutines are started without rotNeighbour, so turning spreads only one
            // level from the tapped circle.
            for (int i = 0; i < circle[index].neighbour.Length; i++)
            {
                StartCoroutine(CircleRotationCo(i, isNeighbour: true));
            }
        }

        float elapsed = 0f;
        // Duration is step size over speed; a 90 degree step at 45 degrees per second takes 2
        // seconds. A neighbour uses its own circle's speed, and degreePerSec must be nonzero for
        // the loop to end.
        float rotTime = isNeighbour ? Mathf.Abs(circle[parentCircleId].neighbour[index].neighbourRotation / circle[childId].degreePerSec) : Mathf.Abs(circle[index].tapRotation / circle[index].degreePerSec);

        Quaternion start = isNeighbour ? circle[childId].circle.transform.localRotation : circle[index].circle.transform.localRotation;
        // Quaternion.Lerp follows the shortest arc and clamps t at 1, so the last frame lands
        // exactly on end, and a 270 degree step is animated as -90.
        Quaternion end = isNeighbour ? start * Quaternion.Euler(0, 0, circle[parentCircleId].neighbour[index].neighbourRotation) : start * Quaternion.Euler(0, 0, circle[index].tapRotation);
        while (elapsed < rotTime)
        {
            elapsed += Time.deltaTime;
            if (isNeighbour)
            {
                circle[childId].circle.transform.localRotation = Quaternion.Lerp(start, end, elapsed / rotTime);
            }
            else
            {
                circle[index].circle.transform.localRotation = Quaternion.Lerp(start, end, elapsed / rotTime);
            }
            yield return new WaitForEndOfFrame();
        }

        if (isNeighbour)
        {
            // Wraps the angle into 0..360: from 30 with a -90 step, (30 - 90) % 360 is -60, which
            // becomes 300.
            circle[childId].currentAngle = (circle[childId].currentAngle + circle[parentCircleId].neighbour[index].neighbourRotation) % 360;
            if (circle[childId].currentAngle < 0)
            {
                circle[childId].currentAngle = 360 + circle[childId].currentAngle;
            }

        }
        else
        {
            circle[index].currentAngle = (circle[index].currentAngle + circle[index].tapRotation) % 360;
            if (circle[index].currentAngle < 0)
            {
                circle[index].currentAngle = 360 + circle[index].currentAngle;
            }

        }

        int rotatedId = isNeighbour ? childId : index;
        // This is exact float equality, so correctAngle must be reachable by summing the
        // configured steps, for example 0, 90, 180 or 270 when starting from 0 with 90 degree
        // steps.
        if (circle[rotatedId].currentAngle == circle[rotatedId].correctAngle)
            circle[rotatedId].onCorrect.InvokeEvents();
        else
            circle[rotatedId].onWrong.InvokeEvents();

        rotationCheck[rotId] = true;
    }

    IEnumerator WinCheck()
    {
        yield return new WaitForEndOfFrame();
        bool check = true;
        while (check)
        {
            yield return new WaitForEndOfFrame();
            check = false;
            // Checks once per frame until every flag is true.
            foreach (var checker in rotationCheck)
            {
                if (!checker)
                {
                    check = true;
                    break;
                }
            }
        }
        InputManager.instance.EnableInputs();

        // Any circle off its correct angle ends the check and allows the next tap; a solved puzzle
        // leaves canRotate false, so it cannot be turned again.
        for (int i = 0; i < circle.Length; i++)
        {
            if (circle[i].correctAngle != circle[i].currentAngle)
            {
                canRotate = true;
                yield break;
            }
        }

        if (onCompleted != null)
            onCompleted.InvokeEvents();

        if (GetComponent<MinigameObject>())
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }


    /// <summary>
    /// Completes the minigame from outside without the angle test; onCompleted is invoked only when
    /// includeEvents is set and a minigame is active.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
                onCompleted.InvokeEvents();

            MinigameController.instance.Finish();
        }
    }
}
