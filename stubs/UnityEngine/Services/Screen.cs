// Stand-in for UnityEngine.Screen, ScreenOrientation and SleepTimeout, written for this project (not Unity's code).
// Sizes come from the host (UnityStandIn.Host.ScreenWidth and its neighbours).
using UnityStandIn;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width => Host.ScreenWidth;

        public static int height => Host.ScreenHeight;

        public static float dpi => Host.ScreenDpi;

        public static Rect safeArea => Host.ScreenSafeArea ?? new Rect(0f, 0f, width, height);

        public static ScreenOrientation orientation => Host.ScreenOrientation;

        public static int sleepTimeout { get; set; }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
