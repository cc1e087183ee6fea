// Group 14: economy, shop, IAP and energy.
using System.Reflection;
using Economy;
using Economy.Inventory;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class ShopTests : GameTest
{
    private UserInventory inventory;
    private IAPManager iap;
    private GameObject packButton;
    private bool? purchased;

    /// <summary>A shop selling two coin packs, with a button for the first, in a scene with a profile and an economy.</summary>
    private void BuildShop()
    {
        // The store controller is static and outlives a scene; a store left by an earlier test would keep it.
        typeof(IAPManager).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Host.BeginScene();
        Make<BG_ProfileData>("BG_ProfileData").profileName = "P";
        inventory = ScriptableObject.CreateInstance<UserInventory>();
        Make<EconomyManager>("EconomyManager").inventory = inventory;
        iap = Make<IAPManager>("IAPManager");
        iap.coinsShopProduct = new[]
        {
            new IAPManager.ProductInfo { id = "coins_100", purpose = IAPManager.ProductPurpose.BUY_COINS, amount = 100 },
            new IAPManager.ProductInfo { id = "coins_500", purpose = IAPManager.ProductPurpose.BUY_COINS, amount = 500 }
        };
        packButton = new GameObject("Pack100", typeof(RectTransform));
        packButton.AddComponent<Button>();
        IAPButtonManager manager = packButton.AddComponent<IAPButtonManager>();
        manager.buyType = IAPButtonManager.BuyType.IAP;
        manager.productId = "coins_100";
        Host.EndScene();
        manager.OnPurchase += ok => purchased = ok;
        Host.Step();
    }

    [Fact]
    public void ACoinPackIsGrantedOnlyWhenTheStorePays()
    {
        BuildShop();

        Host.ClickButton(packButton);
        Assert.Contains(Host.LogMessages, m => m.message.StartsWith("OnPurchaseFailed"));
        Assert.Equal(0, inventory.coinsBalance);
        Assert.Null(purchased);

        Host.StorePays = true;
        Host.ClickButton(packButton);
        Assert.Equal(100, inventory.coinsBalance);
        Assert.True(purchased);
        Assert.Contains("\"coinsBalance\":100", PlayerPrefs.GetString("PLocalUserInventory"));
    }

    [Fact]
    public void AStorePurchaseOfAnotherProductThanTheOneBoughtIsNotGranted()
    {
        BuildShop();
        Host.StorePays = true;
        Host.ClickButton(packButton);

        IStoreController store = (IStoreController)typeof(IAPManager).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        iap.ProcessPurchase(new PurchaseEventArgs(store.products.WithID("coins_500")));
        Assert.Equal(100, inventory.coinsBalance);
    }
}
