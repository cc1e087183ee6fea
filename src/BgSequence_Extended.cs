/*
 * Checks clicks against a sequence in which an object may belong at several positions, with
 * optional wrong objects and optional repeat clicks. Clicks arrive through Pressed when useTasks
 * is off, or through direct calls to SequenceCheck. SequenceCheck stores and counts the click and
 * fires the onClick reactions. It then judges the click at once in OnCLICK mode, which leads to
 * WinCheck or WrongCall, or judges the whole list once it reaches its target length in OnEND mode.
 * A win raises onFinish, re-enables input and reports the end to MinigameController when a
 * MinigameObject sits on the same object; a loss raises onWrong and clears the clicked list.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BgSequence_Extended : MiniGameInputController
{
    #region VARIABLES
    /// <summary>
    /// Pressed passes clicks on only while this is true. SetActive sets it and does not change the
    /// GameObject's active state.
    /// </summary>
    public bool canPlay;

    /// <summary>
    /// When true, Pressed ignores input, and clicks must come through SequenceCheck.
    /// </summary>
    public bool useTasks;

    /// <summary>
    /// Allows the same object to be stored more than once. The target length then becomes the total
    /// number of positions across sequenceList instead of its entry count.
    /// </summary>
    public bool allowObjectsRepeating;

    public enum CheckSequence { OnCLICK, OnEND }
    public CheckSequence checkIfCorrect;

    public List<SequenceObject> sequenceList;

    /// <summary>
    /// Objects that fail at once in OnCLICK mode. In OnEND mode they are stored like any other
    /// click and count as misses when the list is judged.
    /// </summary>
    [Space(10)]
    public List<SequenceObject> wrongObjects;

    [Space(10)]
    public List<GameObject> clickedSequence;

    // Check If correct ON END
    private int numberOfCorrectPieces;

    public float inputBlockDuration = 0.25f;

    [Space(10)] public List<BgEvent> onWrong;
    [Space(10)] public List<BgEvent> onFinish;

    /// <summary>
    /// The number of clicks accepted since the last WrongCall; WinCheck compares it with the target
    /// length.
    /// </summary>
    [Space(10)]
    [ReadOnly] public int clickCount;

    /// <summary>
    /// Reaction ids that CallReactionOnClick invokes through ReactionController on each counted
    /// click.
    /// </summary>
    [Space(10)] public BgEventSystem onClick;

    #endregion

    void Start()
    {
        numberOfCorrectPieces = 0;
        clickedSequence = new List<GameObject>();
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!useTasks)
        {
            // A RaycastHit2D converts to false when nothing was hit.
            if (canPlay && hitObject)
            {
                SequenceCheck(hitObject.transform.gameObject);
            }
        }
    }

    public void SetActive(bool state)
    {
        canPlay = state;
    }

    /// <summary>
    /// Re-enables input now, then disables it for duration seconds at the end of the frame, so the
    /// block begins only after the current frame.
    /// </summary>
    public void BlockOnWrong(float duration)
    {
        InputManager.instance.EnableInputs();
        StartCoroutine(ILateBlock(duration));
    }

    IEnumerator ILateBlock(float duration)
    {
        yield return new WaitForEndOfFrame();
        InputManager.instance.DisableInputsForDuration(duration);
    }

    /// <summary>
    /// Metoda koja se bavi proverom klikova objekata na prave i pogresne
    /// </summary>
    public void SequenceCheck(GameObject piece)
    {
        // Set when the piece belongs to either list. A piece in neither list leaves it false, and
        // the click changes nothing.
        bool correctPosition = false;

        if (checkIfCorrect == CheckSequence.OnCLICK)
        {
            for (int i = 0; i < sequenceList.Count; i++)
            {
                if (piece == sequenceList[i].sequenceObject)
                {
                    correctPosition = true;
                }
            }

            // This check follows the sequence search, so an object in both lists counts as wrong.
            for (int i = 0; i < wrongObjects.Count; i++)
            {
                if (piece == wrongObjects[i].sequenceObject)
                {
                    WrongCall();
                    return;
                }
            }
        }
        else if (checkIfCorrect == CheckSequence.OnEND)
        {
            for (int i = 0; i < sequenceList.Count; i++)
            {
                if (piece == sequenceList[i].sequenceObject)
                {
                    // In OnEND mode a known piece fires its own onCorrectClickEvent at once,
                    // before the order is judged.
                    if (sequenceList[i].correctPositionInSequence != null)
                    {
                        StartCoroutine(sequenceList[i].onCorrectClickEvent.InvokeDelayed());
                    }

                    correctPosition = true;
                    break;
                }
            }

            // Wrong objects are accepted here too, so they fill a slot and count as misses only
            // when the list is judged.
            for (int i = 0; i < wrongObjects.Count; i++)
            {
                if (piece == wrongObjects[i].sequenceObject)
                {
                    if (wrongObjects[i].correctPositionInSequence != null)
                    {
                        StartCoroutine(wrongObjects[i].onCorrectClickEvent.InvokeDelayed());
                    }
                    correctPosition = true;
                    break;
                }
            }
        }

        if (correctPosition)
        {
            //Dodavanje u listu tek kada se prodje kroz provere, kod jednog im provera, a kod drugog se vrsi na kraju
            if (!allowObjectsRepeating)
            {
                // Without repeats, a piece is stored once and the list stops at
                // sequenceList.Count. A repeat click returns before clickCount or any reaction
                // changes, but a click on a full list is still counted and still fires reactions.
                if (clickedSequence.Count < sequenceList.Count)
                {
                    if (clickedSequence.Count > 0)
                    {
                        //Ako u listi postoji objekat koji je vec kliknut, izlazimo iz metode i nista se ne sme desiti
                        foreach (GameObject go in clickedSequence)
                        {
                            if (go == piece)
                            {
                                return;
                            }
                        }
                    }

                    clickedSequence.Add(piece);
                }
            }
            else
            {
                //If you do not intend to do checks on click, than your listCount can be big as you want
                clickedSequence.Add(piece);
            }

            clickCount++;

            CallReactionOnClick();

            if (checkIfCorrect == CheckSequence.OnCLICK)
            {
                // Judges only the newest click: its index in clickedSequence must be one of the
                // positions listed for that object. Example: A at [0, 2] and B at [1] accept A, B,
                // A, but B as the first click has index 0, which B does not list, so WrongCall
                // runs.
                for (int i = 0; i < sequenceList.Count; i++)
                {
                    //putanja koj je kliknuta
                    if (clickedSequence[clickedSequence.Count - 1] == sequenceList[i].sequenceObject)
                    {
                        //ova putanja odgovara listi odg el.
                        bool clickOnCorrectObject = false;

                        for (int j = 0; j < sequenceList[i].correctPositionInSequence.Count; j++)
                        {
                            if (clickedSequence.Count - 1 == sequenceList[i].correctPositionInSequence[j])
                            {
                                clickOnCorrectObject = true;
                                break;
                            }
                        }

                        if (clickOnCorrectObject)
                        {
                            StartCoroutine(sequenceList[i].onCorrectClickEvent.InvokeDelayed());
                            WinCheck();
                        }
                        else
                        {
                            WrongCall();
                            return;
                        }
                    }
                }
            }
            else if (checkIfCorrect == CheckSequence.OnEND)
            {
                if (!allowObjectsRepeating)
                {
                    // The list is judged once it holds sequenceList.Count clicks; index i scores
                    // when the object there lists i among its positions. Example: A at [0], B at
                    // [1] and C at [2] clicked as A, C, B score only at i = 0, so the count of 1
                    // is not 3 and onWrong runs.
                    if (clickedSequence.Count == sequenceList.Count)
                    {
                        for (int i = 0; i < clickedSequence.Count; i++)
                        {
                            for (int j = 0; j < sequenceList.Count; j++)
                            {
                                if (clickedSequence[i] == sequenceList[j].sequenceObject)
                                {
                                    for (int k = 0; k < sequenceList[j].correctPositionInSequence.Count; k++)
                                    {
                                        if (i == sequenceList[j].correctPositionInSequence[k])
                                        {
                                            numberOfCorrectPieces++;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        if (numberOfCorrectPieces == sequenceList.Count)
                        {
                            InputManager.instance.EnableInputs();
                            foreach (BgEvent itemOnFinish in onFinish)
                            {
                                StartCoroutine(itemOnFinish.InvokeDelayed());
                            }

                            numberOfCorrectPieces = 0;

                            if (GetComponent<MinigameObject>())
                            {
                                MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
                            }
                        }
                        else
                        {
                            foreach (BgEvent itemOnWrong in onWrong)
                            {
                                StartCoroutine(itemOnWrong.InvokeDelayed());
                            }

                            numberOfCorrectPieces = 0;
                            // The list is cleared 0.3 seconds later through LateClear instead of
                            // at once, and clickCount is not reset on this path.
                            StartCoroutine("LateClear");
                        }
                    }
                }
                else
                {
                    //If allowed repeating on mechanic is true than do this
                    int countSequenceSkips = 0;
                    // With repeats, the target length is the total size of all position lists: A
                    // at [0, 2] and B at [1] give 3.
                    for (int j = 0; j < sequenceList.Count; j++)
                    {
                        for (int k = 0; k < sequenceList[j].correctPositionInSequence.Count; k++)
                        {
                            countSequenceSkips++;
                        }
                    }

                    if (clickedSequence.Count == countSequenceSkips)
                    {
                        for (int i = 0; i < clickedSequence.Count; i++)
                        {
                            for (int j = 0; j < sequenceList.Count; j++)
                            {
                                if (clickedSequence[i] == sequenceList[j].sequenceObject)
                                {
                                    for (int k = 0; k < sequenceList[j].correctPositionInSequence.Count; k++)
                                    {
                                        if (i == sequenceList[j].correctPositionInSequence[k])
                                        {
                                            numberOfCorrectPieces++;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // Every stored click must score; a wrong object or a misplaced repeat
                        // leaves the count short and leads to onWrong.
                        if (numberOfCorrectPieces == clickedSequence.Count)
                        {
                            InputManager.instance.EnableInputs();
                            foreach (BgEvent itemOnFinish in onFinish)
                            {
                                StartCoroutine(itemOnFinish.InvokeDelayed());
                            }

                            numberOfCorrectPieces = 0;

                            if (GetComponent<MinigameObject>())
                            {
                                MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
                            }
                        }
                        else
                        {
                            foreach (BgEvent itemOnWrong in onWrong)
                            {
                                StartCoroutine(itemOnWrong.InvokeDelayed());
                            }

                            numberOfCorrectPieces = 0;
                            StartCoroutine("LateClear");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Invokes, with Normal completion, every reaction id of every onClick event whose id array is
    /// not null.
    /// </summary>
    private void CallReactionOnClick()
    {
        if (onClick != null)
        {
            for (int i = 0; i < onClick.events.Length; i++)
            {
                if (onClick.events[i].reactionId != null)
                {
                    for (int j = 0; j < onClick.events[i].reactionId.Length; j++)
                    {
                        ReactionController.instance.InvokeReaction(onClick.events[i].reactionId[j], ReactionObject.CompletionType.Normal);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets the run: clickCount and clickedSequence are emptied before the onWrong events start,
    /// each after its own delay.
    /// </summary>
    public void WrongCall()
    {
        clickCount = 0;
        clickedSequence.Clear();
        foreach (BgEvent itemOnWrong in onWrong)
        {
            StartCoroutine(itemOnWrong.InvokeDelayed());
        }
    }

    public void BlockClickForDuration(float duration)
    {
        InputManager.instance.DisableInputsForDuration(duration);
    }

    /// <summary>
    /// Runs after each correct OnCLICK click. WrongCall zeroes clickCount, so the count equals the
    /// number of correct clicks in a row. When it reaches the target length (the entry count, or
    /// the total positions with repeats), onFinish is raised and the end is reported.
    /// </summary>
    private void WinCheck()
    {
        if (!allowObjectsRepeating)
        {
            if (clickCount == sequenceList.Count)
            {
                InputManager.instance.EnableInputs();

                foreach (BgEvent itemOnFinish in onFinish)
                {
                    StartCoroutine(itemOnFinish.InvokeDelayed());
                }

                if (GetComponent<MinigameObject>())
                {
                    MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
                }
            }
        }
        else
        {
            int countSequenceSkips = 0;
            for (int j = 0; j < sequenceList.Count; j++)
            {
                for (int k = 0; k < sequenceList[j].correctPositionInSequence.Count; k++)
                {
                    countSequenceSkips++;
                }
            }

            if (clickCount == countSequenceSkips)
            {
                InputManager.instance.EnableInputs();

                foreach (BgEvent itemOnFinish in onFinish)
                {
                    StartCoroutine(itemOnFinish.InvokeDelayed());
                }

                if (GetComponent<MinigameObject>())
                {
                    MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
                }
            }
        }
    }

    /// <summary>
    /// Clears the list and the score 0.3 seconds after a wrong OnEND sequence.
    /// </summary>
    IEnumerator LateClear()
    {
        yield return new WaitForSeconds(0.3f);
        clickedSequence.Clear();
        numberOfCorrectPieces = 0;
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
    /// Ends the minigame only while one is active; with includeEvents, the onFinish events start
    /// first, each after its own delay.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                foreach (BgEvent itemOnFinish in onFinish)
                {
                    StartCoroutine(itemOnFinish.InvokeDelayed());
                }
            }

            MinigameController.instance.Finish();
        }
    }

    #endregion
}
