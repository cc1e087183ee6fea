/*
 * Runs a toggle puzzle: tapping a field's button flips its target, which is a GameObject or the
 * button's SpriteRenderer, and usually flips its neighbours too. correct counts the fields whose
 * state equals shouldBeActive. Start computes it, OnButtonClick updates it step by step and
 * ResetStates recomputes it. LightLamps shows the count on lampIndicator, and WinCheck finishes
 * once every field matches. With canBeFinished off, neighbours are toggled as plain objects
 * without scoring, and the game never finishes.
 */
using UnityEngine;
using MyBox;
using UnityEngine.Events;

public class BgTapStateWN : MiniGameInputController
{
	[System.Serializable]
	public struct Field
	{
		/// <summary>
		/// Copies of the component's settings written by OnValidate, so ConditionalField can show
		/// or hide objToActivate and shouldBeActive on each entry.
		/// </summary>
		[HideInInspector] public bool activateSelf;
		[HideInInspector] public bool cantBeCorrect;
		public GameObject button;

		[ConditionalField("activateSelf", false, false)]
		public GameObject objToActivate;

		public GameObject[] neighbor;


		[ConditionalField("cantBeCorrect", false, false)]
		public bool shouldBeActive;

		[HideInInspector] public SpriteRenderer renderer;
		/// <summary>
		/// State read in Start, which ResetStates restores.
		/// </summary>
		[HideInInspector] public bool startState;
	}

	[System.Serializable]
	public struct LampIndicator
    {
		public GameObject correct;
		public GameObject wrong;
	}

	public bool canPlay = true;
	[Space] public bool canBeFinished = true;
	public bool CanPlay
	{
		get { return canPlay; }
		set { canPlay = value; }
	}

	public bool activateSelf;
	[ConditionalField("activateSelf", false)] public bool activateSpriteRenderer;
	[Space]
	public BgTapStateWN.Field[] field;
	[ConditionalField("canBeFinished", false)] public BgEventSystem onFinish;
	public string[] reactionIdOnFinish;

	[Space]
	public bool useLightIndicator;
	public BgTapStateWN.LampIndicator[] lampIndicator;

	[Header("Event")]
	public BgEventSystem onClick;


	/// <summary>
	/// Number of fields currently matching shouldBeActive, from 0 to field.Length.
	/// </summary>
	int correct = 0;
	bool canClick = true;

	private void OnValidate()
	{
		// A sprite renderer is only toggled on the button itself, so this option is cleared when
		// activateSelf is off.
		if (!activateSelf)
			activateSpriteRenderer = false;

		if (field != null)
		{
			for (int i = 0; i < field.Length; i++)
			{
				field[i].activateSelf = activateSelf;
				field[i].cantBeCorrect = !canBeFinished;
			}
		}
	}
	private void Start()
	{
		correct = 0;

		for (int i = 0; i < field.Length; i++)
		{
			// With activateSelf the button is its own target: either its GameObject or its
			// SpriteRenderer.
			if (activateSelf)
			{
				if (!activateSpriteRenderer)
					field[i].objToActivate = field[i].button;
				else
					field[i].renderer = field[i].button.GetComponent<SpriteRenderer>();
			}

			if (!activateSpriteRenderer)
				field[i].startState = field[i].objToActivate.activeSelf;
			else
				field[i].startState = field[i].renderer.enabled;

			if (activateSpriteRenderer && field[i].renderer.enabled == field[i].shouldBeActive ||
				!activateSpriteRenderer && field[i].shouldBeActive == field[i].objToActivate.activeSelf)
				correct++;
		}

		LightLamps();
	}
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
	{
		base.Pressed(position, hitObject);
		if (canPlay && hitObject.transform != null)
		{
			OnButtonClick(GetButtonId(hitObject.transform.gameObject));
		}
	}

