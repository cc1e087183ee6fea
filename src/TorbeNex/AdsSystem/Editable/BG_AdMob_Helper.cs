/*
 * Lazily created singleton that the ad manager notifies before and after an ad shows and when a
 * rewarded video completes. Keyed on the ad's location, it turns these notifications into static
 * events for UI listeners, analytics logs and calls into the reward-ad controller. It also reports
 * whether ads have been removed, read live from the economy inventory.
 */
using TorbeNex.AdsSystem.Core;
using TorbeNex.AdsSystem.Interfaces;
using Economy;
using UnityEngine;

namespace TorbeNex.AdsSystem.Editable
{
    public class BG_AdMob_Helper : IAdAction
    {
        private static BG_AdMob_Helper _instance;

        /// <summary>
        /// Created on first access and shared after that; it is a plain object, not a component, so
        /// no scene setup is needed.
        /// </summary>
        internal static BG_AdMob_Helper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BG_AdMob_Helper();
                }
                return _instance;
            }
        }

        // for blur
        public static event AdsBlackScreen OnAdsBlackScreen;
        public delegate void AdsBlackScreen(bool toggle);

      
        public static event ShowRewardWindow OnShowRewardWindow;
        public delegate void ShowRewardWindow(bool show);
        
        public static event NoAdsDialog OnNoAdsDialog;
        public delegate void NoAdsDialog();
        
        public static event DoubleCoinsButton OnDoubleCoinsButton;
        public delegate void DoubleCoinsButton();


        public static event TimeUpInterstitialVideo OnTimeUpInterstitialVideo; 
        public delegate void TimeUpInterstitialVideo();

        /// <summary>
        /// Read again on every access, so a change to the inventory flag counts at the next check;
        /// EconomyManager.instance must exist.
        /// </summary>
        internal static bool AdsAreRemoved => EconomyManager.instance.inventory.adsAreRemoved;

        #region External Events

        public void OnRewardedInterstitialCompleted()
        {
        }

        /// <summary>
        /// Called by the manager after the reward has been collected; here it only raises
        /// OnNoAdsDialog.
        /// </summary>
        public void OnRewardedVideoCompleted()
        {
            OnNoAdsDialog?.Invoke();
        }

        /// <summary>
        /// Called only after a placement's show succeeded. The checks below are separate ifs, so
        /// one location can run the black-screen toggle and then its own block.
        /// </summary>
        public void OnAdShow(Location location, BG_AdMob_AdPlacement adPlacement)
        {

            // These nine locations turn the black screen on before their own handling; nothing in
            // this method turns it off.
            if (location == Location.DoubleCoins || location == Location.Day_1_Double
                                                 || location == Location.Day_2_Double || location == Location.Day_3_Double
                                                 || location == Location.Day_4_Double|| location == Location.Day_5_Double
                                                 || location == Location.FreeHint || location == Location.FreeTime || location == Location.Gameplay)
            {
                OnAdsBlackScreen?.Invoke(true);
            }
            // Double coins logs its event, then opens the reward window and notifies double-coins
            // listeners, in that order.
            if (location == Location.DoubleCoins)
            {
                FirebaseAnalyticsEvents.LogDependentEvent("ad_show_double_coins");

                OnShowRewardWindow?.Invoke(true);
                OnDoubleCoinsButton?.Invoke();
            }

            // Free hint and free time each log an event and tell the reward-ad controller which
            // reward type was watched.
            if (location == Location.FreeHint)
            {
                FirebaseAnalyticsEvents.LogDependentEvent("ad_show_free_hint");

                BgRewardAdsController.Instance.AdWatched(BgRewardAdsController.RewardAd.RewardAdType.FREE_HINT);
            }

            if (location == Location.FreeTime)
            {
                FirebaseAnalyticsEvents.LogDependentEvent("ad_show_free_time");
                
                BgRewardAdsController.Instance.AdWatched(BgRewardAdsController.RewardAd.RewardAdType.FREE_TIME);
            }
            
            
            // Each daily double day only logs its own analytics event.
            if (location == Location.Day_1_Double)
            {
                FirebaseAnalyticsEvents.LogDependentEvent("double_daily1_ad_done");
            }

            if (location == Location.Day_2_Double)
            {
                FirebaseAnalyticsEvents.LogDependentEvent("double_daily2_ad_done");
            }

            if (location == Location.Day_3_Double)
            {
                FirebaseAnalyticsEvents.LogDependentEvent("double_daily3_ad_done");
            }

            if (location == Location.Day_4_Double)
            {
                FirebaseAnalyticsEvents.LogDependentEvent("double_daily4_ad_done");
            }

            if (location == Location.Day_5_Double)
            {
                FirebaseAnalyticsEvents.LogDependentEvent("double_daily5_ad_done");
            }

            // A gameplay ad raises OnNoAdsDialog and then the time-up interstitial event.
            if (location == Location.Gameplay)
            {
                OnNoAdsDialog?.Invoke();

                OnTimeUpInterstitialVideo?.Invoke();
            }
            
        }


        /// <summary>
        /// Its body is empty, so the notification sent before each show has no effect.
        /// </summary>
        public void OnTryToShowAd(Location location, BG_AdMob_AdPlacement adPlacement)
        {
        }

        
        #endregion
    }
}
