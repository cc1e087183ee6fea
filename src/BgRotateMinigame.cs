/*
 * Runs a rotation puzzle. Each part turns one fixed step around its own pivot when it is selected,
 * and the puzzle ends once every part's rounded z rotation matches its correctAngle.
 * InitializeGame runs from Awake when enableOnStart is set, or later through EnableMinigame; it
 * computes the step angle and registers reaction events whose callbacks call SelectPart with the
 * part's index. SelectPart starts RotateAnimation, and CheckWin runs both at that point and when
 * the animation ends. The static blocking flag is shared by every instance and makes SelectPart
 * ignore selections while a part is turning.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

using Random = UnityEngine.Random;

public class BgRotateMinigame : MiniGameInputController
{
    [Header("Rotate Minigame:")]
    public bool enableOnStart;
    public List<RotatePart> parts;

    private float angle;
    private static bool blocking;
    /// <summary>
    /// The number of steps in a full turn. angle is 360 divided by this in integer maths, so 8
    /// gives 45 degrees but 7 gives 51, not 51.43, and 0 throws a division error.
    /// </summary>
    public int rotationSegments = 8;

    /// <summary>
    /// Scales how many degrees a part turns per frame in RotateAnimation.
    /// </summary>
    [Range(1, 15)]
    public float rotationSpeed = 10;

    [System.Serializable]
    public struct RotatePart
    {
        public Interfaces.Interactable.ClickEventObject obj;
        /// <summary>
        /// The target z angle in whole degrees, compared after mod 360, so 0 and 360 both match a z
        /// of 0.
        /// </summary>
        public int correctAngle;
        public GameObject rotationCenter;
    }

    [Header("Visual Anchor:")]
    public List<GameObject> partsVA;

    void Awake()
    {
        if (enableOnStart)
        {
            InitializeGame();
        }
    }

    private void InitializeGame()
    {
        angle = 360 / rotationSegments;
        blocking = false;

        if (parts == null)
        {
            return;
        }

        for (int i = 0; i < parts.Count; i++)
        {
            // A part without a ReactionObject ends the loop, so the parts after it get no events.
            if (parts[i].obj.GetComponent<ReactionObject>() == null)
            {
                Debug.LogError("BG: Every part of puzzle must have reaction object attached. Please check " + parts[i].obj.name);
                return;
            }
            CreateEventSelected(i);
        }
    }

    public void EnableMinigame()
    {
        InitializeGame();
    }

    /// <summary>
    /// Appends two BgEvent reactions with the same id to the part's ReactionObject, one marked
    /// Undone and one with the default completion type. Both call SelectPart with the captured
    /// index, so the part turns on either completion type.
    /// </summary>
    private void CreateEventSelected(int index)
    {
        ReactionObject ro = parts[index].obj.GetComponent<ReactionObject>();
        UnityEvent ev = new UnityEvent();
        ev.AddListener(delegate { SelectPart(index); });

        string s = "part" + ToString(index);

        ReactionObject.ReactionEvent completeEvent = new ReactionObject.ReactionEvent();
        completeEvent.completionType = ReactionObject.CompletionType.Undone;
        completeEvent.reactionType = ReactionObject.ReactionType.BgEvent;
        completeEvent.reactionId = s;
        completeEvent.bgEvent = new BgEvent();
        completeEvent.bgEvent.eventToInvoke = ev;
        ro.reactionEvents.Add(completeEvent);

        ReactionObject.ReactionEvent incompleteEvent = new ReactionObject.ReactionEvent();
        incompleteEvent.reactionType = ReactionObject.ReactionType.BgEvent;
        incompleteEvent.reactionId = s;
        incompleteEvent.bgEvent = new BgEvent();
        incompleteEvent.bgEvent.eventToInvoke = ev;
        ro.reactionEvents.Add(incompleteEvent);
    }

    /// <summary>
    /// Builds the 1-based, two-digit id suffix: index 0 gives 01, 8 gives 09 and 9 gives 10.
    /// </summary>
    private string ToString(int index)
    {
        if (index < 9)
            return "0" + (index + 1).ToString();
        return (index + 1).ToString();
    }

    public void SelectPart(int index)
    {
        if (blocking) return;
        StartCoroutine(RotateAnimation(index));
        CheckWin();
    }

    private IEnumerator RotateAnimation(int index)
    {
        blocking = true;
        float curr_angle = 0;
        Transform part = parts[index].obj.transform;
        int step = 0;
        // Turns the part a little each frame until at least angle degrees are applied. For
        // example, angle 45, speed 10 and a 0.016 s frame give 7-degree steps, so the loop ends
        // after 7 frames at 49 degrees.
        while (curr_angle < angle)
        {
            // The step is rounded to whole degrees. A small deltaTime times angle times speed can
            // round to 0, so the step is at least one degree to keep the loop moving.
            step = Mathf.Max(1, Mathf.RoundToInt(Time.deltaTime * angle * rotationSpeed));
            curr_angle += step;
            part.RotateAround(parts[index].rotationCenter.transform.position, Vector3.back, step);
            yield return null;
        }
        // Because the loop overshoots, the whole animated turn is undone and exactly angle is
        // applied in one step (in the example, back 49 and forward 45), which keeps each stop on
        // the step grid.
        part.RotateAround(parts[index].rotationCenter.transform.position, Vector3.forward, curr_angle);
        part.RotateAround(parts[index].rotationCenter.transform.position, Vector3.back, angle);

        // The check runs again here because the check in SelectPart runs before the turn has
        // finished.
        CheckWin();

        blocking = false;
    }

    private void CheckWin()
    {
        // On a win, every part is spun and the end is passed to MinigameController.
        if (Won() == true)
        {
            blocking = true;
            FinishAnimation();
            CompleteMinigame();
        }
    }

    private bool Won()
    {
        foreach (RotatePart part in parts)
        {
            // Euler z is rounded before the mod, so 314.9998 counts as 315, and 359.7 becomes 360
            // and then 0.
            if (Mathf.Abs(Mathf.Round(part.obj.transform.localEulerAngles.z) % 360) != part.correctAngle % 360)
                return false;
        }
        return true;
    }

    public void CompleteMinigame()
    {
        Debug.Log("BG: Finished minigame rotate.");

        MinigameController.instance.Finish();
    }

    private void FinishAnimation()
    {
        // Switches to a near-full turn at low speed. With a 0.016 s frame, each step is
        // round(0.016 * 359 * 0.5) = 3 degrees, about 120 frames per part, and all parts turn at
        // once.
        angle = 359;
        rotationSpeed = 0.5f;
        for (int i = 0; i < parts.Count; i++)
        {
            StartCoroutine(RotateAnimation(i));
        }
    }

    #region MINIGAME

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);

        if (MinigameController.instance.IsMiniGameActive())
        {
        }
    }

    /// <summary>
    /// Ends the minigame only while one is active; includeEvents adds only a debug log.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
            }

            MinigameController.instance.Finish();
        }
    }

    #endregion
}
