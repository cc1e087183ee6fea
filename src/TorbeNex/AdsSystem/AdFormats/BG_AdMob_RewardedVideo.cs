/*
 * Wraps an AdMob rewarded ad for one unit the same way as the interstitial format. It loads, wires
 * the open, close and failure callbacks, and reloads after each close or failure; what differs is
 * the reward path in Show.
 */
using GoogleMobileAds.Api;
using TorbeNex.AdsSystem.Core;
using UnityEngine;

namespace TorbeNex.AdsSystem.AdFormats
{
    public class BG_AdMob_RewardedVideo : BG_AdMob_DefaultFormat
    {
        private RewardedAd rewardedAd;

        /// <summary>
        /// A rewarded ad plays once, so it loads the next one when closed or failed.
        /// </summary>
        public override void Load(BG_AdMob_AdUnitId adUnit)
        {
            base.Load(adUnit);
            RewardedAd.Load(AdUnitId, new AdRequest(), (ad, error) =>
            {
                if (ad == null)
                {
                    return;
                }
                rewardedAd = ad;
                rewardedAd.OnAdFullScreenContentOpened += AdShown;
                rewardedAd.OnAdFullScreenContentClosed += () => { AdClosed(); Load(adUnit); };
                rewardedAd.OnAdFullScreenContentFailed += adError => { AdFailedToShow(); Load(adUnit); };
                AdLoaded();
            });
        }

        public override void Show()
        {
            // The reward callback is what notifies the manager of a completed reward, separate
            // from the close callback that notifies the placement.
            rewardedAd.Show(reward => adUnit.AdRewardedCompleted());
        }
    }
}
