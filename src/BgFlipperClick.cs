/*
 * Runs a timing game: holding the handle swings a pointer up and down, and letting go scores its
 * height. Pressing clickHandle starts MovePointerUp, and the up and down coroutines start each
 * other, so the pointer ping-pongs between yDown and yUp until a release stops all coroutines.
 * CheckClickPoint then wins if the pointer is strictly between yDownRed and yUpRed, otherwise it
 * fires badHit and locks input for disableClickDuration; either way the pointer then drifts back
 * down. canclick, isMoving and isWon tie the press, the release and the result together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgFlipperClick : MiniGameInputController
{
    public GameObject pointer;
    public GameObject clickHandle;

    public float yUp;
    public float yDown;

    public float yUpRed;
    public float yDownRed;

    Vector3 upPos, downPos;

    public float poitnerMoveTime;

    bool isMoving;
    bool isWon;

    public BgEventSystem goodHit, badHit, completed;

    bool canclick = true;
    public float disableClickDuration;
    // Use this for initialization
    void Start()
    {
        // Both end points keep the pointer's starting x and z; only y moves.
        upPos = new Vector3(pointer.transform.localPosition.x, yUp, pointer.transform.localPosition.z);
        downPos = new Vector3(pointer.transform.localPosition.x, yDown, pointer.transform.localPosition.z);
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        // RaycastHit2D converts to false when nothing was hit.
        if (!canclick || !hitObject)
        {
            return;
        }
        if (hitObject.collider.gameObject == clickHandle && !isWon)
        {
            // Stops any running PutPointerDown so it does not compete with the new swing.
            StopAllCoroutines();
            // canclick is set back to true only by DisableClickFor after a miss, so after a win
            // the handle stays locked.
            canclick = false;
            StarMove();
            isMoving = true;
        }
    }

    /// <summary>
    /// Only a release that follows a handle press is scored; stopping the coroutines freezes the
    /// pointer where it is.
    /// </summary>
    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (isMoving)
        {
            StopAllCoroutines();
            CheckClickPoint();
            isMoving = false;
        }
    }

    /// <summary>
    /// Each leg starts from its own end point (downPos here) whatever the pointer's position, and
    /// takes poitnerMoveTime seconds.
    /// </summary>
    IEnumerator MovePointerUp()
    {
        float elapsed = 0;
        while (elapsed < poitnerMoveTime)
        {

            elapsed += Time.deltaTime;
            pointer.transform.localPosition = Vector3.Lerp(downPos, upPos, elapsed / poitnerMoveTime);
            yield return null;
        }
        StartCoroutine(MovePointerDown());
    }

    IEnumerator MovePointerDown()
    {
        float elapsed = 0;
        while (elapsed < poitnerMoveTime)
        {
            elapsed += Time.deltaTime;

            pointer.transform.localPosition = Vector3.Lerp(upPos, downPos, elapsed / poitnerMoveTime);
            yield return null;
        }
        StartCoroutine(MovePointerUp());
    }

    IEnumerator DisableClickFor(float time)
    {
        InputManager.instance.DisableInputs();
        yield return new WaitForSeconds(time);
        canclick = true;
        InputManager.instance.EnableInputs();
    }

    /// <summary>
    /// Waits 0.3 seconds, then moves the pointer from wherever it stopped to downPos over 0.5
    /// seconds.
    /// </summary>
    IEnumerator PutPointerDown()
    {
        yield return new WaitForSeconds(0.3f);
        float elapsed = 0;
        var curPointPos = pointer.transform.localPosition;
        while (elapsed < 0.5f)
        {
            elapsed += Time.deltaTime;
            pointer.transform.localPosition = Vector3.Lerp(curPointPos, downPos, elapsed / 0.5f);
            yield return null;
        }
    }

    public void CheckClickPoint()
    {
        float pointerPos = pointer.transform.localPosition.y;
        // Both bounds are exclusive: with yDownRed 1 and yUpRed 2, a pointer at 1.5 wins and one
        // at exactly 2 misses.
        if (pointerPos < yUpRed && pointerPos > yDownRed)
        {
            isWon = true;
            GameFinished();
            goodHit.InvokeEvents();
        }
        else
        {
            badHit.InvokeEvents();
            StartCoroutine(DisableClickFor(disableClickDuration));
        }
        StartCoroutine(PutPointerDown());
    }

    public void StarMove()
    {
        StartCoroutine(MovePointerUp());
    }

    public void GameFinished()
    {
        completed.InvokeEvents();
        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents == true)
            {
                completed.InvokeEvents();
            }
            MinigameController.instance.Finish();
        }
    }
}
