/*
 * Routes changes to the player's currencies through one scene object. The buy, reward and spend
 * methods call the UserInventory asset, which saves each change, and then fire the static
 * refreshInventory event so listeners can redraw. Awake publishes the instance and creates that
 * event, and Start fires it once, so the event exists only after Awake has run. Balances are read
 * by item type through HasBalance and GetBalance. Energy rewards go to the energy system instead
 * of the inventory, and spending time also notifies the gameplay timer and the achievement event.
 */
using System;
using DorbeRia;
using Economy.Inventory;
using Economy.Items;
using Economy.Rewards;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Economy {
    
    public class EconomyManager : MonoBehaviour {
        /// <summary>
        /// Set by the most recent Awake, so a second instance would replace the first one here.
        /// </summary>
        public static EconomyManager instance;

        public static UnityEvent refreshInventory;

        /// <summary>
        /// Shared state for every balance method below; it must be assigned before any of them is
        /// called.
        /// </summary>
        public UserInventory inventory;

        public delegate void AchievementIncrement(GoalType goalType, int amount);
        /// <summary>
        /// Raised only by SpendTime, and only when a time unit was actually spent.
        /// </summary>
        public static event AchievementIncrement OnAchievementIncrement;
        
        private void Awake() {
            instance = this;
            // Creating a new UnityEvent drops any listeners attached to an earlier one, so
            // subscribers must register after this Awake; before it runs, refreshInventory is
            // null.
            refreshInventory = new UnityEvent();
        }

        private void Start() {
            refreshInventory.Invoke();
        }

        /// <summary>
        /// Compares the stored balance with num using &gt;=, so num 0 is true for any non-negative
        /// balance; Energy is not handled and throws, unlike in GetBalance.
        /// </summary>
        public bool HasBalance(PurchasableItem.ItemType type, int num) {
            switch(type) {
                case PurchasableItem.ItemType.Coins:
                    return inventory.HasCoins(num);
                case PurchasableItem.ItemType.Hints:
                    return inventory.HasHints(num);
                case PurchasableItem.ItemType.Skips:
                    return inventory.HasSkips(num);
                case PurchasableItem.ItemType.Stars:
                    return inventory.HasStarts(num);
                case PurchasableItem.ItemType.Time:
                    return inventory.HasTime(num);
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        public bool DidUserRemoveAds() {
            return inventory.adsAreRemoved;
        }

        public bool PurchaseItem(PurchasableItem item) {
            switch(item.purchaseType) {
                case PurchasableItem.PurchaseType.Consumable:
                    ItemPurchased(item);
                    return false;
                case PurchasableItem.PurchaseType.ForCoins:
                    return false;
                case PurchasableItem.PurchaseType.ForVideo:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
        }

        public void ItemPurchased(PurchasableItem item) {
            switch(item.itemType) {
                case PurchasableItem.ItemType.Coins:
                    // The flag is set before AddCoins because AddCoins saves the whole inventory
                    // JSON, which then includes adsAreRemoved.
                    if (item.removeAds) {
                        inventory.adsAreRemoved = true;
                    }
                    inventory.AddCoins(item.amount);
                    break;
                case PurchasableItem.ItemType.Hints:
                    inventory.AddHints(item.amount);
                    break;
                case PurchasableItem.ItemType.Skips:
                    inventory.AddSkips(item.amount);
                    break;
                case PurchasableItem.ItemType.Time:
                    inventory.AddTime(item.amount);
                    break;
                // An Energy item reaches default and throws, so the refresh below is skipped; a
                // Stars item changes nothing but still refreshes.
                default:
                    throw new ArgumentOutOfRangeException();
                case PurchasableItem.ItemType.Stars:
                    break;
            }
            refreshInventory.Invoke();
        }

        /// <summary>
        /// Applies rewards in list order, and each inventory Add saves on its own; if a later entry
        /// throws, the earlier ones stay saved and refreshInventory is not fired.
        /// </summary>
        public void RewardItem(RewardableItem item)
        {
            for (int i = 0; i < item.rewards.Count; i++)
            {
                switch (item.rewards[i].itemType) {
                    case RewardableItem.OneReward.ItemType.Coins:
                        inventory.AddCoins(item.rewards[i].amount);
                        break;
                    case RewardableItem.OneReward.ItemType.Hints:
                        inventory.AddHints(item.rewards[i].amount);
                        break;
                    case RewardableItem.OneReward.ItemType.Skips:
                        inventory.AddSkips(item.rewards[i].amount);
                        break;
                    case RewardableItem.OneReward.ItemType.Time:
                        inventory.AddTime(item.rewards[i].amount);
                        break;
                    case RewardableItem.OneReward.ItemType.DoubleCoins:
                        int additionalCoins = LevelDoneDialog.instance.coinsRewardAmount;
                        Debug.Log("Add another " + additionalCoins + " coins");
                        break;
                    // Energy is credited through BG_EnergySystem rather than through this
                    // inventory.
                    case RewardableItem.OneReward.ItemType.Energy:
                        BG_EnergySystem.Instance.BuyEnergy(item.rewards[i].amount);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                    case RewardableItem.OneReward.ItemType.Stars:
                        break;
                }
            }
            refreshInventory.Invoke();
        }

        /// <summary>
        /// Spends one skip if one is available; the refresh fires whether or not the spend
        /// succeeded, and SpendHint works the same way.
        /// </summary>
        public void SpendSkip() {
            inventory.TryToSpendSkips(1);
            refreshInventory.Invoke();
        }
        public void SpendTime() {
            // The timer and achievement listeners react only when a unit was really taken; with
            // timeBalance 0, nothing is spent and only the refresh fires.
            if (inventory.TryToSpendTime(1)) {
                BG_GameplayTimer.instance.AddTime();
                OnAchievementIncrement?.Invoke(GoalType.USE_TIME, 1);
            }
            refreshInventory.Invoke();
        }
        public void SpendHint() {
            inventory.TryToSpendHints(1);
            refreshInventory.Invoke();
        }

        /// <summary>
        /// Stars are spent all or nothing: with 5 stars, SpendStar(8) leaves 5.
        /// </summary>
        public void SpendStar(int ammount)
        {
            inventory.TryToSpendStars(ammount );
            
            refreshInventory.Invoke();
        }

        /// <summary>
        /// Unlike HasBalance, this supports Energy and returns 0 for an unlisted type instead of
        /// throwing.
        /// </summary>
        public int GetBalance(PurchasableItem.ItemType itemType) {
            switch(itemType) {
                case PurchasableItem.ItemType.Coins:
                    return inventory.coinsBalance;
                case PurchasableItem.ItemType.Hints:
                    return inventory.hintsBalance;
                case PurchasableItem.ItemType.Skips:
                    return inventory.skipsBalance;
                case PurchasableItem.ItemType.Stars:
                    return inventory.starsBalance;
                case PurchasableItem.ItemType.Time:
                    return inventory.timeBalance;
                case PurchasableItem.ItemType.Energy:
                    return inventory.currentEnergy;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The counter counts up and wraps: with levelsBeforeAd 3, calls give 1, 2, 3, then 4,
        /// which exceeds 3 and is reset to 0. Each SetAdsCounter saves, so the wrap saves twice,
        /// and no refresh is fired.
        /// </summary>
        public void IncrementAdsCounter() {
            inventory.SetAdsCounter(inventory.GetAdsCounter() + 1);
            if (inventory.GetAdsCounter() > inventory.levelsBeforeAd) {
                inventory.SetAdsCounter(0);
            }
        }

        public int GetAdsCounter() {
            return inventory.GetAdsCounter();
        }
    }
}
