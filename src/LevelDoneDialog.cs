/*
 * Runs the level-complete screen. Enabling it records the win, grants one star and the coin
 * reward, and starts IncrementCoins, which credits the coins at once and then only animates the
 * counts. IncrementCoins also stores coinsRewardAmount and totalCoinsReward, which
 * DoubleCoinsCoroutine and FakeCoinsCount read, so those must run after it. On some completions
 * IncrementCoins locks Continue, Back and the watch-ad button and shows an interstitial;
 * RemoveInterstitalVideoListeners unlocks them when that ad closes. Energy and ad-helper events
 * are subscribed in OnEnable and unsubscribed in OnDisable, which also restores camera zoom and
 * resets the count display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Economy;
using DorbeRia;
using TMPro;
using TorbeNex.AdsSystem;
using TorbeNex.AdsSystem.Core;
using TorbeNex.AdsSystem.Editable;
using UnityEngine.Events;

public class LevelDoneDialog : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; it is static, so the most recently awakened dialog replaces any earlier
    /// one.
    /// </summary>
    public static LevelDoneDialog instance;

    public Text levelDoneText;
    public TextMeshProUGUI levelDoneTextMeshPro;
    public Button continueButton;
    public Button backButton;
    /// <summary>
    /// Static and zero-based: the title shows levelIndex + 1, so 0 reads "Level 1 Done!". Nothing
    /// in this class writes it.
    /// </summary>
    public static int levelIndex;

    public GameObject Continue_OutOfEnergy;
    public Button TapToContinueButton;
    public Button watchAdButton;
    public GameObject doubleCoinsButton;

    [Header("Coins Reward")]
    public Transform coins;
    /// <summary>
    /// Shows the running coin count during the reward animations; OnDisable resets it to 0.
    /// </summary>
    public TextMeshProUGUI coindAmmountText;
    public TextMeshProUGUI barCoins;
    public TextMeshProUGUI barStars;

    /// <summary>
    /// Seconds of remaining level time per time-bonus step; IncrementCoins shows how it combines
    /// with giveCoinsAmmount.
    /// </summary>
    public float everySecondsAmmount;
    public int giveCoinsAmmount;
    /// <summary>
    /// Set by IncrementCoins to 5 plus the time bonus; FakeCoinsCount subtracts it from the top bar
    /// and then counts it back up.
    /// </summary>
    int totalCoinsReward;

    public Animator completionUIAnimator;
    public TextMeshProUGUI completionReward;

    public Animator timeBonusUIAnimator;
    public TextMeshProUGUI timeBonusReward;

    public Animator totalScoreAnimator;

    public Animator adsButtonAnimator;

    public GameObject rewardWindow;  

    /// <summary>
    /// Coins credited by IncrementCoins (time bonus plus 5). DoubleCoinsCoroutine multiplies it, so
    /// it must be set before any doubling.
    /// </summary>
    [HideInInspector] public int coinsRewardAmount;
    /// <summary>
    /// Raised by IncrementCoins when adsButtonAnimator is assigned and cleared by ShowRewardVideo,
    /// so the double-coins button appears at most once per reward run.
    /// </summary>
    bool showDoubleRewardButton;
    /// <summary>
    /// Handle to the running NoAdsCoroutine, so EndNoAdsCoroutine can stop it before it shows the
    /// no-ad dialog.
    /// </summary>
    public Coroutine adsCoroutine;

    public delegate void AdButtonShow(bool show);
    public static event AdButtonShow OnAdButtonShow;

    public delegate void LevelStreakEvent();
    /// <summary>
    /// Raised on every enable, right after the streak component is told that the streak continues.
    /// </summary>
    public static event LevelStreakEvent OnLevelStreakEvent;

    void Awake()
    {
        instance = this;
    }

    void OnContinueButtonClickAction()
    {

    }
    void OnBackButtonClickAction()
    {

    }

    /// <summary>
    /// Order matters here: the energy handler is applied right after subscribing, so Continue
    /// matches the current energy, and the coin coroutine starts last. CameraMoveController,
    /// LevelManager, LevelOrder, BgMainHubDialog, EconomyManager, BG_EnergySystem and
    /// BG_GameplayTimer are dereferenced without checks, so they must exist when the dialog opens.
    /// </summary>
    void OnEnable()
    {
        // Zoom stays off while the dialog is open; OnDisable turns it back on.
        CameraMoveController.instance.SetZoomEnabled(false);

        // Stops LevelManager's banner coroutine if it holds a handle; the handle itself is left
        // set.
        if(LevelManager.instance.bannerAgainCoroutine != null)
        {
            StopCoroutine(LevelManager.instance.bannerAgainCoroutine);
        }

        string levelNumber;

        levelNumber = "";

        string[] newLevel;

        // Builds the analytics suffix from every '_'-separated part after the first. The level
        // name "A_3_2" gives "_3_2" and the event "lv_3_2_done"; a name with no '_' gives an empty
        // suffix and "lv_done".
        newLevel = LevelManager.instance.singleLevel.levelName.Split('_');
        for (int i = 1; i < newLevel.Length; i++)
        {
            levelNumber = levelNumber + "_" + newLevel[i];
        }

        // Logged only when the level's position in finalLevels is at most 14, that is, for the
        // first 15 entries.
        if (LevelOrder.instance.finalLevels.IndexOf(LevelManager.instance.singleLevel) <= 14)
            FirebaseAnalyticsEvents.LogDependentEvent("lv" + levelNumber + "_done", FirebaseAnalyticsEvents.LogType.FtuOnly, FirebaseAnalyticsEvents.Suffix._imp);

        string logMessage = "{" + "\"" + "level_number" + "\"" + ":" + "\"" + (LevelOrder.instance.GetCurrentLevelIndex() - 1).ToString() + "\", " + "\"" + "result" + "\"" + ":" + "\"win\"}";


        // Either title component may be left unassigned; each one that is assigned gets the same
        // text.
        if (levelDoneText != null)
        {
            levelDoneText.text = "Level " + (levelIndex + 1).ToString() + " Done!";
        }

        if (levelDoneTextMeshPro != null)
        {
            levelDoneTextMeshPro.text = "Level " + (levelIndex + 1).ToString() + " Done!";
        }

        // Continue is hidden when the hub reports all levels finished, unless isCollectorsEdition
        // is true and the profile's RegularGameFinish flag is set. It is always hidden when
        // IsLastLevel is true, whatever the earlier checks gave.
        if (continueButton != null)
        {
            bool areLevelsFinished = false;

            if (BgMainHubDialog.instance.AllLevelsFinished == true || BgMainHubDialog.instance.AllLevelsFinishedStandard == true)
            {
                Debug.Log("All levels done");
                areLevelsFinished = true;

            }
            else
            {
                Debug.Log("Levels not done");
                areLevelsFinished = false;
            }


            // Example: all levels finished, isCollectorsEdition true, RegularGameFinish true and
            // not the last level leaves areLevelsFinished false, so Continue stays visible.
            if (areLevelsFinished == true && BgDayController.instance.isCollectorsEdition == true)
            {
                if (PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "RegularGameFinish") == true)
                {
                    areLevelsFinished = false;
                }
            }

                
            Debug.Log("Level order before checking if all are done: " + LevelOrder.instance.GetActiveLevelIndex().ToString());
            //When all the levels are done completely and we are finished the game is finished
            if (LevelOrder.instance.IsLastLevel() == true)
            {
                Debug.Log("Finished all levels in the level list");
                areLevelsFinished = true;
            }



            continueButton.transform.gameObject.SetActive(!areLevelsFinished);
        }


        //Add another star to the player
        Economy.EconomyManager.instance.inventory.AddStars(1);

        // Skipped entirely when SoundManager has no instance; when it has one,
        // RandomMusicController must exist. The gameplay track fades out over 1 s while the win
        // sound plays, and the win loop starts after a 1 s delay.
        if (SoundManager.instance)
        {
            SoundManager.instance.FadeOutSound(RandomMusicController.instance.activeSoundItem, 1f);
            SoundManager.instance.PlaySound(SoundItem.level_win_congrats);
            StartCoroutine(LaterFadeInSound(1f));
        }

        // ClearLevelsStreakEventDispatch must be on the same GameObject; otherwise GetComponent
        // returns null and this call throws.
        GetComponent<ClearLevelsStreakEventDispatch>().StreakContinue();
        OnLevelStreakEvent?.Invoke();

        Debug.Log("Finished level: " + LevelOrder.instance.GetActiveLevelIndex().ToString());

        // Each Bonus_0N flag is written once per profile, when the active level index reaches its
        // threshold; the HasKey guard skips a key that already exists. One completion can set
        // several flags: at index 96, Bonus_01 to Bonus_03 are all set if absent. Bonus_06 depends
        // on IsLastLevel instead of an index.
        if (LevelOrder.instance.GetActiveLevelIndex() >= 92 && PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "Bonus_01") == false)
        {
            PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "Bonus_01", true);
        }

        if (LevelOrder.instance.GetActiveLevelIndex() >= 94 && PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "Bonus_02") == false)
        {
            PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "Bonus_02", true);
        }

        if (LevelOrder.instance.GetActiveLevelIndex() >= 96 && PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "Bonus_03") == false)
        {
            PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "Bonus_03", true);
        }

        if (LevelOrder.instance.GetActiveLevelIndex() >= 98 && PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "Bonus_04") == false)
        {
            PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "Bonus_04", true);
        }

        if (LevelOrder.instance.GetActiveLevelIndex() >= 100 && PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "Bonus_05") == false)
        {
            PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "Bonus_05", true);
        }

        if (LevelOrder.instance.IsLastLevel() == true && PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "Bonus_06") == false)
        {
            PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "Bonus_06", true);
        }

        // Each subscription here is removed in OnDisable, so opening and closing the dialog
        // repeatedly does not stack handlers. SetOutOfEnergyButton is also called at once, so the
        // buttons reflect the current energy before any change event arrives.
        BG_EnergySystem.Instance.OnEnergyChange += SetOutOfEnergyButton;
        SetOutOfEnergyButton();
        BG_AdMob_Helper.OnShowRewardWindow += ShowRewardWindow;
        BG_AdMob_Helper.OnNoAdsDialog += EndNoAdsCoroutine;
        BG_AdMob_Helper.OnDoubleCoinsButton += HideWatchAdButton;

        // The time bonus: giveCoinsAmmount coins for every everySecondsAmmount seconds left on the level timer.
        StartCoroutine(IncrementCoins(giveCoinsAmmount * (int)(BG_GameplayTimer.instance.currentTime / everySecondsAmmount)));
    }
    IEnumerator LaterFadeInSound(float delay)
    {
        yield return new WaitForSeconds(delay);
        SoundManager.instance.FadeInSound(SoundItem.win_screen_heavenly_loop, 0.5f, true, 1f);
    }

    /// <summary>
    /// maxVal is the time bonus from OnEnable: giveCoinsAmmount times the whole number of
    /// everySecondsAmmount steps left. With 2 coins per 10 s and 35 s left, that is 2 × (int)3.5 =
    /// 6. The full reward, maxVal + 5 (11 here), goes into the inventory before anything is shown;
    /// the rest only animates the numbers and decides on the interstitial.
    /// </summary>
    IEnumerator IncrementCoins(int maxVal)
    {
       

        coinsRewardAmount = maxVal + 5;
        EconomyManager.instance.inventory.AddCoins(coinsRewardAmount);
        EconomyManager.refreshInventory.Invoke();

        // The three panels are activated and given a frame before their triggers are set.
        totalScoreAnimator.gameObject.SetActive(true);
        completionUIAnimator.gameObject.SetActive(true);
        timeBonusUIAnimator.gameObject.SetActive(true);
        yield return null;

        bool playInterstitial = false;

        Debug.Log("Ads Counter: " + EconomyManager.instance.GetAdsCounter().ToString() + " Levels before Ad: " + EconomyManager.instance.inventory.levelsBeforeAd.ToString());

        // Interstitials are considered only from active level index 6. With levelsBeforeAd 3,
        // completions step the counter 0, 1, 2, 3; the completion that finds 3 resets it to 0 and
        // plays the ad instead of incrementing.
        if (LevelOrder.instance.GetActiveLevelIndex() >= 6)
        {
            if (EconomyManager.instance.GetAdsCounter() == EconomyManager.instance.inventory.levelsBeforeAd && EconomyManager.instance.inventory.adsAreRemoved == false)
            {
                // The buttons are locked now and stay locked through the animations;
                // RemoveInterstitalVideoListeners re-enables them when the ad closes.
                if (continueButton != null)
                {
                    continueButton.interactable = false;
                }

                if (backButton != null)
                {
                    backButton.interactable = false;
                }

                if (watchAdButton != null)
                {
                    watchAdButton.interactable = false;
                }

                playInterstitial = true;
                EconomyManager.instance.inventory.SetAdsCounter(0);
            }
            else
            {
                EconomyManager.instance.IncrementAdsCounter();
            }
        }

        

        // Only marks the double-coins button as allowed; ShowRewardVideo is what shows it.
        if (adsButtonAnimator != null)
        {
            showDoubleRewardButton = true;
        }
       
        yield return new WaitForSeconds(.5f);
        // The fixed completion reward of 5 matches the + 5 in coinsRewardAmount above.
        completionReward.SetText(5.ToString());
        completionUIAnimator.SetTrigger("Level Complete");
        yield return new WaitForSeconds(.7f);
        int currentCointAmmount = 0;

        float time = 0;
        float duration = 0.6f;
        bool startCoinSound = true;
        // Counts the display from 0 to 5 over 0.6 s. Lerp clamps its fraction at 1, so the last
        // frame shows 5. The sound flag flips each frame, so the tick plays on every other frame.
        while(time <= duration)
        {
            time += Time.deltaTime;
            int currentVal = (int)Mathf.Lerp(0, 5, time / duration);

            if (startCoinSound == true)
            {
                SoundManager.instance.PlaySound(SoundItem.number_count_notification);
                startCoinSound = false;
            }
            else
            {
                startCoinSound = true;
            }
            

            coindAmmountText.text = currentVal.ToString();

            yield return null;
        }
        currentCointAmmount = 5;

        yield return new WaitForSeconds(.1f);

        // The time-bonus label shows maxVal, which can be 0.
        timeBonusReward.SetText(maxVal.ToString());

        timeBonusUIAnimator.SetTrigger("Level Complete");

        completionUIAnimator.SetTrigger("Fade Out");


        yield return new WaitForSeconds(.2f);

        // Equal to coinsRewardAmount; stored for FakeCoinsCount.
        int totalReward = currentCointAmmount + maxVal;

        totalCoinsReward = totalReward;

        time = 0;
        // With no time bonus the second count is skipped and the display stays at 5.
        if (maxVal != 0)
        {
            bool playAdditionalCoinSound = true;
            while (time <= duration)
            {
                time += Time.deltaTime;
                // Continues the same count from 5 to the total: maxVal 6 runs from 5 to 11 over
                // 0.6 s.
                int currentVal = (int)Mathf.Lerp(5, totalReward, time / duration);

                if (playAdditionalCoinSound == true)
                {
                    SoundManager.instance.PlaySound(SoundItem.number_count_notification);
                    playAdditionalCoinSound = false;
                }
                else
                {
                    playAdditionalCoinSound = true;
                }

                    coindAmmountText.text =  currentVal.ToString();


              
                yield return null;
            }
        }
        

        // Fade-out sequence: the completion panel is reset and hidden, then the time-bonus panel
        // fades out and is hidden, then the total score plays.
        yield return new WaitForSeconds(.7f);

        completionUIAnimator.SetTrigger("Reset");
        completionUIAnimator.gameObject.SetActive(false);

        timeBonusUIAnimator.SetTrigger("Fade Out");

        yield return new WaitForSeconds(.4f);

        timeBonusUIAnimator.SetTrigger("Reset");
        timeBonusUIAnimator.gameObject.SetActive(false);

        yield return new WaitForSeconds(.1f);


        totalScoreAnimator.SetTrigger("Score Complete");

        yield return new WaitForSeconds(.6f);

        // The interstitial plays only after the score animation, about 0.6 s after its trigger.
        if (playInterstitial == true)
        {
            PlayInterstitialVideo();
            playInterstitial = false;
        }
    }



    /// <summary>
    /// Stops listening for the ad close and turns the three buttons back on. None of them are
    /// null-checked, so all three must be assigned.
    /// </summary>
    public void RemoveInterstitalVideoListeners()
    {
        Debug.Log("Interstital video listeners removed");
        // Because it unsubscribes itself, each PlayInterstitialVideo call leads to one unlock.
        BG_AdMob_AdPlacement.onAdClosed -= RemoveInterstitalVideoListeners;
        continueButton.interactable = true;
        backButton.interactable = true;
        watchAdButton.interactable = true;
    }

    /// <summary>
    /// Starts the doubling count; IncrementCoins must already have set coinsRewardAmount.
    /// </summary>
    public void DoubleCoins()
    {
        StartCoroutine(DoubleCoinsCoroutine());
    }

    /// <summary>
    /// The next ad that closes turns the locked buttons back on.
    /// </summary>
    public void PlayInterstitialVideo()
    {
        // Subscribed before the ad is requested, so the handler is in place by the time any close
        // is reported.
        BG_AdMob_AdPlacement.onAdClosed += RemoveInterstitalVideoListeners;
        BG_AdMob_Manager.instance.ADS_ShowAd(Location.LevelComplete, BG_AdMob_AdUnitId.AdType.Interstitial);
    }

    public void PlayDoubleCoinsVideo()
    {
        // The fallback starts before the ad is requested. Unless EndNoAdsCoroutine stops it within
        // 0.5 s, NoAdsCoroutine shows the no-ad dialog.
        adsCoroutine = StartCoroutine(NoAdsCoroutine());
        BG_AdMob_Manager.instance.ADS_ShowAd(Location.DoubleCoins, BG_AdMob_AdUnitId.AdType.RewardedVideo);
    }
     /// <summary>
     /// After 0.5 s it shows NoAdDialog and re-enables Continue and Back; the watch-ad button is
     /// left as it is. adsCoroutine still holds this handle after the coroutine finishes.
     /// </summary>
     IEnumerator NoAdsCoroutine()
    {
        yield return new WaitForSeconds(.5f);
        UIManager.instance.showDialog?.Invoke(DialogIDs.NoAdDialog);
        continueButton.interactable = true;
        backButton.interactable = true;
    }

    /// <summary>
    /// Runs on BG_AdMob_Helper.OnNoAdsDialog. It stops a pending NoAdsCoroutine if there is one,
    /// and asks UIManager to close NoAdDialog whether or not the dialog was shown.
    /// </summary>
    void EndNoAdsCoroutine()
    {
        if(adsCoroutine != null)
        {
            StopCoroutine(adsCoroutine);
            adsCoroutine = null;
        }
        UIManager.instance.closeDialog?.Invoke(DialogIDs.NoAdDialog);
    }
    /// <summary>
    /// Brings the credited total to five times coinsRewardAmount by adding the difference: 11 coins
    /// becomes 55, so 44 are added at once. The display then counts from 11 to 55 over 0.6 s, with
    /// the tick sound every frame. coinsRewardAmount itself is not changed.
    /// </summary>
    public IEnumerator DoubleCoinsCoroutine()
    {
        yield return null;

        int reward = coinsRewardAmount * 5;

        float time = 0;
        float duration = 0.6f;

        EconomyManager.instance.inventory.AddCoins(reward - coinsRewardAmount);

        if (EconomyManager.refreshInventory != null)
        {
            EconomyManager.refreshInventory.Invoke();
        }

        while (time <= duration)
        {
            time += Time.deltaTime;
            int currentVal = (int)Mathf.Lerp(coinsRewardAmount, reward, time / duration);

            SoundManager.instance.PlaySound(SoundItem.number_count_notification);
            coindAmmountText.text = currentVal.ToString();
            yield return null;
        }
    }


    /// <summary>
    /// Below 20 energy, the hub's play threshold, the out-of-energy Continue shows and Continue
    /// cannot be used.
    /// </summary>
    void SetOutOfEnergyButton()
    {
        Continue_OutOfEnergy.SetActive(BG_EnergySystem.Instance.currentEnergy < 20);
        continueButton.interactable = BG_EnergySystem.Instance.currentEnergy >= 20;
    }

    /// <summary>
    /// Rewinds the top-bar texts to their pre-reward values and counts them back up. Both texts
    /// must hold plain integers, or int.Parse throws. With 120 coins and totalCoinsReward 11, the
    /// bar shows 109 and after 1.5 s counts to 120 over 1 s; 8 stars show as 7 and return to 8
    /// after 2 s.
    /// </summary>
    public void FakeCoinsCount()
    {
        int fakedCoins = int.Parse(barCoins.text) - totalCoinsReward;
        int fakedStars = int.Parse(barStars.text);

        int realStars = (fakedStars - 1);

        barCoins.SetText(fakedCoins.ToString());
        barStars.SetText(realStars.ToString());
        StartCoroutine(FakeCoinsIncrement(fakedCoins, totalCoinsReward));
        StartCoroutine(FakeStarsIncrement(fakedStars));
    }

    IEnumerator FakeCoinsIncrement(int originalValue, int reward)
    {
        yield return new WaitForSeconds(1.5f);
        float time = 0;
        float duration = 1;
        int targetValue = originalValue + reward;

        SoundManager.instance.PlaySound(SoundItem.star_collect);

        while (time <= duration)
        {
            time += Time.deltaTime;
            int currentVal = (int)Mathf.Lerp(originalValue, targetValue, time / duration);

            barCoins.SetText(currentVal.ToString());
            yield return null;
        }
    }

    /// <summary>
    /// reward is the star count read before the rewind, so setting it restores the bar.
    /// </summary>
    IEnumerator FakeStarsIncrement(int reward)
    {
        yield return new WaitForSeconds(2f);
        barStars.SetText(reward.ToString());
    }

    /// <summary>
    /// Undoes OnEnable: zoom back on, win loop faded out, subscriptions removed, and the count
    /// display and score panel reset for the next opening.
    /// </summary>
    void OnDisable()
    {
        CameraMoveController.instance.SetZoomEnabled(true);

        if (SoundManager.instance)
        {
            SoundManager.instance.FadeOutSound(SoundItem.win_screen_heavenly_loop, 0.5f);
        }

        BG_EnergySystem.Instance.OnEnergyChange -= SetOutOfEnergyButton;
        coindAmmountText.SetText(0.ToString());
        totalScoreAnimator.gameObject.SetActive(false);
        totalScoreAnimator.SetTrigger("Reset");

        BG_AdMob_Helper.OnShowRewardWindow -= ShowRewardWindow;
        BG_AdMob_Helper.OnNoAdsDialog -= EndNoAdsCoroutine;
        BG_AdMob_Helper.OnDoubleCoinsButton -= HideWatchAdButton;
    }

    /// <summary>
    /// Does nothing unless IncrementCoins has allowed the button since the last call.
    /// </summary>
    public void ShowRewardVideo()
    {
        if (showDoubleRewardButton == true && adsButtonAnimator != null)
        {
            doubleCoinsButton.SetActive(true);
            adsButtonAnimator.SetTrigger("Ad Button Show");
            showDoubleRewardButton = false;
        }
    }

    /// <summary>
    /// Same as rewardWindow.SetActive(show); subscribed to BG_AdMob_Helper.OnShowRewardWindow only
    /// while the dialog is enabled.
    /// </summary>
    public void ShowRewardWindow(bool show)
    {
        if (show == true)
        {
            rewardWindow.SetActive(true);
        }
        else
        {
            rewardWindow.SetActive(false);
        }
    }

    /// <summary>
    /// Subscribed to BG_AdMob_Helper.OnDoubleCoinsButton only while the dialog is enabled.
    /// </summary>
    public void HideWatchAdButton()
    {
        doubleCoinsButton.SetActive(false);        
    }

    /// <summary>
    /// Uses the same suffix and the same first-15 filter as OnEnable, logged as the continue-button
    /// click.
    /// </summary>
    public void FirebaseContinueButtonClick()
    {
        string levelNumber;

        levelNumber = "";

        string[] newLevel;

        newLevel = LevelManager.instance.singleLevel.levelName.Split('_');
        for (int i = 1; i < newLevel.Length; i++)
        {
            levelNumber = levelNumber + "_" + newLevel[i];
        }

        if (LevelOrder.instance.finalLevels.IndexOf(LevelManager.instance.singleLevel) <= 14)
            FirebaseAnalyticsEvents.LogDependentEvent("lv" + levelNumber + "_cont_btn", FirebaseAnalyticsEvents.LogType.FtuOnly, FirebaseAnalyticsEvents.Suffix._click);
    }

    /// <summary>
    /// Same as FirebaseContinueButtonClick, but it logs the home-button event.
    /// </summary>
    public void FirebaseBackButtonClick()
    {
        string levelNumber;

        levelNumber = "";

        string[] newLevel;

        newLevel = LevelManager.instance.singleLevel.levelName.Split('_');
        for (int i = 1; i < newLevel.Length; i++)
        {
            levelNumber = levelNumber + "_" + newLevel[i];
        }

        if (LevelOrder.instance.finalLevels.IndexOf(LevelManager.instance.singleLevel) <= 14)
            FirebaseAnalyticsEvents.LogDependentEvent("lv" + levelNumber + "_home_btn", FirebaseAnalyticsEvents.LogType.FtuOnly, FirebaseAnalyticsEvents.Suffix._click);
    }
}
