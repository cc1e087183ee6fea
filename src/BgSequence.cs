/*
 * Checks that a set of objects is clicked in a fixed order, then raises the configured onWrong or
 * onFinish events, each after its own delay. SequenceCheck receives every click and ignores repeat
 * clicks on the same object. In OnCLICK mode it compares each click with the next expected object;
 * in OnEND mode it compares the whole clicked list with sequenceList once the list is full. Start
 * must run before any click because it creates clickedSequence and sets the first expected object,
 * and ResetSequence returns that state to the start.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// One step of a sequence: the object to click, the positions it may take, and an event for a
/// correct click. BgSequence reads only the object; BgSequence_Extended also uses the positions and
/// the event.
/// </summary>
[System.Serializable]
public class SequenceObject
{
    public GameObject sequenceObject;
    public List<int> correctPositionInSequence;
    public BgEvent onCorrectClickEvent;
}

public class BgSequence : MiniGameInputController
{
    #region VARIABLES
    /// <summary>
    /// While false, SequenceCheck ignores every click; CanPlay sets it.
    /// </summary>
    public bool canPlay = true;

    public enum CheckSequence { OnCLICK, OnEND }
    public CheckSequence checkIfCorrect;

    public List<SequenceObject> sequenceList;
    [ReadOnly]
    public List<GameObject> clickedSequence;

    /// <summary>
    /// The index into sequenceList of the object expected next in OnCLICK mode.
    /// </summary>
    private int correctObjectPositionInList;

    // Ovde proveravamo koji je objekt sledeci na redu
    [Space(10)]
    [ReadOnly]
    public GameObject correctObject;
    // Check If correct ON END
    private int numberOfCorrectPieces;

    public List<BgEvent> onWrong;
    public List<BgEvent> onFinish;

    #endregion

    void Start()
    {
        numberOfCorrectPieces = 0;
        clickedSequence = new List<GameObject>();
        // sequenceList needs at least one entry, or this line throws.
        correctObject = sequenceList[0].sequenceObject;
        correctObjectPositionInList = 0;
    }

    public void CanPlay(bool state)
    {
        canPlay = state;
    }

    /// <summary>
    /// Metoda koja se bavi proverom klikova objekata na prave i pogresne
    /// </summary>
    public void SequenceCheck(GameObject piece)
    {
        if (!canPlay)
        {
            return;
        }

        if (!this.isActiveAndEnabled)
        {
            return;
        }

        // If there is object to activate 
        if (piece.transform.childCount > 1)
        {
            // Child 1 of the clicked piece is shown on every click, before the duplicate check, so
            // a repeat click still shows it.
            piece.transform.GetChild(1).gameObject.SetActive(true);
        }

        //Dodavanje u listu tek kada se prodje kroz provere
        if (clickedSequence.Count < sequenceList.Count)
        {
            //Ako u listi postoji objekat koji je vec kliknut, izlazimo iz metode i nista se ne sme desiti
            foreach (GameObject go in clickedSequence)
            {
                // A piece already in clickedSequence ends the method here, so it is judged only on
                // its first click.
                if (go == piece)
                {
                    print("Kliknuo na istog");
                    return;
                }
            }
            print("U Listu je dodat: " + piece.name);
            clickedSequence.Add(piece);
        }

        // Once clickedSequence is full, clicks are no longer stored but still reach these checks.
        if (checkIfCorrect == CheckSequence.OnCLICK)
        {
            // Example with sequence A, B, C: clicking A then B moves the pointer to C, and
            // clicking C, the last entry, raises onFinish. Clicking C first raises onWrong, and
            // the pointer stays at A.
            if (piece == correctObject)
            {
                //Ukoliko nije kliknut poslednji u custom listi, povecava se index trenutnog objekta
                if (correctObjectPositionInList < sequenceList.Count - 1)
                {
                    correctObjectPositionInList++;
                    correctObject = sequenceList[correctObjectPositionInList].sequenceObject;
                }
                else
                {
                    foreach (BgEvent itemOnFinish in onFinish)
                    {
                        StartCoroutine(InvokeEvents(itemOnFinish));
                    }
                }
            }
            else
            {
                //Ukoliko je pogresan klik, kliknuo si na pogresan matches, pozivaju se metode za onWrong event
                foreach (BgEvent itemOnWrong in onWrong)
                {
                    StartCoroutine(InvokeEvents(itemOnWrong));
                }

                //Ovde vracamo na pocetak sve
                correctObjectPositionInList = 0;
                // Only the pointer goes back to the start. clickedSequence keeps its entries, so
                // earlier pieces still hit the duplicate return until ResetSequence clears them.
                correctObject = sequenceList[0].sequenceObject;
            }
        }
        else if (checkIfCorrect == CheckSequence.OnEND)
        {
            // Example: sequence A, B, C clicked as B, A, C matches only at index 2, so the count
            // of 1 is not 3, onWrong runs and the list and count are cleared for a new try. On
            // success both are left full.
            if (clickedSequence.Count == sequenceList.Count)
            {
                for (int i = 0; i < clickedSequence.Count; i++)
                {
                    if (clickedSequence[i] == sequenceList[i].sequenceObject)
                    {
                        numberOfCorrectPieces++;
                    }
                }

                if (numberOfCorrectPieces == sequenceList.Count)
                {
                    foreach (BgEvent itemOnFinish in onFinish)
                    {
                        StartCoroutine(InvokeEvents(itemOnFinish));
                    }
                }
                else
                {
                    foreach (BgEvent itemOnWrong in onWrong)
                    {
                        StartCoroutine(InvokeEvents(itemOnWrong));
                    }

                    numberOfCorrectPieces = 0;
                    clickedSequence.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Waits the event's delayTime in seconds, then invokes it. Each event runs in its own
    /// coroutine, so the delays run in parallel.
    /// </summary>
    private IEnumerator InvokeEvents(BgEvent bge)
    {
        yield return new WaitForSeconds(bge.delayTime);
        bge.eventToInvoke.Invoke();
    }

    public void ResetSequence()
    {
        numberOfCorrectPieces = 0;
        clickedSequence.Clear();
        // correctObject goes back to the first object in the sequence.
        correctObjectPositionInList = 0;
        correctObject = sequenceList[0].sequenceObject;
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
    /// first, and each still waits its own delay.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                foreach (BgEvent itemOnFinish in onFinish)
                {
                    StartCoroutine(InvokeEvents(itemOnFinish));
                }
            }

            MinigameController.instance.Finish();
        }
    }

    #endregion
}
