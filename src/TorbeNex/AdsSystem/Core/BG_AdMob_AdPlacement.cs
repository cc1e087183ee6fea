/*
 * A ScriptableObject asset that decides whether an ad may show at one location and hands the show
 * to its ad unit. Callers ask ShowAdConditionOk (optionally as a peek), then TryAndShowAd, which
 * shows only a loaded, enabled unit and registers this placement with it. When the unit reports
 * the ad closed it calls DidShowAd, which updates the counters, persists them to PlayerPrefs under
 * uniqueId and raises the closed events. OnEnable restores the persisted history, and
 * GetNextAvailableTime reports when the time-based limits next allow a show.
 */
using System;
using System.Collections.Generic;
using TorbeNex.AdsSystem.Editable;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TorbeNex.AdsSystem.Core
{
    [CreateAssetMenu(fileName = "Ad Placement", menuName = "TorbeNex/Google Ads/Ad Placement")]
    public class BG_AdMob_AdPlacement : ScriptableObject
    {
        #region --- Editor

        public bool isEnabled = true;
        /// <summary>
        /// Prefix for every PlayerPrefs key, so two placements sharing it share their history.
        /// </summary>
        public string uniqueId;

        public BG_AdMob_AdUnitId adUnitId;
        public Location location;

        [Tooltip("If set to true all conditions must be fulfilled to proceed with ad")]
        public bool allLimitsMustBeOk = true;
        public List<AdLimit> limitConditions;
        public BG_AdMob_AdReward reward;
        
        #endregion

        #region --- Runtime

        /// <summary>
        /// Show times in chronological order; LoadTimes restores at most the 12 newest.
        /// </summary>
        public List<DateTime> timesWhenShown = new List<DateTime>();
        /// <summary>
        /// Set by a MaxNumberInTimeFrameSequence check when its window has expired, so the next
        /// DidShowAd starts a new window at that moment.
        /// </summary>
        private bool canSaveFirstTimeShown;
        private DateTime firstTimeShown;

        /// <summary>
        /// Only ManualLimitReset sets this, and LoadTimes does not restore it.
        /// </summary>
        private bool manuallyActivated;

        private int numOfAdImpressions;
        private int timeLimitShownInSequence;
        /// <summary>
        /// Counts level checks since the last shown ad; it is not saved to PlayerPrefs.
        /// </summary>
        private int numOfLevelsShown;

        #endregion

        internal static event Action<Location, BG_AdMob_AdUnitId.AdType> OnAdClosed;

        internal static Action onAdClosed = null;
        
        #region --- Life cycle

        private void OnEnable()
        {
            LoadTimes();
        }

        #endregion

        /// <summary>
        /// Called through the unit when the ad closes, after ShowAd registered this placement. The
        /// sequence window start is taken only if the limit check just before flagged it.
        /// </summary>
        public void DidShowAd()
        {
            numOfAdImpressions++;
            timeLimitShownInSequence++;
            if (timesWhenShown == null)
            {
                timesWhenShown = new List<DateTime>();
            }

            if (canSaveFirstTimeShown)
            {
                canSaveFirstTimeShown = false;
                firstTimeShown = DateTime.Now;
            }

            timesWhenShown.Add(DateTime.Now);
            SaveTimes();

            // Resetting the level count makes MaxNumberInLevelFrame wait a full levelNumberLimit
            // checks again.
            numOfLevelsShown = 0;
            
            onAdClosed?.Invoke();
            OnAdClosed?.Invoke(location, adUnitId.adType);
        }

        internal void ManualLimitReset()
        {
            manuallyActivated = true;
            numOfAdImpressions = 0;
        }

        /// <summary>
        /// With allLimitsMustBeOk, the first failing limit rejects and an empty list accepts;
        /// otherwise the first passing limit accepts and an empty list rejects. Evaluation stops
        /// early, so later limits skip their side effects (level counting, sequence resets). peek
        /// only stops the level counter from advancing. limitConditions must be assigned.
        /// </summary>
        internal bool ShowAdConditionOk(bool peek = false)
        {
            if (isEnabled == false)
            {
                return false;
            }

            for (var i = 0; i < limitConditions.Count; i++)
            {
                var res = CheckLimit(limitConditions[i], peek);

                if (allLimitsMustBeOk && !res)
                {
                    return false;
                }

                if (!allLimitsMustBeOk && res)
                {
                    return true;
                }
            }

            return allLimitsMustBeOk;
        }

        private bool CheckLimit(AdLimit limitCondition, bool peek)
        {
            switch (limitCondition.limitType)
            {
                // Allows while fewer than numOfImpressions shows are recorded, or once the
                // numOfImpressions-th newest show is over timeLimit seconds old. Example: 3 per
                // 600 s with shows at 0, 100 and 200 s; at 500 s the oldest of the three is 500 s
                // old, so false, and at 650 s, true.
                case AdLimit.LimitType.MaxNumberInTimeFrame:
                    // Zero impressions turns the limit off.
                    if (limitCondition.numOfImpressions == 0)
                    {
                        return true;
                    }

                    if (timesWhenShown == null)
                    {
                        return true;
                    }

                    if (timesWhenShown.Count < limitCondition.numOfImpressions)
                    {
                        return true;
                    }

                    if (DateTime.Now.Subtract(timesWhenShown[timesWhenShown.Count - limitCondition.numOfImpressions])
                            .TotalSeconds > limitCondition.timeLimit)
                    {
                        return true;
                    }

                    return false;
                // Counts shows since firstTimeShown. Every check clears the flag first, so only
                // the check just before DidShowAd decides whether the window restarts.
                case AdLimit.LimitType.MaxNumberInTimeFrameSequence:
                    canSaveFirstTimeShown = false;

                    if (limitCondition.numOfImpressions == 0)
                    {
                        return true;
                    }

                    // Under the count the show is allowed, and an expired window also restarts the
                    // count here.
                    if (timeLimitShownInSequence < limitCondition.numOfImpressions)
                    {
                        if (DateTime.Now.Subtract(firstTimeShown).TotalSeconds > limitCondition.timeLimit)
                        {
                            timeLimitShownInSequence = 0;
                            canSaveFirstTimeShown = true;
                        }

                        return true;
                    }

                    // Example: 2 per 300 s with the window started at 0 s. After two shows, a
                    // check at 200 s fails, and one at 400 s resets the count and passes. A
                    // default firstTimeShown counts as long expired, so the first show opens a
                    // window.
                    if (DateTime.Now.Subtract(firstTimeShown).TotalSeconds > limitCondition.timeLimit)
                    {
                        timeLimitShownInSequence = 0;
                        canSaveFirstTimeShown = true;
                        return true;
                    }

                    return false;

                // Each non-peek check counts one level and passes once the count reaches
                // levelNumberLimit, so with 3 the third check passes. A peek asks whether the next
                // counted check would pass.
                case AdLimit.LimitType.MaxNumberInLevelFrame:
                    if (!peek)
                    {
                        numOfLevelsShown++;
                    }

                    if (peek && numOfLevelsShown + 1 >= limitCondition.levelNumberLimit)
                    {
                        return true;
                    }

                    if (numOfLevelsShown >= limitCondition.levelNumberLimit)
                    {
                        return true;
                    }

                    return false;

                // Passes only after ManualLimitReset, and only while impressions since that reset
                // stay under numOfImpressions.
                case AdLimit.LimitType.MaxNumberManualActivation:
                    if (manuallyActivated)
                    {
                        if (numOfAdImpressions < limitCondition.numOfImpressions)
                        {
                            return true;
                        }
                    }

                    return false;
            }

            return false;
        }

        internal bool IsAdTypeMatching(BG_AdMob_AdUnitId.AdType adType)
        {
            return adUnitId != null && adUnitId.adType == adType;
        }

        /// <summary>
        /// Showing registers this placement on the unit so that its close callback reaches
        /// DidShowAd here.
        /// </summary>
        internal bool TryAndShowAd()
        {
            if (adUnitId == null)
            {
                return false;
            }

            if (adUnitId.IsAdReady())
            {
                adUnitId.ShowAd(this);
                return true;
            }

            return false;
        }

        internal Vector2 BannerSize()
        {
            if (adUnitId == null)
            {
                return Vector2.zero;
            }

            return adUnitId.BannerSize();
        }

        internal void HideBanner()
        {
            if (adUnitId == null)
            {
                return;
            }

            adUnitId.HideAd();
        }

        /// <summary>
        /// Reads the layout SaveTimes writes: show times in order, then firstTimeShown as the last
        /// element, each a DateTime.ToBinary value as text. Every key used is uniqueId plus a
        /// suffix.
        /// </summary>
        private void LoadTimes()
        {
            timeLimitShownInSequence = (int) PlayerPrefsX.GetLong(uniqueId + "_shownAmount");
            numOfAdImpressions = (int) PlayerPrefsX.GetLong(uniqueId + "_impressions");

            if (PlayerPrefs.HasKey(uniqueId + "_times"))
            {
                timesWhenShown = new List<DateTime>();
                var tempString = PlayerPrefsX.GetStringArray(uniqueId + "_times");
                var amountLoaded = 0;

                if (tempString.Length > 0)
                {
                    var binaryTime = Convert.ToInt64(tempString[tempString.Length - 1]);
                    firstTimeShown = DateTime.FromBinary(binaryTime);
                }

                // Walking back from the second-last element and inserting at the front keeps
                // chronological order while keeping only the 12 newest times; the break comes
                // after the twelfth insert.
                for (var i = tempString.Length - 2; i >= 0; i--)
                {
                    var convTemp = Convert.ToInt64(tempString[i]);
                    var temp = DateTime.FromBinary(convTemp);

                    timesWhenShown.Insert(0, temp);
                    amountLoaded++;

                    if (amountLoaded > 11)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes every in-memory time, then firstTimeShown last, matching what LoadTimes expects.
        /// </summary>
        private void SaveTimes()
        {
            var tempTimes = new List<string>();

            for (var i = 0; i < timesWhenShown.Count; i++)
            {
                tempTimes.Add(timesWhenShown[i].ToBinary().ToString());
            }

            tempTimes.Add(firstTimeShown.ToBinary().ToString());

            PlayerPrefsX.SetStringArray(uniqueId + "_times", tempTimes.ToArray());
            PlayerPrefsX.SetLong(uniqueId + "_shownAmount", timeLimitShownInSequence);
            PlayerPrefsX.SetLong(uniqueId + "_impressions", numOfAdImpressions);
        }

        /// <summary>
        /// Answers from the first time-based limit in the list only; level and manual limits are
        /// skipped. Returns now when that limit already allows a show. Otherwise it returns when it
        /// will: the numOfImpressions-th newest show plus timeLimit, or firstTimeShown plus
        /// timeLimit for the sequence type. With no time-based limit it returns now.
        /// </summary>
        internal DateTime GetNextAvailableTime()
        {
            for (var i = 0; i < limitConditions.Count; i++)
            {
                switch (limitConditions[i].limitType)
                {
                    case AdLimit.LimitType.MaxNumberInTimeFrame:
                        if (limitConditions[i].numOfImpressions == 0)
                        {
                            return DateTime.Now;
                        }

                        if (timesWhenShown == null)
                        {
                            return DateTime.Now;
                        }

                        if (timesWhenShown.Count < limitConditions[i].numOfImpressions)
                        {
                            return DateTime.Now;
                        }

                        if (DateTime.Now.Subtract(timesWhenShown[timesWhenShown.Count -
                                                                 limitConditions[i].numOfImpressions])
                                .TotalSeconds >
                            limitConditions[i].timeLimit)
                        {
                            return DateTime.Now;
                        }
                        else
                        {
                            return timesWhenShown[timesWhenShown.Count - limitConditions[i].numOfImpressions]
                                .AddSeconds(limitConditions[i].timeLimit);
                        }
                    case AdLimit.LimitType.MaxNumberInTimeFrameSequence:

                        if (limitConditions[i].numOfImpressions == 0)
                        {
                            return DateTime.Now;
                        }

                        if (timeLimitShownInSequence < limitConditions[i].numOfImpressions)
                        {
                            return DateTime.Now;
                        }

                        if (DateTime.Now.Subtract(firstTimeShown).TotalSeconds > limitConditions[i].timeLimit)
                        {
                            return DateTime.Now;
                        }
                        else
                        {
                            return firstTimeShown.AddSeconds(limitConditions[i].timeLimit);
                        }
                }
            }

            return DateTime.Now;
        }

        #region --- Editor

        [Serializable]
        public class AdLimit
        {
            public LimitType limitType;
            [Header("Number of impressions - (time frame; time frame sequence; manual activation)")]
            public int numOfImpressions;
            [Header("Limit type - time frames")]
            public int timeLimit;
            [Header("Limit type - level frame")]
            public int levelNumberLimit;

            public enum LimitType
            {
                MaxNumberInTimeFrame,
                MaxNumberInLevelFrame,
                MaxNumberInTimeFrameSequence,
                MaxNumberManualActivation
            }
        }

        #endregion
    }
}
