// Group 17: ads, rate-us and more games (the ads SDK calls are empty: only the game's own side is tested).
using System;
using System.Collections.Generic;
using Economy.Inventory;
using TorbeNex.AdsSystem;
using TorbeNex.AdsSystem.Core;
using TorbeNex.AdsSystem.Editable;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using RewardAd = BgRewardAdsController.RewardAd;

public class AdsRateUsTests : GameTest
{
    private BG_AdMob_Manager ads;
    private GameObject coins, hint;
    private readonly List<DialogIDs> shown = new List<DialogIDs>();
    private readonly List<DialogIDs> closed = new List<DialogIDs>();

    private static void BuildServices(bool online)
    {
        Host.InternetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        Make<BG_ProfileData>("BG_ProfileData").profileName = "P";
        // Only its dialog requests are this route; its Start (profile and intro) is not.
        Make<UIManager>("UIManager").enabled = false;
        Make<Economy.EconomyManager>("EconomyManager").inventory = ScriptableObject.CreateInstance<UserInventory>();
        // Its Start pings a host; the test says whether that got through.
        BgPingChecker ping = Make<BgPingChecker>("PingChecker");
        ping.pingAddress = "127.0.0.1";
        ping.isConnected = true;
        ping.enabled = false;
    }

    private void ListenToDialogs()
    {
        UIManager.instance.showDialog.AddListener(shown.Add);
        UIManager.instance.closeDialog.AddListener(closed.Add);
    }

    /// <summary>The ads manager, the rewarded-ad cooldowns, and the shop's free-coins video button (free hint beside it).</summary>
    private void BuildRewardedAds(bool online)
    {
        Host.BeginScene();
        BuildServices(online);
        ads = Make<BG_AdMob_Manager>("AdsManager");
        BgRewardAdsController rewards = Make<BgRewardAdsController>("RewardAdsController");
        coins = new GameObject("FreeCoinsButton", typeof(RectTransform));
        Button button = coins.AddComponent<Button>();
        BgPlayAd play = coins.AddComponent<BgPlayAd>();
        hint = new GameObject("FreeHintButton");
        rewards.rewardAds = new List<RewardAd>
        {
            new RewardAd { rewardAdType = RewardAd.RewardAdType.FREE_COINS, buttons = new List<GameObject> { coins } },
            new RewardAd { rewardAdType = RewardAd.RewardAdType.FREE_HINT, buttons = new List<GameObject> { hint } }
        };
        Host.EndScene();
        button.onClick.AddListener(play.PlayFreeCoinsVideo);
        ListenToDialogs();
        Host.Step();
    }

    private static BgRewardAdsController.RewardAdsData Saved(RewardAd.RewardAdType type, double hoursAgo)
    {
        return new BgRewardAdsController.RewardAdsData { rewardType = type, adActivatedDateTime = DateTime.Now.AddHours(-hoursAgo).ToBinary() };
    }

    [Fact]
    public void AFreeVideoHidesItsButtonsForADayAndASavedCooldownOverADayAgoUnlocksThem()
    {
        BuildRewardedAds(true);
        coins.SetActive(false);
        PlayerPrefs.SetString("BgRewardsController", JsonUtility.ToJson(new BgRewardAdsController.RewardsAdsDataList
        {
            rewardsData = new List<BgRewardAdsController.RewardAdsData> { Saved(RewardAd.RewardAdType.FREE_COINS, 26), Saved(RewardAd.RewardAdType.FREE_HINT, 1) }
        }));
        // Inspector-wired where the shop opens; nothing in code calls it.
        BgRewardAdsController.Instance.LoadAdsData();
        Assert.True(coins.activeSelf);
        Assert.False(hint.activeSelf);

        Host.ClickButton(coins);
        Host.Run(1.5f);
        Assert.True(coins.activeSelf);
        Host.Run(0.2f);
        Assert.False(coins.activeSelf);
        Assert.Empty(shown);
        var saved = JsonUtility.FromJson<BgRewardAdsController.RewardsAdsDataList>(PlayerPrefs.GetString("BgRewardsController"));
        Assert.True(DateTime.Now - DateTime.FromBinary(saved.rewardsData[0].adActivatedDateTime) < TimeSpan.FromMinutes(1));
        Assert.False(saved.rewardsData[0].isActive);
    }

