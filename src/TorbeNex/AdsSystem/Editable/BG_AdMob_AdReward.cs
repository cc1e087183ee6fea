/*
 * Reward list paid out after an ad: each item is granted at once through the economy manager or
 * stored as the daily reward's current reward, and then a static callback reports that collection
 * happened.
 */
using System;
using System.Collections.Generic;
using TorbeNex.AdsSystem.Interfaces;
using Economy;
using Economy.Rewards;
using UnityEngine;

namespace TorbeNex.AdsSystem.Editable
{
    [Serializable]
    public class BG_AdMob_AdReward : IRewardAction
    {
        public delegate void RewardCollected();

        public static RewardCollected OnRewardCollected;

        [SerializeField] private List<RewardableItem> rewards;

        public void CollectReward()
        {
            foreach (RewardableItem reward in rewards)
            {
                if (!reward.immediateReward)
                {
                    // Each deferred item overwrites the one before, so if there are several, only
                    // the last remains the current reward.
                    DailyRewardController.instance.currentReward = reward;
                }
                else
                {
                    EconomyManager.instance.RewardItem(reward);
                }
            }

            OnRewardCollected?.Invoke();
        }
    }
}
