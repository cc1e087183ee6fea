// Economy, shop, IAP and energy.
using System.Reflection;
using Economy;
using Economy.Inventory;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>
/// Tests of coin packs, coin-priced bundles, energy, free refills, the special offer and the shop
/// dialogs; each test builds its own scene, and these fields keep what the current builder made so
/// the test body can click it and read it back.
/// </summary>
public class ShopTests : GameTest
{
    private UserInventory inventory;
    private IAPManager iap;
    private GameObject packButton;
    /// <summary>
    /// Stays null until the button manager raises OnPurchase, so a null after a click shows the
    /// event never fired, which differs from a false (refused) result.
    /// </summary>
    private bool? purchased;

    /// <summary>A shop selling two coin packs, with a button for the first, in a scene with a profile and an economy.</summary>
    private void BuildShop()
    {
        // The store controller is static and outlives a scene; a store left by an earlier test would keep it.
        typeof(IAPManager).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Host.BeginScene();
        // The saved keys the tests read back, such as PLocalUserInventory, all start with this
        // profile name.
        Make<BG_ProfileData>("BG_ProfileData").profileName = "P";
        // A fresh inventory for every build, so the first click's balance checks compare against
        // the 0 coins created here.
        inventory = ScriptableObject.CreateInstance<UserInventory>();
        Make<EconomyManager>("EconomyManager").inventory = inventory;
        iap = Make<IAPManager>("IAPManager");
        // Two BUY_COINS products; only coins_100 is bound to the button, and coins_500 exists so
        // the second test can report a purchase the button never asked for.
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
        // Records the result the button manager reports; any true or false here shows that
        // OnPurchase fired.
        manager.OnPurchase += ok => purchased = ok;
        Host.Step();
    }

    [Fact]
    public void ACoinPackIsGrantedOnlyWhenTheStorePays()
    {
        BuildShop();

        // With StorePays still false, the store refuses: a message starting with OnPurchaseFailed
        // is logged, no coins arrive and purchased stays null, so a store failure raises no
        // OnPurchase at all.
        Host.ClickButton(packButton);
        Assert.Contains(Host.LogMessages, m => m.message.StartsWith("OnPurchaseFailed"));
        Assert.Equal(0, inventory.coinsBalance);
        Assert.Null(purchased);

        // Once the store pays, the same click credits the pack's 100 coins and the inventory is
        // saved as JSON under PLocalUserInventory.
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

        // Reads the static store controller by reflection to reach the coins_500 product it holds.
        IStoreController store = (IStoreController)typeof(IAPManager).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        // Reports a coins_500 purchase straight to ProcessPurchase; the balance stays at the 100
        // from the real click, so a product other than the one bought is not credited.
        iap.ProcessPurchase(new PurchaseEventArgs(store.products.WithID("coins_500")));
        Assert.Equal(100, inventory.coinsBalance);
    }

    /// <summary>
    /// A coin-priced bundle (150 coins for hints, skips, time and energy) on a Coins button, in a level (not the hub),
    /// with the energy holder and the dialog queue a purchase reaches.
    /// </summary>
    private IAPButtonManager BuildCoinShop(int coins)
    {
        // Same reset of the static store controller as in BuildShop.
        typeof(IAPManager).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Host.BeginScene();
        Make<BG_ProfileData>("BG_ProfileData").profileName = "P";
        inventory = ScriptableObject.CreateInstance<UserInventory>();
        inventory.coinsBalance = coins;
        // The energy saved in the inventory; a bought bundle's energy is added to this 3.
        inventory.currentEnergy = 3;
        Make<EconomyManager>("EconomyManager").inventory = inventory;
        // Two energy holders with the same bar (5 points, one per 60 s); the bundle test reads
        // both, and they end at different counts.
        EnergySystem energy = Make<EnergySystem>("EnergySystem");
        energy.maxEnergyNew = 5;
        energy.regenerateRateNew = 60;
        DorbeRia.BG_EnergySystem bgEnergy = Make<DorbeRia.BG_EnergySystem>("BG_EnergySystem");
        bgEnergy.maxEnergy = 5;
        bgEnergy.regenerateRate = 60;
        Make<UIManager>("UIManager").enabled = false;
        Make<LevelManager>("LevelManager").singleLevel = ScriptableObject.CreateInstance<SingleLevel>();
        Make<BgLevelChoseMainHub>("BgLevelChoseMainHub");
        iap = Make<IAPManager>("IAPManager");
        iap.regularShopProduct = new[]
        {
            new IAPManager.ProductInfo
            {
                // Priced at 150 coins; its action adds 2 hints, 1 skip, 3 time and 4 energy.
                id = "bundle", isHeartCost = true, coinsCost = 150, purpose = IAPManager.ProductPurpose.BUNDLE,
                action = new IAPManager.Action { hintsAmount = 2, skipsAmount = 1, timeAmount = 3, energyAmount = 4 }
            }
        };
        packButton = new GameObject("Bundle", typeof(RectTransform));
        packButton.AddComponent<Button>();
        IAPButtonManager manager = packButton.AddComponent<IAPButtonManager>();
        // Coins buy type: the price comes out of the inventory's coins, not from the store.
        manager.buyType = IAPButtonManager.BuyType.Coins;
        manager.productId = "bundle";
        manager.skipNotification = true;
        Host.EndScene();
        manager.OnPurchase += ok => purchased = ok;
        // The second frame reads the saved energy.
        Host.RunFrames(2);
        return manager;
    }

