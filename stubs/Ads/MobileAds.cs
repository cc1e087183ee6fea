// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api.MobileAds), written for this project.
// Initialize answers at once (there are no mediation adapters to start); the request configuration and the
// main-thread flag are kept (the stand-in raises every ad event on the frame loop anyway). The game asks it for
// the device scale (to size the banner gap); the stand-in screen has scale 1.
// The namespace also holds the game's own GoogleMobileAds.Api.Mediation (in src).
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class MobileAds
    {
        internal static RequestConfiguration requestConfiguration = new RequestConfiguration();

        public static bool RaiseAdEventsOnUnityMainThread { get; set; }

        public static void SetRequestConfiguration(RequestConfiguration configuration)
        {
            requestConfiguration = configuration;
        }

        public static void Initialize(Action<InitializationStatus> initCompleteAction)
        {
            initCompleteAction(new InitializationStatus());
        }

        public class Utils
        {
            public static float GetDeviceScale() => 1f;
        }
    }

    public class InitializationStatus
    {
    }

    public class RequestConfiguration
    {
        public List<string> TestDeviceIds { get; set; } = new List<string>();
    }
}
