using Economy;
using DorbeRia;
using MyBox;
using Firebase.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

/// <summary>
/// Store listener and the single entry point for IAP and coin purchases. The store references are
/// static, so a later instance skips re-initializing.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    private string buyingProductId;

    public static IAPManager Instance { get; private set; }

    private IAPButtonManager.SpecialIAP specialIAP = IAPButtonManager.SpecialIAP.None;

    #region INSPECTOR

    public ProductInfo[] regularShopProduct;
    public ProductInfo[] coinsShopProduct;
    public ProductInfo[] saleProduct;
    public ProductInfo[] specialProduct;
    #endregion

    private ProductInfo[] product;
    private IAPButtonManager[] iapButtons;

    private bool skipNotification;
    private IAPButtonManager pressedButton;

    #region UNITY

    private void Awake()
    {
        // A second manager destroys its own object, so Instance stays the first one.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }


    void Start()
    {
        var productList = new List<ProductInfo>();
        productList.AddRange(regularShopProduct);
        productList.AddRange(coinsShopProduct);
        productList.AddRange(saleProduct);
        productList.AddRange(specialProduct);

        // Must be built before InitializePurchasing, which registers every entry of product with
        // the store.
        product = productList.ToArray();

        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }

        iapButtons = UnityEngine.Object.FindObjectsOfType<IAPButtonManager>();
        UpdateIAPButtons();
    }

    void UpdateIAPButtons()
    {
        for (int i = 0; i < iapButtons.Length; i++)
        {
            for (int j = 0; j < product.Length; j++)
            {
                if (product[j].id.Equals(iapButtons[i].productId))
                {
                    // Stops at the first product whose id matches. A receipt or unavailability
                    // disables the button.
                    if (m_StoreController.products.WithID(product[j].id).hasReceipt ||
                        !m_StoreController.products.WithID(product[j].id).availableToPurchase)
                    {
                        //button not usable if already bought or isn't prepared for purchase yet
                        iapButtons[i].SetInteractable(false);
                        break;
                    }
                    else
                    {
                        iapButtons[i].SetInteractable(true);
                        break;
                    }
                }
            }
        }
    }

    public bool CanBuyProduct(string productId)
    {
        Product product = m_StoreController.products.WithID(productId);

        // Consumables stay buyable whenever they are available. A non-consumable is buyable only
        // while it has no receipt.
        if (product != null
            && product.availableToPurchase
            && (product.definition.type != ProductType.NonConsumable || !product.hasReceipt))
        {
            return true;
        }

        return false;
    }
    #endregion

    #region IAP

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        foreach (var p in product)
        {
            // buyOnlyOnce products are registered as NonConsumable, so the store keeps their
            // receipt.
            if (!p.buyOnlyOnce)
            {
                builder.AddProduct(p.id, ProductType.Consumable);
            }
            else
            {
                builder.AddProduct(p.id, ProductType.NonConsumable);
            }
        }

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    private void PlayButtonSound()
    {
        if (SoundManager.instance == null)
        {
            Debug.LogError("SoundManager missing");
            return;
        }
        SoundManager.instance.PlaySound(SoundItem.notification_shop_coins);
    }

    public void BuyProduct(IAPButtonManager.BuyType buyType, string productId,
        IAPButtonManager.SpecialIAP specialIAP, bool skipNotification = false, IAPButtonManager btn = null)
    {
        // Stored for the asynchronous store callback. ProcessPurchase and ApplyPurchase read these
        // later.
        pressedButton = btn;

        this.skipNotification = skipNotification;

        this.specialIAP = specialIAP;
        if (buyType == IAPButtonManager.BuyType.Coins)
        {
            // Coin purchases never reach the store and are applied at once.
            ApplyPurchase(productId);
        }
        else if (buyType == IAPButtonManager.BuyType.VideoReward)
        {
            // We need to end Video Reward flow.
            return;
        }
        else
        {
            // ProcessPurchase applies only a purchase whose id equals this one.
            buyingProductId = productId;
            BuyProductID(productId);
        }
    }

    void BuyProductID(string productId)
    {

        // If Purchasing has been initialized ...

        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.

            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                pressedButton.InvokeOnPurchase(false);
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }

        // Otherwise ...
        else
        {
            pressedButton.InvokeOnPurchase(false);
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, buyingProductId, StringComparison.Ordinal))
        {
            ApplyPurchase(args.purchasedProduct.definition.id);
        }
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    void ApplyPurchase(string productId)
    {
        ProductInfo p;

        // Array.Find returns a default ProductInfo for an unknown id, whose id is null, so nothing
        // is applied.
        p = Array.Find(product, info => info.id.Equals(productId));
        if (string.IsNullOrEmpty(p.id))
            return;

        // Coin-priced items: with coinsCost 50 and a balance of 30, the shop opens and nothing is
        // granted. With a balance of 80, 50 coins are deducted before the goods are added.
        if (p.isHeartCost)
        {
            if (EconomyManager.instance.inventory.coinsBalance < p.coinsCost)
            {
                //not enough coins edge case
                if (LevelManager.instance.singleLevel == BgLevelChoseMainHub.instance.mainHubLevel)
                    UIManager.instance.showDialog.Invoke(DialogIDs.ShopDialogAdditive);
                else
                    UIManager.instance.showDialog.Invoke(DialogIDs.ShopDialogGameplay);
                pressedButton.InvokeOnPurchase(false);
                return;
            }
            EconomyManager.instance.inventory.AddCoins(-p.coinsCost);
        }

        // Goods are granted after payment, then the inventory UI refreshes, the button is told of
        // success, and an analytics event named "bought_product_" plus the id is logged.
        switch (p.purpose)
        {
            case ProductPurpose.BUY_COINS:
                EconomyManager.instance.inventory.AddCoins(p.amount);
                break;

            case ProductPurpose.BUNDLE:
                CollectBundle(p.action);
                break;
        }

        if (!skipNotification)
        {
            PlayButtonSound();
        }

        EconomyManager.refreshInventory?.Invoke();

        pressedButton.InvokeOnPurchase(true);

        FirebaseAnalytics.LogEvent("bought_product_" + p.id);
    }

    public bool CanPurchase(string productId)
    {
        // Checks coins only, for any product. An unknown id yields coinsCost 0 and returns true.
        ProductInfo p = Array.Find(product, info => info.id.Equals(productId));

        if (EconomyManager.instance.inventory.coinsBalance < p.coinsCost)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Energy is added to both energy systems with the same amount.
    /// </summary>
    public void CollectBundle(Action action)
    {
        EconomyManager.instance.inventory.AddCoins(action.coinsAmount);
        EconomyManager.instance.inventory.AddHints(action.hintsAmount);
        EconomyManager.instance.inventory.AddSkips(action.skipsAmount);
        EconomyManager.instance.inventory.AddTime(action.timeAmount);
        EnergySystem.Instance.AddEnergyShop(action.energyAmount);
        BG_EnergySystem.Instance.BuyEnergy(action.energyAmount);

        EconomyManager.refreshInventory?.Invoke();
    }
    #endregion

    [System.Serializable]
    public struct ProductInfo
    {
        public bool isHeartCost;

        [Space]
        public string id;
        /// <summary>
        /// ConditionalField only controls inspector visibility: buyOnlyOnce applies to store
        /// products, coinsCost to coin-priced ones.
        /// </summary>
        [ConditionalField(nameof(isHeartCost), false, false)]
        public bool buyOnlyOnce;

        [ConditionalField(nameof(isHeartCost), false)]
        public int coinsCost;

        [Space]
        public ProductPurpose purpose;

        /// <summary>
        /// amount is used only for BUY_COINS and action only for BUNDLE.
        /// </summary>
        [ConditionalField(nameof(purpose), true, ProductPurpose.BUNDLE)]
        public int amount;


        [ConditionalField(nameof(purpose), false, ProductPurpose.BUNDLE)]
        public Action action;
    }

    [System.Serializable]
    public struct Action
    {
        public int coinsAmount;
        public int hintsAmount;
        public int skipsAmount;
        public int energyAmount;
        public int timeAmount;
    }

    public enum ProductPurpose
    {
        BUY_COINS,
        BUNDLE
    }
}