    [Fact]
    public void ACoinBundleTakesItsPriceAndGivesItsItemsOrOpensTheShopWhenCoinsAreShort()
    {
        // With 100 coins against a price of 150, the purchase is refused.
        BuildCoinShop(100);
        System.Collections.Generic.List<DialogIDs> shown = new System.Collections.Generic.List<DialogIDs>();
        UIManager.instance.showDialog.AddListener(shown.Add);

        Host.ClickButton(packButton);
        // Refused: purchased is false, only the gameplay coin shop is requested, and neither the
        // coins (100) nor the hints (3) change.
        Assert.False(purchased);
        Assert.Equal(new[] { DialogIDs.ShopDialogGameplay }, shown);
        Assert.Equal(100, inventory.coinsBalance);
        Assert.Equal(3, inventory.hintsBalance);

        // 100 + 100 = 200, so the second click can pay 150 and leaves 50.
        inventory.AddCoins(100);
        Host.ClickButton(packButton);
        Assert.True(purchased);
        Assert.Equal(50, inventory.coinsBalance);
        // Hints go from 3 to 5 (+2); skips and time end at 2 and 6 after their +1 and +3.
        Assert.Equal(new[] { 5, 2, 6 }, new[] { inventory.hintsBalance, inventory.skipsBalance, inventory.timeBalance });
        // This holder ends 4 over its bar of 5, at 9, and saves that count under
        // CurrentEnergyAmmount.
        Assert.Equal(9, EnergySystem.Instance.currentEnergyNew);
        Assert.Equal(9, PlayerPrefs.GetInt("CurrentEnergyAmmount"));
        // Bought energy may pass the bar (5).
        Assert.Equal(7, DorbeRia.BG_EnergySystem.Instance.currentEnergy);
        Assert.Contains("\"coinsBalance\":50", PlayerPrefs.GetString("PLocalUserInventory"));
        // The inventory's saved energy is 3 + 4 = 7, next to the 50 coins left.
        Assert.Contains("\"currentEnergy\":7", PlayerPrefs.GetString("PLocalUserInventory"));
    }

    [Fact]
    public void ATimeBundleButtonPlaysItsBuyAnimationOnlyWhenThePlayerCanAffordIt()
    {
        BuildCoinShop(100);
        // The time shop's button: its Inspector click runs before the purchase that its button manager adds at Start.
        GameObject go = new GameObject("TimeBundle", typeof(RectTransform));
        BG_ShopTimeDialog shop = go.AddComponent<BG_ShopTimeDialog>();
        // The click feedback particles and the animator whose Buy state marks a successful
        // purchase.
        shop.buttonClick = Make<ParticleSystem>("Click", go.transform);
        shop.buyAnimation = go.AddComponent<Animator>();
        go.AddComponent<Button>().onClick.AddListener(() => shop.ClickButton("Buy"));
        IAPButtonManager manager = go.AddComponent<IAPButtonManager>();
        manager.buyType = IAPButtonManager.BuyType.Coins;
        manager.productId = "bundle";
        manager.skipNotification = true;
        // One step runs Start, after which the purchase follows the Inspector click on the button.
        Host.Step();
        // True once the animator's base layer is in a state named Buy.
        bool Bought() => shop.buyAnimation.GetCurrentAnimatorStateInfo(0).IsName("Buy");

        // With 100 coins the bundle is unaffordable, so 0.4 s later neither the click particles
        // nor the Buy state have started.
        Host.ClickButton(go);
        Host.Run(0.4f);
        Assert.False(shop.buttonClick.isPlaying || Bought());

        // With 200 coins the particles play at once, while the Buy state comes later: not by 0.2 s
        // after the click, but by 0.4 s.
        inventory.AddCoins(100);
        Host.ClickButton(go);
        Assert.True(shop.buttonClick.isPlaying);
        Host.Run(0.2f);
        Assert.False(Bought());
        Host.Run(0.2f);
        Assert.True(Bought());
    }

