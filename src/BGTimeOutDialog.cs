/*
 * Runs the out-of-time dialog. Each time it is enabled it wires its buttons, shows the free ribbon
 * only when the level name contains "Room_02_01", and fades the music. From level index 6 on, the
 * give-up button also gets either an interstitial ad (when the ads counter equals levelsBeforeAd)
 * or an ads-counter increment. Adding time is free in that room; elsewhere it spends one unit of
 * time or opens the time shop. Giving up spawns the main hub, and when an ad was hooked, the hub
 * dialog itself is shown only once the ad-watched event reaches VideoWatched.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TorbeNex.AdsSystem;
using TorbeNex.AdsSystem.Core;
using TorbeNex.AdsSystem.Editable;

public class BGTimeOutDialog : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so the most recently awakened dialog overwrites it.
	/// </summary>
	public static BGTimeOutDialog instance;

	public Button addMoreTimeButton;
	public Button giveUpButton;
	public GameObject freeRibbon;

	/// <summary>
	/// Set true only when the give-up button also plays an interstitial; VideoWatched reads and
	/// clears it.
	/// </summary>
	bool isDelayedReturnToHub;

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Listeners are added on every enable and OnDisable removes them all with RemoveAllListeners,
	/// so repeated openings do not stack duplicate handlers.
	/// </summary>
	private void OnEnable()
	{
		if (addMoreTimeButton != null)
		   addMoreTimeButton.onClick.AddListener(OnAddMoreTimeButtonClick);

		if (giveUpButton != null)
			giveUpButton.onClick.AddListener(OnGiveUpButtonClick);

		isDelayedReturnToHub = false;

		if (LevelManager.instance.singleLevel.name.Contains("Room_02_01"))
        {

			if (freeRibbon != null)
				freeRibbon.gameObject.SetActive(true);

		}
        else
        {
			if (freeRibbon != null)
				freeRibbon.gameObject.SetActive(false);
		}

		if (SoundManager.instance)
		{
			SoundManager.instance.FadeOutMusic();
			SoundManager.instance.PlaySound(SoundItem.times_up_negative_logo);
		}

		// Ads start only at active level index 6 or later; at index 5 the give-up button gets no
		// ad-related listener at all.
		if(LevelOrder.instance.GetActiveLevelIndex() >= 6)
        {
            // The ad plays only when the counter equals levelsBeforeAd exactly; otherwise the
            // give-up click just increments the counter.
            if (Economy.EconomyManager.instance.GetAdsCounter() == Economy.EconomyManager.instance.inventory.levelsBeforeAd)
            {
				Debug.Log("Add Interstitial Video listener");
				if (giveUpButton != null)
				{
					// Added after OnGiveUpButtonClick, so one click first spawns the hub and then
					// starts the ad.
					giveUpButton.onClick.AddListener(PlayInterstitialVideo);
					// With an ad playing, the hub dialog is shown only after the video-watched
					// callback.
					isDelayedReturnToHub = true;
				}
			}
			else
            {
				if (giveUpButton != null)
					giveUpButton.onClick.AddListener(IncrementAdsCounter);
			}
		}

		// Subscribed on every enable, but the handler acts only when isDelayedReturnToHub was set
		// above.
		BG_AdMob_Helper.OnTimeUpInterstitialVideo += InterstitialVideoWatched;
	}

	public void OnAddMoreTimeButtonClick()
	{
		Debug.Log("Adding more time, Out of time dialog");

        if (LevelManager.instance.singleLevel.name.Contains("Room_02_01"))
        {
			if (BG_GameplayTimer.instance)
			{
				BG_GameplayTimer.instance.AddTime();
			}

			UIManager.instance.closeDialog.Invoke(DialogIDs.TimeOutDialog);
			UIManager.instance.showDialog.Invoke(DialogIDs.GamePlayMenu);
		}
        else
        {
			// When TryToSpendTime(1) returns false, the time shop dialog opens on top of this one
			// and no time is added.
			if (Economy.EconomyManager.instance.inventory.TryToSpendTime(1))
			{
				Economy.EconomyManager.refreshInventory.Invoke();

				if (BG_GameplayTimer.instance)
				{
					BG_GameplayTimer.instance.AddTime();
				}

				UIManager.instance.closeDialog.Invoke(DialogIDs.TimeOutDialog);
				UIManager.instance.showDialog.Invoke(DialogIDs.GamePlayMenu);
			}
			else
			{
				UIManager.instance.showDialog.Invoke(DialogIDs.ShopTimeDialogOutOfTime);
			}
		}
	}

	public void OnGiveUpButtonClick()
	{
		Debug.Log("Clicked Back Button");

		if (LevelOrder.instance)
		{
			Debug.Log("Load Main Hub");
			InputManager.instance.DisableInputsForDuration(0.5f);
			LevelOrder.instance.SpawnMainHubLevel();
		}
	}

    public void PlayInterstitialVideo()
    {
        // The counter goes back to 0 before the ad is requested; later give-up clicks raise it
        // again through IncrementAdsCounter.
        Economy.EconomyManager.instance.inventory.SetAdsCounter(0);
        BG_AdMob_Manager.instance.ADS_ShowAd(Location.LevelComplete, BG_AdMob_AdUnitId.AdType.Interstitial);
    }

	public void IncrementAdsCounter()
    {
		Economy.EconomyManager.instance.IncrementAdsCounter();
    }

	public void OnDisable()
	{
		// Music is faded back in only when music is switched on.
		if (SoundManager.instance && SoundManager.musicOn)
		{
			SoundManager.instance.FadeInMusic();
		}

		if (giveUpButton != null)
			giveUpButton.onClick.RemoveAllListeners();

		if (addMoreTimeButton != null)
			addMoreTimeButton.onClick.RemoveAllListeners();

		BG_AdMob_Helper.OnTimeUpInterstitialVideo -= InterstitialVideoWatched;
	}

    public void InterstitialVideoWatched()
    {
		StartCoroutine(VideoWatched());
    }

    private IEnumerator VideoWatched()
    {
		// Waits 0.2 seconds after the ad callback before swapping dialogs.
		yield return new WaitForSeconds(0.2f);

		if(isDelayedReturnToHub)
        {
			// The give-up click already spawned the hub; it is not spawned a second time.
			isDelayedReturnToHub = false;

			UIManager.instance.showDialog.Invoke(DialogIDs.MainHub);
			UIManager.instance.closeDialog.Invoke(DialogIDs.TimeOutDialog);
		}
	}
}
