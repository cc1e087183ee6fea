// Level selection and level lifecycle (finish, restart, leave, skip).
using System.Collections.Generic;
using Economy;
using Economy.Inventory;
using Interfaces.Interactable;
using SELDELOR.AddressableSystem;
using TorbeNex.AdsSystem;
using TorbeNex.AdsSystem.Core;
using TorbeNex.AdsSystem.Editable;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>
/// Each test builds its own scene through the Host and Make helpers of GameTest. The fields below
/// are filled by BuildLevels, so any test that reads them calls it first.
/// </summary>
public class LevelLifecycleTests : GameTest
{
    private LevelManager levelManager;
    private LevelOrder order;
    private AddressablesHolder holder;
    /// <summary>
    /// The same ScriptableObject instance that EconomyManager holds, so tests can set balances on
    /// it directly and read what the game paid or spent.
    /// </summary>
    private UserInventory inventory;
    /// <summary>
    /// Collects every dialog ID raised by UIManager.instance.showDialog, in order. Tests compare
    /// the whole sequence, so an extra or early dialog fails the assertion just as a missing one
    /// does.
    /// </summary>
    private readonly List<DialogIDs> shown = new List<DialogIDs>();

    /// <summary>
    /// The level order of a new player (hub Room_00_00, Room_01_01 active, Room_02_01 locked), each level with one prefab,
    /// and what loading, finishing and skipping reach; the order's Start loads the active level.
    /// </summary>
    private void BuildLevels()
    {
        foreach (string level in new[] { "Room_00_00", "Room_01_01", "Room_02_01" })
        {
            // One prefab per level, registered under "Content" plus the level name. Its clone,
            // such as "ContentRoom_01_01(Clone)", is what Loaded reports once the level is in.
            Host.RegisterAddressable("Content" + level, new GameObject("Content" + level), level);
        }
        Host.BeginScene();
        // The keys this class reads from PlayerPrefs begin with this same "P", apart from the
        // events and ad impressions: "PLevelState", "PWinStreak", "PfirstPlay" and
        // "PLocalUserInventory".
        Make<BG_ProfileData>("BG_ProfileData").profileName = "P";
        Make<BgDayController>("BgDayController");
        Make<ReactionController>("ReactionController");
        Make<FirebaseAnalyticsEvents>("FirebaseAnalyticsEvents");
        // Disabled, yet its instance is used below for the showDialog event and for UIState in the
        // hub test.
        Make<UIManager>("UIManager").enabled = false;
        Make<HOLevelOrder>("HOLevelOrder");
        // Asked by the zoom switch whether a minigame runs.
        Make<MinigameController>("MinigameController").enabled = false;
        Make<ClearLevelsStreak>("ClearLevelsStreak");
        Make<BG_LevelStreakController>("BG_LevelStreakController");
        Make<BG_EventController>("BG_EventController");
        inventory = ScriptableObject.CreateInstance<UserInventory>();
        Make<EconomyManager>("EconomyManager").inventory = inventory;
        // Only its instance is read (by the hint manager); its Start is the task route, not this one.
        Make<Interfaces.SingleLevelController>("SingleLevelController").enabled = false;
        Make<HintManager>("HintManager");
        Camera cam = Make<Camera>("Main Camera");
        cam.gameObject.tag = "MainCamera";
        Make<InputManager>("InputManager").staticCamera = cam;
        Make<CameraMoveController>("CameraMoveController").mainCam = cam;
        // One snapshot named "Default" and three groups. All four of the mixer controller's
        // snapshots point at that single snapshot.
        AudioMixer audio = Host.CreateAudioMixer("Mixer", new[] { "Default" }, new[] { "Music", "LevelSounds", "UISounds" });
        MixerController mixer = Make<MixerController>("MixerController");
        mixer.standardSnapshot = mixer.musicOffSnapshot = mixer.soundOffSnapshot = mixer.allOffSnapshot = audio.FindSnapshot("Default");
        Make<SoundManager>("SoundManager").defaultAudioMixer = audio;
        LoadingPanel loading = Make<LoadingPanel>("LoadingPanel");
        loading.loadingAnimator = loading.gameObject.AddComponent<Animator>();
        loading.blackScreen = new GameObject("BlackScreen");
        // The holder sits under the object carrying InteractionController. Loaded level prefabs
        // become its children, and Loaded counts and names them.
        holder = Make<AddressablesHolder>("Interactables", Make<InteractionController>("Level").transform);
        holder.type = AddressablesHolder.AddressableType.Interactables;
        levelManager = Make<LevelManager>("LevelManager");
        levelManager.holders = new List<AddressablesHolder> { holder };
        order = Make<LevelOrder>("LevelOrder");
        order.levelManager = levelManager;
        order.gameObject.AddComponent<BgLevelChoseMainHub>();
        // The list order sets the indexes the tests use: 0 is the hub, 1 is the first level and 2
        // the next one. So SpawnLevelByIndex(1) replays Room_01_01, and GetActiveLevelIndex is 2
        // once it is finished.
        order.defaultLevels.Add(Level("Room_00_00", SingleLevel.Worlds.Room00));
        order.defaultLevels.Add(Level("Room_01_01", SingleLevel.Worlds.Room01));
        order.defaultLevels.Add(Level("Room_02_01", SingleLevel.Worlds.Room02));
        Host.EndScene();
        // Subscribed only after the scene is built, so dialogs raised while building are not
        // recorded. The half second after it lets the order's Start load the active level.
        UIManager.instance.showDialog.AddListener(shown.Add);
        Host.Run(0.5f);
    }

