/*
 * Runs an ordered tap minigame fed by external calls to Tap. Each tap advances currentTap and
 * marks the first inactive entry holding the tapped object; after winCheckDelay, WinCheck requires
 * that object to be the entry at position currentTap and fires the onCorrect of the first event
 * with that tap number. A wrong or unknown tap calls ResetAll; after the last entry is tapped
 * correctly the minigame controller finishes. canTap refuses taps while a check is pending.
 */
using UnityEngine;
using System.Collections;
[RequireComponent(typeof(MinigameObject))]
public class BgTapSequence : MiniGameInputController
{
	[Header("Bg Tap Sequence")]
	public bool finishMG = true;
	public bool canPlay = true;
	public float winCheckDelay = 0;

	/// <summary>
	/// Tap index from which progress survives a wrong tap; -1 always restarts from the first entry.
	/// </summary>
	public int lockRestartOn = -1;
	int currentTap = -1; //Trenutni rb klika
	bool canTap = true;

	[System.Serializable]
	public struct Sequence
	{
		public GameObject sequenceObj; //Objekat na koga je potrebno kliknuti
		public BgEventSystem onTap; //Event Sekvenca
		public BgEventSystem onReset;

		[HideInInspector]
		public bool isActive;
	}
	public Sequence[] sequence;
	public BgEventSystem onReset;

	[System.Serializable]
	public struct EventOnOrder
	{
		public int tapNumber;
		public BgEventSystem onCorrect;
		public BgEventSystem onWrong;
	}

	[Space()]
	public EventOnOrder[] events;

	public BgEventSystem onClick;

	public bool CanPlay { get { return canPlay; } set { canPlay = value; } }

	public void EnableGame()
	{
		canPlay = true;
	}
	public void DisableGame()
	{
		canPlay = false;
	}

	public void Tap(GameObject go) //Poziv klika za referencu SequenceIndex 
	{
		if (!canTap || !canPlay)
			return;

		canTap = false;

		currentTap++;

		onClick.InvokeEvents();

		int sequenceIndex = SequenceIndex(go);

		// An object with no inactive entry resets progress at once, without waiting for the check.
		if (sequenceIndex == -1)
		{
			ResetAll();
			canTap = true;
			return;
		}

		sequence[sequenceIndex].onTap.InvokeEvents();
		sequence[sequenceIndex].isActive = true;

		StartCoroutine(WinCheck(go));
	}



	void ResetAll()
	{
		int i = 0;

		if (lockRestartOn != -1 && currentTap >= lockRestartOn)
			i = lockRestartOn;

		if (events != null)
		{
			int j = 0;
			if (lockRestartOn != -1 && currentTap >= lockRestartOn)
				j = lockRestartOn;

			for (; j < events.Length; j++)
			{
				// onWrong fires for every event, from the restart point on, whose tap was already
				// made before the wrong one.
				if (events[j].tapNumber < currentTap)
					events[j].onWrong.InvokeEvents();
			}
		}

		// Example: with lockRestartOn 2 and a wrong tap at currentTap 3, entries from index 2 on
		// are reset and currentTap becomes 1, so the next tap counts as index 2.
		currentTap = i - 1;

		for (; i < sequence.Length; i++)
		{
			sequence[i].isActive = false;
			sequence[i].onReset.InvokeEvents();
		}
		onReset.InvokeEvents();
	}

	int SequenceIndex(GameObject go)
	{
		for (int i = 0; i < sequence.Length; i++)
		{
			if (sequence[i].sequenceObj == go && !sequence[i].isActive)
				return i;
		}

		return -1;
	}

	IEnumerator WinCheck(GameObject go)
	{
		yield return new WaitForSeconds(winCheckDelay);

		// Comparing objects rather than indices lets one object fill several positions through
		// duplicate entries.
		if (go != sequence[currentTap].sequenceObj)
		{
			ResetAll();
			canTap = true;
			yield break;
		}

		if (events != null)
		{
			for (int i = 0; i < events.Length; i++)
			{
				if (events[i].tapNumber == currentTap)
				{
					events[i].onCorrect.InvokeEvents();
					break;
				}

			}
		}

		if (currentTap < sequence.Length - 1)
		{
			canTap = true;
			yield break;
		}
		if (finishMG)
		{
			MinigameController.instance.Finish();
		}
		else
		{
			// With finishMG off, this MinigameObject is first made the controller's current
			// minigame.
			MinigameController.instance.currentMinigame = GetComponent<MinigameObject>();
			MinigameController.instance.Finish();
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

			if (includeEvents)
			{
				Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
			}
			MinigameController.instance.Finish();
		}
	}
}
