/*
 * Callback contract for purchase success or failure; each call receives the product id, the
 * currency type and the cost.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using SELDELOR.ShopSystem.Editable;

namespace SELDELOR.ShopSystem.Core
{
	public interface BG_IAP_IAction
	{
		void OnPurchaseSuccessfull (string productId, BG_IAP_Currency productCurrency, double productCost);
		void OnPurchaseFailed(string productId, BG_IAP_Currency productCurrency, double productCost);
	}
}
