/*
 * Central ad controller, reached through a static instance that Awake sets. It initializes the
 * Mobile Ads SDK and then each configured ad unit. It answers readiness and next-time queries from
 * the first placement whose location and ad type match, and it shows or hides ads through those
 * placements while telling the helper singleton. Subscribed buttons sit in a list that one
 * coroutine polls until the list is empty. The reward of the placement that last showed
 * successfully is paid out when a rewarded video or rewarded interstitial completes.
 */
using TorbeNex.AdsSystem.Core;
using TorbeNex.AdsSystem.Editable;
using static TorbeNex.AdsSystem.Core.BG_AdMob_AdUnitId;
using System;
using GoogleMobileAds.Api;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorbeNex.AdsSystem
{
    public class BG_AdMob_Manager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; if more than one manager wakes, the last one overwrites it.
        /// </summary>
        internal static BG_AdMob_Manager instance;

        [Space]
        [SerializeField] private List<BG_AdMob_AdPlacement> adPlacements = null;
        [SerializeField] private List<BG_AdMob_AdUnitId> adUnits = null;
        [SerializeField] private List<string> testDeviceIds = null;
        /// <summary>
        /// Seconds of real time between readiness polls, so Time.timeScale does not slow them.
        /// </summary>
        [SerializeField] private float checkAdBtnAvailability = 0.5f;
        private List<BG_AdMob_ButtonManager> adButtons;
        private Coroutine buttonsUpdate;

        /// <summary>
        /// Set only when a placement's ad actually shows, and null until then.
        /// </summary>
        private BG_AdMob_AdReward rewardToCollect;


        /// <summary>
        /// Becomes true inside the SDK initialization callback, after every ad unit has run
        /// InitializeAd.
        /// </summary>
        internal static bool Initialized { get; private set; }

        internal static event Action onNoNetworkConnection;

        // Use this for initialization
        void Awake()
        {
            instance = this;
            InitializeAds();
        }
        private void InitializeAds()
        {
            MobileAds.RaiseAdEventsOnUnityMainThread = true;
            // Test device ids are set before Initialize so that requests made by the ad units use
            // them.
            MobileAds.SetRequestConfiguration(new RequestConfiguration { TestDeviceIds = testDeviceIds });
            MobileAds.Initialize(initStatus =>
            {
                foreach (BG_AdMob_AdUnitId adUnit in adUnits)
                {
                    adUnit.InitializeAd();
                }
                Initialized = true;
            });
        }

        /// <summary>
        /// Unlike the query methods, this resets every matching placement, not just the first.
        /// </summary>
        internal void ActivateManualLimit(Location location, BG_AdMob_AdUnitId.AdType adType)
        {
            for (int i = 0; i < adPlacements.Count; i++)
            {
                if (adPlacements[i].IsAdTypeMatching(adType) && adPlacements[i].location == location)
                {
                    adPlacements[i].ManualLimitReset();
                }
            }
        }
        internal void ADS_Subscribe(BG_AdMob_ButtonManager btnManager)
        {
            if (adButtons == null)
                adButtons = new List<BG_AdMob_ButtonManager>();

            // Duplicates are ignored, so enabling again a button that is still waiting adds no
            // second entry.
            if (adButtons.Contains(btnManager))
                return;

            adButtons.Add(btnManager);

            // Starts the polling coroutine only when none is running; the coroutine clears this
            // field when it ends.
            if (buttonsUpdate == null)
                buttonsUpdate = StartCoroutine(ButtonsUpdate());
        }
        internal void ADS_Unsubscribe(BG_AdMob_ButtonManager buttonManager)
        {
            // The list is created if missing so Remove never meets null; removing a button that is
            // not in the list does nothing.
            if (adButtons == null)
                adButtons = new List<BG_AdMob_ButtonManager>();

            adButtons.Remove(buttonManager);
        }
        IEnumerator ButtonsUpdate()
        {
            // Runs while any button waits; once the list empties the coroutine ends, and a later
            // subscribe starts a new one.
            while (adButtons.Count > 0)
            {
                yield return new WaitForSecondsRealtime(checkAdBtnAvailability);
                yield return new WaitForEndOfFrame();
                // Goes backwards so RemoveAt does not shift entries not yet checked; with three
                // buttons where only index 1 is ready, indices 2, 1 and 0 are checked and only
                // index 1 is notified and removed.
                for (int i = adButtons.Count - 1; i >= 0; i--)
                {
                    if (ADS_IsAdReady(adButtons[i].Location, adButtons[i].AdType))
                    {
                        adButtons[i].OnAdReady();
                        adButtons.RemoveAt(i);
                    }
                }
            }

            buttonsUpdate = null;
        }
        internal System.DateTime ADS_GetNextAvailableTime(Location location, AdType adType)
        {
            for (int i = 0; i < adPlacements.Count; i++)
            {
                if (adPlacements[i].IsAdTypeMatching(adType) && adPlacements[i].location == location)
                {
                    return adPlacements[i].GetNextAvailableTime();
                }
            }

            // With no matching placement, the current local time is returned, meaning available
            // now.
            return System.DateTime.Now;
        }
        internal bool ADS_IsAdReady(Location location, AdType adType)
        {

            // Once ads are removed, only rewarded videos can still be ready; for a banner,
            // listeners are also told to hide the close button.
            if (adType != AdType.RewardedVideo && BG_AdMob_Helper.AdsAreRemoved)
            {
                if (adType == AdType.Banner)
                {
                    OnCloseAdButtonShow?.Invoke(false);
                }
                return false;
            }
            
            for (int i = 0; i < adPlacements.Count; i++)
            {
                // Ready as soon as the first matching placement passes ShowAdConditionOk, which
                // gets true here but false in ADS_ShowAd.
                if (adPlacements[i].IsAdTypeMatching(adType) && adPlacements[i].location == location && adPlacements[i].ShowAdConditionOk(true))
                {
                    return true;
                }

            }

            return false;
        }

        public static event CloseAdButtonShow OnCloseAdButtonShow;
        public delegate void CloseAdButtonShow(bool show);
        internal void ADS_ShowAd(Location location, AdType adType = AdType.Banner)
        {
           
            if (adType != AdType.RewardedVideo && BG_AdMob_Helper.AdsAreRemoved)
            {
                if (adType == AdType.Banner)
                {
                    OnCloseAdButtonShow?.Invoke(false);
                }
                return;
            }
           
            // Without a network, whether the device is unreachable or the ping checker reports no
            // connection, a rewarded video request opens the no-ad dialog, raises
            // onNoNetworkConnection and stops; other ad types go on.
            if (Application.internetReachability == NetworkReachability.NotReachable || !BgPingChecker.instance.isConnected)
            {
                if (adType == AdType.RewardedVideo)
                {
                    UIManager.instance.showDialog.Invoke(DialogIDs.NoAdDialog);
                    onNoNetworkConnection?.Invoke();
                    return;
                }
            }
           
            
            // For the gameplay banner the close-button signal follows connectivity, true only when
            // reachable and the ping checker reports connected; a failed show further down can
            // still send false afterwards.
            if (location == Location.Gameplay && adType == AdType.Banner)
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    OnCloseAdButtonShow?.Invoke(false);
                }
                
                else 
                {
                    if (BgPingChecker.instance.isConnected)
                    {
                        Debug.Log("ADS_ShowAd -> ShowBanner_1");
                       
                        OnCloseAdButtonShow?.Invoke(true);
                    }
                    else
                    {
                        OnCloseAdButtonShow?.Invoke(false);
                    }
                }
            }
          

            // Only the first placement that matches and passes its show condition is tried, and
            // the method returns after it whether the show worked or not; with no such placement
            // nothing happens.
            for (int i = 0; i < adPlacements.Count; i++)
            {
                if (adPlacements[i].IsAdTypeMatching(adType) && adPlacements[i].location == location && adPlacements[i].ShowAdConditionOk(false))
                {
                    BG_AdMob_Helper.Instance.OnTryToShowAd(location, adPlacements[i]);
                    if (adPlacements[i].TryAndShowAd())
                    {
                        // Kept so that the completion callbacks below pay out the reward of the ad
                        // that was actually shown.
                        rewardToCollect = adPlacements[i].reward;
                        
                        
                        BG_AdMob_Helper.Instance.OnAdShow(location, adPlacements[i]);
                    }
                    else
                    {
                        OnCloseAdButtonShow?.Invoke(false);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the size of the first banner placement at this location, or Vector2.zero when
        /// there is none.
        /// </summary>
        internal Vector2 ADS_BannerSize(Location location)
        {
            for (int i = 0; i < adPlacements.Count; i++)
            {
                if (adPlacements[i].IsAdTypeMatching(AdType.Banner) && adPlacements[i].location == location)
                {
                    Debug.Log("baner: ADS_BannerSize_1");
                    return adPlacements[i].BannerSize();
                }
            }

            return Vector2.zero;
        }
        /// <summary>
        /// Hides only the first matching banner and turns the close button off; with no match no
        /// signal is sent.
        /// </summary>
        internal void ADS_HideBannerAd(Location location)
        {
            for (int i = 0; i < adPlacements.Count; i++)
            {
                if (adPlacements[i].IsAdTypeMatching(AdType.Banner) && adPlacements[i].location == location)
                {
                    adPlacements[i].HideBanner();
                    OnCloseAdButtonShow?.Invoke(false);
                    return;
                }
            }
        }
        #region Events

        internal void InterstitialClicked()
        {
        }
        /// <summary>
        /// Relies on an earlier successful show having set rewardToCollect, which is null until
        /// then.
        /// </summary>
        internal void RewardVideoCompleted()
        {
            rewardToCollect.CollectReward();
            BG_AdMob_Helper.Instance.OnRewardedVideoCompleted();
        }

        internal void RewardedInterstitialCompleted()
        {

            rewardToCollect.CollectReward();
            BG_AdMob_Helper.Instance.OnRewardedInterstitialCompleted();

        }

        #endregion
    }
}
