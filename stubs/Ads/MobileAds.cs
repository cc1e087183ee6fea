// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api.MobileAds), written for this project.
// The game only asks it for the device scale (to size the banner gap); the stand-in screen has scale 1.
// The namespace also holds the game's own GoogleMobileAds.Api.Mediation (in src).
namespace GoogleMobileAds.Api
{
    public class MobileAds
    {
        public class Utils
        {
            public static float GetDeviceScale() => 1f;
        }
    }
}
