/*
 * Tracks the daily reward streak and whether today's reward has been taken, storing both in
 * PlayerPrefs under DayStreakReward and DailyRewardCollected. CollectReward, or a closed
 * double-reward ad, leads to RewardDelay. RewardDelay marks the reward taken, advances the streak,
 * raises OnDailyRewardCollected with the day, then swaps the reward dialog for its animation
 * dialog. PlayDoubleRewardAd requests a rewarded video and arms a delayed no-ad dialog, which the
 * ad helper's no-ads event cancels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Economy.Rewards;
using TorbeNex.AdsSystem.Core;
using TorbeNex.AdsSystem.Editable;
using TorbeNex.AdsSystem;

public class DailyRewardController : MonoBehaviour
{
    public static DailyRewardController instance;

    public bool dailyRewardCollected;
    public bool dailyRewardUnlocked;

    //Daily reward amount
    public List<RewardableItem> dailyRewards;
    public int day;

    public RewardableItem currentReward;
    public DailyRewardData dailyRewardData;

    public Coroutine adsCoroutine;

    void Awake()
    {
        // The last instance to wake becomes the shared one; DailyRewardUIController reads it in
        // its OnEnable.
        instance = this;
    }
    void OnEnable()
    {
        // Static events hold a reference to the handler, so OnDisable must remove each one to stop
        // callbacks reaching a disabled object.
        BG_AdMob_AdPlacement.OnAdClosed += DoubleRewardAdWatched;
        BG_AdMob_Helper.OnNoAdsDialog += EndNoAdsCoroutine;

    }
    void OnDisable()
    {
        BG_AdMob_AdPlacement.OnAdClosed -= DoubleRewardAdWatched;
        BG_AdMob_Helper.OnNoAdsDialog -= EndNoAdsCoroutine;
    }

    public void LoadDailyRewardStatus()
    {
        // Without the key the field keeps its current value instead of becoming false.
        if (PlayerPrefs.HasKey("DailyRewardCollected"))
            this.dailyRewardCollected = (PlayerPrefs.GetInt("DailyRewardCollected") == 1) ? true : false;
    }

    public void SetDailyRewardAvailable()
    {
        dailyRewardCollected = false;
        // Only the collected flag is reset; the stored streak is left as it is.
        PlayerPrefs.SetInt("DailyRewardCollected", (this.dailyRewardCollected) ? 1 : 0);
    }

    #region Reward Receive
    public void CollectReward()
    {
        int dayStreak = PlayerPrefs.GetInt("DayStreakReward");
        day = dayStreak;
        Debug.Log("Current daily reward available: " + dayStreak.ToString());
        if (!dailyRewardCollected)
        {
            // The list is indexed from 0 while the streak counts from 1, so streak 3 takes
            // dailyRewards[2]. The stored streak must therefore be between 1 and the list count;
            // GetInt returns 0 when the key is missing.
            currentReward = dailyRewards[dayStreak - 1];
            StartCoroutine(RewardDelay(dayStreak));
        }
    }

    public void PlayDoubleRewardAd(int id)
    {
        // Ids outside 1 to 5 show no ad, so only the no-ad dialog follows.
        adsCoroutine = StartCoroutine(NoAdsCoroutine());
        switch (id)
        {
            case 1:
                BG_AdMob_Manager.instance.ADS_ShowAd(Location.Day_1_Double, BG_AdMob_AdUnitId.AdType.RewardedVideo);
                break;
            case 2:
                BG_AdMob_Manager.instance.ADS_ShowAd(Location.Day_2_Double, BG_AdMob_AdUnitId.AdType.RewardedVideo);
                break;
            case 3:
                BG_AdMob_Manager.instance.ADS_ShowAd(Location.Day_3_Double, BG_AdMob_AdUnitId.AdType.RewardedVideo);
                break;
            case 4:
                BG_AdMob_Manager.instance.ADS_ShowAd(Location.Day_4_Double, BG_AdMob_AdUnitId.AdType.RewardedVideo);
                break;
            case 5:
                BG_AdMob_Manager.instance.ADS_ShowAd(Location.Day_5_Double, BG_AdMob_AdUnitId.AdType.RewardedVideo);
                break;
        }
    }

    public void CollectRewardDouble()
    {
    }

    IEnumerator NoAdsCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        UIManager.instance.showDialog?.Invoke(DialogIDs.NoAdDialog);
    }
    void EndNoAdsCoroutine()
    {
        if (adsCoroutine != null)
        {
            StopCoroutine(adsCoroutine);
            adsCoroutine = null;
        }
        UIManager.instance.closeDialog?.Invoke(DialogIDs.NoAdDialog);
    }

    public void DoubleRewardAdWatched(Location location, BG_AdMob_AdUnitId.AdType adType)
    {
        if (location == Location.Day_1_Double ||
            location == Location.Day_2_Double ||
            location == Location.Day_3_Double ||
            location == Location.Day_4_Double ||
            location == Location.Day_5_Double)
        {
            if (adType == BG_AdMob_AdUnitId.AdType.RewardedVideo)
            {
                int dayStreak = PlayerPrefs.GetInt("DayStreakReward");
                // The reward is granted again through RewardDelay, using the streak as stored at
                // the moment the ad closes.
                StartCoroutine(RewardDelay(dayStreak));
            }
        }

    }
    #endregion

    #region Handle Rewards
    public delegate void DailyRewardCollected(int day);
    public static event DailyRewardCollected OnDailyRewardCollected;
    /// <summary>
    /// Listeners receive the day argument, while the stored streak is read separately and advanced
    /// by one. For example, CollectReward with streak 2 stores 3 and listeners get 2.
    /// </summary>
    IEnumerator RewardDelay(int day)
    {
        Debug.Log("Picking up daily reward");
        this.dailyRewardCollected = true;
        // The collected flag is stored and flushed before any wait, so it holds even if the
        // coroutine is stopped part way.
        PlayerPrefs.SetInt("DailyRewardCollected", (this.dailyRewardCollected) ? 1 : 0);
        PlayerPrefs.Save();

        int dayStreak = PlayerPrefs.GetInt("DayStreakReward");
        dayStreak++;
        PlayerPrefs.SetInt("DayStreakReward", dayStreak);

        yield return new WaitForSeconds(0.3f);

        // DailyRewardUIController.CollectReward listens here, opening the chest for this day and
        // disabling both buttons.
        OnDailyRewardCollected?.Invoke(day);

        yield return new WaitForSeconds(0.5f);
        UIManager.instance.closeDialog?.Invoke(DialogIDs.DailyRewardDialog);

        UIManager.instance.showDialog?.Invoke(DialogIDs.DailyRewardAnimationDialog);
    }
    #endregion
}