    /// <summary>
    /// Gives the asset the same name and levelName. The world enum names match the strings passed
    /// to State, for example Worlds.Room01 and "Room01".
    /// </summary>
    private static SingleLevel Level(string levelName, SingleLevel.Worlds world)
    {
        SingleLevel level = ScriptableObject.CreateInstance<SingleLevel>();
        level.name = level.levelName = levelName;
        level.levelWorld = world;
        return level;
    }

    /// <summary>
    /// With exactly one child it yields that child's name. With none or several it yields a count
    /// such as "2 objects", so an old level left behind, or an empty holder, fails the equality
    /// with a readable value.
    /// </summary>
    private string Loaded => holder.transform.childCount == 1 ? holder.transform.GetChild(0).name : holder.transform.childCount + " objects";

    /// <summary>
    /// Builds the key from world then level, for example "PLevelStateRoom01Room_01_01". The tests
    /// expect the values "Active", "Completed" and "Skipped".
    /// </summary>
    private static string State(string world, string level) => PlayerPrefs.GetString("PLevelState" + world + level);

    [Fact]
    public void FinishingTheActiveLevelOpensLevelDoneCompletesItAndMakesTheNextOneActive()
    {
        BuildLevels();
        Assert.Equal("ContentRoom_01_01(Clone)", Loaded);
        // Marks the loaded active level as started before it is finished, as a player's first
        // interaction would.
        order.ActiveLevelStarted();

        ReactionController.instance.InvokeReaction("Finish level");
        // These two runs pin the delay: nothing at 0.25 s, and the LevelDone dialog by 0.35 s
        // after the reaction.
        Host.Run(0.25f);
        Assert.Empty(shown);
        Host.Run(0.1f);
        Assert.Equal(new[] { DialogIDs.LevelDone }, shown);
        // The finished level turns Completed, and the next one changes from locked to Active.
        Assert.Equal("Completed", State("Room01", "Room_01_01"));
        Assert.Equal("Active", State("Room02", "Room_02_01"));

        // The hub's Play then loads the new active level.
        order.SpawnActiveLevel();
        Host.Run(0.5f);
        Assert.Equal("ContentRoom_02_01(Clone)", Loaded);
    }

