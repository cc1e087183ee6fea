/*
 * Runs the tutorial flow through one scene-wide instance set in Awake. It decides whether the
 * current level is a tutorial level by comparing the level manager's current level name against a
 * fixed set of names. It forwards UI step changes to the BgTutorialDialog singleton, so both work
 * on one tutorialHelpStep value. When disabled, it hides the hint hand's sprite mask and sets that
 * shared step back to zero. Callers reach it through the static instance, so Awake must have run
 * before they call in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BgTutorialControl : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so a second component in the scene replaces the first as the shared instance.
	/// </summary>
	public static BgTutorialControl instance;

	[Range(0f, 10f)]
	public float blockClickDuration;

	public int tutorialIndex;

	public List<GameObject> tutorialDummy;

	public GameObject colliderObject;

	public bool canShowDialog;

	public GameObject zoomHand;

	private void Awake()
	{
		instance = this;
	}

	public void ShowFirstTutorial(string levelName)
	{
	}

    public void ShowSecondTutorial(string levelName)
	{
    }

	public void ShowThirdTutorial(string levelName)
	{
    }

	public void ShowFourthTutorial(string levelName)
	{
	}

	public void ShowFifthTutorial(string levelName)
	{
	}

	private IEnumerator IlateShowTutorial()
	{
		yield return new WaitForEndOfFrame();
	}

	private void OnEnable()
	{
	}

	private void DialogCheck()
	{
	}

	public void SetVisiblity(bool state)
	{
	}

	public void HideHintHand()
	{
	}

	public void ShowHintHand(GameObject go)
	{
	}

	public void ShowHintHand(string name)
	{
	}

	public void HintForNextTask(bool repeat = false)
	{
	}

	private void RepeatHint()
	{
	}

	private void CheckCurrentDialog()
	{
	}

	private void OnDisable()
	{
		// Both singletons must still exist when this is disabled, or these calls throw. Resetting
		// the step sends the next tutorial back to help step 0.
		HintHandController.instance.spriteMask.SetActive(value: false);
		BgTutorialDialog.instance.tutorialHelpStep = 0;
	}

	/// <summary>
	/// Uses exact, case-sensitive string matches against five level names. Any other name returns
	/// false.
	/// </summary>
	public bool CheckIfTutorialLevel()
	{
		if (LevelManager.instance.singleLevel.levelName == "Office_19_6")
		{
			return true;
		}
		if (LevelManager.instance.singleLevel.levelName == "Office_T2_01")
		{
			return true;
		}
		if (LevelManager.instance.singleLevel.levelName == "Office_T3_01")
		{
			return true;
		}
		if (LevelManager.instance.singleLevel.levelName == "Office_T04_01")
		{
			return true;
		}
		if (LevelManager.instance.singleLevel.levelName == "Office_T5_01")
		{
			return true;
		}
		return false;
	}

	public void ShowHelpButtonHint()
	{
	}

	public void ShowSkipButtonHint()
	{
	}

	public void ActivateFithTutorialSecondPart()
	{
		tutorialIndex = 9;
	}

	public void SetTutorialUiStep(int step)
	{
		BgTutorialDialog.instance.SetTutorialUiStep(step);
	}

	public void SetZoomZoneExitButtonInteractableState(bool state)
	{
	}

	public void ActivateObjectCollider(GameObject go)
	{
	}

	public void DeactivateObjectCollider(GameObject go)
	{
	}

	public void CompleteTutorialStep()
	{
	}

	private string GetTutorialString(int index)
	{
		return string.Empty;
	}

	public bool IsTutorialFinished()
	{
		return true;
	}

	public void ZoomInOut()
	{
	}

	private IEnumerator ZoomingSequence()
	{
		yield return new WaitForSeconds(2f);
	}
}