	void OnButtonClick(int id)
	{
		if (id == -1 || !canClick)
			return;

		canClick = false;
		onClick.InvokeEvents();
		InputManager.instance.DisableInputs();

		if (activateSpriteRenderer)
			field[id].renderer.enabled = !field[id].renderer.enabled;
		else
			field[id].objToActivate.SetActive(!field[id].objToActivate.activeSelf);

		// A toggle always flips that field's match, so the count moves by one. If the field
		// matches now, it was wrong before and correct rises; otherwise it falls.
		if (activateSpriteRenderer && field[id].renderer.enabled == field[id].shouldBeActive ||
			!activateSpriteRenderer && field[id].shouldBeActive == field[id].objToActivate.activeSelf)
			correct++;
		else
			correct--;

		if (field[id].neighbor != null)
		{
			for (int i = 0; i < field[id].neighbor.Length; i++)
			{
				if (canBeFinished)
				{
					// Each neighbour is resolved to a field entry; one that is not any field's
					// button is skipped.
					int nId = GetButtonId(field[id].neighbor[i]);
					if (nId != -1)
					{
						if (activateSpriteRenderer)
							field[nId].renderer.enabled = !field[nId].renderer.enabled;
						else
							field[nId].objToActivate.SetActive(!field[nId].objToActivate.activeSelf);

						if (activateSpriteRenderer && field[nId].renderer.enabled == field[nId].shouldBeActive ||
							!activateSpriteRenderer && field[nId].shouldBeActive == field[nId].objToActivate.activeSelf)
							correct++;
						else
							correct--;
					}
				}
				else
				{
					field[id].neighbor[i].SetActive(!field[id].neighbor[i].activeSelf);
				}
			}
		}

		LightLamps();
		WinCheck();
	}


	void LightLamps()
    {
		if (!useLightIndicator)
			return;

        // The first correct lamps show their correct object and the rest show wrong; with 5 lamps
        // and correct 3, lamps 0 to 2 show correct. Fading is used when the correct object has a
        // BgSpriteFader, and then the wrong object needs one too.
        for (int i = 0; i < lampIndicator.Length; i++)
        {
			if (i < correct)
			{
				if (lampIndicator[i].correct.GetComponent<BgSpriteFader>())
				{
					lampIndicator[i].correct.GetComponent<BgSpriteFader>().FadeIn(true);
					lampIndicator[i].wrong.GetComponent<BgSpriteFader>().FadeOut(true);
				}
				else
				{
					lampIndicator[i].correct.SetActive(true);
					lampIndicator[i].wrong.SetActive(false);
				}
			}
			else
			{
				if (lampIndicator[i].correct.GetComponent<BgSpriteFader>())
				{
					lampIndicator[i].wrong.GetComponent<BgSpriteFader>().FadeIn(true);
					lampIndicator[i].correct.GetComponent<BgSpriteFader>().FadeOut(true);
				}
				else
				{
					lampIndicator[i].wrong.SetActive(true);
					lampIndicator[i].correct.SetActive(false);
				}
			}
		}
	}

	public void ResetStates()
	{
		// Visible states are restored and correct is recalculated so the lamps match the board.
		correct = 0;
		for (int i = 0; i < field.Length; i++)
		{
			if (!activateSpriteRenderer)
				field[i].objToActivate.SetActive(field[i].startState);
			else
				field[i].renderer.enabled = field[i].startState;

			if (activateSpriteRenderer && field[i].renderer.enabled == field[i].shouldBeActive ||
				!activateSpriteRenderer && field[i].shouldBeActive == field[i].objToActivate.activeSelf)
				correct++;
		}
		LightLamps();
		canClick = true;
		InputManager.instance.EnableInputs();
	}

    private void WinCheck()
	{
        InputManager.instance.EnableInputs();
        // Input is reopened first, and clicking stays blocked only after a win.
        if (!canBeFinished)
        {
            canClick = true;
            return;
        }

        for (int i = 0; i < field.Length; i++)
		{
			if ((activateSpriteRenderer && field[i].renderer.enabled != field[i].shouldBeActive)
				|| (!activateSpriteRenderer && field[i].objToActivate.activeSelf != field[i].shouldBeActive))
			{
				canClick = true;
				return;
			}
		}

		// Each reaction id is invoked, then SetEndFinish runs if a MinigameObject is attached,
		// then onFinish fires.
		for (int i = 0; i < reactionIdOnFinish.Length; i++)
			ReactionController.instance.InvokeReaction(reactionIdOnFinish[i], ReactionObject.CompletionType.Normal);
		
		if(GetComponent<MinigameObject>())
        {
			MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
		}	

		onFinish.InvokeEvents();
	}

	private int GetButtonId(GameObject obj)
	{
		for (int i = 0; i < field.Length; i++)
		{
			if (field[i].button == obj)
				return i;
		}

		return -1;
	}

	public override void MiniGameSkipped(string miniGameId)
	{
		base.MiniGameSkipped(miniGameId);
		MinigameController.instance.IsMiniGameActive();
	}

	public void FinishMinigame(bool includeEvents)
	{
		// Acts only while the controller reports an active minigame; includeEvents decides whether
		// onFinish fires before Finish.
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
