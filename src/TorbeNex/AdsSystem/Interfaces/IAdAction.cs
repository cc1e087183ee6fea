/*
 * Callbacks that receive a Location and a BG_AdMob_AdPlacement when an ad is attempted or shown,
 * plus two completion notices for rewarded formats.
 */
using TorbeNex.AdsSystem.Core;
using TorbeNex.AdsSystem.Editable;

namespace TorbeNex.AdsSystem.Interfaces
{
    public interface IAdAction
    {
        void OnTryToShowAd(Location location, BG_AdMob_AdPlacement adPlacement);
        void OnAdShow(Location location, BG_AdMob_AdPlacement adPlacement);
        void OnRewardedVideoCompleted();
        void OnRewardedInterstitialCompleted();
    }
}
