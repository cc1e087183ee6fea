using System;

namespace SELDELOR.ShopSystem.Editable
{
    /// <summary>
    /// What one shop, offer or reward product holds: a list of item types with their amounts.
    /// </summary>
    [Serializable]
    public class BG_IAP_ProductData
    {
        public enum ProductType
        {
            ENERGY, COINS, HINT, SKIP, TIME,
        }

        [Serializable]
        public class ProductItem
        {
            public ProductType productType;
            public int amount;
        }

        public ProductItem[] products;
    }
}
