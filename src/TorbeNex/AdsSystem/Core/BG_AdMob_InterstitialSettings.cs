/*
 * Holds per-location cooldowns for interstitials, measured with Time.realtimeSinceStartup, and can
 * be overwritten from JSON. IsInterstitialAvailable compares the time since a location's last
 * recorded show with its secondsLimit, and InterstitialShown records that time. With
 * isLimitForAllActive both use the All entry, giving one shared cooldown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorbeNex.AdsSystem.Core
{
    [CreateAssetMenu(menuName = "TorbeNex/Google Ads/Interstitial Settings", fileName = "Interstitial Settings")]
    public class BG_AdMob_InterstitialSettings : ScriptableObject
    {
        public bool isLimitForAllActive;

        public List<InterstitialLocationSettings> locations;

        public bool IsInterstitialAvailable(InterstitialLocation loc)
        {
            if (isLimitForAllActive)
            {
                return CheckInterstitialLocation(InterstitialLocation.All);
            }

            return CheckInterstitialLocation(loc);
        }
        
        public string GetEventNameForLocation(InterstitialLocation loc)
        {
            switch (loc)
            {
                case InterstitialLocation.All:
                    return "all";
                case InterstitialLocation.SessionStart:
                    return "game_open";
                case InterstitialLocation.GameOver:
                    return "game_over";
                default:
                    return "unknown";
            }
        }

        public enum InterstitialLocation
        {
            All,
            SessionStart,
            GameOver
        }

        private bool CheckInterstitialLocation(InterstitialLocation loc)
        {
            // A location without an entry has no limit, and InterstitialShown records nothing for
            // it.
            var locationSettings = locations.Find(x => x.location == loc);

            if (locationSettings == null)
            {
                return true;
            }

            // Times count from app start. The default -1000 lets the first check pass for limits
            // under 1000 s; for example, 60 s at 5 s after start gives 1005 > 60.
            return Time.realtimeSinceStartup - locationSettings.realTimeOfShown > locationSettings.secondsLimit;
        }

        public void InterstitialShown(InterstitialLocation loc)
        {
            var target = isLimitForAllActive ? InterstitialLocation.All : loc;
            var locationSettings = locations.Find(x => x.location == target);

            if (locationSettings == null)
            {
                return;
            }

            locationSettings.realTimeOfShown = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Fields missing from the JSON keep their current values.
        /// </summary>
        public void LoadFromJson(string json)
        {
            JsonUtility.FromJsonOverwrite(json, this);
        }

        [System.Serializable]
        public class InterstitialLocationSettings
        {
            public InterstitialLocation location;

            public int secondsLimit = 60;

            public float realTimeOfShown = -1000;
        }
    }
}
