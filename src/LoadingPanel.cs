/*
 * Shows and hides a loading overlay. ShowLoading stops the gameplay timer, covers the screen, and
 * sets the Animator's ShowLoading flag. After half a second it plays the starting bar animation,
 * while a timer counts down to the slow-internet notice. HideLoading clears the flag, and 0.1
 * seconds later removes the black screen and splash blocker and restarts the gameplay timer. A
 * second after that, the bar returns to its default state, and the main menu may open.
 */
using System.Collections;
using UnityEngine;

public class LoadingPanel : MonoBehaviour
{
	public static LoadingPanel instance;

	public GameObject loadingObject;

	public GameObject blackScreen;

	public GameObject splashScreenBlocker;

	public GameObject slowInternet;

	public GameObject noInternet;

	public Animator loadingAnimator;

	[HideInInspector]
	public bool dialogOpen;

	/// <summary>
	/// StartLoadingTimer stops any earlier timer before starting a new one, so repeated ShowLoading
	/// calls restart the countdown instead of running two.
	/// </summary>
	private IEnumerator startTimerCo;

	private bool ftuHomeScreenOnce = true;

	[Space(10f)]
	public float internetNotificationTime = 7f;

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Waits delay seconds, then calls Animator.Play, so the argument names an animator state, not
	/// a trigger.
	/// </summary>
	public IEnumerator PlayLoadingAnimation(string triggerName, float delay)
	{
		yield return new WaitForSeconds(delay);
		loadingAnimator.Play(triggerName);
	}

	public void PlayDefault(float delay)
	{
		StartCoroutine(PlayLoadingAnimation("New State", delay));
	}

	public void PlayStartingLoad(float delay)
	{
		StartCoroutine(PlayLoadingAnimation("sc_blue_bar_01", delay));
		StartLoadingTimer();
	}

	public void PlayLoopLoad(float delay)
	{
		StartCoroutine(PlayLoadingAnimation("sc_blue_bar_02", delay));
	}

	public void PlayEndingLoad(float delay)
	{
		StartCoroutine(PlayLoadingAnimation("sc_blue_bar_03", delay));
	}

	public void ShowLoading()
	{
		if ((bool)BG_GameplayTimer.instance)
		{
			BG_GameplayTimer.instance.StopTimer();
		}
		blackScreen.SetActive(value: true);
		if ((bool)slowInternet)
		{
			slowInternet.SetActive(value: false);
		}
		GetComponent<Animator>().SetBool("ShowLoading", value: true);
		PlayStartingLoad(0.5f);
	}

	public void HideLoading()
	{
		StartCoroutine(HideLoadingCoroutine());
	}

	private IEnumerator HideLoadingCoroutine()
	{
		HOLevelOrder.instance.GetLevelHoType();
		GetComponent<Animator>().SetBool("ShowLoading", value: false);
		StartCoroutine(LateHide());
		yield return null;
	}

	private IEnumerator LateHideFirebase()
	{
		yield return new WaitUntil(() => !UIManager.instance.introObject.activeInHierarchy);
		if (LevelManager.instance.singleLevel == BgLevelChoseMainHub.instance.mainHubLevel && UIManager.instance.lastOpenedDialog != DialogIDs.MainHub && ftuHomeScreenOnce)
		{
			ftuHomeScreenOnce = false;
			FirebaseAnalyticsEvents.LogDependentEvent("home_screen", FirebaseAnalyticsEvents.LogType.FtuOnly, FirebaseAnalyticsEvents.Suffix._imp, false);
		}
	}

	private IEnumerator LateHide()
	{
		yield return new WaitForSeconds(0.1f);
		if (blackScreen != null)
		{
			blackScreen.SetActive(value: false);
		}
		if (splashScreenBlocker != null)
		{
			splashScreenBlocker.SetActive(value: false);
		}
		if (BG_GameplayTimer.instance != null && BG_GameplayTimer.instance.gameObject.activeInHierarchy)
		{
			BG_GameplayTimer.instance.startTimer = true;
		}
		PlayDefault(1f);
		// Opens the main menu only on the main hub level, and only when the last opened dialog is
		// none of MainHub, tutorial, daily reward, special offer, daily offer or events.
		if ((bool)LevelManager.instance && (bool)BgLevelChoseMainHub.instance && LevelManager.instance.singleLevel == BgLevelChoseMainHub.instance.mainHubLevel && UIManager.instance.lastOpenedDialog != DialogIDs.MainHub && UIManager.instance.lastOpenedDialog != DialogIDs.TutorialDialog && UIManager.instance.lastOpenedDialog != DialogIDs.DailyRewardDialog && UIManager.instance.lastOpenedDialog != DialogIDs.SpecialOfferDialog && UIManager.instance.lastOpenedDialog != DialogIDs.DailyOfferDialog && UIManager.instance.lastOpenedDialog != DialogIDs.EventsDialog)
		{
			UIManager.instance.showDialog.Invoke(DialogIDs.MainMenu);
		}
	}

	private void StartLoadingTimer()
	{
		if (startTimerCo != null)
		{
			StopCoroutine(startTimerCo);
			startTimerCo = null;
		}
		startTimerCo = LateStartTimer();
		StartCoroutine(startTimerCo);
	}

	/// <summary>
	/// Shows the slow-internet notice after internetNotificationTime seconds (7 by default), unless
	/// StartLoadingTimer has stopped this run first.
	/// </summary>
	private IEnumerator LateStartTimer()
	{
		yield return new WaitForSeconds(internetNotificationTime);
		if ((bool)slowInternet)
		{
			slowInternet.SetActive(value: true);
		}
	}
}
