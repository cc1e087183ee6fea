// Intro, home screen and main hub.
using System.Collections.Generic;
using DorbeRia;
using Economy;
using Economy.Inventory;
using Economy.Rewards;
using Interfaces.Interactable;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class MainHubTests : GameTest
{
    /// <summary>
    /// The UI manager is kept only as an event source; shown and closed collect its dialog IDs in
    /// call order.
    /// </summary>
    private UIManager ui;
    private BgMainHubDialog hub;
    private UserInventory inventory;
    private BgDayController days;
    private readonly List<DialogIDs> shown = new List<DialogIDs>();
    private readonly List<DialogIDs> closed = new List<DialogIDs>();

    /// <summary>
    /// MainScene's home for profile "P": day 1 with the after-intro task (done unless asked) and a 2-star task, the
    /// managers they read, and the UI manager as a recorder of dialog requests (its queue is DialogTests' route).
    /// </summary>
    private void BuildHome(int stars = 0, int energy = 50, bool firstTaskDone = true)
    {
        // Both keys carry the profile prefix "P" and mark the intro as shown and done. The intro
        // test, which skips BuildHome, sees a new profile instead.
        PlayerPrefs.SetString("PintroShown", "introShown");
        PlayerPrefsX.SetBool("PintroDone", true);
        BgDay day = ScriptableObject.CreateInstance<BgDay>();
        day.dayID = 1;
        // Task 0 is free and flagged as the after-intro task. Task 1 costs 2 stars, which is the
        // price the out-of-stars test plays 1 and 2 stars against.
        day.tasks = new List<BgTasks> { new BgTasks { taskID = 0, taskPrice = 0, isAfterIntroCutscene = true }, new BgTasks { taskID = 1, taskName = "Fix the porch", taskPrice = 2 } };
        // This is the saved done-flag for day 1's task 0 under profile P, so by default the next
        // task to activate is "Fix the porch".
        PlayerPrefsX.SetBool("P1_Task Description_0", firstTaskDone);

        Host.BeginScene();
        new GameObject("Assets");
        Make<BG_ProfileData>("BG_ProfileData").profileName = "P";
        ui = Make<UIManager>("UIManager");
        // A disabled component gets no Start or Update from Unity, so dialog requests are only
        // seen through the two events subscribed below.
        ui.enabled = false;
        Make<Camera>("Main Camera").tag = "MainCamera";
        Make<InputManager>("InputManager");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        Make<ZoomZoneController>("ZoomZoneController").contentObj = new GameObject("Level");
        inventory = ScriptableObject.CreateInstance<UserInventory>();
        inventory.starsBalance = stars;
        inventory.currentEnergy = energy;
        Make<EconomyManager>("EconomyManager").inventory = inventory;
        days = Make<BgDayController>("BgDayController");
        days.days = new List<BgDay> { day };
        days.userInventory = inventory;
        // Disabled so its Start does not run and no level is spawned in this home scene.
        Make<LevelOrder>("LevelOrder").enabled = false;
        Make<BG_TutorialObject>("Tutorial");
        Make<BG_EventController>("BG_EventController");
        BG_EnergySystem energySystem = Make<BG_EnergySystem>("BG_EnergySystem");
        // With a cap of 100 the energy text reads "n/100", and one point regenerates every 300 s,
        // the numbers the energy test traces.
        energySystem.maxEnergy = 100;
        energySystem.regenerateRate = 300;

        hub = Make<BgMainHubDialog>("MainHub");
        hub.playButton = UI("PlayButton", hub.transform).AddComponent<Button>();
        hub.playButtonNoEnergy = UI("NoEnergy", hub.transform);
        hub.taskNotificationButton = UI("TaskNotification", hub.transform).AddComponent<Button>();
        hub.taskNotificationButton.gameObject.AddComponent<Animator>();
        UI("Glow", hub.taskNotificationButton.transform);
        hub.taskName = UI("TaskName", hub.transform).AddComponent<TextMeshProUGUI>();
        hub.energyFillImage = UI("EnergyFill", hub.transform).AddComponent<Image>();
        hub.ammountText = UI("EnergyText", hub.transform).AddComponent<TextMeshProUGUI>();
        hub.energyTimeBar = UI("EnergyTimeBar", hub.transform);
        hub.energyTimer = UI("EnergyTimer", hub.transform).AddComponent<TextMeshProUGUI>();
        Host.EndScene();
        // Subscribed after the scene is built, so each list holds only requests made from here on.
        ui.showDialog.AddListener(shown.Add);
        ui.closeDialog.AddListener(closed.Add);
        // The second frame reads the saved energy.
        Host.RunFrames(2);
    }

    /// <summary>
    /// Holding the key for one step and releasing it on the next makes a single press that a
    /// key-down check sees once.
    /// </summary>
    private static void Press(KeyCode key)
    {
        Host.KeyDown(key);
        Host.Step();
        Host.KeyUp(key);
        Host.Step();
    }

    /// <summary>
    /// Creates a UI object with a RectTransform. Passing false keeps its local layout values, and a
    /// null parent leaves it at the scene root.
    /// </summary>
    private static GameObject UI(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    [Fact]
    public void TheRateUsRefillShowsTheHubsRateUsButtonAndUsingItHidesIt()
    {
        BuildHome();
        GameObject rateUs = UI("RateUsButton", hub.transform);
        // The button starts hidden, so its becoming active can only come from the refill being
        // unlocked.
        rateUs.SetActive(false);
        hub.rateUsButton = rateUs.AddComponent<BgRateUsButton>();
        BgRefillController refill = Make<BgRefillController>("BgRefillController");
        Make<BGRateUsStarter>("RateUsStarter");
        Button use = UI("RateUsRefill", null).AddComponent<Button>();
        use.onClick.AddListener(refill.RateUsRefillUsed);

        // Its Inspector caller unlocks the refill.
        refill.ActivateRateUsRefill();
        Assert.True(rateUs.activeSelf);
        Host.ClickButton(use.gameObject);
        Assert.False(rateUs.activeSelf);
    }

    [Fact]
    public void TheIntroStartsForANewProfileTapsStepThroughItAndTheFinalStepClosesIt()
    {
        // No intro keys are saved here, so profile "P" is new and the intro should start on its
        // own.
        Host.BeginScene();
        Make<BG_ProfileData>("BG_ProfileData").profileName = "P";
        Make<Camera>("Main Camera").tag = "MainCamera";
        Make<InputManager>("InputManager");
        Make<AchievementController>("AchievementController");
        Make<BgDayController>("BgDayController");
        ui = Make<UIManager>("UIManager");
        ui.introObject = UI("Intro", null);
        ui.introObject.SetActive(false);
        BgIntroController intro = ui.introObject.AddComponent<BgIntroController>();
        intro.dialogAnimator = intro.gameObject.AddComponent<Animator>();
        intro.skipButtonHolder = intro.gameObject.AddComponent<CanvasGroup>();
        intro.finalStep = 3;
        Make<LevelOrder>("LevelOrder").enabled = false;
        UI("MainMenu", null).AddComponent<BgPlayButtonText>();
        Host.EndScene();
        int finished = 0;
        intro.onIntroFinishAction += () => finished++;
        // After two steps the intro is open, its "shown" key is saved and the first step's trigger
        // has fired.
        Host.Step();
        Host.Step();
        Assert.True(ui.introObject.activeSelf);
        Assert.True(PlayerPrefs.HasKey("PintroShown"));
        Assert.Equal(new[] { "step_0" }, Host.AnimatorTriggers(intro.dialogAnimator));

        // A second tap within 0.3 s is ignored.
        intro.OnScreenTap();
        intro.OnScreenTap();
        // Only one step advance is expected, because the second tap came within the ignore window.
        Host.Run(0.4f);
        Assert.Equal(new[] { "step_0", "step_1" }, Host.AnimatorTriggers(intro.dialogAnimator));
        intro.OnScreenTap();
        // After the last tap the intro stays up and music stays off for 3.5 s; it is expected to
        // close within the next 0.6 s with no further tap.
        Host.Run(3.5f);
        Assert.True(ui.introObject.activeSelf);
        Assert.False(ui.canPlayMusic);
        Assert.False(PlayerPrefs.HasKey("PfirstTimeHomeScreen"));

        Host.Run(0.6f);
        Assert.False(ui.introObject.activeSelf);
        Assert.True(PlayerPrefsX.GetBool("PintroDone"));
        Assert.True(ui.canPlayMusic);
        // The finish callback must fire exactly once, not once per step or tap.
        Assert.Equal(1, finished);
        // The home screen behind it logs its first impression.
        Assert.True(PlayerPrefsX.GetBool("PfirstTimeHomeScreen"));
    }

    [Fact]
    public void PlayOnTheHomeScreenClosesTheMenuAndOpensTheHubWhenTheFirstCutsceneWasSeen()
    {
        BuildHome();
        // The menu is added after the home is built, on a profile whose first task is done.
        UI("MainMenu", null).AddComponent<BgPlayButtonText>();
        // At 0.4 s the active level already counts as playing, but nothing has been closed yet.
        Host.Run(0.4f);
        Assert.True((bool)Get(LevelOrder.instance, "isActiveLevelPlaying"));
        Assert.Empty(closed);

        // By 0.6 s the main menu has closed and the hub has opened, one request each.
        Host.Run(0.2f);
        Assert.Equal(new[] { DialogIDs.MainMenu }, closed);
        Assert.Equal(new[] { DialogIDs.MainHub }, shown);
    }

    [Fact]
    public void HubPlayIsGatedByEnergyAndAClickPuffsBlocksInputAndRunsTheDelayedLevelStart()
    {
        // Ten energy is below the 20 a play costs, so the play button starts locked.
        BuildHome(energy: 10);
        BgPlayButtonCheck check = hub.playButton.gameObject.AddComponent<BgPlayButtonCheck>();
        check.isMainHub = true;
        check.dustPuff = UI("DustPuff", hub.transform);
        check.dustPuff.SetActive(false);
        check.mainHubDelayEvent = hub.gameObject.AddComponent<BgDelayEvent>();
        int spawned = 0;
        // This event fires 0.4 s after the click. The checks at 0.3 s and 0.5 s below fall on
        // either side of it.
        BgEvent spawn = new BgEvent { delayTime = 0.4f, eventToInvoke = new UnityEngine.Events.UnityEvent() };
        spawn.eventToInvoke.AddListener(() => spawned++);
        check.mainHubDelayEvent.bgEvent.events = new[] { spawn };
        hub.playButton.onClick.AddListener(check.CheckPlay);
        int played = 0;
        hub.onPlayLevel.AddListener(() => played++);

        Assert.Equal("10/100", hub.ammountText.text);
        Assert.False(hub.playButton.interactable);
        Assert.True(hub.playButtonNoEnergy.activeSelf);
        Host.ClickButton(hub.playButton.gameObject);
        // A click on the non-interactable button must neither play nor schedule the delayed event.
        Host.Run(0.5f);
        Assert.Equal(0, played + spawned);

        // F spends 20, refused when short; E adds 20.
        Press(KeyCode.F);
        Assert.Equal("10/100", hub.ammountText.text);
        Press(KeyCode.E);
        Assert.Equal("30/100", hub.ammountText.text);
        Assert.True(hub.playButton.interactable);
        Assert.False(hub.playButtonNoEnergy.activeSelf);
        // Now at 30 energy, a click shows the puff, fires onPlayLevel and turns off the input
        // controller's object at once.
        Host.ClickButton(hub.playButton.gameObject);
        Assert.True(check.dustPuff.activeSelf);
        Assert.True(played > 0);
        Assert.False(InputManager.instance.GetController().gameObject.activeSelf);
        Host.Run(0.3f);
        Assert.Equal(0, spawned);
        Host.Run(0.2f);
        Assert.Equal(1, spawned);
        // Input is expected back by 2.1 s after the click.
        Host.Run(1.6f);
        Assert.True(InputManager.instance.GetController().gameObject.activeSelf);
        // Host.Reset sends no OnDisable: leave no static subscriber behind for later tests.
        check.enabled = false;
    }

    [Fact]
    public void EnergyEarnedAwayIsCreditedItRegeneratesOnTheClockUpToTheBarAndBoughtEnergyPassesIt()
    {
        // 650 s away at one point each 300 s: two points, and 250 s left of the next.
        PlayerPrefs.SetString("LastPlayedDateTime", System.DateTime.Now.AddSeconds(-650).ToBinary().ToString());
        // 650 s at 300 s per point gives 2 points (80 to 82) with 50 s already spent on the third,
        // leaving 250 s, which shows as "04:10".
        BuildHome(energy: 80);
        Assert.Equal("82/100", hub.ammountText.text);
        Assert.Equal("04:10", hub.energyTimer.text);

        // Running out the 250 s left completes the third point, and the timer restarts at the full
        // 300 s, shown as "05:00".
        Host.Run(250f, 0.25f);
        Assert.Equal("83/100", hub.ammountText.text);
        Assert.Equal("05:00", hub.energyTimer.text);

        Press(KeyCode.E);
        // 83 + 20 would be 103, but the key refill stops at the 100 cap.
        Assert.Equal("100/100", hub.ammountText.text);
        RewardableItem reward = ScriptableObject.CreateInstance<RewardableItem>();
        reward.rewards = new List<RewardableItem.OneReward> { new RewardableItem.OneReward { itemType = RewardableItem.OneReward.ItemType.Energy, amount = 30 } };
        EconomyManager.instance.RewardItem(reward);
        // A reward passes the cap (100 + 30 = 130), and the new value is written into the
        // profile's saved inventory JSON.
        Assert.Equal("130/100", hub.ammountText.text);
        Assert.Contains("\"currentEnergy\":130", PlayerPrefs.GetString("PLocalUserInventory"));
    }

    [Fact]
    public void TheTaskNotificationShowsTheNewTaskClosesItselfAndItsClickSwapsTheHubForTheTaskList()
    {
        BuildHome();
        Animator notification = hub.taskNotificationButton.GetComponent<Animator>();
        // Task 0 is already done, so activation picks task 1 and puts its name on the hub.
        days.ActivateNewTask();
        Assert.Equal("Fix the porch", hub.taskName.text);
        Host.Run(3.1f);
        // About three seconds after activation, the notification closes itself through its
        // animator.
        Assert.Contains("CloseDialog", Host.AnimatorTriggers(notification));

        Host.ClickButton(hub.taskNotificationButton.gameObject);
        // The dialog swap is delayed: nothing opens by 0.4 s, and by 0.6 s the task list has
        // opened in place of the hub.
        Host.Run(0.4f);
        Assert.Empty(shown);
        Host.Run(0.2f);
        Assert.Equal(new[] { DialogIDs.TasksDialog }, shown);
        Assert.Equal(new[] { DialogIDs.MainHub }, closed);
    }

    [Fact]
    public void OutOfStarsOpensOnlyWhenStarsFallShortOfTheTaskAndEnergySuffices()
    {
        BuildHome(stars: 1, energy: 10);
        // At 1 star and 10 energy, stars are short but energy is short too, so no dialog opens. At
        // 20 energy and 2 stars the task is affordable, so again none opens.
        hub.OutOfStarsButtonClick();
        BG_EnergySystem.Instance.currentEnergy = 20;
        inventory.starsBalance = 2;
        hub.OutOfStarsButtonClick();
        Assert.Empty(shown);

        // Only with enough energy (20) and fewer stars (1) than the task's price (2) does the
        // out-of-stars dialog open.
        inventory.starsBalance = 1;
        hub.OutOfStarsButtonClick();
        Assert.Equal(new[] { DialogIDs.OutOfStarsHubDialog }, shown);
    }

    [Fact]
    public void HubIconsTakeTheirPreferredEdgeUntilItIsFullThenAnotherAndHidingFreesTheSlot()
    {
        BuildHome();
        BGIconsPanel panel = Make<BGIconsPanel>("IconsPanel");
        foreach (IconName name in new[] { IconName.FLAWLESS, IconName.SPECIAL_OFFER, IconName.DAILY_OFFER })
        {
            // All three icons prefer the left edge, so the placement rule alone decides where they
            // go.
            IconInfo info = new IconInfo { iconName = name, iconPrefferedSide = IconSide.LEFT };
            info.iconGOLeft = new GameObject(name + "Left");
            info.iconGORight = new GameObject(name + "Right");
            info.iconGOLeft.SetActive(false);
            info.iconGORight.SetActive(false);
            panel.icons.Add(info);
        }

        hub.ShowLevelsInRowEventButton(true);
        hub.ShowSpecialOffer(true);
        hub.ShowDailyOffer(true);
        // The left edge takes the first two icons, and the third falls back to its right-side
        // object.
        Assert.True(panel.icons[0].iconGOLeft.activeSelf && panel.icons[1].iconGOLeft.activeSelf);
        Assert.False(panel.icons[2].iconGOLeft.activeSelf);
        Assert.True(panel.icons[2].iconGORight.activeSelf);

        hub.ShowSpecialOffer(false);
        hub.ShowDailyOffer(false);
        // Hiding two icons frees a left slot, so the daily offer, shown again, takes the left
        // side.
        hub.ShowDailyOffer(true);
        Assert.False(panel.icons[1].iconGOLeft.activeSelf);
        Assert.True(panel.icons[2].iconGOLeft.activeSelf);
    }
}
