// Ads, rate-us and more games (the ads SDK is its stand-in in stubs/Ads: ads load at once and play for Host.AdPlaySeconds).
using System;
using System.Collections.Generic;
using Economy.Inventory;
using Economy.Rewards;
using TorbeNex.AdsSystem;
using TorbeNex.AdsSystem.Core;
using TorbeNex.AdsSystem.Editable;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using RewardAd = BgRewardAdsController.RewardAd;

/// <summary>
/// Each test builds its scene between Host.BeginScene and Host.EndScene, then drives clicks and
/// time through Host and checks the results against PlayerPrefs, Host's records and the dialog
/// events caught below.
/// </summary>
public class AdsRateUsTests : GameTest
{
    private BG_AdMob_Manager ads;
    private GameObject coins, hint, time;
    /// <summary>
    /// Every showDialog and closeDialog ID is appended in order, so the asserts compare exact
    /// sequences: a duplicate or late dialog fails them.
    /// </summary>
    private readonly List<DialogIDs> shown = new List<DialogIDs>();
    private readonly List<DialogIDs> closed = new List<DialogIDs>();

    /// <summary>
    /// UIManager and the ping checker are made disabled, so their Start does not run; connectivity
    /// then rests on isConnected, which a test may turn off later.
    /// </summary>
    private static void BuildServices(bool online)
    {
        Host.InternetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        Make<BG_ProfileData>("BG_ProfileData").profileName = "P";
        // Only its dialog requests are this route; its Start (profile and intro) is not.
        Make<UIManager>("UIManager").enabled = false;
        // Each scene gets a fresh inventory asset; saved balances and counters are read back from
        // PlayerPrefs instead.
        Make<Economy.EconomyManager>("EconomyManager").inventory = ScriptableObject.CreateInstance<UserInventory>();
        // Its Start pings a host; the test says whether that got through.
        BgPingChecker ping = Make<BgPingChecker>("PingChecker");
        ping.pingAddress = "127.0.0.1";
        ping.isConnected = true;
        ping.enabled = false;
    }

    /// <summary>
    /// Callers add these only after Host.EndScene, when UIManager.instance can be read.
    /// </summary>
    private void ListenToDialogs()
    {
        UIManager.instance.showDialog.AddListener(shown.Add);
        UIManager.instance.closeDialog.AddListener(closed.Add);
    }

    /// <summary>The ads manager with a rewarded-video unit and FreeHint (1 hint) and FreeTime (2 time) placements, the rewarded-ad
    /// cooldowns, and the shop's free-coins, free-hint and free-time video buttons.</summary>
    private void BuildRewardedAds()
    {
        // The final Host.Step lets the reward controller apply the saved cooldowns, so tests can
        // check button visibility right after this returns.
        Host.BeginScene();
        BuildServices(true);
        ads = Make<BG_AdMob_Manager>("AdsManager");
        BG_AdMob_AdUnitId unit = ScriptableObject.CreateInstance<BG_AdMob_AdUnitId>();
        unit.adType = BG_AdMob_AdUnitId.AdType.RewardedVideo;
        // Both placements share this single unit, so the free-time video can play only once the
        // unit has loaded again after the free-hint one.
        Set(ads, "adUnits", new List<BG_AdMob_AdUnitId> { unit });
        // No FREE_COINS placement is listed, so the free-coins video never finds an ad; the first
        // test relies on that.
        Set(ads, "adPlacements", new List<BG_AdMob_AdPlacement> { Placement(unit, Location.FreeHint, RewardableItem.OneReward.ItemType.Hints, 1), Placement(unit, Location.FreeTime, RewardableItem.OneReward.ItemType.Time, 2) });
        BgRewardAdsController rewards = Make<BgRewardAdsController>("RewardAdsController");
        coins = VideoButton("FreeCoinsButton", play => play.PlayFreeCoinsVideo);
        hint = VideoButton("FreeHintButton", play => play.PlayFreeHintVideo);
        time = VideoButton("FreeTimeButton", play => play.PlayFreeTimeVideo);
        // Each reward type hides and shows only the buttons in its own list.
        rewards.rewardAds = new List<RewardAd>
        {
            new RewardAd { rewardAdType = RewardAd.RewardAdType.FREE_COINS, buttons = new List<GameObject> { coins } },
            new RewardAd { rewardAdType = RewardAd.RewardAdType.FREE_HINT, buttons = new List<GameObject> { hint } },
            new RewardAd { rewardAdType = RewardAd.RewardAdType.FREE_TIME, buttons = new List<GameObject> { time } }
        };
        Host.EndScene();
        ListenToDialogs();
        Host.Step();
    }

