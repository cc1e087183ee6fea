/*
 * Checks that the members of sequence are pressed in array order: a press on an unclicked member
 * marks it and compares its index with the previous one. After a wrong order, the round resets
 * once count reaches resetOn; until then presses still fire their immediate and delayed click
 * events. All members pressed with no mistake report the MinigameObject as finished.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(MinigameObject))]
public class BgTapSequenceExtended : MiniGameInputController
{
	[System.Serializable]
	public struct SequenceMember
	{
		public GameObject obj;
		[Header("Click:")]
		public UnityEvent onClick;
		[Space()]
		public BgEvent onClickDelayed;
		[Header("Reset:")]
		public UnityEvent onReset;
		[Space()]
		public BgEvent onResetDelayed;

		[HideInInspector]
		public bool clicked;
	}
	[Header("Tap Sequence Extended")]
	public bool enabledGame = true;
	int currentIndex = -1;
	int previousIndex = -1;
	bool correct = true;

	int count = 0;
	public int resetOn;

	[Space()]
	public SequenceMember[] sequence;

	[Space()]
	public BgEvent[] onWrong;

	public void EnableGame()
	{
		enabledGame = true;
		count = sequence.Length;
		for (int i = 0; i < sequence.Length; i++)
		{
			sequence[i].clicked = false;

		}
		currentIndex = -1;
		previousIndex = -1;
		count = 0;
		correct = true;
	}
	public void DisableGame()
	{
		enabledGame = false;
	}

	public override void Pressed(UnityEngine.Vector3 position, RaycastHit2D hitObject)
	{
		if (!hitObject)
			return;

		currentIndex = SequenceIndex(hitObject.transform.gameObject);

	

		if (currentIndex == -1 || !enabledGame)
			return;
		sequence[currentIndex].clicked = true;
		// previousIndex starts at -1, so the first press must be index 0 and each later one the
		// next index; correct stays false until a reset.
		if (previousIndex != currentIndex - 1)
			correct = false;

		count++;

		// Example: with resetOn 3 and the wrong member pressed second, that press still fires its
		// click events and the reset comes on the third press.
		if (count >= resetOn && !correct)
		{
			ResetSequence();
			return;
		}

		previousIndex = currentIndex;
		InvokeClickedEvents();



		WinCheck();
	}



	int SequenceIndex(GameObject obj)
	{
		for (int i = 0; i < sequence.Length; i++)
		{
			if (sequence[i].obj == obj && !sequence[i].clicked)
				return i;
		}


		return -1;
	}

	void InvokeClickedEvents()
	{
		sequence[currentIndex].onClick.Invoke();
		StartCoroutine(sequence[currentIndex].onClickDelayed.InvokeDelayed(null));
	}

	void ResetSequence()
	{
		// Every member is unclicked and fires its reset events, and each onWrong event starts,
		// while input is blocked for one second.
		InputManager.instance.DisableInputsForDuration(1f);
		for (int i = 0; i < sequence.Length; i++)
		{
			sequence[i].clicked = false;
			sequence[i].onReset.Invoke();
			StartCoroutine(sequence[i].onResetDelayed.InvokeDelayed(null));
		}

		foreach (BgEvent item in onWrong)
		{
			StartCoroutine(item.InvokeDelayed(null));
		}

		currentIndex = -1;
		previousIndex = -1;
		count = 0;
		correct = true;
	}

	void WinCheck()
	{
		if (count == sequence.Length && correct)
			CompleteMinigame();
	}

	void CompleteMinigame()
	{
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

			if (includeEvents)
			{
				Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
			}
			MinigameController.instance.Finish();
		}
	}
}
