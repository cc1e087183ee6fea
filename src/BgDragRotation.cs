/*
 * Turns a circle one fixed step per drag gesture and checks the directions of those steps against
 * a configured sequence of Left and Right moves. Pressed stores the press point in world space.
 * Holding, once the pointer is far enough from that point and no animation is running, picks a
 * direction from where the press was relative to the circle centre and which way the pointer
 * moved, starts the step animation and advances current. When the animation ends, WinCheck
 * compares the newest move with the same position in sequence. A mismatch clears progress and
 * animates the circle back, and a match on the last entry finishes the minigame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgDragRotation : MiniGameInputController
{

    public bool canPlay = true;
    public void CanPlay(bool state)
    {
        this.canPlay = state;
    }

    /// <summary>
    /// Minimum pointer travel, in world units, before a hold counts as a drag.
    /// </summary>
    [Space(5f)]
    private const float DRAG_TRESHOLD = .5f;

    public enum Direction
    {
        Left,
        Right
    }

    /// <summary>
    /// Press point in world space; it is not updated after a step, so a hold that stays past the
    /// threshold fires another step each time blocking clears.
    /// </summary>
    private Vector3 pressed;

    public GameObject circle;
    [Space]
    public float tapRotation;
    [Range(0, 360)]
    public float currentAngle;
    [Range(0, 360)]
    public float degreePerSec;
    [HideInInspector]
    public float originalAngle;

    public List<Direction> sequence;
    private List<Direction> currSequence;
    /// <summary>
    /// Index of the newest move in currSequence; -1 means no moves yet.
    /// </summary>
    private int current;
    /// <summary>
    /// True while a step or reset animation plays; Holding ignores drags while it is set.
    /// </summary>
    private bool blocking;

    void Start()
    {
        tapRotation = tapRotation % 360;
        originalAngle = currentAngle;

        circle.transform.localRotation = Quaternion.Euler(0, 0, currentAngle);

        currSequence = new List<Direction>();
        blocking = false;
        current = -1;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        if (!canPlay)
            return;

        base.Pressed(position, hitObject);
        pressed = Camera.main.ScreenToWorldPoint(position);
    }

    public override void Holding(Vector3 position)
    {
        if (!canPlay)
            return;

        base.Holding(position);
        position = Camera.main.ScreenToWorldPoint(position);
        // Distance is measured in x and y only, because Vector2.Distance converts the Vector3
        // arguments.
        if (Vector2.Distance(pressed, position) < DRAG_TRESHOLD || blocking)
            return;

        CheckDragDirection(position);
        // This increment runs after the step coroutine has reached its first yield, so WinCheck at
        // the end of that coroutine sees the new index; that needs a nonzero rotation time so the
        // coroutine yields at least once.
        current++;
    }

    private void CheckDragDirection(Vector3 position)
    {
        // Each branch covers one quadrant of the press point relative to the circle centre; for a
        // press above and right of the centre, dragging up-left gives Right and any other movement
        // gives Left.
        if (pressed.x > circle.transform.position.x)
        {
            if (pressed.y > circle.transform.position.y)
            {
                if (position.x <= pressed.x && position.y >= pressed.y)
                    RotateRight();
                else
                    RotateLeft();
            }
            else
            {
                if (pressed.x >= position.x && position.y <= pressed.y)           
                    RotateLeft();                
                else               
                    RotateRight();               
            }
        }
        else
        {
            if (pressed.y > circle.transform.position.y)
            {
                if (position.x <= pressed.x && position.y <= pressed.y)
                    RotateRight();
                else
                    RotateLeft();
            }
            else
            {
                if (pressed.x <= position.x && position.y <= pressed.y)
                    RotateRight();
                else
                    RotateLeft();
            }
        }
    }

    /// <summary>
    /// Left applies -tapRotation and Right +tapRotation; input stays disabled until WinCheck runs
    /// after the animation.
    /// </summary>
    private void RotateLeft()
    {
        InputManager.instance.DisableInputs();
        RotateCircle(transform, true);
        currSequence.Add(Direction.Left);
    }

    private void RotateRight()
    {
        InputManager.instance.DisableInputs();
        RotateCircle(transform, false);
        currSequence.Add(Direction.Right);
    }

    public void RotateCircle(Transform circleToRotate, bool left)
    {
        if (!canPlay) return;

        StartCoroutine(CircleRotationCo(left));
    }

    private void WinCheck()
    {
        InputManager.instance.EnableInputs();

        // Only the newest move is compared, since every earlier one has already matched or
        // progress would have been reset.
        if (currSequence[current] != sequence[current])
        {
            current = -1;
            currSequence.Clear();
            StartCoroutine(ResetCircle());
        }

        // Completion happens on the step whose index reaches the last entry of sequence, for
        // example the third step of a three-move sequence.
        if (current == sequence.Count - 1)
        {
            CompleteMinigame();

        }

    }

    private IEnumerator ResetCircle()
    {
        float elapsed = 0f;
        blocking = true;
        // The reset lasts as long as one tap step, whatever the distance back to originalAngle.
        float rotTime = Mathf.Abs(tapRotation / degreePerSec);

        Quaternion start = circle.transform.localRotation;
        // The target is the circle's starting angle.
        Quaternion end = Quaternion.Euler(0, 0, originalAngle);
        while (elapsed < rotTime)
        {
            elapsed += Time.deltaTime;

            circle.transform.localRotation = Quaternion.Lerp(start, end, elapsed / rotTime);
            yield return new WaitForEndOfFrame();
        }
        currentAngle = (currentAngle + tapRotation) % 360;
        if (currentAngle < 0)
        {
            currentAngle = 360 + currentAngle;
        }

        blocking = false;
    }

    private IEnumerator CircleRotationCo(bool left)
    {
        float elapsed = 0f;
        blocking = true;
        // For example, a 45 degree step at 90 degrees per second takes 0.5 seconds.
        float rotTime = Mathf.Abs(tapRotation / degreePerSec);

        Quaternion start = circle.transform.localRotation;
        Quaternion end;

        if (left)
            end = start * Quaternion.Euler(0, 0, -tapRotation);
        else
            end = start * Quaternion.Euler(0, 0, tapRotation);

        while (elapsed < rotTime)
        {
            elapsed += Time.deltaTime;
            circle.transform.localRotation = Quaternion.Lerp(start, end, elapsed / rotTime);
            yield return new WaitForEndOfFrame();
        }
        currentAngle = (currentAngle + tapRotation) % 360;
        if (currentAngle < 0)
        {
            currentAngle = 360 + currentAngle;
        }

        blocking = false;
        WinCheck();
    }

    private void CompleteMinigame()
    {
        MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.Finish();
    }

    /// <summary>
    /// This class has no completion event, so includeEvents only logs a message; the minigame is
    /// finished either way when one is active.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
                Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");

            MinigameController.instance.Finish();
        }
    }
}