    /// <summary>The energy bar (5 points, one a minute) starting with 1 point saved secondsAway ago.</summary>
    private static EnergySystem StartEnergy(int secondsAway)
    {
        // Saves 1 point and, under sysString, the time secondsAway seconds before now as
        // DateTime.ToBinary text, which the energy system reads when it starts.
        PlayerPrefs.SetInt("CurrentEnergyAmmount", 1);
        PlayerPrefs.SetString("sysString", System.DateTime.Now.AddSeconds(-secondsAway).ToBinary().ToString());
        Host.BeginScene();
        EnergySystem energy = Make<EnergySystem>("EnergySystem");
        energy.maxEnergyNew = 5;
        energy.regenerateRateNew = 60;
        Host.EndScene();
        Host.Step();
        return energy;
    }

    [Fact]
    public void EnergyEarnedWhileAwayIsCreditedAtStartAndTheKeysAddAndDrainItWithinTheBar()
    {
        EnergySystem energy = StartEnergy(130);

        // 130 s away at one point a minute: two points.
        Assert.Equal(3, energy.currentEnergyNew);
        // 5 − 3 = 2 points are missing, at 60 s each, giving 120; the 10 s left over from the 130
        // do not count toward the next point.
        Assert.Equal(120f, energy.SecondsTillFull());

        // Pressing and releasing F over two frames drains the saved count to 0.
        Host.KeyDown(KeyCode.F);
        Host.Step();
        Host.KeyUp(KeyCode.F);
        Host.Step();
        Assert.Equal(0, PlayerPrefs.GetInt("CurrentEnergyAmmount"));

        // E fills the bar to its maximum of 5, not beyond it, and saves that count.
        Host.KeyDown(KeyCode.E);
        Host.Step();
        Assert.Equal(5, energy.currentEnergyNew);
        Assert.Equal(5, PlayerPrefs.GetInt("CurrentEnergyAmmount"));
    }

    [Fact]
    public void EnergyThatFillsTheBarWhileAwayIsSavedAtStart()
    {
        // 600 s is 10 points, far more than the 4 missing, so the count is capped at 5 and saved
        // right away.
        EnergySystem energy = StartEnergy(600);

        Assert.Equal(5, energy.currentEnergyNew);
        Assert.Equal(5, PlayerPrefs.GetInt("CurrentEnergyAmmount"));
    }

