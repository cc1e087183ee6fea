/*
 * Runs a 24-hour cooldown for each rewarded-ad type, hiding that type's buttons after its ad is
 * watched and showing them again when the cooldown ends. Awake loads the saved state, then
 * CheckTimePassed reactivates expired types or starts a one-second countdown for hint and time.
 * Every change is saved as JSON to PlayerPrefs under "BgRewardsController". Closed ads restore the
 * banner where allowed and clear the black screen through the static events.
 */
using TorbeNex.AdsSystem.Core;
using TorbeNex.AdsSystem.Editable;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgRewardAdsController : MonoBehaviour
{
    public static BgRewardAdsController Instance;
    /// <summary>
    /// Saved data and countdowns find these entries by type, and every entry of a matching type is
    /// updated.
    /// </summary>
    public List<RewardAd> rewardAds = new List<RewardAd>();
    private RewardsAdsDataList rewardsDataList;
    /// <summary>
    /// The last JSON string written by SaveAdsData.
    /// </summary>
    private string res;

    public delegate void AdButtonShow(bool show);
    public static event AdButtonShow OnAdButtonShow;
    public delegate void BlackScreenToggle(bool toggle);
    public static event BlackScreenToggle OnBlackScreenToggle;
    private bool dataLoaded;
    private Coroutine hintCoroutine;
    private Coroutine timeCoroutine;

    [System.Serializable]
    public class RewardAd
    {
        public enum RewardAdType
        {
            FREE_COINS, FREE_HINT, FREE_TIME
        }
        public RewardAdType rewardAdType;
        /// <summary>
        /// A DateTime.ToBinary stamp of the last watch; the default 0 decodes to DateTime.MinValue,
        /// so a never-watched type counts as expired.
        /// </summary>
        public long adActivatedDateTime;
        public bool isActive;

        [SerializeField]
        public List<GameObject> buttons;
    }

    [System.Serializable]
    public class RewardAdsList
    {
        public List<RewardAd> rewardAds;
    }

    [System.Serializable]
    public class RewardsAdsDataList
    {
        public List<RewardAdsData> rewardsData;
    }

    /// <summary>
    /// The saved form of a RewardAd, without its button references.
    /// </summary>
    [System.Serializable]
    public class RewardAdsData
    {
        public RewardAd.RewardAdType rewardType;
        public long adActivatedDateTime;
        public bool isActive;
    }

    private void Awake()
    {
        // Only the first instance loads data; a later copy destroys its whole GameObject.
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            LoadAdsData();
        }
    }

    private void OnEnable()
    {
        BG_AdMob_AdPlacement.OnAdClosed += AdClosed;        
    }

    private void OnDisable()
    {
        BG_AdMob_AdPlacement.OnAdClosed -= AdClosed;
    }    

    private void CheckTimePassed()
    {
        for (int i = 0; i < rewardAds.Count; i++)
        {
            var oldDate = DateTime.FromBinary(rewardAds[i].adActivatedDateTime);
            var currentDate = DateTime.Now;
            TimeSpan difference = currentDate - oldDate;
            // Whole seconds since the last watch, measured with local DateTime.Now.
            long difference2 = (long)difference.TotalSeconds;
            // Integer division truncates, so unlock needs at least 24 whole hours by this test,
            // matching the countdown's exact 24 hours.
            long differenceHours = difference2 / 60 / 60;
            // Example: a watch 30 hours ago gives 108000 / 3600 = 30, so the type is reactivated
            // at once.
            if (differenceHours >= 24)
            {
                rewardAds[i].isActive = true;
                for (int os = 0; os < rewardAds[i].buttons.Count; os++)
                {
                    rewardAds[i].buttons[os].SetActive(true);
                }
                SaveAdsData();
            }
            else
            {
                // A gap of one second or less, or a negative gap after the clock moved back,
                // changes nothing and starts no countdown.
                if (difference2 > 1)
                {
                    // Example: a watch 10 hours ago gives difference2 = 36000, so timeLeft = 86400
                    // - 36000 = 50400 seconds.
                    int timeLeft = (int)(24 * 60 * 60 - difference2);
                    // FREE_COINS gets no countdown; its buttons come back only on a later
                    // CheckTimePassed.
                    if (rewardAds[i].rewardAdType == RewardAd.RewardAdType.FREE_HINT)
                    {
                        hintCoroutine = StartCoroutine(HintAdCounter(timeLeft));
                    }
                    if (rewardAds[i].rewardAdType == RewardAd.RewardAdType.FREE_TIME)
                    {
                        timeCoroutine = StartCoroutine(TimeAdCounter(timeLeft));
                    }
                    for (int os = 0; os < rewardAds[i].buttons.Count; os++)
                    {
                        rewardAds[i].buttons[os].SetActive(false);
                    }
                }
            }
        }

        
    }

    private IEnumerator HintAdCounter(int timeLeft)
    {
        // WaitForSeconds runs on scaled time, so the count stalls while timeScale is 0.
        while (timeLeft > 0)
        {
            yield return new WaitForSeconds(1);
            timeLeft--;
        }

        // Reactivates every FREE_HINT entry, not just the one that started the count, then saves.
        for (int i = 0; i < rewardAds.Count; i++)
        { 
            if (rewardAds[i].rewardAdType == RewardAd.RewardAdType.FREE_HINT)
            {
                rewardAds[i].isActive = true;
                for (int j = 0; j < rewardAds[i].buttons.Count; j++)
                {
                    rewardAds[i].buttons[j].SetActive(true);
                }
            }
        }

        SaveAdsData();
    }

    /// <summary>
    /// The same countdown as HintAdCounter, applied to FREE_TIME entries.
    /// </summary>
    private IEnumerator TimeAdCounter(int timeLeft)
    {
        while (timeLeft > 0)
        {
            yield return new WaitForSeconds(1);
            timeLeft--;
        }

        for (int i = 0; i < rewardAds.Count; i++)
        {
            if (rewardAds[i].rewardAdType == RewardAd.RewardAdType.FREE_TIME)
            {
                rewardAds[i].isActive = true;
                for (int j = 0; j < rewardAds[i].buttons.Count; j++)
                {
                    rewardAds[i].buttons[j].SetActive(true);
                }
            }
        }

        SaveAdsData();
    }

    public void AdWatched(RewardAd.RewardAdType type)
    {
        // Returns at once; the entry changes 0.6 seconds later, and only if this object stays
        // active.
        StartCoroutine(AdWatchedDelay(type));

        
    }

    private IEnumerator AdWatchedDelay(RewardAd.RewardAdType type)
    {
        yield return new WaitForSeconds(0.6f);
        for (int i = 0; i < rewardAds.Count; i++)
        {
            if (rewardAds[i].rewardAdType == type)
            {
                // The 24-hour cooldown counts from this stamp.
                rewardAds[i].adActivatedDateTime = DateTime.Now.ToBinary();
                rewardAds[i].isActive = false;
                for (int j = 0; j < rewardAds[i].buttons.Count; j++)
                {
                    // Each button hides one second later, 1.6 seconds after AdWatched in all.
                    StartCoroutine(ButtonDisableDelay(rewardAds[i].buttons[j]));
                }
            }
        }

        SaveAdsData();
    }

    public void AdClosed(Location location, BG_AdMob_AdUnitId.AdType adType)
    {
        // A closed gameplay banner tells listeners to hide the ad button.
        if (location == Location.Gameplay && adType == BG_AdMob_AdUnitId.AdType.Banner)
        {
            OnAdButtonShow?.Invoke(false);
        }

        // While a level-done dialog exists, a closed banner stays hidden; without one, it is shown
        // again.
        if(LevelDoneDialog.instance != null && adType == BG_AdMob_AdUnitId.AdType.Banner)
        {
        }
        else
        {
            if(adType == BG_AdMob_AdUnitId.AdType.Banner)
            {
                LevelManager.instance.ShowBannerAgain();
            }
        }

        // Runs for every closed ad, whatever its type.
        OnBlackScreenToggle?.Invoke(false);

        
    }

    private IEnumerator ButtonDisableDelay(GameObject button)
    {
        yield return new WaitForSeconds(1);
        button.SetActive(false);
    }

    /// <summary>
    /// Restores saved timestamps by matching reward type, so the saved list order and length need
    /// not match rewardAds.
    /// </summary>
    public void LoadAdsData()
    {
        rewardsDataList = new RewardsAdsDataList();
        RewardsAdsDataList temp = new RewardsAdsDataList();

        if (PlayerPrefs.GetString("BgRewardsController") != "No Name")
        {
            temp = JsonUtility.FromJson<RewardsAdsDataList>(PlayerPrefs.GetString("BgRewardsController"));
            

            if(temp != null)
            { 
                // Only the stamp and flag are restored, so scene button references stay as
                // configured.
                for (int i = 0; i < rewardAds.Count; i++)
                {
                    // A type missing from the saved list keeps its current values.
                    for (int d = 0; d < temp.rewardsData.Count; d++)
                    {
                        if (temp.rewardsData[d].rewardType == rewardAds[i].rewardAdType)
                        {
                            rewardAds[i].adActivatedDateTime = temp.rewardsData[d].adActivatedDateTime;
                            rewardAds[i].isActive = temp.rewardsData[d].isActive;
                            break;
                        }
                    }
                }
            }
                   
        }

        // Runs even without saved data, setting the buttons from the default stamps.
        CheckTimePassed();
    }

    private void SaveAdsData()
    {
        // Writes one record per entry in list order; the whole JSON replaces the earlier save.
        var res2 = new RewardsAdsDataList();
        res2.rewardsData = new List<RewardAdsData>();
        for (int i = 0; i < rewardAds.Count; i++)
        {
            var dataObj = new RewardAdsData();
            dataObj.adActivatedDateTime = rewardAds[i].adActivatedDateTime;
            dataObj.isActive = rewardAds[i].isActive;
            dataObj.rewardType = rewardAds[i].rewardAdType;
            res2.rewardsData.Add(dataObj);
            
        }
        res = JsonUtility.ToJson(res2);
        PlayerPrefs.SetString("BgRewardsController", res);
    }

    private void OnApplicationQuit()
    {

    }
}
