/*
 * Runs a colour-switching click game. On a repeating timer it picks blue or red mode at random,
 * shows the matching state object and, in every slot of the paired blueCircles and redCircles
 * lists, leaves exactly one circle visible. Start schedules ChangeState, which decides the mode
 * and passes it to SetColor, which calls SetClickables to reshuffle the circles. CircleClick
 * judges each click: a circle of the current colour fires correctClickEvent and marks its slot as
 * pressed, while a circle of the other colour fires wrongClickEvent and clears every mark through
 * ResetOnWrongClick. The two circle lists and the children of pressedBlues and pressedReds are
 * matched by index, so they must line up slot for slot.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

using Random = UnityEngine.Random;
using System.Collections.Generic;

public class BgRandomClicks : MiniGameInputController
{
    /// <summary>
    /// When true, SetClickables turns on the colliders of both colours so the wrong colour can be
    /// clicked; when false only the current colour's colliders are on.
    /// </summary>
    public bool allowWrongClicks;
    public ControlObject controlObject;
    public List<GameObject> blueCircles;
    public GameObject pressedBlues;

    public List<GameObject> redCircles;
    public GameObject pressedReds;
    /// <summary>
    /// The mode the player must match; ChangeState and SetColor write it and CircleClick reads it.
    /// </summary>
    [ReadOnly] public ColorState currentState;

    /// <summary>
    /// Seconds between ChangeState calls. Start reads it once, when it passes the value to
    /// InvokeRepeating, so later changes do not alter the running timer.
    /// </summary>
    [Space(10)] public float switchTime = 1f;
    /// <summary>
    /// Counts how many picks in a row chose the current colour; the fourth pick in a row forces the
    /// other colour and sets the count back to 0.
    /// </summary>
    int repeateNumber;

    /// <summary>
    /// Holds the sibling indices of the blue circles. SetClickables rebuilds it and then empties it
    /// while choosing which circles to hide.
    /// </summary>
    List<int> IDs;
    public enum ColorState { sBLUE, sRED };
    public UnityEvent correctClickEvent;
    public UnityEvent wrongClickEvent;

    void Start()
    {
        IDs = new List<int>();

        for (int i = 0; i < blueCircles.Count; i++)
        {
            IDs.Add(blueCircles[i].transform.GetSiblingIndex());
        }

        // Only the mode is set here, so circles and state objects stay as authored until the first
        // ChangeState call 1 second later, and after that every switchTime seconds.
        currentState = ColorState.sBLUE;
        InvokeRepeating("ChangeState", 1f, switchTime);
    }

    private void Awake()
    {
    }

    //Starts RED or BLUE mode
    private void ChangeState()
    {
        // Random.Range with int arguments excludes the upper bound, so n is 1 (red) or 2 (blue)
        // with equal odds.
        int n = UnityEngine.Random.Range(1, 3);

        if (n == 1)
        {
            // A change of colour restarts the streak count.
            if (currentState != ColorState.sRED)
            {
                repeateNumber = 0;
            }

            currentState = ColorState.sRED;
            repeateNumber++;

            // Caps a red streak at three. Red picks 1, 2 and 3 show red; the fourth pick in a row
            // reaches count 4, shows blue instead and zeroes the count, and SetColor then
            // overwrites currentState with blue.
            if (repeateNumber > 3)
            {
                repeateNumber = 0;
                SetColor(ColorState.sBLUE);
            }
            else
            {
                SetColor(currentState);
            }
        }
        else if (n == 2)
        {
            if (currentState != ColorState.sBLUE)
            {
                repeateNumber = 0;
            }

            currentState = ColorState.sBLUE;
            repeateNumber++;

            // The same cap applies to blue: the fourth blue pick in a row shows red instead.
            if (repeateNumber > 3)
            {
                repeateNumber = 0;
                SetColor(ColorState.sRED);
            }
            else
            {
                SetColor(currentState);
            }
        }
    }

    /// <summary>
    /// Only the state object being switched on is null-checked before both are toggled, and
    /// SetClickables runs in either case.
    /// </summary>
    void SetColor(ColorState colSt)
    {
        currentState = colSt;

        if (colSt == ColorState.sBLUE)
        {
            if (controlObject.stateBlue != null)
            {
                controlObject.stateBlue.gameObject.SetActive(true);
                controlObject.stateRed.gameObject.SetActive(false);
            }

            //setting clickables
            SetClickables(colSt);
        }

        else if (colSt == ColorState.sRED)
        {
            if (controlObject.stateRed != null)
            {
                controlObject.stateBlue.gameObject.SetActive(false);
                controlObject.stateRed.gameObject.SetActive(true);
            }

            //setting clickables
            SetClickables(colSt);
        }
    }

    /// <summary>
    /// Reactivates every circle with its collider off, turns the allowed colliders back on, hides a
    /// random set of blue circles, then hides the red circle in every slot whose blue circle stayed
    /// visible. Pressed markers and z positions are left unchanged.
    /// </summary>
    void SetClickables(ColorState cs)
    {
        //First we deactivate previos clickable and activate all of them

        for (int i = 0; i < blueCircles.Count; i++)
        {
            blueCircles[i].SetActive(true);
            blueCircles[i].GetComponent<Collider2D>().enabled = false;
            // redCircles is indexed up to blueCircles.Count, so it needs at least as many entries.
            redCircles[i].SetActive(true);
            redCircles[i].GetComponent<Collider2D>().enabled = false;
        }

        if (!allowWrongClicks)
        {
            if (cs == ColorState.sBLUE)
            {
                foreach (GameObject item in blueCircles)
                {
                    item.GetComponent<Collider2D>().enabled = true;
                }
            }
            else if (cs == ColorState.sRED)
            {
                foreach (GameObject item in redCircles)
                {
                    item.GetComponent<Collider2D>().enabled = true;
                }
            }
        }
        else
        {
            foreach (GameObject item in blueCircles)
            {
                item.GetComponent<Collider2D>().enabled = true;
            }

            foreach (GameObject item in redCircles)
            {
                item.GetComponent<Collider2D>().enabled = true;
            }
        }

        // IDs is refilled on each call because the hiding loop below empties it.
        IDs = new List<int>();

        for (int i = 0; i < blueCircles.Count; i++)
        {
            IDs.Add(blueCircles[i].transform.GetSiblingIndex());
        }

        int randomObjectNumber = Random.Range(3, 7);

        //Now we choose which object will be hidden
        for (int i = 0; i < IDs.Count; i++)
        {
            // With 6 circles, the loop hides one circle at i = 0, 1 and 2 while the list shrinks
            // to 5, 4 and 3, then stops at i = 3, so 3 circles are hidden; 5 circles also give 3
            // hidden.
            int random = Random.Range(0, (int)IDs.Count);
            // A sibling index is used as the index into blueCircles, so the order of the circles
            // under their parent must match the list order.
            blueCircles[IDs[random]].SetActive(false);
            // RemoveAt drops the chosen entry so the same circle is not picked again. The loop
            // bound is re-read after each removal, so about half of the circles are hidden.
            IDs.RemoveAt(random);
        }

        // Example: with 3 of 6 blue circles hidden, the 3 slots that still show blue hide their
        // red circle, so the board shows 3 blue and 3 red.
        for (int i = 0; i < blueCircles.Count; i++)
        {
            if (blueCircles[i].gameObject.activeSelf == true)
            {
                redCircles[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// A correct click moves the circle and its partner in the same slot to z = -50 and shows the
    /// pressed marker at the same sibling index; only ResetOnWrongClick undoes this. An object in
    /// neither list changes nothing.
    /// </summary>
    public void CircleClick(GameObject go)
    {
        //Ukoliko je kliknuti krug BLUE color

        if (blueCircles.Contains(go))
        {
            if (currentState == ColorState.sBLUE)
            {
                CorrectClick();
                go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, -50);
                // The partner circle is found by the clicked circle's sibling index, so this
                // relies on the same ordering as SetClickables.
                redCircles[go.transform.GetSiblingIndex()].transform.localPosition = new Vector3(redCircles[go.transform.GetSiblingIndex()].transform.localPosition.x, redCircles[go.transform.GetSiblingIndex()].transform.localPosition.y, -50);
                pressedBlues.transform.GetChild(go.transform.GetSiblingIndex()).gameObject.SetActive(true);
            }
            else
            {
                wrongClickEvent.Invoke();
                ResetOnWrongClick();
            }
        }

        //Ukoliko je kliknuti krug RED color
        if (redCircles.Contains(go))
        {
            if (currentState == ColorState.sRED)
            {
                CorrectClick();
                go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, -50);
                blueCircles[go.transform.GetSiblingIndex()].transform.localPosition = new Vector3(blueCircles[go.transform.GetSiblingIndex()].transform.localPosition.x, blueCircles[go.transform.GetSiblingIndex()].transform.localPosition.y, -50);
                pressedReds.transform.GetChild(go.transform.GetSiblingIndex()).gameObject.SetActive(true);
            }
            else
            {
                wrongClickEvent.Invoke();
                ResetOnWrongClick();
            }
        }
    }

    /// <summary>
    /// Moves every circle back to z = 0.01 and hides all pressed markers. The loop uses the child
    /// count of pressedBlues and indexes pressedReds the same way, so both parents need the same
    /// number of children.
    /// </summary>
    public void ResetOnWrongClick()
    {
        foreach (GameObject item in blueCircles)
        {
            item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, 0.01f);
        }

        foreach (GameObject item in redCircles)
        {
            item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, 0.01f);
        }

        for (int i = 0; i < pressedBlues.transform.childCount; i++)
        {
            pressedBlues.transform.GetChild(i).gameObject.SetActive(false);
            pressedReds.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void CorrectClick()
    {
        correctClickEvent.Invoke();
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
    /// Ends the minigame only while one is active; includeEvents here adds only a debug log and
    /// raises no events.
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

/// <summary>
/// The pair of state objects that SetColor shows one at a time: stateBlue in blue mode, stateRed in
/// red mode.
/// </summary>
[System.Serializable]
public class ControlObject
{
    public GameObject stateBlue;
    public GameObject stateRed;
}