    [Fact]
    public void AnActivatedFreeRefillShowsInTheEnergyShopUntilItIsUsed()
    {
        Host.BeginScene();
        BgRefillController refill = Make<BgRefillController>("BgRefillController");
        DorbeRia.BG_EnergySystem energy = Make<DorbeRia.BG_EnergySystem>("BG_EnergySystem");
        energy.currentEnergy = 2;
        energy.maxEnergy = 5;
        GameObject dialog = new GameObject("ShopEnergyDialog", typeof(RectTransform));
        // Built inactive so that it is first shown after ActivateFreeRefill below.
        dialog.SetActive(false);
        BG_ShopEnergyDialog shop = dialog.AddComponent<BG_ShopEnergyDialog>();
        shop.energyText = new GameObject("EnergyText", typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>();
        shop.refillButton = new GameObject("Free", typeof(RectTransform));
        shop.refillButton.transform.SetParent(dialog.transform, false);
        shop.rateUsButton = new GameObject("RateUs", typeof(RectTransform));
        shop.rateUsButton.transform.SetParent(dialog.transform, false);
        BgEnergyShopController buttons = dialog.AddComponent<BgEnergyShopController>();
        buttons.buttonFree = shop.refillButton;
        buttons.buttonRateUs = shop.rateUsButton;
        Button free = shop.refillButton.AddComponent<Button>();
        // The click records the refill as used, then lets the buttons react.
        free.onClick.AddListener(refill.FreeRefillUsed);
        free.onClick.AddListener(buttons.OnRefillUse);
        Host.EndScene();

        refill.ActivateFreeRefill();
        dialog.SetActive(true);
        // The energy text reads current/maximum, here 2/5, and the free button shows instead of
        // the rate-us button.
        Assert.Equal("2/5", shop.energyText.text);
        Assert.True(shop.refillButton.activeSelf);
        Assert.False(shop.rateUsButton.activeSelf);

        // The free button hides between 0.9 and 1.1 s after the click, and freeEnergyRefill is
        // saved as 1.
        Host.ClickButton(shop.refillButton);
        Host.Run(0.9f);
        Assert.True(shop.refillButton.activeSelf);
        Host.Run(0.2f);
        Assert.False(shop.refillButton.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("freeEnergyRefill"));

        // Reopening the dialog keeps the button hidden, so a used refill stays used across
        // openings.
        dialog.SetActive(false);
        dialog.SetActive(true);
        Assert.False(shop.refillButton.activeSelf);
    }

    [Fact]
    public void TheSpecialOfferOpensOnceAndBuyingItHandsItsItemToTheRewardDialogAndNeverReopens()
    {
        Host.BeginScene();
        // Disabled, but their objects remain; the UI manager's showDialog and closeDialog events
        // serve as recorders below.
        Make<UIManager>("UIManager").enabled = false;
        Make<BG_EventController>("BG_EventController").enabled = false;
        BG_SpecialOfferController offer = Make<BG_SpecialOfferController>("BG_SpecialOfferController");
        BG_SpecialOfferHelper helper = Make<BG_SpecialOfferHelper>("SpecialOfferDialog");
        helper.specialOfferItem = ScriptableObject.CreateInstance<SELDELOR.ShopSystem.Core.BG_IAP_ProductObject>();
        Host.EndScene();
        System.Collections.Generic.List<DialogIDs> shown = new System.Collections.Generic.List<DialogIDs>();
        System.Collections.Generic.List<DialogIDs> closed = new System.Collections.Generic.List<DialogIDs>();
        UIManager.instance.showDialog.AddListener(shown.Add);
        UIManager.instance.closeDialog.AddListener(closed.Add);

        // The first check makes the offer available and saves both SpecialOfferAvailable and
        // SpecialOffer as 1.
        offer.CheckCondition();
        Assert.Equal(1, PlayerPrefs.GetInt("SpecialOfferAvailable"));
        Assert.Equal(1, PlayerPrefs.GetInt("SpecialOffer"));

        // The dialog's buy button: the purchase, then the one-time flag.
        helper.SpecialOfferPurchase();
        offer.SpecialOfferPurchased();
        // Buying closes the offer dialog, shows the daily reward animation dialog, hands the
        // helper's item to the offer controller and resets SpecialOffer to 0.
        Assert.Equal(new[] { DialogIDs.SpecialOfferDialog }, closed);
        Assert.Equal(new[] { DialogIDs.DailyRewardAnimationDialog }, shown);
        Assert.True(offer.isSpecialOfferPurchase);
        Assert.Same(helper.specialOfferItem, offer.specialOfferItem);
        Assert.Equal(0, PlayerPrefs.GetInt("SpecialOffer"));

        // With SpecialOfferOneTimePurchase saved as 1, a later check no longer raises the offer.
        offer.CheckCondition();
        Assert.False(offer.specialOffer);
        Assert.Equal(1, PlayerPrefs.GetInt("SpecialOfferOneTimePurchase"));
    }

    [Fact]
    public void TheShopOpensFromGameplayAndClosingItReturnsToTheGameplayMenu()
    {
        Host.BeginScene();
        Make<InputManager>("InputManager").staticCamera = Make<Camera>("Main Camera");
        Make<UIManager>("UIManager").enabled = false;
        GameObject shopButton = new GameObject("ShopButton", typeof(RectTransform));
        shopButton.AddComponent<Button>();
        ButtonAction action = shopButton.AddComponent<ButtonAction>();
        // This button closes GamePlayMenu and opens MainShopDialog, in that order, and marks the
        // shop as opened from gameplay.
        action.opensShop = true;
        action.shopOpenedFrom = ButtonAction.ShopOpenedFrom.GamePlay;
        action.closeDialogs.Add(DialogIDs.GamePlayMenu);
        action.openDialogs.Add(DialogIDs.MainShopDialog);
        GameObject shop = new GameObject("MainShopDialog", typeof(RectTransform));
        shop.SetActive(false);
        ShopDialog dialog = shop.AddComponent<ShopDialog>();
        GameObject close = new GameObject("Close", typeof(RectTransform));
        close.transform.SetParent(shop.transform, false);
        close.AddComponent<Button>().onClick.AddListener(dialog.CloseShop);
        Host.EndScene();
        System.Collections.Generic.List<string> dialogs = new System.Collections.Generic.List<string>();
        UIManager.instance.showDialog.AddListener(d => dialogs.Add("show " + d));
        UIManager.instance.closeDialog.AddListener(d => dialogs.Add("close " + d));
        // Set to 1 so the test can show that opening the shop resets it.
        PlayerPrefs.SetInt("spinWheel", 1);
        Host.Step();

        Host.ClickButton(shopButton);
        Assert.Equal(new[] { "close GamePlayMenu", "show MainShopDialog" }, dialogs);
        // The dialog queue shows it.
        shop.SetActive(true);
        Host.Step();
        // The shop's activation has saved spinWheel as 0.
        Assert.Equal(0, PlayerPrefs.GetInt("spinWheel"));

        dialogs.Clear();
        Host.ClickButton(close);
        // Closing the shop closes it and the three sub-shops, then shows GamePlayMenu again, since
        // the shop was opened from gameplay.
        Assert.Equal(new[] { "close MainShopDialog", "close SkipsShopDialog", "close HintsShopDialog", "close CoinsShopDialog", "show GamePlayMenu" }, dialogs);
    }
}