    /// <summary>
    /// The BgPlayAd goes on the button's own object, and onClick picks which of its play methods
    /// the click calls.
    /// </summary>
    private static GameObject VideoButton(string name, Func<BgPlayAd, UnityEngine.Events.UnityAction> onClick)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.AddComponent<Button>().onClick.AddListener(onClick(go.AddComponent<BgPlayAd>()));
        return go;
    }

    private static BG_AdMob_AdPlacement Placement(BG_AdMob_AdUnitId unit, Location location, RewardableItem.OneReward.ItemType type, int amount)
    {
        BG_AdMob_AdPlacement placement = ScriptableObject.CreateInstance<BG_AdMob_AdPlacement>();
        // The location name is the placement id, which is why the impression counters are read
        // back under keys such as FreeHint_impressions.
        placement.uniqueId = location.ToString();
        placement.location = location;
        placement.adUnitId = unit;
        RewardableItem item = ScriptableObject.CreateInstance<RewardableItem>();
        item.rewards = new List<RewardableItem.OneReward> { new RewardableItem.OneReward { itemType = type, amount = amount } };
        // The reward wraps a single item with one OneReward, so a placement pays exactly its
        // amount of one item type.
        Set(placement.reward, "rewards", new List<RewardableItem> { item });
        return placement;
    }

    /// <summary>
    /// The activation time is stored as DateTime.ToBinary, as the controller saves it; for example,
    /// hoursAgo 26 puts it over a day back and 1 puts it within the day.
    /// </summary>
    private static BgRewardAdsController.RewardAdsData Saved(RewardAd.RewardAdType type, double hoursAgo)
    {
        return new BgRewardAdsController.RewardAdsData { rewardType = type, adActivatedDateTime = DateTime.Now.AddHours(-hoursAgo).ToBinary() };
    }

    [Fact]
    public void AFreeVideoHidesItsButtonsForADayAndASavedCooldownOverADayAgoUnlocksThem()
    {
        // Coins and time cooled down 26 hours ago and hint 1 hour ago, so coins and time must load
        // unlocked and hint locked.
        PlayerPrefs.SetString("BgRewardsController", JsonUtility.ToJson(new BgRewardAdsController.RewardsAdsDataList
        {
            rewardsData = new List<BgRewardAdsController.RewardAdsData> { Saved(RewardAd.RewardAdType.FREE_COINS, 26), Saved(RewardAd.RewardAdType.FREE_HINT, 1), Saved(RewardAd.RewardAdType.FREE_TIME, 26) }
        }));
        BuildRewardedAds();
        Assert.True(coins.activeSelf);
        Assert.False(hint.activeSelf);
        // Entry 0 is free coins; loading the old cooldown flags it active again in the saved data.
        Assert.True(JsonUtility.FromJson<BgRewardAdsController.RewardsAdsDataList>(PlayerPrefs.GetString("BgRewardsController")).rewardsData[0].isActive);

        // No free-coins placement here: the video does not come, and the no-ad dialog follows half a second later.
        Host.ClickButton(coins);
        // The no-ad dialog is still absent at 0.48 s and present at 0.52 s, which pins its delay
        // to half a second.
        Host.Run(0.48f);
        Assert.Empty(shown);
        Host.Run(0.04f);
        Assert.Equal(new[] { DialogIDs.NoAdDialog }, shown);
        // The button stays visible 1.5 s after the click and is gone by 1.7 s, even though no
        // video played.
        Host.Run(0.98f);
        Assert.True(coins.activeSelf);
        Host.Run(0.2f);
        Assert.False(coins.activeSelf);
        var saved = JsonUtility.FromJson<BgRewardAdsController.RewardsAdsDataList>(PlayerPrefs.GetString("BgRewardsController"));
        // The cooldown is restamped at the click, so it is under a minute old and no longer
        // active.
        Assert.True(DateTime.Now - DateTime.FromBinary(saved.rewardsData[0].adActivatedDateTime) < TimeSpan.FromMinutes(1));
        Assert.False(saved.rewardsData[0].isActive);
    }

    [Fact]
    public void TheFreeHintAndTimeVideosPayTheirPlacementCountTheShowAndHideTheirButtonsForADayAlsoAfterARestart()
    {
        BuildRewardedAds();
        UserInventory inventory = Economy.EconomyManager.instance.inventory;
        int hints = inventory.hintsBalance, times = inventory.timeBalance;
        // The game is paused under the video, so its no-ad fallback does not come.
        Host.ClickButton(hint);
        Host.Run(Host.AdPlaySeconds);
        // When the video ends, the in-memory hint balance has not changed yet; the paid hint shows
        // in the saved inventory after a further 1.7 s.
        Assert.Equal(hints, inventory.hintsBalance);
        Host.Run(1.7f);
        Assert.False(hint.activeSelf);
        Assert.Empty(shown);
        Assert.Equal(hints + 1, JsonUtility.FromJson<SavedCounter>(PlayerPrefs.GetString("PLocalUserInventory")).hintsBalance);
        Assert.Equal(1, PlayerPrefsX.GetLong("FreeHint_impressions"));

        // The unit has loaded its next ad: the free-time video plays as well.
        Host.ClickButton(time);
        // The free-time video pays 2, its placement's amount, and counts its own impression apart
        // from the hint's.
        Host.Run(1.7f + Host.AdPlaySeconds);
        Assert.False(time.activeSelf);
        Assert.Equal(times + 2, JsonUtility.FromJson<SavedCounter>(PlayerPrefs.GetString("PLocalUserInventory")).timeBalance);
        Assert.Equal(1, PlayerPrefsX.GetLong("FreeTime_impressions"));

        // The game starts again an hour later.
        var saved = JsonUtility.FromJson<BgRewardAdsController.RewardsAdsDataList>(PlayerPrefs.GetString("BgRewardsController"));
        // Only the locked records move back an hour, which stands for an hour passing; both stay
        // under a day old, so both buttons stay hidden.
        saved.rewardsData.FindAll(d => !d.isActive).ForEach(d => d.adActivatedDateTime = DateTime.FromBinary(d.adActivatedDateTime).AddHours(-1).ToBinary());
        PlayerPrefs.SetString("BgRewardsController", JsonUtility.ToJson(saved));
        // The rebuilt scene learns the cooldowns only from the PlayerPrefs written above.
        Host.Quit();
        Host.Reset();
        BuildRewardedAds();
        // Free coins never played in this test, so its button stays unlocked.
        Assert.True(coins.activeSelf);
        Assert.False(hint.activeSelf);
        Assert.False(time.activeSelf);
    }

    [Fact]
    public void AManualLimitPlacementIsTriedOnlyOnceItsButtonHasActivatedIt()
    {
        BuildRewardedAds();
        BG_AdMob_AdPlacement placement = ScriptableObject.CreateInstance<BG_AdMob_AdPlacement>();
        placement.location = Location.ShopItemCoins;
        placement.adUnitId = ScriptableObject.CreateInstance<BG_AdMob_AdUnitId>();
        placement.adUnitId.adType = BG_AdMob_AdUnitId.AdType.RewardedVideo;
        placement.limitConditions = new List<BG_AdMob_AdPlacement.AdLimit>
        {
            new BG_AdMob_AdPlacement.AdLimit { limitType = BG_AdMob_AdPlacement.AdLimit.LimitType.MaxNumberManualActivation, numOfImpressions = 1 }
        };
        // This single placement replaces the free-hint and free-time ones.
        Set(ads, "adPlacements", new List<BG_AdMob_AdPlacement> { placement });
        GameObject offerButton = new GameObject("OfferButton", typeof(RectTransform));
        // The offer button is kept inactive until its location and ad type are set, so it sees
        // them once it is enabled.
        offerButton.SetActive(false);
        offerButton.AddComponent<Button>().interactable = false;
        BG_AdMob_ButtonManager offer = offerButton.AddComponent<BG_AdMob_ButtonManager>();
        Set(offer, "location", Location.ShopItemCoins);
        Set(offer, "adType", BG_AdMob_AdUnitId.AdType.RewardedVideo);
        offerButton.SetActive(true);
        // A placement within its limits tries its ad; none has loaded, so the close-ad button is hidden.
        int tries = 0;
        // The handler counts every raise of the static event, whatever its argument, as one try of
        // the placement's ad.
        BG_AdMob_Manager.CloseAdButtonShow tried = show => tries++;
        BG_AdMob_Manager.OnCloseAdButtonShow += tried;
        try
        {
            Host.ClickButton(coins);
            // Before manual activation, the limited placement is never tried.
            Assert.Equal(0, tries);
            // The enabled offer button waits for its placement to be ready.
            Host.Run(0.6f);
            Assert.False(offerButton.GetComponent<Button>().interactable);
            offer.ActivateManualLimit();
            Host.Run(0.6f);
            Assert.True(offerButton.GetComponent<Button>().interactable);
            Host.ClickButton(coins);
            Assert.Equal(1, tries);
        }
        finally
        {
            // The event is static and outlives this test, so the handler must be removed even when
            // an assert fails.
            BG_AdMob_Manager.OnCloseAdButtonShow -= tried;
        }
    }

    [Fact]
    public void GivingUpFromLevelSixCountsTowardsTheInterstitialAndTheDueOneResetsTheCount()
    {
        Host.BeginScene();
        BuildServices(true);
        Camera cam = Make<Camera>("Main Camera");
        // The tag lets this camera be found as the main camera.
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
        // With two levels before an ad, the counter is checked as it reaches that limit.
        inventory.levelsBeforeAd = 2;
        inventory.SaveInventory();
        List<int> counts = new List<int>();
        // Index 5 leaves the counter at 0; each index-6 give-up raises it, 1 then 2; the next
        // index-6 give-up finds the interstitial due and resets it to 0.
        foreach (int levelIndex in new[] { 5, 6, 6, 6 })
        {
            levelManager.singleLevel = ScriptableObject.CreateInstance<SingleLevel>();
            Set(order, "activeLevelIndex", levelIndex);
            // The dialog is shown only around each click, as it would be in play.
            dialog.SetActive(true);
            Host.ClickButton(timeOut.giveUpButton.gameObject);
            dialog.SetActive(false);
            // The counter is read from the saved inventory, not from memory, so each give-up must
            // have saved it.
            counts.Add(JsonUtility.FromJson<SavedCounter>(PlayerPrefs.GetString("PLocalUserInventory")).adsCountdown);
        }
        Assert.Equal(new[] { 0, 1, 2, 0 }, counts);
    }

    /// <summary>
    /// Only these inventory fields are read back; the -1 defaults keep a field missing from the
    /// JSON apart from a real zero.
    /// </summary>
    [Serializable]
    private class SavedCounter
    {
        public int adsCountdown = -1;
        public int hintsBalance = -1;
        public int timeBalance = -1;
    }

    [Fact]
    public void WithoutAConnectionTheFreeHintVideoOpensTheNoAdDialogAtOnceAndKeepsItsButton()
    {
        BuildRewardedAds();
        // With the ping flag off, the click opens the no-ad dialog in the same call, without the
        // half-second wait seen when online.
        BgPingChecker.instance.isConnected = false;
        Host.ClickButton(hint);
        Assert.Equal(new[] { DialogIDs.NoAdDialog }, shown);
        Host.Run(1.7f);
        // Unlike a played or missing video, an offline click keeps the button and starts no
        // cooldown.
        Assert.True(hint.activeSelf);
    }

    [Fact]
    public void AnAdThatFailsToShowOpensTheNoAdDialog()
    {
        BuildRewardedAds();
        // UIManager's own handler is this route: it is enabled (its Start finds the intro shown and no day) and its queue
        // opens the dialog.
        PlayerPrefs.SetString("PintroShown", "introShown");
        Make<BgDayController>("BgDayController");
        Make<Camera>("Main Camera").tag = "MainCamera";
        Make<InputManager>("InputManager");
        Make<ZoomZoneController>("ZoomZoneController").enabled = false;
        UIManager.instance.enabled = true;
        // Every ad now fails to show; the dialog comes one frame later through UIManager's queue,
        // not in the click's own call.
        Host.AdsFailToShow = true;
        Host.ClickButton(hint);
        Assert.Empty(shown);
        Host.Step();
        Assert.Equal(new[] { DialogIDs.NoAdDialog }, shown);
    }

    [Fact]
    public void TheRateUsButtonOpensTheDialogAfterTwoSecondsUntilRatedWhereRateOpensTheStorePageAndTheRefillAnimationPlaysOnce()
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
        // The chain is wired by hand: the button calls OnClickDelay, whose events later call
        // ShowRateUsWindow.
        button.onClick.AddListener(rate.OnClickDelay);
        rate.OnClickEvents.AddListener(starter.ShowRateUsWindow);
        ListenToDialogs();

        Host.ClickButton(go);
        // Nothing is shown at 1.9 s and the dialog is shown at 2.1 s, which pins the delay to two
        // seconds.
        Host.Run(1.9f);
        Assert.Empty(shown);
        Host.Run(0.2f);
        Assert.Equal(new[] { DialogIDs.RateUsDialog }, shown);

        // The dialog's Rate button rates the game and opens its store page (this PC build's Steam page).
        GameDetails.GameDetails details = ScriptableObject.CreateInstance<GameDetails.GameDetails>();
        details.steamStoreLink = "https://store.example.com/app/1";
        Button rateButton = Make<Button>("Rate");
        // OnRateUsClick records the rating before RateTheGame opens the store page.
        rateButton.onClick.AddListener(starter.OnRateUsClick);
        rateButton.onClick.AddListener(details.RateTheGame);
        Host.ClickButton(rateButton.gameObject);
        Assert.Equal(new[] { details.steamStoreLink }, Host.OpenedUrls);
        // Once the game is rated, the button opens no dialog even after the full delay.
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
        // Both buttons share one click handler; the card itself chooses which of the two is shown.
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
        // A game that has never been visited offers only the reward button.
        Assert.False(card.linkButton.activeSelf);

        // The reward click opens the game's page and swaps the card to its link button at once;
        // the reward waits for the app to regain focus.
        Host.ClickButton(card.rewardButton);
        Assert.Equal(new[] { card.url }, Host.OpenedUrls);
        Assert.True(card.linkButton.activeSelf && !card.rewardButton.activeSelf);
        // Regaining focus closes the more-games dialog and opens the reward animation dialog.
        Host.SendApplicationFocus(true);
        Assert.Equal(new[] { DialogIDs.DailyRewardAnimationDialog }, shown);
        Assert.Equal(new[] { DialogIDs.MoreGamesDialog }, closed);

        // The reward dialog pays it and clears the flag; the game's card offers only the link from then on.
        BgMoreGamesReward.Instance.isMoreGamesReward = false;
        // A new card for the same game name remembers the earlier visit and offers only the link.
        BgMoreGamesUI again = MoreGamesCard(helper);
        Assert.True(again.linkButton.activeSelf && !again.rewardButton.activeSelf);
        Host.ClickButton(again.linkButton);
        Host.SendApplicationFocus(true);
        Assert.Equal(2, Host.OpenedUrls.Count);
        // The second visit opens the page again but brings no second reward dialog.
        Assert.Single(shown);
    }
}
