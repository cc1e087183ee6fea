// Stand-in for the ad formats of the Google Mobile Ads SDK (GoogleMobileAds.Api: AdRequest, RewardedAd,
// InterstitialAd, BannerView, AdSize, AdPosition, errors, reward), written for this project; it plays no real ad.
// RewardedAd.Load and InterstitialAd.Load answer at once with a loaded ad. Show plays it on the stand-in clock
// (UnityStandIn.Host.AfterUpdate, unscaled time): OnAdFullScreenContentOpened on the next frame, the reward
// (rewarded ad) after Host.AdPlaySeconds, OnAdFullScreenContentClosed on the frame after. An ad plays once:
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

    /// <summary>The full-screen ads on screen, advanced each frame.</summary>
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
            Host.Resetting += () =>
            {
                s_Playing.Clear();
                failToShow = false;
                MobileAds.requestConfiguration = new RequestConfiguration();
                MobileAds.RaiseAdEventsOnUnityMainThread = false;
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
                Action next;
                if (p.failed != null)
                {
                    next = p.failed;
                    s_Playing.Remove(p);
                }
                else if (p.opened != null)
                {
                    next = p.opened;
                    p.opened = null;
                }
                else if ((p.left -= Time.unscaledDeltaTime) > 0f)
                {
                    continue;
                }
                else if (p.reward != null)
                {
                    next = p.reward;
                    p.reward = null;
                }
                else
                {
                    next = p.closed;
                    s_Playing.Remove(p);
                }
                try
                {
                    next();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
