// Stand-in for the ad formats of the Google Mobile Ads SDK (GoogleMobileAds.Api: AdRequest, RewardedAd,
// InterstitialAd, BannerView, AdSize, AdPosition, errors, reward), written for this project; it plays no real ad.
// RewardedAd.Load and InterstitialAd.Load answer at once with a loaded ad. Show plays it on the stand-in clock:
// from the next frame the ad covers the application, which is paused (OnApplicationPause, no frames) for
// Host.AdPlaySeconds of real time, as on a phone; then it resumes and the ad raises OnAdFullScreenContentOpened,
// the reward (rewarded ad) and OnAdFullScreenContentClosed on the next frame. An ad plays once:
// showing it again, or showing any ad while a test has set UnityStandIn.Host.AdsFailToShow, raises
// OnAdFullScreenContentFailed on the next frame instead. A banner shows once loaded, as the SDK's does, until
// Hide; it reports its size in pixels (its AdSize times the device scale).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityStandIn;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }

    public class AdError
    {
    }

    public class LoadAdError : AdError
    {
    }

    public class Reward
    {
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public class RewardedAd
    {
        bool shown;

        public event Action OnAdFullScreenContentOpened;
        public event Action OnAdFullScreenContentClosed;
        public event Action<AdError> OnAdFullScreenContentFailed;

        public static void Load(string adUnitId, AdRequest request, Action<RewardedAd, LoadAdError> adLoadCallback)
        {
            adLoadCallback(new RewardedAd(), null);
        }

        public void Show(Action<Reward> userRewardEarnedCallback)
        {
            AdClock.Play(ref shown, () => OnAdFullScreenContentOpened?.Invoke(), () => userRewardEarnedCallback?.Invoke(new Reward()),
                () => OnAdFullScreenContentClosed?.Invoke(), () => OnAdFullScreenContentFailed?.Invoke(new AdError()));
        }
    }

    public class InterstitialAd
    {
        bool shown;

        public event Action OnAdFullScreenContentOpened;
        public event Action OnAdFullScreenContentClosed;
        public event Action<AdError> OnAdFullScreenContentFailed;

        public static void Load(string adUnitId, AdRequest request, Action<InterstitialAd, LoadAdError> adLoadCallback)
        {
            adLoadCallback(new InterstitialAd(), null);
        }

        public void Show()
        {
            AdClock.Play(ref shown, () => OnAdFullScreenContentOpened?.Invoke(), null,
                () => OnAdFullScreenContentClosed?.Invoke(), () => OnAdFullScreenContentFailed?.Invoke(new AdError()));
        }
    }

    public class BannerView
    {
        readonly AdSize size;

        public event Action OnBannerAdLoaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            size = adSize;
        }

        internal bool Visible { get; private set; }

        public void LoadAd(AdRequest request)
        {
            Visible = true;
            OnBannerAdLoaded?.Invoke();
        }

        public void Show() => Visible = true;

        public void Hide() => Visible = false;

        public float GetWidthInPixels() => size.Width * MobileAds.Utils.GetDeviceScale();

        public float GetHeightInPixels() => size.Height * MobileAds.Utils.GetDeviceScale();
    }

    /// <summary>
    /// The full-screen ads shown: one covers the application, which is paused (OnApplicationPause) while it plays,
    /// as a phone pauses the game under the SDK's ad screen; once it has played the application resumes and the ad
    /// reports opened, its reward and closed on the next frame.
    /// </summary>
    internal static class AdClock
    {
        internal static bool failToShow;

        sealed class Playing
        {
            internal float left = Host.AdPlaySeconds;
            internal Action opened, reward, closed, failed;
        }

        static readonly List<Playing> s_Playing = new List<Playing>();

        static AdClock()
        {
            Host.AfterUpdate += Tick;
            Host.WhilePaused += OnScreen;
            Host.Resetting += () =>
            {
                s_Playing.Clear();
                failToShow = false;
            };
        }

        internal static void Play(ref bool shown, Action opened, Action reward, Action closed, Action failed)
        {
            s_Playing.Add(shown || failToShow ? new Playing { failed = failed } : new Playing { opened = opened, reward = reward, closed = closed });
            shown = true;
        }

        static void Tick()
        {
            foreach (Playing p in s_Playing.ToArray())
            {
                if (p.failed != null || p.left <= 0f)
                {
                    s_Playing.Remove(p);
                    Call(p.failed);
                    Call(p.opened);
                    Call(p.reward);
                    Call(p.closed);
                }
                else if (!Host.s_Paused)
                {
                    Host.s_Paused = true;
                    Host.SendApplicationPause(true);
                }
            }
        }

        static void OnScreen(float dt)
        {
            Playing p = s_Playing.Find(x => x.failed == null && x.left > 0f);
            if (p != null && (p.left -= dt) <= 0f)
            {
                Host.s_Paused = false;
                Host.SendApplicationPause(false);
            }
        }

        static void Call(Action next)
        {
            try
            {
                next?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
