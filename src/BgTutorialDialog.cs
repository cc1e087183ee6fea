/*
 * Holds tutorial dialog state behind a static instance set in Awake. Its main state is
 * tutorialHelpStep, which BgTutorialControl writes through SetTutorialUiStep and resets to zero
 * when that component is disabled. The public lists, event system and button dummies are assigned
 * in the inspector.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class BgTutorialDialog : MonoBehaviour
{
	public static BgTutorialDialog instance;

	public List<GameObject> tutorials;

	public BgEventSystem tutorialEvents;

	public GameObject helpButtonDummy;

	public GameObject skipButtonDummy;

	public GameObject hintButtonDummy;

	/// <summary>
	/// SetTutorialUiStep writes this value with no range check, and BgTutorialControl.OnDisable
	/// sets it back to zero.
	/// </summary>
	public int tutorialHelpStep;

	private void Awake()
	{
		instance = this;
	}

	public void ClearTutorialSave()
	{

	}
	public void ShowTutorial(int tutorialIndex, float blockDuration)
	{
	

	}

	public void ActivateTutorial(int tutorialIndex)
	{
	}

	public void FinishTutorial(string tutorialID)
	{

	}

	public void ActivateFifthTutorialPartTwo()
	{

	}

	private IEnumerator ILateFinish(string tutorialID, float delay)
	{
		yield return new WaitForSeconds(0.1f);
	}

	private int GetTutorialIndex(string tutorial)
	{
		return -1;
	}

	public void SetVisibility(bool state)
	{
	
	}

	public void CompleteTutorial(string tutorial)
	{
	}

	public bool IsTutorialFinished()
	{
		return false;
	}

	public void InvokeTutorialEvent(int index)
	{

	}

	public void ShowTutorialHand(GameObject go)
	{
	}

	public void ShowTutorialHand(string dummy)
	{
	}

	public void HideTutorialHand()
	{
	}

	public void SetTutorialUiStep(int step)
	{
		tutorialHelpStep = step;
	}

	public void ShowSkipButtonHint()
	{
	}

	public void ShowHintButtonHint()
	{
	}

	public void ZoomInOut()
	{

	}
}
