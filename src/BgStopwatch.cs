/*
 * Each stopwatch first shows its target time in seconds and tenths, built from one digit object
 * per value. Its button starts a count in 0.1 s steps, and a second press stops it and compares
 * the value shown with the target. A match marks that stopwatch done, and once every stopwatch is
 * done allCompleted fires and MinigameController is told. A wrong stop blocks clicks for
 * incorrectWait and then shows the target again. A count left running stops one second past the
 * target, waits, fires onCountFinishNoClick and resets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgStopwatch : MiniGameInputController
{
    [System.Serializable]
    public struct Stopwatch
    {
        [Header("Number graphics")]
        public Transform[] seconds;
        /// <summary>
        /// Indexed by tenths from 0 to 9, so it needs ten entries.
        /// </summary>
        public Transform[] tenths;

        [Space]
        [Header("Stopwatch info")]
        public int correctSeconds;
        public int correctTenths;
        [HideInInspector]
        public int currentSeconds;
        [HideInInspector]
        public int currentTenths;
        public Transform startStopButton;

        [Space]
        [Header("Events")]
        public BgEventSystem onCorrect;
        [Space]
        [Header("Events")]
        public BgEventSystem onIncorrect; 
        [Space]
        [Header("Events")]
        public BgEventSystem onStart;
        [Space]
        [Header("Events")]
        public BgEventSystem onButtonClick;
        [Space]
        [Header("Events")]
        public BgEventSystem onCountFinishNoClick;

        [HideInInspector]
        public bool isCounting;
        [HideInInspector]
        public bool isDone;
        /// <summary>
        /// Handle to the running count, kept so a second press can stop it.
        /// </summary>
        public Coroutine coroutine;
    }

    public Stopwatch[] stopwatch;
    /// <summary>
    /// Shared by all stopwatches: a wrong stop on one blocks clicks on every one until it has
    /// reset.
    /// </summary>
    public bool canClick = true;
    public bool canPlay;
    public bool CanPlay { get => canPlay; set => canPlay = value; }
    public float incorrectWait;
    public float finishedCountWait;
    public BgEventSystem allCompleted;

    public void Start()
    {
        for (int i = 0; i < stopwatch.Length; i++)
        {
            SetActiveAllDigitsFalse(i);
            // Before play the display shows the target time rather than zero.
            stopwatch[i].seconds[stopwatch[i].correctSeconds].gameObject.SetActive(true);
            stopwatch[i].tenths[stopwatch[i].correctTenths].gameObject.SetActive(true);
            stopwatch[i].currentSeconds = 0;
            stopwatch[i].currentTenths = 0;
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        // The implicit bool on the hit is false when no collider was hit.
        if (!canPlay || !canClick || !hitObject)
            return;

        var index = GetStartButtonIndex(hitObject.collider.transform);

        // Done stopwatches ignore their button; the click event fires for both start and stop
        // presses.
        if (index != -1 && !stopwatch[index].isDone)
        {
            stopwatch[index].onButtonClick.InvokeEvents();

            if (stopwatch[index].isCounting)
            {
                // Stopping judges the currentSeconds and currentTenths shown at the moment of the
                // press.
                CheckIfDone(index);    
                stopwatch[index].isCounting = false;
            }
            else
            {
                stopwatch[index].coroutine = StartCoroutine(StopwatchCount(index));
                stopwatch[index].isCounting = true;
                stopwatch[index].onStart.InvokeEvents();
            }
        }
    }

    public int GetStartButtonIndex(Transform button)
    {
        for (int i = 0; i < stopwatch.Length; i++)
        {
            if (button == stopwatch[i].startStopButton)
            {
                return i;
            }
        }
        return -1;
    }

    public void CheckIfDone(int index)
    {
        // Stops the count before comparing so the values can't move during the check.
        StopCoroutine(stopwatch[index].coroutine);
        if (stopwatch[index].correctSeconds == stopwatch[index].currentSeconds && stopwatch[index].correctTenths == stopwatch[index].currentTenths)
        {
            stopwatch[index].onCorrect.InvokeEvents();
            stopwatch[index].isDone = true;
            CheckWin();
        }
        else
        {
            StartCoroutine(WaitAfterIncorrect(index));
        }
    }

    IEnumerator WaitAfterIncorrect(int index)
    {
        canClick = false;
        yield return new WaitForSeconds(incorrectWait);
        // onIncorrect fires only after the wait and the reset, when clicks work again.
        ResetStopWatch(index);
        canClick = true;
        stopwatch[index].onIncorrect.InvokeEvents();
    }

    public void ResetStopWatch(int index)
    {
        SetActiveAllDigitsFalse(index);
        stopwatch[index].seconds[stopwatch[index].correctSeconds].gameObject.SetActive(true);
        stopwatch[index].tenths[stopwatch[index].correctTenths].gameObject.SetActive(true);
        stopwatch[index].currentSeconds = 0;
        stopwatch[index].currentTenths = 0;
    }

    IEnumerator StopwatchCount(int index)
    {
        // Runs until seconds reach correctSeconds + 1 while tenths equal correctTenths; with a
        // target of 2.5 it stops at 3.5, after 35 steps of at least 0.1 s each.
        while (stopwatch[index].currentSeconds != stopwatch[index].correctSeconds + 1 || stopwatch[index].currentTenths != stopwatch[index].correctTenths)
        {
            SetActiveAllDigitsFalse(index);
            stopwatch[index].tenths[stopwatch[index].currentTenths].gameObject.SetActive(true);
            stopwatch[index].seconds[stopwatch[index].currentSeconds].gameObject.SetActive(true);
            yield return new WaitForSeconds(0.1f);
            // Tenths go from 9 back to 0 and carry one second, so 1.9 becomes 2.0.
            if (stopwatch[index].currentTenths == 9)
            {
                stopwatch[index].currentTenths = 0;
                stopwatch[index].currentSeconds++;
            }
            else
            {
                stopwatch[index].currentTenths++;
            }
            SetActiveAllDigitsFalse(index);
            stopwatch[index].tenths[stopwatch[index].currentTenths].gameObject.SetActive(true);
            stopwatch[index].seconds[stopwatch[index].currentSeconds].gameObject.SetActive(true);
        }
        // A count that ran past the target without a press waits here, then shows the target again
        // and can be started anew.
        yield return new WaitForSeconds(finishedCountWait);
        stopwatch[index].onCountFinishNoClick.InvokeEvents();
        SetActiveAllDigitsFalse(index);
        stopwatch[index].seconds[stopwatch[index].correctSeconds].gameObject.SetActive(true);
        stopwatch[index].tenths[stopwatch[index].correctTenths].gameObject.SetActive(true);
        stopwatch[index].currentSeconds = 0;
        stopwatch[index].currentTenths = 0;
        // Clearing isCounting makes the next press start a new count instead of judging.
        stopwatch[index].isCounting = false;
    }

    public void SetActiveAllDigitsFalse(int index)
    {
        for (int i = 0; i < stopwatch[index].seconds.Length; i++)
        {
            stopwatch[index].seconds[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < stopwatch[index].tenths.Length; i++)
        {
            stopwatch[index].tenths[i].gameObject.SetActive(false);
        }
    }

    public void CheckWin()
    {
        for (int i = 0; i < stopwatch.Length; i++)
        {
            // One stopwatch not done is enough to stop the check.
            if (!stopwatch[i].isDone)
                return;
        }
        canClick = false;
        allCompleted.InvokeEvents();
        if (GetComponent<MinigameObject>())
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        Debug.Log("All Finished");
    }




    /********** MINIGAME INIT ***********/
    /// <summary>
    /// IF MINIGAME USES ANY TYPE OF REACTION OBJECT IT NEEDS THIS
    /// </summary>
    ///<param name="miniGameId">id of MINIGAME invoking event (NOT REACTION OBJECT)</param>
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            // Acts only while a minigame is active; includeEvents fires allCompleted before
            // Finish.
            if (includeEvents) allCompleted.InvokeEvents();
            MinigameController.instance.Finish();
        }
    }
    /******** END OF MINIGAME INIT *********/
}
