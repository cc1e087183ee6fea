/*
 * Wraps an AdMob interstitial for one ad unit: Load requests an ad and, once it arrives, wires its
 * open, close and failure events to the unit's callbacks before marking it loaded.
 */
using GoogleMobileAds.Api;
using TorbeNex.AdsSystem.Core;

namespace TorbeNex.AdsSystem.AdFormats
{
    public class BG_AdMob_Interstitial : BG_AdMob_DefaultFormat
    {
        private InterstitialAd interstitialAd;

        /// <summary>
        /// An interstitial plays once, so it loads the next one when closed or failed.
        /// </summary>
        public override void Load(BG_AdMob_AdUnitId adUnit)
        {
            base.Load(adUnit);
            InterstitialAd.Load(AdUnitId, new AdRequest(), (ad, error) =>
            {
                // With no ad the unit stays not loaded, and nothing here retries.
                if (ad == null)
                {
                    return;
                }
                interstitialAd = ad;
                interstitialAd.OnAdFullScreenContentOpened += AdShown;
                // Reloading after a close or a failure keeps a fresh ad ready for the next Show.
                interstitialAd.OnAdFullScreenContentClosed += () => { AdClosed(); Load(adUnit); };
                interstitialAd.OnAdFullScreenContentFailed += adError => { AdFailedToShow(); Load(adUnit); };
                AdLoaded();
            });
        }

        public override void Show()
        {
            interstitialAd.Show();
        }
    }
}
