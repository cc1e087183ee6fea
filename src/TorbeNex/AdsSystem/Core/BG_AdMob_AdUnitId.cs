/*
 * A ScriptableObject asset describing one ad unit: its Android and iOS ids, its ad type and
 * whether an ad is loaded. InitializeAd creates a scene-persistent GameObject carrying the format
 * component for adType and starts loading. The format reads the id, sets isLoaded through its
 * callbacks, and reports shows, closes and rewards back here. ShowAd records the placement so
 * AdClosed can notify it, and reward or click callbacks go to the manager singleton.
 */
using System;
using TorbeNex.AdsSystem.AdFormats;
using UnityEngine;

namespace TorbeNex.AdsSystem.Core
{
    [CreateAssetMenu(fileName = "Ad Unit", menuName = "TorbeNex/Google Ads/Ad Unit")]
    public class BG_AdMob_AdUnitId : ScriptableObject
    {
        #region --- Editor
        
        public bool isEnabled = true;

        [Space] public string adUnitIdAndroid = "";
        public string adUnitIdIos = "";
        public string adUnitIdAndroidTest = "";
        public string adUnitIdIosTest = "";

        public string AdUnitIdIos
        {
            get { return adUnitIdIos; }
        }

        public string AdUnitIdAndroid
        {
            get { return adUnitIdAndroid; }
        }

        /// <summary>
        /// Cleared by the format's Load and by AdShown; set when the format reports a loaded ad.
        /// </summary>
        public bool isLoaded = false;
        [Space]
        public AdType adType;

        public enum AdType
        {
            Interstitial,
            RewardedInterstitial,
            RewardedVideo,
            Banner
        }
        #endregion

        #region --- Runtime
        
        private BG_AdMob_DefaultFormat customAdInstance;
        private GameObject adInstanceObject;
        private BG_AdMob_AdPlacement currentPlacementSettings;
        #endregion

        #region --- Life cycle
        /// <summary>
        /// A disabled unit creates no format instance. LoadAd and ShowAd need an enabled unit that
        /// ran InitializeAd, while HideAd and BannerSize return quietly without one.
        /// </summary>
        public void InitializeAd()
        {
            if (!isEnabled)
            {
                return;
            }
            adInstanceObject = new GameObject("adInstanceObject" + adType);
            // Keeps the format object, and its loaded ad, alive across scene loads.
            DontDestroyOnLoad(adInstanceObject);

            switch (adType)
            {
                case AdType.Interstitial:
                    customAdInstance = adInstanceObject.AddComponent<BG_AdMob_Interstitial>();
                    break;
                case AdType.RewardedInterstitial:
                    customAdInstance = adInstanceObject.AddComponent<BG_AdMob_RewardedInterstitial>();
                    break;
                case AdType.RewardedVideo:
                    customAdInstance = adInstanceObject.AddComponent<BG_AdMob_RewardedVideo>();
                    break;
                case AdType.Banner:
                    customAdInstance = adInstanceObject.AddComponent<BG_AdMob_Banner>();
                    break;
                default:
                    // Any value outside the four AdType members throws.
                    throw new ArgumentOutOfRangeException();
            }

            LoadAd();
        }
        #endregion

        public bool IsAdReady()
        {
            return isEnabled && isLoaded;
        }

        public void LoadAd()
        {
            customAdInstance.Load(this);
        }

        public void ShowAd(BG_AdMob_AdPlacement temPlacementSettings)
        {
            currentPlacementSettings = temPlacementSettings;
            customAdInstance.Show();
        }

        public void HideAd()
        {
            if (customAdInstance != null)
            {
                customAdInstance.Hide();
            }
        }

        public Vector2 BannerSize()
        {
            if (customAdInstance != null)
            {
                return customAdInstance.BannerSize();
            }

            return Vector2.zero;
        }

        public int BannerHeight()
        {
            return CalculateBannerHeight();
        }

        /// <summary>
        /// Scales 32, 50 or 90 by round(dpi / 160), picking the band by comparing the screen height
        /// with 400 and 720 times that scale. Example: dpi 480 gives 3, and a 1920-pixel screen is
        /// within 2160, so 150. A dpi below 80 rounds the scale to 0 and gives 0.
        /// </summary>
        private int CalculateBannerHeight()
        {
            if (Screen.height <= 400 * Mathf.RoundToInt(Screen.dpi / 160f))
            {
                return 32 * Mathf.RoundToInt(Screen.dpi / 160f);
            }

            if (Screen.height <= 720 * Mathf.RoundToInt(Screen.dpi / 160f))
            {
                return 50 * Mathf.RoundToInt(Screen.dpi / 160f);
            }

            return 90 * Mathf.RoundToInt(Screen.dpi / 160f);
        }

        #region --- Listeners

        public void AdShown()
        {
            isLoaded = false;
        }

        /// <summary>
        /// Needs a previous ShowAd, which set the placement.
        /// </summary>
        public void AdClosed()
        {
            currentPlacementSettings.DidShowAd();
        }

        public void AdInterstitialClicked()
        {
            BG_AdMob_Manager.instance.InterstitialClicked();
        }

        /// <summary>
        /// Reaches the manager only through its static instance, which must exist.
        /// </summary>
        public void AdRewardedCompleted()
        {
            BG_AdMob_Manager.instance.RewardVideoCompleted();
        }

        public void AdRewardedInterstitialCompleted()
        {
            BG_AdMob_Manager.instance.RewardedInterstitialCompleted();
        }
        #endregion
    }
}
