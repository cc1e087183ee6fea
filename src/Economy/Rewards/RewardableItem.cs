/*
 * An asset listing the rewards that one grant hands out; EconomyManager.RewardItem walks the
 * rewards in order and applies each entry by its own ItemType.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Economy.Rewards {

    [CreateAssetMenu(fileName = "RewardableItem", menuName = "Economy/RewardableItem", order = 0)]
    public class RewardableItem : ScriptableObject {
        
        [System.Serializable]
        public class OneReward
        {
            public enum ItemType { Coins, Hints, Skips, Stars, Time, DoubleCoins, Energy }
            public ItemType itemType;
            public int amount;
        }
        public List<OneReward> rewards;
        public bool immediateReward = true;
    }
}
