/*
 * Rotates objectToRotate about z when this object itself is pressed: with lerpTime 0 it snaps to
 * angle, otherwise it turns by angle relative to its current rotation over lerpTime seconds while
 * input is blocked. Each eventsToInvoke entry fires after its own delay.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class BgSimpleRotate : MiniGameInputController
{
	public bool useTasks;
	public GameObject objectToRotate;
	public float angle, lerpTime;
	public List<EventToInvoke> eventsToInvoke;

	public void SetAngle(float an)
	{
		objectToRotate.transform.localRotation = Quaternion.Euler(0, 0, an);
	}
	public void LerpForAngle(float an)
	{
		StartCoroutine(LerpAngle(an));
	}
	public override void Pressed(Vector3 position, RaycastHit2D hitObject)
	{
		// With useTasks set, presses are ignored, base handling included.
		if (!useTasks)
		{
			base.Pressed(position, hitObject);
			if (hitObject && hitObject.transform.gameObject == this.gameObject)
			{
				for (int i = 0; i < eventsToInvoke.Count; i++)
				{
					StartCoroutine(InvokeEvent(eventsToInvoke[i].delayTime, eventsToInvoke[i].eventToTrigger));
				}
				if (lerpTime == 0)
				    SetAngle(angle);
				else
				    LerpForAngle(angle);
			}
		}
	}
	IEnumerator InvokeEvent(float delayTime, UnityEngine.Events.UnityEvent ue)
	{
		yield return new WaitForSeconds(delayTime);
        ue.Invoke();
	}

	IEnumerator LerpAngle(float an)
	{
		InputManager manager = InputManager.instance;
        manager.DisableInputsForDuration(lerpTime);
		float elapsed = 0f;
		Quaternion start = objectToRotate.transform.localRotation;
		// The offset is composed with the current rotation, so a lerp of 90 from 30 degrees ends
		// at 120, whereas SetAngle(90) ends at 90.
		Quaternion end = start * Quaternion.Euler(0, 0, an);
		while (elapsed < lerpTime)
		{
			elapsed += Time.deltaTime;
			// elapsed can pass lerpTime on the last frame; Quaternion.Lerp clamps t to 1, so the
			// turn ends exactly on end.
			objectToRotate.transform.localRotation = Quaternion.Lerp(start, end, elapsed / lerpTime);
			yield return new WaitForEndOfFrame();
		}
		StopCoroutine("LerpAngle");
	}
	public void SetLerpSpeed(float speed)
	{
		lerpTime = speed;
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

			if (includeEvents)
			{
				Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
			}
			MinigameController.instance.Finish();


	
		}
	}
}
