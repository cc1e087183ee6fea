/*
 * Runs a click-count puzzle. A press on a button under clickObjectsParentFolder raises that
 * button's count, fires its event and locks input for that button's duration. A press on
 * submitButton compares every count with its target. A win clears canPlay, fires completed and,
 * when a MinigameObject is on the same object, reports the end to MinigameController. A wrong
 * submit zeroes all counts, and reaching resetClickAmmount total clicks triggers its own
 * win-or-reset check. Pressed is gated by canPlay, which stays false after a win, and by canClick,
 * which is false only while a lock coroutine runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgClickSequence : MiniGameInputController {

    /// <summary>
    /// Cleared on a win, so every later press is ignored.
    /// </summary>
    public bool canPlay;

    public bool CanPlay { get { return canPlay; } set { canPlay = value; } }

    [Space(5)]
    public bool checkWinAfterClick;

    /// <summary>
    /// Total number of clicks, over all buttons, at which ChecWinAfterClick evaluates the board.
    /// </summary>
    public int resetClickAmmount;
    public BgEventSystem onResetEvent;

    /// <summary>
    /// Counts clicks on all buttons together; only ChecWinAfterClick sets it back to zero.
    /// </summary>
    public int currentAmmountOfClicks;


    [System.Serializable]
    public struct ClickObjects{
        public Transform button;
        public int correctClickAmount;
        public int currentClickAmount;

        public BgEventSystem onClickEvenet;
        public float onClickEventDuration;
    }
    public ClickObjects[] clickObjects;



    public Transform submitButton;
    public BgEventSystem submitButtonClickEvent;
    public float submitButtonClickEventDuration;
    public Transform clickObjectsParentFolder;



    public BgEventSystem completed;



    /// <summary>
    /// The two hit tests are independent, and Unity's IsChildOf is also true for the folder
    /// transform itself, so one press can both count a click and submit if the submit button sits
    /// under the folder.
    /// </summary>
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canPlay)
            return;
        if (!canClick)
            return;
        if (hitObject.collider == null)
            return;
        

        if (hitObject.collider.transform.IsChildOf(clickObjectsParentFolder)) {
            IncreaseClick(GetButtonIndex(hitObject.collider.transform));
        }    
        
        if(hitObject.collider.transform == submitButton) {
            SubmitCheckWin();
        }  
    }

    /// <summary>
    /// Linear search by transform reference, so the collider that was hit must be on the button
    /// transform itself, not on one of its children.
    /// </summary>
    public int GetButtonIndex(Transform clickedObject) {
        for (int i = 0; i < clickObjects.Length; i++)
        {
            if (clickedObject == clickObjects[i].button)
            {
                return i;
            }
        }
        return 0;
    }

    bool canClick = true;
    /// <summary>
    /// The lock coroutine starts before the win check, but the check still runs in this same call,
    /// so a win can happen while input is locked.
    /// </summary>
    public void IncreaseClick(int indexx) {
        clickObjects[indexx].currentClickAmount += 1;
        clickObjects[indexx].onClickEvenet.InvokeEvents();
        StartCoroutine(BlockClickFor(clickObjects[indexx].onClickEventDuration));
        currentAmmountOfClicks += 1;
        ChecWinAfterClick();
    }    


    /// <summary>
    /// canClick and the InputManager switch together; if two locks overlap, the first to finish
    /// turns input back on.
    /// </summary>
    IEnumerator BlockClickFor(float seconds) {
        canClick = false;
        InputManager.instance.DisableInputs();
        yield return new WaitForSeconds(seconds);
        InputManager.instance.EnableInputs();
        canClick = true;
    }

    /// <summary>
    /// Zeroes only the per-button counts; the total click counter must be reset by the caller, as
    /// ChecWinAfterClick does.
    /// </summary>
    public void ResetHandle() {
        for (int i = 0; i < clickObjects.Length; i++)
        {
            clickObjects[i].currentClickAmount = 0; 
        }
        onResetEvent.InvokeEvents();
    }

    /// <summary>
    /// Example: targets {2,1} and counts {2,0} fail at index 1, so all counts are zeroed and
    /// currentAmmountOfClicks stays as it was. The submit lock starts even on a win.
    /// </summary>
    public void SubmitCheckWin()
    {
        submitButtonClickEvent.InvokeEvents();
        StartCoroutine(BlockClickFor(submitButtonClickEventDuration));

        for (int i = 0; i < clickObjects.Length; i++)
        {
            if (clickObjects[i].currentClickAmount != clickObjects[i].correctClickAmount) {
                for (int x = 0; x < clickObjects.Length; x++)
                {
                    clickObjects[x].currentClickAmount = 0;
                }
                return;
            }
        }

        canPlay = false;
        completed.InvokeEvents();
        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }


    /// <summary>
    /// Example: with resetClickAmmount 3, the third click runs this check. A mismatch with
    /// checkWinAfterClick set zeroes the counter and the counts. Without checkWinAfterClick the
    /// counter keeps rising past 3, so the check does not fire again.
    /// </summary>
    void ChecWinAfterClick() {
        if (currentAmmountOfClicks == resetClickAmmount)
        {
            for (int i = 0; i < clickObjects.Length; i++)
            {
                if (clickObjects[i].currentClickAmount != clickObjects[i].correctClickAmount)
                {
                    if (checkWinAfterClick)
                    {
                        if (currentAmmountOfClicks == resetClickAmmount)
                        {
                            currentAmmountOfClicks = 0;
                            ResetHandle();
                        }
                    }
                    return;
                }
            }

            canPlay = false;
            completed.InvokeEvents();
            if (GetComponent<MinigameObject>())
            {
                MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
            }
        }
    }
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);

        MinigameController.instance.IsMiniGameActive();
    }



    /// <summary>
    /// Does nothing unless MinigameController reports an active minigame; includeEvents only
    /// decides whether completed fires first.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                completed.InvokeEvents();
            }
            MinigameController.instance.Finish();
        }
    }
}
