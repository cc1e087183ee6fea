/*
 * Runs a stepper puzzle: left and right buttons slide moveObject one step through positions, and
 * submit wins when currentPosition equals correctPositionIndex. Pressed locks canClick on entry
 * and frees it on every path except a win, while MoveObjectToPosition blocks input through
 * InputManager for the length of the slide.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

public class BgMoveSubmit : MiniGameInputController
{
    //sva dugmeta pojedinacno
    public Transform leftButton;
    public Transform rightButton;
    public Transform submitButton;
    //objekat koji se pomera
    public Transform moveObject;

    //sve pozicije kroz koje prolazi objekat
    public Vector3[] positions;
    /// <summary>
    /// Index that submit accepts; currentPosition starts at 0, the first entry of positions.
    /// </summary>
    public int correctPositionIndex;
    private int currentPosition;

    //vreme pomeranja
    public float moveTime;
    bool canClick = true;
    public bool canPlay = false;
    public bool CanPlay { get { return canPlay; }
		set
		{
			canPlay = value;
		}
    }

    //eventi
    public BgEventSystem correctSubmit;
    public BgEventSystem incorectSubmit;
    public BgEventSystem leftButtonClick;
    public BgEventSystem rightButtonClick;

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canClick || !canPlay || hitObject.collider == null)
            return;
        canClick = false;
        Debug.Log("Clicked!jej");
        if (hitObject.collider.transform == rightButton)
        {
            rightButtonClick.InvokeEvents();
            // At the last index the click event still fires but nothing moves, e.g. with 4
            // positions and currentPosition 3.
            if (currentPosition != positions.Length - 1)
            {
                // StartCoroutine runs the coroutine up to its first yield at once, so inputs are
                // disabled before it returns; the index is advanced afterwards, the coroutine
                // already holding both values.
                StartCoroutine(MoveObjectToPosition(currentPosition, currentPosition+1));
                currentPosition++;
            }
            else
            {
                canClick = true;
                return;
            }
        }
        if (hitObject.collider.transform == leftButton)
        {
            leftButtonClick.InvokeEvents();
            if (currentPosition != 0)
            {
                StartCoroutine(MoveObjectToPosition(currentPosition, currentPosition - 1));
                currentPosition--;
            }
            else
            {
                canClick = true;
                return;
            }
        }
        if (hitObject.collider.transform == submitButton)
        {
            if (correctPositionIndex == currentPosition)
            {
                GameWon();
                return;
            }
            else
            {
                incorectSubmit.InvokeEvents();
                canClick = true;
                return;
            }
        }
        // Also reached after a move, so canClick reopens at once; the slide is guarded by the
        // InputManager block instead.
        canClick = true;
    }

    /// <summary>
    /// Lerp clamps t, so the final frame lands exactly on positions[end]; with moveTime zero or
    /// less the loop is skipped and the object stays put.
    /// </summary>
    IEnumerator MoveObjectToPosition(int start, int end)
    {
        
        InputManager.instance.DisableInputs();
        float elpased = 0f;
        while (elpased < moveTime)
        {
            elpased += Time.deltaTime;
            moveObject.transform.localPosition = Vector3.Lerp(positions[start], positions[end], elpased / moveTime);
            yield return null;
        }
        InputManager.instance.EnableInputs();
        canClick = true;
    }

    public void GameWon()
    {
        correctSubmit.InvokeEvents();
        // canClick stays false as well, so Pressed ignores all input from here on.
        canPlay = false;
        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

	public override void MiniGameSkipped(string miniGameId)
	{
		base.MiniGameSkipped(miniGameId);
		if (!MinigameController.instance.IsMiniGameActive())
		{
			return;
		}
	}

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
}