    [Fact]
    public void RestartingReloadsTheStartedLevelAndFinishingAReplayedLevelDoesNotMoveTheOrderOn()
    {
        BuildLevels();
        // First finishes Room_01_01, so the later finish is a replay and index 2 is already
        // active.
        order.ActiveLevelStarted();
        ReactionController.instance.InvokeReaction("Finish level");
        Host.Run(0.5f);

        // The picker replays the first level; the reset dialog restarts it.
        order.SpawnLevelByIndex(1);
        Host.Run(0.5f);
        // Keeps the loaded clone so the test can check that the reset destroyed it rather than
        // keeping it.
        GameObject first = holder.transform.GetChild(0).gameObject;
        Make<BgResetLevelDialog>("ResetLevelDialog").ResetLevel();
        Host.Run(0.5f);
        // Uses Unity's overloaded ==, which reports a destroyed object as null. Assert.Null would
        // not see the destruction, since the C# reference is still set.
        Assert.True(first == null);
        // Exactly one fresh clone of the same level is loaded, with no old copy beside it.
        Assert.Equal("ContentRoom_01_01(Clone)", Loaded);

        ReactionController.instance.InvokeReaction("Finish level");
        Host.Run(0.5f);
        // Still 2 after finishing the replay: the order did not move past the level that has not
        // been played yet.
        Assert.Equal(2, order.GetActiveLevelIndex());
    }

    [Fact]
    public void FinishingOrSkippingAReplayedLevelLeavesTheUnplayedActiveLevelActive()
    {
        BuildLevels();
        order.ActiveLevelStarted();
        ReactionController.instance.InvokeReaction("Finish level");
        Host.Run(0.5f);

        order.SpawnLevelByIndex(1);
        Host.Run(0.5f);
        // Winning the replayed, already completed level must not touch Room_02_01's state.
        ReactionController.instance.InvokeReaction("Finish level");
        Host.Run(0.5f);
        Assert.Equal("Active", State("Room02", "Room_02_01"));

        order.SpawnLevelByIndex(1);
        Host.Run(0.5f);
        // One skip is enough to allow a skip. On a replay the level stays Completed rather than
        // turning Skipped, and the next level stays Active.
        inventory.skipsBalance = 1;
        HintManager.instance.SkipButtonClicked();
        Host.Run(0.5f);
        Assert.Equal("Completed", State("Room01", "Room_01_01"));
        Assert.Equal("Active", State("Room02", "Room_02_01"));
    }

    [Fact]
    public void LeavingForTheHubLoadsItAndTheLevelStaysActive()
    {
        BuildLevels();
        order.ActiveLevelStarted();

        // The hub leaver lives on the LevelOrder object, added in BuildLevels, so it is found with
        // GetComponent.
        order.GetComponent<BgLevelChoseMainHub>().LoadMainHub();
        Host.Run(0.5f);
        // The hub's content replaces the level's as the only child of the holder.
        Assert.Equal("ContentRoom_00_00(Clone)", Loaded);
        // global:: is needed because this class's State method hides the State type in this scope.
        Assert.Equal(global::State.MAIN_HUB, UIManager.instance.UIState);
        // Leaving does not complete or skip the level; it stays Active.
        Assert.Equal("Active", State("Room01", "Room_01_01"));
    }

    [Fact]
    public void SkippingMarksTheLevelSkippedAndMovesOnButNotWithoutSkipsLeft()
    {
        BuildLevels();
        order.ActiveLevelStarted();
        // With no skips left the click must do nothing: no dialog is raised and the level stays
        // Active.
        inventory.skipsBalance = 0;

        HintManager.instance.SkipButtonClicked();
        Host.Run(0.5f);
        Assert.Empty(shown);
        Assert.Equal("Active", State("Room01", "Room_01_01"));

        inventory.skipsBalance = 1;
        HintManager.instance.SkipButtonClicked();
        Host.Run(0.5f);
        // With one skip the same LevelDone dialog as a finish is shown, but the level is recorded
        // as Skipped.
        Assert.Equal(new[] { DialogIDs.LevelDone }, shown);
        Assert.Equal("Skipped", State("Room01", "Room_01_01"));
        Assert.Equal("Active", State("Room02", "Room_02_01"));
        // Checks the saved inventory JSON rather than the in-memory object, so the spent skip is
        // known to have been both taken and saved.
        Assert.Contains("\"skipsBalance\":0", PlayerPrefs.GetString("PLocalUserInventory"));
    }

