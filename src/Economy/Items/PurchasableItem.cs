/*
 * Describes one shop offer as an editor-created asset: what it grants (itemType, amount, and
 * optionally ad removal), how it is bought, and display data such as the price text, which
 * SetPriceText can replace at runtime.
 */
using UnityEngine;

namespace Economy.Items {
    [CreateAssetMenu(fileName = "PurchasableItem", menuName = "Economy/PurchasableItem", order = 0)]
    public class PurchasableItem : ScriptableObject {
        public enum PurchaseType { Consumable, ForCoins, ForVideo }

        public enum ItemType {
            Coins,
            Hints,
            Skips,
            Stars,
            Time,
            Energy
        }
        public ItemType itemType;
        public PurchaseType purchaseType;
        public string inAppPurchaseKey;

        public int amount;
        public int priceInCoins;
        public string priceText;
        public bool removeAds;
        public bool mostPopular;
        public bool bestValue;

        public void SetPriceText(string arg) {
            priceText = arg;
        }
    }
}
