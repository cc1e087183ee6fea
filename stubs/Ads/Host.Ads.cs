// Host controls for the Google Mobile Ads stand-in (stubs/Ads), written for this project: not part of the SDK.
using GoogleMobileAds.Api;

namespace UnityStandIn
{
    public static partial class Host
    {
        /// <summary>False (the default, and after Reset): ads show. Set by a test: every ad shown fails to show.</summary>
        public static bool AdsFailToShow
        {
            get => AdClock.failToShow;
            set => AdClock.failToShow = value;
        }

        /// <summary>How long a full-screen ad plays, from its opening to its reward and close.</summary>
        public const float AdPlaySeconds = 5f;
    }
}