    [Fact]
    public void ThePickerSelectsAnUnlockedLevelIgnoresALockedOneAndPlaysTheSelection()
    {
        BuildLevels();
        Host.BeginScene();
        // The button template carries a Button, a LayoutElement, the ChooseLevelButton, four state
        // children and a selection highlight. It is kept inactive so that only its copies appear.
        GameObject template = new GameObject("LevelButton", typeof(RectTransform));
        template.AddComponent<UnityEngine.UI.Button>();
        template.AddComponent<UnityEngine.UI.LayoutElement>();
        ChooseLevelButton button = template.AddComponent<ChooseLevelButton>();
        button.buttonStates = new List<GameObject>();
        for (int i = 0; i < 4; i++)
        {
            button.buttonStates.Add(new GameObject("State" + i, typeof(RectTransform)));
            button.buttonStates[i].transform.SetParent(template.transform, false);
        }
        button.selectedState = new GameObject("Selected", typeof(RectTransform));
        button.selectedState.transform.SetParent(template.transform, false);
        template.SetActive(false);
        ChooseLevelDialog picker = Make<ChooseLevelDialog>("ChooseLevelDialog");
        picker.levelButtonTamplate = template;
        picker.buttonsHolder = new GameObject("Buttons", typeof(RectTransform)).transform;
        picker.selectedLevel = new GameObject("SelectedLevel", typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>();
        Host.EndScene();
        // One frame lets the picker build one button per level under buttonsHolder, in list order.
        // Button(i) then reads the i-th child.
        Host.Step();
        // The picker starts on the active level, index 1, shown one-based as "Level 2", with that
        // button highlighted.
        Assert.Equal("Level 2", picker.selectedLevel.text);
        GameObject Button(int i) => picker.buttonsHolder.GetChild(i).gameObject;
        GameObject Highlight(int i) => Button(i).GetComponent<ChooseLevelButton>().selectedState;
        Assert.True(Highlight(1).activeSelf);

        // Button 2 is the locked Room_02_01, so clicking it leaves the selection on "Level 2".
        Host.ClickButton(Button(2));
        Assert.Equal("Level 2", picker.selectedLevel.text);
        Host.ClickButton(Button(0));
        Assert.Equal("Level 1", picker.selectedLevel.text);
        // Selecting another level moves the highlight: only the new button's selected state is
        // active.
        Assert.True(Highlight(0).activeSelf);
        Assert.False(Highlight(1).activeSelf);

        picker.PlayButtonClicked();
        Host.Run(0.5f);
        // Playing the selection (index 0, the hub) loads its content and sets the first-play flag
        // to 1.
        Assert.Equal(1, PlayerPrefs.GetInt("PfirstPlay"));
        Assert.Equal("ContentRoom_00_00(Clone)", Loaded);
    }

    [Fact]
    public void ALoadedLevelStartsTheStreakWinsCountItUpAndABreakResetsIt()
    {
        BuildLevels();
        // Loading the active level in BuildLevels already marked the streak's level as started.
        Assert.True(BG_LevelStreakController.Instance.levelStarted);
        List<int> highest = new List<int>();
        // Records the value for the levels-in-a-row goal and -1 for any other goal, so a report
        // for the wrong goal shows up in the list.
        ClearLevelsStreak.SetAchievementHighest record = (goal, value) => highest.Add(goal == GoalType.LEVELS_IN_A_ROW ? value : -1);
        ClearLevelsStreak.OnSetAchievementHighest += record;

        // The level-done dialog's dispatcher, once per finished level; a give-up ends the streak.
        ClearLevelsStreakEventDispatch done = Make<ClearLevelsStreakEventDispatch>("LevelDoneDialog");
        done.StreakContinue();
        done.StreakContinue();
        // Two wins in a row count the saved streak up from 0 to 2, reporting the new highest after
        // each: 1, then 2.
        Assert.Equal(2, PlayerPrefs.GetInt("PWinStreak"));
        done.StreakEnd();
        // The handler is on a static event, so it is removed before the assertions. A failed
        // assert would otherwise leave it attached for later tests.
        ClearLevelsStreak.OnSetAchievementHighest -= record;
        // StreakEnd resets the saved streak to 0 and reports no new highest, so the list stays {
        // 1, 2 }.
        Assert.Equal(0, PlayerPrefs.GetInt("PWinStreak"));
        Assert.Equal(new[] { 1, 2 }, highest);
    }

    /// <summary>The hub and, in the dialog queue's keeping (inactive), the level-done dialog with its streak dispatcher.</summary>
    private static LevelDoneDialog BuildLevelDoneDialog()
    {
        Host.BeginScene();
        BgMainHubDialog hub = Make<BgMainHubDialog>("MainHubDialog");
        // Disabled, like the music controller, yet present for the dialog to find. Its two buttons
        // are set so they are not missing.
        hub.enabled = false;
        hub.taskNotificationButton = Make<UnityEngine.UI.Button>("TaskNotification");
        hub.playButton = Make<UnityEngine.UI.Button>("Play");
        Make<RandomMusicController>("RandomMusicController").enabled = false;
        DorbeRia.BG_EnergySystem energy = Make<DorbeRia.BG_EnergySystem>("BG_EnergySystem");
        // A cap of 100 energy. The tests set the current energy on the inventory directly.
        energy.maxEnergy = 100;
        energy.regenerateRate = 300;
        // 25 s left on the level clock.
        Make<BG_GameplayTimer>("GameplayTimer").currentTime = 25f;
        GameObject dialog = new GameObject("LevelDoneDialog", typeof(RectTransform));
        // Created inactive, so each test decides when the dialog is shown by calling
        // SetActive(true).
        dialog.SetActive(false);
        LevelDoneDialog done = dialog.AddComponent<LevelDoneDialog>();
        dialog.AddComponent<ClearLevelsStreakEventDispatch>();
        done.levelDoneTextMeshPro = new GameObject("Title", typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>();
        done.continueButton = Make<UnityEngine.UI.Button>("Continue");
        // Starts hidden. The next test expects it active once the dialog is shown.
        done.continueButton.gameObject.SetActive(false);
        done.Continue_OutOfEnergy = new GameObject("Continue_OutOfEnergy");
        // Pays 2 coins for every full 10 seconds left on the level clock, which sets the time
        // bonus checked in the next test.
        done.giveCoinsAmmount = 2;
        done.everySecondsAmmount = 10;
        done.coindAmmountText = new GameObject("Coins", typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>();
        done.completionReward = new GameObject("CompletionReward", typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>();
        done.timeBonusReward = new GameObject("TimeBonusReward", typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>();
        done.completionUIAnimator = Make<Animator>("Completion");
        done.timeBonusUIAnimator = Make<Animator>("TimeBonus");
        done.totalScoreAnimator = Make<Animator>("TotalScore");
        Host.EndScene();
        return done;
    }

    [Fact]
    public void TheLevelDoneDialogNamesTheLevelGivesAStarCountsTheStreakPaysItsCoinsAndGatesContinueOnEnergy()
    {
        BuildLevels();
        order.ActiveLevelStarted();
        ReactionController.instance.InvokeReaction("Finish level");
        Host.Run(0.5f);
        // 10 energy is under the 20 the dialog asks for, so Continue must be replaced by its
        // out-of-energy twin.
        inventory.currentEnergy = 10;
        LevelDoneDialog done = BuildLevelDoneDialog();

        // The dialog queue shows it.
        done.gameObject.SetActive(true);
        // The finished Room_01_01 sits at index 1 and is named one-based, as in the picker.
        Assert.Equal("Level 2 Done!", done.levelDoneTextMeshPro.text);
        Assert.Equal(1, inventory.starsBalance);
        Assert.Equal(1, PlayerPrefs.GetInt("PWinStreak"));
        Assert.True(done.continueButton.gameObject.activeSelf);

        // 5 for the level, then 2 for each 10 s left: 4.
        Host.Run(3f);
        Assert.Equal("5", done.completionReward.text);
        Assert.Equal("4", done.timeBonusReward.text);
        // The total is the 5 for completion plus the 4 time bonus.
        Assert.Equal("9", done.coindAmmountText.text);
        Host.Run(2f);
        // Two seconds later the 9 coins are in the inventory and in its saved JSON.
        Assert.Equal(9, inventory.coinsBalance);
        Assert.Contains("\"coinsBalance\":9", PlayerPrefs.GetString("PLocalUserInventory"));

        // Under 20 energy Continue gives way to its out-of-energy twin until energy is bought (B buys 20).
        Assert.True(done.Continue_OutOfEnergy.activeSelf);
        Assert.False(done.continueButton.interactable);
        Host.KeyDown(KeyCode.B);
        // One frame after the purchase lets the dialog see the new energy and swap the buttons
        // back.
        Host.Step();
        Assert.False(done.Continue_OutOfEnergy.activeSelf);
        Assert.True(done.continueButton.interactable);
    }

    /// <summary>
    /// Online with the downloads done, and the ads manager with the level's ads loaded: the gameplay banner, the level-complete
    /// interstitial and the double-coins video.
    /// </summary>
    private static void BuildLevelAds()
    {
        Host.BeginScene();
        BgPingChecker ping = Make<BgPingChecker>("PingChecker");
        // Reported as connected, and disabled so it does not check the connection again during the
        // test.
        ping.isConnected = true;
        ping.enabled = false;
        AddressablesDownloader downloader = Make<AddressablesDownloader>("AddressablesDownloader");
        downloader.enabled = false;
        downloader.charsDownload = downloader.downloadComplete = true;
        List<BG_AdMob_AdPlacement> placements = new List<BG_AdMob_AdPlacement>();
        // One placement each for the banner, the interstitial and the rewarded video, each with
        // its own ad unit of the matching type.
        foreach ((Location location, BG_AdMob_AdUnitId.AdType type) in new[] { (Location.Gameplay, BG_AdMob_AdUnitId.AdType.Banner), (Location.LevelComplete, BG_AdMob_AdUnitId.AdType.Interstitial), (Location.DoubleCoins, BG_AdMob_AdUnitId.AdType.RewardedVideo) })
        {
            BG_AdMob_AdPlacement placement = ScriptableObject.CreateInstance<BG_AdMob_AdPlacement>();
            // Names the placement after its location, for example "LevelComplete", which is the
            // prefix of the "LevelComplete_impressions" key read later.
            placement.uniqueId = placement.name = location.ToString();
            placement.location = location;
            placement.adUnitId = ScriptableObject.CreateInstance<BG_AdMob_AdUnitId>();
            placement.adUnitId.adType = type;
            placements.Add(placement);
        }
        BG_AdMob_Manager ads = Make<BG_AdMob_Manager>("AdsManager");
        // Writes the manager's adPlacements and adUnits fields by name. The unit list keeps the
        // same order as the placements.
        Set(ads, "adPlacements", placements);
        Set(ads, "adUnits", placements.ConvertAll(p => p.adUnitId));
        Host.EndScene();
    }

    [Fact]
    public void InALevelTheAdCloseButtonShowsAndSizesWithTheBannerAndHidesWhileTheSkipShopIsOpen()
    {
        // The ads and the online state are built first, so they already exist when the level
        // loads.
        BuildLevelAds();
        BuildLevels();
        // What the level's load finish sets up.
        ZoomZoneController zoom = Make<ZoomZoneController>("ZoomZoneController");
        zoom.enabled = false;
        zoom.gameObject.AddComponent<BoxCollider2D>();
        zoom.contentObj = holder.gameObject;
        AssetBar bar = Make<AssetBar>("AssetBar");
        bar.enabled = false;
        bar.fadePanel = Make<Image>("FadePanel").gameObject.AddComponent<ImageFade>();
        HintHandController hand = Make<Animator>("HintHand").gameObject.AddComponent<HintHandController>();
        hand.assetBarHand = Make<Animator>("AssetBarHand").transform;
        BgAdButtonController adButton = Make<BgAdButtonController>("AdButtonController");
        adButton.button = new GameObject("CloseAdButton");
        adButton.button.SetActive(false);
        adButton.dummyAd = new GameObject("DummyAd", typeof(RectTransform)).GetComponent<RectTransform>();
        GameObject skipShop = new GameObject("ShopSkipDialog");
        skipShop.SetActive(false);
        BgShopSkipDialog skip = skipShop.AddComponent<BgShopSkipDialog>();

        // A second after the level's load has finished: the 320x50 banner, beside the middle of the screen.
        Host.Run(2f);
        // The close button appears between 2.0 and 2.1 s after the levels were built.
        Assert.False(adButton.button.activeSelf);
        Host.Run(0.1f);
        Assert.True(adButton.button.activeSelf);
        // The width is half the screen, using integer division, plus the 320-pixel banner, and the
        // height is 50. For example, a 1080-wide screen gives 860 by 50.
        Assert.Equal(new Vector2(Screen.width / 2 + 320, 50), adButton.dummyAd.sizeDelta);

        // The skip shop hides it, and brings it back on closing only when set to.
        skipShop.SetActive(true);
        Assert.False(adButton.button.activeSelf);
        skipShop.SetActive(false);
        // Closing the shop with enableBannerAgain left unset keeps the button hidden.
        Assert.False(adButton.button.activeSelf);
        skip.enableBannerAgain = true;
        skipShop.SetActive(true);
        skipShop.SetActive(false);
        Assert.True(adButton.button.activeSelf);
    }

    /// <summary>The level-done dialog's back and watch-ad buttons.</summary>
    private static void AddLevelDoneButtons(LevelDoneDialog done)
    {
        // Both buttons are made as children of the dialog object.
        done.backButton = Make<Button>("Back", done.transform);
        done.watchAdButton = Make<Button>("WatchAd", done.transform);
    }

    [Fact]
    public void FromLevelSixTheDueInterstitialPlaysAfterTheCountUpItsCloseUnlocksTheButtonsAndTheExitDialogRequestsItToo()
    {
        BuildLevelAds();
        BuildLevels();
        order.ActiveLevelStarted();
        ReactionController.instance.InvokeReaction("Finish level");
        Host.Run(0.5f);
        LevelDoneDialog done = BuildLevelDoneDialog();
        AddLevelDoneButtons(done);
        // Puts the order at index 6, so the interstitial that only plays from level six is due.
        Set(order, "activeLevelIndex", 6);

        // The count-up takes about 4.5 s; the ad plays 5 s after it, and Back and Watch Ad stay locked till it closes.
        done.gameObject.SetActive(true);
        Host.Run(9.4f);
        Assert.False(done.backButton.interactable || done.watchAdButton.interactable);
        // At 9.4 s no impression has been counted yet; by 9.7 s one has, and both buttons are
        // unlocked.
        Assert.Equal(0, PlayerPrefsX.GetLong("LevelComplete_impressions"));
        Host.Run(0.3f);
        Assert.Equal(1, PlayerPrefsX.GetLong("LevelComplete_impressions"));
        Assert.True(done.backButton.interactable && done.watchAdButton.interactable);

        // The exit dialog's Back.
        done.gameObject.SetActive(false);
        GameObject exit = new GameObject("ExitLevelDialog");
        exit.SetActive(false);
        ExitLevelDialog exitDialog = exit.AddComponent<ExitLevelDialog>();
        exitDialog.backButton = Make<Button>("Back", exit.transform);
        exit.SetActive(true);
        Host.ClickButton(exitDialog.backButton.gameObject);
        Host.Run(Host.AdPlaySeconds + 0.1f);
        // The exit dialog's Back plays the interstitial again, bringing the stored count to 2.
        Assert.Equal(2, PlayerPrefsX.GetLong("LevelComplete_impressions"));
    }

    [Fact]
    public void TheDoubleCoinsVideoOpensTheRewardWindowWhoseCloseAddsFourTimesTheLevelCoins()
    {
        BuildLevelAds();
        BuildLevels();
        order.ActiveLevelStarted();
        ReactionController.instance.InvokeReaction("Finish level");
        Host.Run(0.5f);
        LevelDoneDialog done = BuildLevelDoneDialog();
        AddLevelDoneButtons(done);
        // The double-coins button is the Watch Ad button's own object, so hiding it also hides
        // that button.
        done.doubleCoinsButton = done.watchAdButton.gameObject;
        done.watchAdButton.onClick.AddListener(done.PlayDoubleCoinsVideo);
        done.rewardWindow = new GameObject("RewardWindow");
        done.rewardWindow.SetActive(false);
        done.rewardWindow.AddComponent<WindowCloser>().window = done.rewardWindow;
        done.gameObject.SetActive(true);
        Host.Run(5f);
        // After the count-up the level has paid its 9 coins.
        Assert.Equal(9, inventory.coinsBalance);

        Host.ClickButton(done.watchAdButton.gameObject);
        Host.Run(Host.AdPlaySeconds + 0.04f);
        Assert.True(done.rewardWindow.activeSelf);
        // Once the video ends, the reward window opens and the double-coins button is hidden, so
        // it cannot be used twice.
        Assert.False(done.doubleCoinsButton.activeSelf);
        Host.Run(3.1f);
        Assert.False(done.rewardWindow.activeSelf);
        // When the window closes, four times the level's coins are added: 9 + 4 × 9 = 45.
        Assert.Equal(45, inventory.coinsBalance);
    }

    /// <summary>
    /// The running first-try win event, its first stage 3 wins, loaded as the start loads the events; the energy system
    /// stamps the quit time that a later load reads.
    /// </summary>
    private static void StartFirstTryEvent()
    {
        Make<DorbeRia.BG_EnergySystem>("BG_EnergySystem");
        BG_IngameEvent streak = ScriptableObject.CreateInstance<BG_IngameEvent>();
        streak.incrementCondition = EventIncrementCondition.LEVEL_WIN_FIRST_TRY;
        streak.isActive = true;
        streak.eventStages.Add(ScriptableObject.CreateInstance<BG_IngameEventStage>());
        // One stage with a target of 3 wins, so the two wins below leave it running.
        streak.eventStages[0].target = 3;
        BG_EventController.Instance.allEvents.Add(streak);
        // Loads the events the way the game's start does, so this event is the first in the saved
        // "LocalEvents" JSON.
        BG_EventController.Instance.LoadEvents();
    }

    /// <summary>
    /// Parses the saved events and takes the first one, which is the single event added by
    /// StartFirstTryEvent.
    /// </summary>
    private static BG_IngameEventSerialization SavedEvent() => JsonUtility.FromJson<EventDataHolderWrapper>(PlayerPrefs.GetString("LocalEvents")).events[0].ingameEvent;

    [Fact]
    public void WonLevelsAdvanceTheFirstTryEventAndOnlyQuittingInTheMiddleOfALevelFailsIt()
    {
        BuildLevels();
        StartFirstTryEvent();
        GameObject dialog = BuildLevelDoneDialog().gameObject;
        order.ActiveLevelStarted();
        ReactionController.instance.InvokeReaction("Finish level");
        Host.Run(0.5f);
        // Showing the level-done dialog is where the win reaches the event.
        dialog.SetActive(true);

        // The picker replays the first level, won again.
        dialog.SetActive(false);
        order.SpawnLevelByIndex(1);
        Host.Run(0.5f);
        ReactionController.instance.InvokeReaction("Finish level");
        Host.Run(0.5f);
        dialog.SetActive(true);
        // Both wins count, including the replay of a completed level, so the stage stands at 2 of
        // 3.
        Assert.Equal(2, SavedEvent().stages[0].current);
        Host.Quit();
        // Quitting between levels, with the dialog showing, does not fail the event.
        Assert.False(SavedEvent().isFailed);

        // The next run ends while its level is played.
        BuildLevels();
        StartFirstTryEvent();
        Host.Quit();
        // This run quits with the newly loaded active level still in play, so the saved event is
        // marked failed.
        Assert.True(SavedEvent().isFailed);
    }
}