    [Fact]
    public void AManualLimitPlacementIsTriedOnlyOnceItsButtonHasActivatedIt()
    {
        BuildRewardedAds(true);
        BG_AdMob_AdPlacement placement = ScriptableObject.CreateInstance<BG_AdMob_AdPlacement>();
        placement.location = Location.ShopItemCoins;
        placement.adUnitId = ScriptableObject.CreateInstance<BG_AdMob_AdUnitId>();
        placement.adUnitId.adType = BG_AdMob_AdUnitId.AdType.RewardedVideo;
        placement.limitConditions = new List<BG_AdMob_AdPlacement.AdLimit>
        {
            new BG_AdMob_AdPlacement.AdLimit { limitType = BG_AdMob_AdPlacement.AdLimit.LimitType.MaxNumberManualActivation, numOfImpressions = 1 }
        };
        Set(ads, "adPlacements", new List<BG_AdMob_AdPlacement> { placement });
        BG_AdMob_ButtonManager offer = new GameObject("OfferButton", typeof(RectTransform)).AddComponent<BG_AdMob_ButtonManager>();
        Set(offer, "location", Location.ShopItemCoins);
        Set(offer, "adType", BG_AdMob_AdUnitId.AdType.RewardedVideo);
        // A placement within its limits tries its ad; none has loaded, so the close-ad button is hidden.
        int tries = 0;
        BG_AdMob_Manager.CloseAdButtonShow tried = show => tries++;
        BG_AdMob_Manager.OnCloseAdButtonShow += tried;
        try
        {
            Host.ClickButton(coins);
            Assert.Equal(0, tries);
            offer.ActivateManualLimit();
            Host.ClickButton(coins);
            Assert.Equal(1, tries);
        }
        finally
        {
            BG_AdMob_Manager.OnCloseAdButtonShow -= tried;
        }
    }

    [Fact]
    public void GivingUpFromLevelSixCountsTowardsTheInterstitialAndTheDueOneResetsTheCount()
    {
        Host.BeginScene();
        BuildServices(true);
        Camera cam = Make<Camera>("Main Camera");
        cam.gameObject.tag = "MainCamera";
        Make<InputManager>("InputManager");
        Make<ZoomZoneController>("ZoomZoneController").enabled = false;
        Make<BG_AdMob_Manager>("AdsManager");
        Make<CameraMoveController>("CameraMoveController").mainCam = cam;
        LevelManager levelManager = Make<LevelManager>("LevelManager");
        // Its Start builds the level list; the give-up only reloads the hub from it (that load is not this route
        // and stops, logged, at the first level part missing here).
        LevelOrder order = Make<LevelOrder>("LevelOrder");
        order.enabled = false;
        order.levelManager = levelManager;
        order.finalLevels = new List<SingleLevel> { ScriptableObject.CreateInstance<SingleLevel>() };
        GameObject dialog = new GameObject("TimeOutDialog", typeof(RectTransform));
        dialog.SetActive(false);
        BGTimeOutDialog timeOut = dialog.AddComponent<BGTimeOutDialog>();
        timeOut.giveUpButton = new GameObject("GiveUp", typeof(RectTransform)).AddComponent<Button>();
        timeOut.giveUpButton.transform.SetParent(dialog.transform);
        Host.EndScene();
        Host.Step();
        UserInventory inventory = Economy.EconomyManager.instance.inventory;
        inventory.levelsBeforeAd = 2;
        inventory.SaveInventory();
        List<int> counts = new List<int>();
        foreach (int levelIndex in new[] { 5, 6, 6, 6 })
        {
            levelManager.singleLevel = ScriptableObject.CreateInstance<SingleLevel>();
            Set(order, "activeLevelIndex", levelIndex);
            dialog.SetActive(true);
            Host.ClickButton(timeOut.giveUpButton.gameObject);
            dialog.SetActive(false);
            counts.Add(JsonUtility.FromJson<SavedCounter>(PlayerPrefs.GetString("PLocalUserInventory")).adsCountdown);
        }
        Assert.Equal(new[] { 0, 1, 2, 0 }, counts);
    }

    [Serializable]
    private class SavedCounter
    {
        public int adsCountdown = -1;
    }

