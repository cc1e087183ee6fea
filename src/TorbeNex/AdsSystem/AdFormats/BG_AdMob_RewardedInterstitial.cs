/*
 * Adds nothing to the base format: Show is empty and nothing here marks its unit loaded.
 */
using GoogleMobileAds.Api;

namespace TorbeNex.AdsSystem.AdFormats
{
    public class BG_AdMob_RewardedInterstitial : BG_AdMob_DefaultFormat
    {
    }
}
