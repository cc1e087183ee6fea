/*
 * Runs the character dialogue panel shown during a task's cutscene. When enabled, it picks the
 * task's unfinished main dialogue, or else the first unfinished additional cutscene dialogue, and
 * then shows one line per PlayNextDialogueStep call. For each line it fills the left or right
 * portrait, triggers the panel animators, starts timeline animations, and prints the text one
 * character at a time, which FinishTextPrint can cut short. The listeners on finishLineButton are
 * rebuilt on every line from that line's override action, so each line chooses what the button
 * does next: finish the task, show a transition, start an upgrade or play the next cutscene.
 * Skipping marks every sequence done, then presses the button itself once the timeline has
 * stopped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Playables;

public class BgCharacterDialogueDialog : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the most recently awakened instance is the one other code reaches.
	/// </summary>
	public static BgCharacterDialogueDialog instance;
	[ReadOnly]
	public BgDialogue currentDialogue;
	[Space(10)]
	public CharacterDialog leftCharacter;
	public CharacterDialog rightCharacter;
	/// <summary>
	/// textBoxAppearDelay is the number of seconds ShowTextBox waits after hiding the opposite box
	/// before opening the speaker's box.
	/// </summary>
	[Space(10)]
	[Range(0, 10)]
	public float textBoxAppearDelay;
	/// <summary>
	/// Seconds to wait between printed characters; a value of 0 still yields once per character.
	/// </summary>
	[Range(0, 1)]
	public float textPrintSpeed;
	/// <summary>
	/// Scale applied to the listening character when two speakers are shown; the speaker always
	/// goes to scale 1.
	/// </summary>
	[Range(0.5f, 1)]
	public float inactiveCharacterScale;
	/// <summary>
	/// Applied to the listening character's image after PlayCharacterAnimation has reset it to
	/// white.
	/// </summary>
	[Space(10)]
	public Color tintColor;
	[Space(10)]
	public Button finishLineButton;
	/// <summary>
	/// Active only while PrintText is running, so the player can click it to show the whole line at
	/// once.
	/// </summary>
	public Button completeTextPrint;
	public Button skipCutsceneButton;
	public Animator dialogAnimator;

	/// <summary>
	/// Comes from the previous line's overridePlayNextLine; when true, the next step marks its line
	/// done and rebinds the button without displaying anything.
	/// </summary>
	bool overridePlayNextLineAction;

	/// <summary>
	/// Holds the running PrintText so FinishTextPrint can stop it; finishText and sideToFinish hold
	/// the full line and its panel, and none means there is nothing to finish.
	/// </summary>
	IEnumerator corutinePrintText;
	private string finishText = "";
	private DialogueSide sideToFinish = DialogueSide.none;
	[HideInInspector]
	public bool skipedDialogue;
	private BgTasks tempTask;
	private BgDialogue tempDialogue;

	public delegate void AchievementIncrement(GoalType goalType, int amount);
	public static event AchievementIncrement OnAchievementIncrement;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// GetCurrentDialogue must run first, because PlayNextDialogueStep returns at once while
	/// currentDialogue is null.
	/// </summary>
	void OnEnable()
	{
		if (skipCutsceneButton != null)
		{
			skipCutsceneButton.interactable = true;
		}
		GetCurrentDialogue();
		PlayNextDialogueStep();

		PlayerPrefs.HasKey("SkipedDialogue");
    }

	/// <summary>
	/// When no unfinished dialogue is found, currentDialogue keeps its previous value. Both
	/// portraits are always marked inactive, so the next setup decides which side is active.
	/// </summary>
	void GetCurrentDialogue()
	{
		Debug.Log("Set current dialogue");
		if (BgDayController.instance != null && BgDayController.instance.GetCurrentTask() != null)
		{
			Debug.Log("Current Task is not null");
			if (BgDayController.instance.GetCurrentTask().cutscene.dialogue != null)//if main dialogue exist
			{
				Debug.Log("Current Task dialogue is not null");
				if (!BgDayController.instance.GetCurrentTask().cutscene.GetCurrentDialogue().isDone)//chck if it is done and return it if it is not
				{
					Debug.Log("Current Dialogue is not done, setting it as current dialogue");
					currentDialogue = BgDayController.instance.GetCurrentTask().cutscene.GetCurrentDialogue();
				}
				else //if it is done, it is time to chck additional cutscenes
				{
					Debug.Log("Looking for additional cutscene");
					if (BgDayController.instance.GetCurrentTask().cutscene.additinalCutscene.Count > 0)
					{
						// Takes the first entry in list order whose dialogue exists and is not
						// done.
						foreach (var add in BgDayController.instance.GetCurrentTask().cutscene.additinalCutscene)
						{
							if (add.cutsceneDialogue != null && !add.cutsceneDialogue.isDone)
							{
								currentDialogue = add.cutsceneDialogue;
								break;
							}
						}
					}
				}
			}
		}
		leftCharacter.isActive = false;
		rightCharacter.isActive = false;
	}

	/// <summary>
	/// Advances the dialogue by one line. An unfinished dialogue either skips everything (when
	/// cutsceneSkip is set) or shows or silently passes the next line. A finished dialogue takes
	/// its override flag from the last sequence. Example: with three sequences, the third call
	/// marks the last one done, so the fourth call takes the finished branch.
	/// </summary>
	public void PlayNextDialogueStep()
	{
		if (currentDialogue == null)
		{
			return;
		}
		if (currentDialogue.isDone == false)
		{
			// Skipping marks every line done at once, instead of going line by line.
			if (BgTimelineController.instance.cutsceneSkip)
			{
				SkipedDialogueAction();
			}
			else
			{
				if (!overridePlayNextLineAction)
				{
					if (SoundManager.instance)
					{
						SoundManager.instance.PlaySound(SoundItem.dialogue_popup);
					}
					// GetDialogueLine is read several more times below for the flag and action;
					// marking the line done is the last thing this branch does.
					DialogueSequence curentSequence = currentDialogue.GetDialogueLine();
					// With showOtherSpeaker the listener stays on screen, scaled down and tinted,
					// instead of being hidden.
					if (curentSequence.showOtherSpeaker == false)
					{
						SetNextDialogue(curentSequence);
					}
					else
					{
						SetNextDialogue(curentSequence, true);
					}
					// This sets the flag for the following call, so a line can make the next step
					// advance without displaying anything.
					OverridePlayNextLine(currentDialogue.GetDialogueLine().overridePlayNextLine);
					RemoveListener();
					AddListener(currentDialogue.GetDialogueLine().overrideAction);
					currentDialogue.GetDialogueLine().isDone = true;
					// Set true, then cleared if any sequence is still unfinished. Example: [done,
					// done, not done] leaves it false.
					currentDialogue.isDone = true;
					foreach (var seq in currentDialogue.sequences)
					{
						if (!seq.isDone)
						{
							currentDialogue.isDone = false;
							break;
						}
					}
				}
				else
				{
					// Same bookkeeping as above, but with no sound, portrait or text, so the line
					// is passed over silently.
					OverridePlayNextLine(currentDialogue.GetDialogueLine().overridePlayNextLine);
					RemoveListener();
					AddListener(currentDialogue.GetDialogueLine().overrideAction);
					currentDialogue.GetDialogueLine().isDone = true;
					currentDialogue.isDone = true;
					foreach (var seq in currentDialogue.sequences)
					{
						if (!seq.isDone)
						{
							currentDialogue.isDone = false;
							break;
						}
					}
				}
			}
		}
		else
		{
			// Only applies when the task has no additional cutscenes; the listeners are removed
			// and not rebound, so the button does nothing afterwards.
			if (BgTimelineController.instance.cutsceneSkip == false && BgDayController.instance.GetCurrentTask() != null)
			{
				if (BgDayController.instance.GetCurrentTask().cutscene.additinalCutscene.Count <= 0)
				{
					OverridePlayNextLine(currentDialogue.sequences[currentDialogue.sequences.Count - 1].overridePlayNextLine);
					RemoveListener();
				}
			}
		}
	}

	/// <summary>
	/// Text from scriptableText overwrites the sequence's own text. The three coroutines run side
	/// by side: the portraits wait one frame, the box waits textBoxAppearDelay, and the print waits
	/// 0.7 seconds.
	/// </summary>
	void SetNextDialogue(DialogueSequence dialogueSequence)
	{
		if (dialogueSequence.scriptableText != null)
		{
			dialogueSequence.text = dialogueSequence.scriptableText.textData;
		}
		SetupCharacterDialogues(dialogueSequence.character, dialogueSequence.speakerImage, dialogueSequence.side, dialogueSequence.text, dialogueSequence.flipImage, dialogueSequence.characterAnimation);
		StartCoroutine(ShowCharacter(dialogueSequence.side, false));
		StartCoroutine(ShowTextBox(dialogueSequence.side));

		// Stored before starting, so FinishTextPrint stops this exact run.
		corutinePrintText = PrintText(dialogueSequence.text, dialogueSequence.side);
		StartCoroutine(corutinePrintText);
	}

	/// <summary>
	/// Fills only the panel for the given side; a side of none updates no panel, but the animation
	/// block still runs. A Y rotation of 180 mirrors the image horizontally.
	/// </summary>
	void SetupCharacterDialogues(BgDayController.Characters character, Sprite characterSprite, DialogueSide side, string dialoguetext, bool flipImage, CharacterAnimationChange cac)
	{
		if (side == DialogueSide.left)
		{
			leftCharacter.charcterName.text = character.ToString();
			leftCharacter.characterImage.sprite = characterSprite;
			if (flipImage == true)
			{
				leftCharacter.characterImage.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 180, 0);
			}
			else
			{
				leftCharacter.characterImage.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, 0);
			}
			leftCharacter.characterSide = side;
			leftCharacter.isActive = true;
		}
		else if (side == DialogueSide.right)
		{
			rightCharacter.charcterName.text = character.ToString();
			rightCharacter.characterImage.sprite = characterSprite;
			if (flipImage == true)
			{
				rightCharacter.characterImage.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 180, 0);
			}
			else
			{
				rightCharacter.characterImage.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, 0);
			}
			rightCharacter.characterSide = side;
			rightCharacter.isActive = true;
		}
		// Uses a fixed 0.3 second fade-in, unlike the two-speaker overload, which reads
		// fadeInDuration.
		if (cac.characterAnimation != null && BgTimelineController.instance != null)
		{
			BgTimelineController.instance.GetCharacterDirector(character).Play(cac.characterAnimation);
			BgTimelineController.instance.BindTimelineTracks(cac.characterAnimation);
			BgTimelineController.instance.GetCharacterDirector(character).extrapolationMode = cac.warpMode;
			BgTimelineController.instance.GetCharacterDirector(character).GetComponent<BgFadeOutTrack>().FadeInTimeLine(0.3f);
		}
	}

	/// <summary>
	/// Two-speaker variant: the listener's panel is also filled, and ShowCharacter keeps it
	/// visible.
	/// </summary>
	void SetNextDialogue(DialogueSequence dialogueSequence, bool secondSpeker)
	{
		if (dialogueSequence.scriptableText != null)
		{
			dialogueSequence.text = dialogueSequence.scriptableText.textData;
		}
		SetupCharacterDialogues(dialogueSequence.character, dialogueSequence.secondCharacter, dialogueSequence.speakerImage, dialogueSequence.side, dialogueSequence.text, secondSpeker, dialogueSequence.secondSpeakerImage, dialogueSequence.flipImage, dialogueSequence.flipSecondImage, dialogueSequence.characterAnimation, dialogueSequence.secondCharacterAnimation);
		StartCoroutine(ShowCharacter(dialogueSequence.side, secondSpeker));
		StartCoroutine(ShowTextBox(dialogueSequence.side));
		corutinePrintText = PrintText(dialogueSequence.text, dialogueSequence.side);
		StartCoroutine(corutinePrintText);
	}

	/// <summary>
	/// The listener's sprite, flip, side and active flag are set, but its name label is not changed
	/// here.
	/// </summary>
	void SetupCharacterDialogues(BgDayController.Characters character, BgDayController.Characters character2, Sprite characterSprite, DialogueSide side, string dialoguetext, bool secondSpeker, Sprite secondCharacterSprite, bool flipImage, bool flipSecondImage, CharacterAnimationChange cac, CharacterAnimationChange cac2)
	{
		if (side == DialogueSide.left)
		{
			leftCharacter.charcterName.text = character.ToString();
			leftCharacter.characterImage.sprite = characterSprite;
			if (flipImage == true)
			{
				leftCharacter.characterImage.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 180, 0);
			}
			else
			{
				leftCharacter.characterImage.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, 0);
			}
			leftCharacter.characterSide = side;
			leftCharacter.isActive = true;
			if (secondSpeker)
			{
				rightCharacter.characterImage.sprite = secondCharacterSprite;
				if (flipSecondImage == true)
				{
					rightCharacter.characterImage.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 180, 0);
				}
				else
				{
					rightCharacter.characterImage.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, 0);
				}
				rightCharacter.characterSide = DialogueSide.right;
				rightCharacter.isActive = true;
			}
		}
		else if (side == DialogueSide.right)
		{
			rightCharacter.charcterName.text = character.ToString();
			rightCharacter.characterImage.sprite = characterSprite;
			if (flipImage == true)
			{
				rightCharacter.characterImage.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 180, 0);
			}
			else
			{
				rightCharacter.characterImage.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, 0);
			}
			rightCharacter.characterSide = side;
			rightCharacter.isActive = true;
			if (secondSpeker)
			{
				leftCharacter.characterImage.sprite = secondCharacterSprite;
				if (flipSecondImage == true)
				{
					leftCharacter.characterImage.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 180, 0);
				}
				else
				{
					leftCharacter.characterImage.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, 0);
				}
				leftCharacter.characterSide = DialogueSide.left;
				leftCharacter.isActive = true;
			}
		}
		// Extrapolation is set before Play, and the director is paused while tracks are bound and
		// the fade starts, then resumed.
		if (cac.characterAnimation != null && BgTimelineController.instance != null)
		{
			BgTimelineController.instance.GetCharacterDirector(character).extrapolationMode = cac.warpMode;
			BgTimelineController.instance.GetCharacterDirector(character).Play(cac.characterAnimation);
			BgTimelineController.instance.GetCharacterDirector(character).Pause();
			BgTimelineController.instance.BindTimelineTracks(cac.characterAnimation);
			BgTimelineController.instance.GetCharacterDirector(character).GetComponent<BgFadeOutTrack>().FadeInTimeLine(cac.fadeInDuration);
			BgTimelineController.instance.GetCharacterDirector(character).Resume();
		}
		// Runs whenever the second animation is set, whether or not secondSpeker is true.
		if (cac2.characterAnimation != null && BgTimelineController.instance != null)
		{
			BgTimelineController.instance.GetCharacterDirector(character2).extrapolationMode = cac2.warpMode;
			BgTimelineController.instance.GetCharacterDirector(character2).Play(cac2.characterAnimation);
			BgTimelineController.instance.GetCharacterDirector(character2).Pause();
			BgTimelineController.instance.BindTimelineTracks(cac2.characterAnimation);
			BgTimelineController.instance.GetCharacterDirector(character2).GetComponent<BgFadeOutTrack>().FadeInTimeLine(cac2.fadeInDuration);
			BgTimelineController.instance.GetCharacterDirector(character2).Resume();
		}
	}
	/// <summary>
	/// The opposite box is hidden only if its animator is currently in its open state. Both
	/// triggers are reset first, so a stale trigger cannot fire afterwards. Example: with a delay
	/// of 0.5, the speaker's box opens half a second after the other one starts closing.
	/// </summary>
	IEnumerator ShowTextBox(DialogueSide side)
	{
		if (side == DialogueSide.left)
		{
			if (rightCharacter.characterDialogueBoxAnimator.GetCurrentAnimatorStateInfo(0).IsName("OpenRightDialogue"))
			{
				rightCharacter.characterDialogueBoxAnimator.ResetTrigger("hide");
				rightCharacter.characterDialogueBoxAnimator.ResetTrigger("show");
				rightCharacter.characterDialogueBoxAnimator.SetTrigger("hide");
			}
			yield return new WaitForSeconds(textBoxAppearDelay);
			leftCharacter.characterDialogueBoxAnimator.SetTrigger("show");
		}
		else if (side == DialogueSide.right)
		{
			if (leftCharacter.characterDialogueBoxAnimator.GetCurrentAnimatorStateInfo(0).IsName("OpenLeftDialogue"))
			{
				leftCharacter.characterDialogueBoxAnimator.ResetTrigger("hide");
				leftCharacter.characterDialogueBoxAnimator.ResetTrigger("show");
				leftCharacter.characterDialogueBoxAnimator.SetTrigger("hide");
			}
			yield return new WaitForSeconds(textBoxAppearDelay);
			rightCharacter.characterDialogueBoxAnimator.SetTrigger("show");
		}
	}

	IEnumerator ShowCharacter(DialogueSide side, bool showOther)
	{
		// Waits one frame so that the setup above is in place before the animators are triggered.
		yield return new WaitForEndOfFrame();
		if (side == DialogueSide.left)
		{
			PlayCharacterAnimation(DialogueSide.left, true);
			StartCoroutine(SetScale(leftCharacter.characterAnimator.transform, 1));
			if (showOther)
			{
				PlayCharacterAnimation(DialogueSide.right, true);
				StartCoroutine(SetScale(rightCharacter.characterAnimator.transform, inactiveCharacterScale));
				// Set after PlayCharacterAnimation, which resets the colour to white; in the other
				// order the tint would be lost.
				rightCharacter.characterImage.color = tintColor;
			}
			else
			{
				HideCharacter(DialogueSide.right);
			}
		}
		else if (side == DialogueSide.right)
		{
			PlayCharacterAnimation(DialogueSide.right, true);
			StartCoroutine(SetScale(rightCharacter.characterAnimator.transform, 1));
			if (showOther)
			{
				PlayCharacterAnimation(DialogueSide.left, true);
				StartCoroutine(SetScale(leftCharacter.characterAnimator.transform, inactiveCharacterScale));
				leftCharacter.characterImage.color = tintColor;
			}
			else
			{
				HideCharacter(DialogueSide.left);
			}
		}
	}

	/// <summary>
	/// Resets the child's scale and the image colour and clears both triggers before firing one. It
	/// moves the animator's parent to sibling index 0, so the UI draws it before its siblings.
	/// isActive becomes true even when hiding.
	/// </summary>
	void PlayCharacterAnimation(DialogueSide side, bool show)
	{
		if (side == DialogueSide.right)
		{
			rightCharacter.characterAnimator.transform.GetChild(0).localScale = Vector3.one;
			rightCharacter.characterImage.color = Color.white;
			rightCharacter.characterAnimator.ResetTrigger("hide");
			rightCharacter.characterAnimator.ResetTrigger("show");
			rightCharacter.characterAnimator.transform.parent.SetSiblingIndex(0);
			if (show)
			{
				rightCharacter.characterAnimator.SetTrigger("show");
			}
			else
			{
				rightCharacter.characterAnimator.SetTrigger("hide");
			}
			rightCharacter.isActive = true;
		}
		else if (side == DialogueSide.left)
		{
			leftCharacter.characterAnimator.transform.GetChild(0).localScale = Vector3.one;
			leftCharacter.characterImage.color = Color.white;
			leftCharacter.characterAnimator.ResetTrigger("hide");
			leftCharacter.characterAnimator.ResetTrigger("show");
			leftCharacter.characterAnimator.transform.parent.SetSiblingIndex(0);
			if (show)
			{
				leftCharacter.characterAnimator.SetTrigger("show");
			}
			else
			{
				leftCharacter.characterAnimator.SetTrigger("hide");
			}
			leftCharacter.isActive = true;
		}
	}

	/// <summary>
	/// Each frame it moves a fraction elapsed/duration of the remaining gap toward the target.
	/// Example: at 0.15 seconds it covers half the remaining gap. The loop ends once 0.3 seconds
	/// have passed, so the scale ends close to the target.
	/// </summary>
	IEnumerator SetScale(Transform transform, float value)
	{
		float elapsedTime = 0;
		float duration = .3f;
		while (elapsedTime < duration)
		{
			transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(value, value, 1), (elapsedTime / duration));
			elapsedTime += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Both branches do the same thing; a side of none does nothing.
	/// </summary>
	void HideCharacter(DialogueSide side)
	{
		if (side == DialogueSide.left)
		{
			PlayCharacterAnimation(side, false);
		}
		else if (side == DialogueSide.right)
		{
			PlayCharacterAnimation(side, false);
		}
	}

	/// <summary>
	/// Clears the panel, records the full line for FinishTextPrint, and shows the skip button.
	/// After 0.7 seconds it adds one character per textPrintSpeed. Example: 20 characters at 0.05
	/// take about 0.7 + 1.0 = 1.7 seconds. Empty text skips the loop, and the button is hidden
	/// after the initial wait.
	/// </summary>
	IEnumerator PrintText(string text, DialogueSide side)
	{
		var printedText = "";
		if (side == DialogueSide.left)
		{
			leftCharacter.characterText.text = printedText;
		}
		else if (side == DialogueSide.right)
		{
			rightCharacter.characterText.text = printedText;
		}
		int startingCharAmmout = 0;
		finishText = text;
		sideToFinish = side;
		completeTextPrint.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.7f);

		while (startingCharAmmout < text.Length)
		{
			yield return new WaitForSeconds(textPrintSpeed);
			printedText += text.ToCharArray()[startingCharAmmout];
			if (side == DialogueSide.left)
			{
				leftCharacter.characterText.text = printedText;
			}
			else if (side == DialogueSide.right)
			{
				rightCharacter.characterText.text = printedText;
			}
			startingCharAmmout++;
		}
		// finishText and sideToFinish stay set here, so a later FinishTextPrint just writes the
		// same full text again.
		completeTextPrint.gameObject.SetActive(false);
	}

	/// <summary>
	/// Stops the print, writes the whole line at once, and clears the stored state so another call
	/// finds nothing left to finish.
	/// </summary>
	public void FinishTextPrint()
	{
		StopCoroutine(corutinePrintText);
		if (sideToFinish != DialogueSide.none)
		{
			if (sideToFinish == DialogueSide.left)
			{
				leftCharacter.characterText.text = finishText;
			}
			else if (sideToFinish == DialogueSide.right)
			{
				rightCharacter.characterText.text = finishText;
			}
		}
		finishText = "";
		sideToFinish = DialogueSide.none;
		completeTextPrint.gameObject.SetActive(false);
	}

	/// <summary>
	/// PLAY_NEXT_LINE and PLAY_CHARACTER_ANIMATION bind nothing, so after RemoveListener the button
	/// has no runtime action for those lines.
	/// </summary>
	void AddListener(OverrideActions oa)
	{
		switch (oa)
		{
			case OverrideActions.PLAY_NEXT_LINE:
				break;
			case OverrideActions.FINISH_DIALOGUE:
				finishLineButton.onClick.AddListener(() => FinishDialogueAction());
				break;
			case OverrideActions.PLAY_TRANSITION_SCREEN:
				finishLineButton.onClick.AddListener(() => PlayTransitionScreen());
				break;
			case OverrideActions.START_UPGRADE:
				finishLineButton.onClick.AddListener(() => StartUpgrade());
				break;
			case OverrideActions.PLAY_NEXT_CUTSCENE:
				finishLineButton.onClick.AddListener(() => PlayAdditonalCutscene());
				break;
			case OverrideActions.PLAY_CHARACTER_ANIMATION:
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Clears listeners first so a second click does nothing. The onFinishAnimations come from the
	/// main dialogue when there are no additional cutscenes, and otherwise from the last additional
	/// one. It then swaps the cutscene dialog for the main hub and finishes the task.
	/// </summary>
	public void FinishDialogueAction()
	{
		RemoveListener();
		Debug.Log("Current task id: " + BgDayController.instance.GetCurrentTask().taskID);
		if (BgDayController.instance.GetCurrentTask().taskID == 1)
		{
			BG_TutorialObject.instance.ActivateTutorial(1);
		}
		BG_Cutscene_ProgressSave.instance.AddAssetToList();
		tempTask = BgDayController.instance.GetCurrentTask();
		if (tempTask.cutscene.additinalCutscene.Count == 0)
		{
			tempDialogue = tempTask.cutscene.dialogue;
		}
		else
		{
			tempDialogue = tempTask.cutscene.additinalCutscene[tempTask.cutscene.additinalCutscene.Count - 1].cutsceneDialogue;
		}

		if (tempDialogue != null)
		{
			foreach (var cac in tempDialogue.onFinishAnimations)
			{
				if (cac.characterAnimation != null && BgTimelineController.instance != null)
				{
					BgTimelineController.instance.GetCharacterDirector(cac.character).Play(cac.characterAnimation);
					BgTimelineController.instance.BindTimelineTracks(cac.characterAnimation);
					BgTimelineController.instance.GetCharacterDirector(cac.character).extrapolationMode = cac.warpMode;
					BgTimelineController.instance.GetCharacterDirector(cac.character).GetComponent<BgFadeOutTrack>().FadeInTimeLine(0.3f);
				}
			}
		}
		
		UIManager.instance.closeDialog.Invoke(DialogIDs.CutsceneDialog);
		UIManager.instance.showDialog.Invoke(DialogIDs.MainHub);
		BgDayController.instance.FinishTask("Character dialogue dialog");
		// Closed only if the panel's animator is not already in its closed state.
		if (!dialogAnimator.GetCurrentAnimatorStateInfo(0).IsName("CloseDialogDefault"))
		{
			UIManager.instance.closeDialog.Invoke(DialogIDs.CharacterDialoguesDialog);
		}
	}

	/// <summary>
	/// Falls back to the task's current dialogue when none is set. The first FINISH_DIALOGUE or
	/// PLAY_NEXT_CUTSCENE entry, in list order, is bound; other action types are passed over.
	/// Everything is then marked done.
	/// </summary>
	public void SkipedDialogueAction()
	{
		RemoveListener();
		if (currentDialogue == null)
		{
			currentDialogue = BgDayController.instance.GetCurrentTask().cutscene.GetCurrentDialogue();
		}
		if (currentDialogue.dialogueFinishActions.Count > 0)
		{
			foreach (var item in currentDialogue.dialogueFinishActions)
			{
				if (item.dialogueAction == OverrideActions.FINISH_DIALOGUE)
				{
					AddListener(OverrideActions.FINISH_DIALOGUE);
					break;
				}
				else if (item.dialogueAction == OverrideActions.PLAY_NEXT_CUTSCENE)
				{
					AddListener(OverrideActions.PLAY_NEXT_CUTSCENE);
					break;
				}
			}
		}
		foreach (var item in currentDialogue.sequences)
		{
			if (!item.isDone)
            {
				item.isDone = true;
			}
		}
		currentDialogue.isDone = true;
		StartCoroutine(LateSkipDialogue());
	}

	/// <summary>
	/// Does nothing when there is no timeline controller. The skip button stays disabled until
	/// OnEnable enables it again. The cutscene dialog's skip event fires before the timeline skip.
	/// </summary>
	public void SkipCutscene()
	{
		if (BgTimelineController.instance)
		{
			if (skipCutsceneButton != null)
			{
				skipCutsceneButton.interactable = false;
			}
			BgCutsceneDialog.instance.onSkipCutscene.Invoke();
			BgTimelineController.instance.SkipCutscene();
		}
	}
	
	public delegate void DialogueSkipped();
	public static event DialogueSkipped OnDialogueSkipped;

	/// <summary>
	/// Waits for the timeline to stop, then invokes the button as if it were clicked, so whatever
	/// SkipedDialogueAction bound runs now.
	/// </summary>
	IEnumerator LateSkipDialogue()
	{
		yield return new WaitUntil(delegate { return BgTimelineController.instance.timelineIsRunning == false; });
		finishLineButton.onClick.Invoke();
		OnDialogueSkipped?.Invoke();
	}

	/// <summary>
	/// Every PLAY_TRANSITION_SCREEN entry starts a transition, since the loop does not stop at the
	/// first match.
	/// </summary>
	public void PlayTransitionScreen()
	{
		RemoveListener();


		foreach (var dial in currentDialogue.dialogueFinishActions)
		{
			if (dial.dialogueAction == OverrideActions.PLAY_TRANSITION_SCREEN)
			{
				if (!dial.overrideSettings)
				{
					BgTimelineController.instance.PlayBlackScreenTransition();
				}
				else
				{
					// Passed in the order fade-in delay, fade-in duration, text, fade-out delay,
					// fade-out duration.
					float delay1 = dial.fadeInDelay;
					float delay2 = dial.fadeInDuration;
					float d = dial.fadeoutDelay;
					float v = dial.fadeOutDuration;
					var t = dial.transitionText;
					BgTimelineController.instance.PlayBlackScreenTransition(delay1,delay2,t,d,v);
				}
			}
		}
	}

	/// <summary>
	/// This panel closes at once and the cutscene dialog after 0.3 seconds. Only the first
	/// START_UPGRADE entry is used, and the loop stops there even when no upgrade collection
	/// exists.
	/// </summary>
	public void StartUpgrade()
	{
		RemoveListener();
		UIManager.instance.CloseDialogWithDelay(DialogIDs.CharacterDialoguesDialog, 0);
		UIManager.instance.CloseDialogWithDelay(DialogIDs.CutsceneDialog, 0.3f);
		foreach (var dial in currentDialogue.dialogueFinishActions)
		{
			if (dial.dialogueAction == OverrideActions.START_UPGRADE)
			{
				if (BgUpgradesCollection.instance != null)
				{
					BgUpgradesCollection.instance.UpgradeObjectFromCutscene(dial.upgradeable);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Finish animations play only when not skipping. If the current dialogue is done, the next
	/// unfinished additional cutscene is marked done and played. Example: with two unfinished
	/// cutscenes, the first call plays #1; the second call plays #2, finds all done, and marks the
	/// main dialogue done.
	/// </summary>
	public void PlayAdditonalCutscene()
	{
		RemoveListener();

		if (!BgTimelineController.instance.cutsceneSkip)
		{
			foreach (var cac in BgDayController.instance.GetCurrentTask().cutscene.GetCurrentDialogue().onFinishAnimations)
			{
				if (cac.characterAnimation != null && BgTimelineController.instance != null)
				{
					BgTimelineController.instance.GetCharacterDirector(cac.character).Play(cac.characterAnimation);
					BgTimelineController.instance.BindTimelineTracks(cac.characterAnimation);
					BgTimelineController.instance.GetCharacterDirector(cac.character).extrapolationMode = cac.warpMode;
					BgTimelineController.instance.GetCharacterDirector(cac.character).GetComponent<BgFadeOutTrack>().FadeInTimeLine(0.3f);
				}
			}
		}
		if (!dialogAnimator.GetCurrentAnimatorStateInfo(0).IsName("CloseDialogDefault"))
		{
			UIManager.instance.closeDialog.Invoke(DialogIDs.CharacterDialoguesDialog);
		}
		if (BgDayController.instance.GetCurrentTask().cutscene.GetCurrentDialogue().isDone && BgDayController.instance.GetCurrentTask().cutscene.additinalCutscene.Count > 0)
		{
			var t = true;
			foreach (var item in BgDayController.instance.GetCurrentTask().cutscene.additinalCutscene)
			{
				if (!item.isDone)
				{
					item.isDone = true;
					BgDayController.instance.GetCurrentTask().cutscene.PlayCutscene(item.cutscene);
					break;
				}
			}

			foreach (var item in BgDayController.instance.GetCurrentTask().cutscene.additinalCutscene)
			{
				if (!item.isDone)
				{
					t = false;
				}
			}

			if (t == true)
			{
				BgDayController.instance.GetCurrentTask().cutscene.dialogue.isDone = true;
			}
		}
	}

	/// <summary>
	/// RemoveAllListeners removes only listeners added in code, so inspector-assigned listeners on
	/// the button stay.
	/// </summary>
	void RemoveListener()
	{
		finishLineButton.onClick.RemoveAllListeners();
	}

	public void OverridePlayNextLine(bool state)
	{
		overridePlayNextLineAction = state;
	}
}

/// <summary>
/// UI references for one side's portrait, text box and labels. isActive is set by the setup and
/// animation methods, and characterSide records the side the panel was last set up for.
/// </summary>
[Serializable]
public class CharacterDialog
{
	public DialogueSide characterSide;
	public Animator characterAnimator;
	public Animator characterDialogueBoxAnimator;
	public Image characterImage;
	public TextMeshProUGUI charcterName;
	public TextMeshProUGUI characterText;
	[ReadOnly]
	public bool isActive;
}
