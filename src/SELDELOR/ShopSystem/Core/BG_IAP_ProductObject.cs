using UnityEngine;
using SELDELOR.ShopSystem.Editable;

namespace SELDELOR.ShopSystem.Core
{
    /// <summary>
    /// Product asset assigned in the inspector to the special offer, daily offer and more-games
    /// reward; the reward dialog lists its contents.
    /// </summary>
    [CreateAssetMenu(fileName = "BG_IAP_ProductObject", menuName = "ShopSystem/BG_IAP_ProductObject")]
    public class BG_IAP_ProductObject : ScriptableObject
    {
        public BG_IAP_ProductData productData;
    }
}
