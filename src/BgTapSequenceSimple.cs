/*
 * Runs a tap-order minigame in which pressing a sequence entry or a clickable fires its onTap and
 * counts as a tap, with input disabled until WinCheck ends. A tap is correct only when the entry's
 * index equals the running tap count, so clickables always count as wrong. A wrong tap resets at
 * once when resetOnFirstWrong is set, otherwise it clears canWin and the round resets after the
 * last tap; a fully correct round fires onFinish and reports the MinigameObject as finished.
 */
using UnityEngine;
using System.Collections;
public class BgTapSequenceSimple : MiniGameInputController
{
	[System.Serializable]
	public struct Sequence
	{
		public GameObject sequenceObj; //Objekat na koga je potrebno kliknuti
		public BgEventSystem onTap; //Event Sekvenca
		public BgEventSystem onReset;

		[HideInInspector]
		public bool isActive;
	}

	[System.Serializable]
	public struct Clickable
	{
		public GameObject obj; //Objekat na koga je potrebno kliknuti
		public BgEventSystem onTap;
	}

	[Header("Bg Tap Sequence Simple")]
	public bool canPlay = true;
	int currentTap = -1; //Trenutni rb klika
	bool canWin = true; //Da na kraju ne bi islo tocno polje za sekvencu ako se u prethodnom broju promasio objekat
	bool canTap = true;

	[Space()]
	public bool resetOnFirstWrong = false; //Da li da resetuje sve sekvence ako se greši
	public float winCheckDelay = 0;

	[Space()]
	public Sequence[] sequence;

	public Clickable[] clickables;

	[Header("Events")]
	public BgEventSystem onClick;
	public BgEventSystem onReset;
	public BgEventSystem onFinish;

	public bool CanPlay { get { return canPlay; } set { canPlay = value; } }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
	{
		base.Pressed(position, hitObject);

		if (!canTap || !canPlay || !hitObject)
			return;

		int sequenceIndex = SequenceIndex(hitObject.transform.gameObject);
		int clickableIndex = ClickableIndex(hitObject.transform.gameObject);

		// Presses on anything else neither count as a tap nor lock input.
		if (sequenceIndex == -1 && clickableIndex == -1)
			return;
		onClick.InvokeEvents();
		InputManager manager = InputManager.instance;
		manager.DisableInputs();

		canTap = false;

		currentTap++;

		// An object that is both an unpressed entry and a clickable is treated as the entry.
		if (sequenceIndex != -1)
		{
			sequence[sequenceIndex].onTap.InvokeEvents();
			sequence[sequenceIndex].isActive = true;
		}
		else
			clickables[clickableIndex].onTap.InvokeEvents();

		StartCoroutine(WinCheck(sequenceIndex));
	}

	void ResetAll()
	{
		// currentTap returns to -1 so the next tap is checked against index 0.
		currentTap = -1;
		canWin = true;
		for (int i = 0; i < sequence.Length; i++)
		{
			sequence[i].isActive = false;
			sequence[i].onReset.InvokeEvents();
		}
		onReset.InvokeEvents();
	}

	int ClickableIndex(GameObject go)
	{
		for(int i = 0; i < clickables.Length; i++)
		{
			if (clickables[i].obj == go)
				return i;
		}

		return -1;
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

	IEnumerator WinCheck(int sequenceIndex)
	{
		yield return new WaitForSeconds(winCheckDelay);
		if (sequenceIndex != currentTap)
		{
			if (resetOnFirstWrong)
			{
				canTap = true;
                InputManager.instance.EnableInputs();
				ResetAll();
				yield break;
			}	
			else
				canWin = false;
		}
        InputManager.instance.EnableInputs();

        // Example: with three entries the round ends on the third tap, at currentTap 2; clickable
        // taps count too, so a round with one clickable tap ends with canWin false.
        if (currentTap < sequence.Length - 1)
		{
			canTap = true;
			yield break;
		}

		if (!canWin)
		{
			canTap = true;
			ResetAll();
			yield break;
		}

		onFinish.InvokeEvents();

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
	/// <summary>
	/// Forces the end only while a minigame is active, optionally firing onFinish first.
	/// </summary>
	public void FinishMinigame(bool includeEvents)
	{
		if (MinigameController.instance.IsMiniGameActive())
		{

			if (includeEvents)
			{
                onFinish.InvokeEvents();
            }
            MinigameController.instance.Finish();
		}
	}
}