    [Fact]
    public void WithoutAConnectionARewardedVideoOpensTheNoAdDialogAtOnce()
    {
        BuildRewardedAds(false);
        Host.ClickButton(coins);
        Assert.Equal(new[] { DialogIDs.NoAdDialog }, shown);
    }

    [Fact]
    public void TheRateUsButtonOpensTheDialogAfterTwoSecondsUntilRatedAndTheRefillAnimationPlaysOnce()
    {
        Host.BeginScene();
        BuildServices(true);
        BGRateUsStarter starter = Make<BGRateUsStarter>("RateUsStarter");
        GameObject go = new GameObject("RateUsButton", typeof(RectTransform));
        Button button = go.AddComponent<Button>();
        BgRateUsButton rate = go.AddComponent<BgRateUsButton>();
        rate.rateUsAnimator = go.AddComponent<Animator>();
        GameObject energy = new GameObject("EnergyBar");
        energy.SetActive(false);
        BgRateUsAnimationTrigger refill = energy.AddComponent<BgRateUsAnimationTrigger>();
        refill.animator = energy.AddComponent<Animator>();
        Host.EndScene();
        button.onClick.AddListener(rate.OnClickDelay);
        rate.OnClickEvents.AddListener(starter.ShowRateUsWindow);
        ListenToDialogs();

        Host.ClickButton(go);
        Host.Run(1.9f);
        Assert.Empty(shown);
        Host.Run(0.2f);
        Assert.Equal(new[] { DialogIDs.RateUsDialog }, shown);

        PlayerPrefsX.SetBool("Rated", true);
        Host.ClickButton(go);
        Host.Run(2.1f);
        Assert.Single(shown);

        // Unlocking the rate-us refill: the energy bar plays it on its next showing only.
        refill.SetAnimationToPlay();
        energy.SetActive(true);
        energy.SetActive(false);
        energy.SetActive(true);
        Assert.Equal(new[] { "energy_refill" }, Host.AnimatorTriggers(refill.animator));
    }

    /// <summary>A more-games card (inactive until its fields are set, as a prefab's are) with its reward and link buttons.</summary>
    private static BgMoreGamesUI MoreGamesCard(BG_SpecialOfferHelper helper)
    {
        GameObject go = new GameObject("MoreGamesCard", typeof(RectTransform));
        go.SetActive(false);
        BgMoreGamesUI card = go.AddComponent<BgMoreGamesUI>();
        card.url = "https://example.com/other-game";
        card.gameName = "OtherGame";
        card.helper = helper;
        card.rewardButton = new GameObject("RewardButton", typeof(RectTransform));
        card.linkButton = new GameObject("LinkButton", typeof(RectTransform));
        foreach (GameObject b in new[] { card.rewardButton, card.linkButton })
        {
            b.transform.SetParent(go.transform);
            b.AddComponent<Button>().onClick.AddListener(card.MoreGamesButtonClick);
        }
        go.SetActive(true);
        return card;
    }

    [Fact]
    public void TheFirstMoreGamesVisitIsRewardedOnReturnAndOnlyOncePerGame()
    {
        Host.BeginScene();
        BuildServices(true);
        Make<BgMoreGamesReward>("MoreGamesReward");
        BG_SpecialOfferHelper helper = Make<BG_SpecialOfferHelper>("OfferHelper");
        Host.EndScene();
        ListenToDialogs();
        BgMoreGamesUI card = MoreGamesCard(helper);
        Assert.False(card.linkButton.activeSelf);

        Host.ClickButton(card.rewardButton);
        Assert.Equal(new[] { card.url }, Host.OpenedUrls);
        Assert.True(card.linkButton.activeSelf && !card.rewardButton.activeSelf);
        Host.SendApplicationFocus(true);
        Assert.Equal(new[] { DialogIDs.DailyRewardAnimationDialog }, shown);
        Assert.Equal(new[] { DialogIDs.MoreGamesDialog }, closed);

        // The reward dialog pays it and clears the flag; the game's card offers only the link from then on.
        BgMoreGamesReward.Instance.isMoreGamesReward = false;
        BgMoreGamesUI again = MoreGamesCard(helper);
        Assert.True(again.linkButton.activeSelf && !again.rewardButton.activeSelf);
        Host.ClickButton(again.linkButton);
        Host.SendApplicationFocus(true);
        Assert.Equal(2, Host.OpenedUrls.Count);
        Assert.Single(shown);
    }
}
