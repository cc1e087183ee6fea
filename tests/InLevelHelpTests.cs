// In-level help (hints, skips, time, misclicks).
using System.Collections.Generic;
using Economy;
using Economy.Inventory;
using Economy.Items;
using Interfaces;
using Interfaces.Interactable;
using Interfaces.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>
/// Each test builds only the managers its route reads, with Make between Host.BeginScene and
/// Host.EndScene. It then moves time forward with Host.Run and checks the timer text, the dialog
/// requests, the balances and the stored PlayerPrefs.
/// </summary>
public class InLevelHelpTests : GameTest
{
    /// <summary>
    /// Set by StartLevelTimer. Only the tests that begin with StartLevelTimer read it.
    /// </summary>
    private BG_GameplayTimer timer;
    private TextMeshProUGUI text;
    /// <summary>
    /// Holds every id sent through UIManager.showDialog, in arrival order, once StartLevelTimer
    /// subscribes. Tests compare whole sequences, so a dialog requested twice fails them.
    /// </summary>
    private readonly List<DialogIDs> shown = new List<DialogIDs>();
    /// <summary>
    /// Same as shown, but for UIManager.closeDialog.
    /// </summary>
    private readonly List<DialogIDs> closed = new List<DialogIDs>();

    /// <summary>
    /// MainScene's level timer with its text, the sound manager holding the 0.3 s tick clip, and the managers the timer
    /// calls; the level load then ends (LevelManager.onLoadFinish), which starts the countdown from the level's value.
    /// </summary>
    private void StartLevelTimer(int seconds, int timeNotification)
    {
        // The clip is 3000 samples at 10000 Hz, so it lasts 0.3 s. That is shorter than one 0.5 s
        // pulse step, which is why the tick checks can see it start and stop between steps.
        Host.RegisterAddressable("tick", AudioClip.Create("time_runnung_out_notification_tick", 3000, 1, 10000, false), "UISounds");
        Host.BeginScene();
        // Left enabled, unlike the other managers here. Its onLoadFinish event is invoked by hand
        // at the end of this method.
        Make<LevelManager>("LevelManager");
        // Only its level list is read (no level done: index 0); its Start loads levels, which is not this route.
        Make<LevelOrder>("LevelOrder").enabled = false;
        // The timer only sends dialog requests; the queue behind them (Start: profile and intro) is not this route.
        Make<UIManager>("UIManager").enabled = false;
        // One snapshot named "Standard" and two groups. SoundManager takes the mixer, and
        // MixerController takes the snapshot found by that same name.
        AudioMixer mixer = Host.CreateAudioMixer("Mixer", new[] { "Standard" }, new[] { "UISounds", "Music" });
        Make<SoundManager>("SoundManager").defaultAudioMixer = mixer;
        Make<MixerController>("MixerController").standardSnapshot = mixer.FindSnapshot("Standard");
        // A TextMeshProUGUI needs a RectTransform, so the object is created with one. The
        // assertions read this text's string, scale and colour.
        text = new GameObject("TimerText", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
        timer = Make<BG_GameplayTimer>("GameplayTimer");
        timer.timerText = text;
        // A single starting value, so the level index (0, per the comment above) picks it.
        // StartLevelTimer(8, 5) therefore first shows "00:08".
        timer.timerStartingValues = new List<int> { seconds };
        // This is the warning limit in seconds. Below it the text pulses, turns red and ticks. A
        // limit of 0 keeps the timeout tests free of the warning.
        timer.timeNotification = timeNotification;
        // Seconds added per time item. In the time-button test, 4.5 s left + 30 − 0.6 s = 33.9,
        // which shows as "00:33".
        timer.timeAddAmmount = 30;
        // The pulse scales the text toward 1.5. Each yoyo step takes scaleSpeed (0.5 s), which is
        // the step length the tick checks move by.
        timer.scaleToValue = 1.5f;
        timer.scaleSpeed = 0.5f;
        Host.EndScene();
        // UIManager.instance is read only after EndScene, so both listeners go on the instance
        // this scene made. Nothing is recorded before this point.
        UIManager.instance.showDialog.AddListener(shown.Add);
        UIManager.instance.closeDialog.AddListener(closed.Add);
        // Lets the new components run their first frames before the load is declared finished.
        Host.Run(0.2f);
        // Plays the end of a level load. In the tests the countdown then waits 2 s before it
        // starts counting.
        LevelManager.instance.onLoadFinish.Invoke();
    }

    /// <summary>The profile and the level's managers, with the level set as loaded.</summary>
    private static void BuildLevelManagers(SingleLevel level)
    {
        // The profile name prefixes the stored keys. With "P", the inventory is saved under
        // "PLocalUserInventory", which the tests read back.
        Make<BG_ProfileData>("BG_ProfileData").profileName = "P";
        LevelManager levels = Make<LevelManager>("LevelManager");
        // The level that managers reading LevelManager.instance.singleLevel will see.
        levels.singleLevel = level;
        // Its Start would load the level's content, which is not this route.
        levels.enabled = false;
        GameObject loading = new GameObject("Loading");
        // The loading object starts inactive, so no loading screen is showing.
        loading.SetActive(false);
        Make<LoadingPanel>("LoadingPanel").loadingObject = loading;
        // Disabled, but its currentlyOpenDialogs list can still be filled by hand, as the misclick
        // test does.
        Make<UIManager>("UIManager").enabled = false;
        Make<HOLevelOrder>("HOLevelOrder");
    }

    /// <summary>
    /// True only while the tick clip's source is playing. The clip lasts 0.3 s, so a tick reads
    /// true for 0.3 s after a pulse step ends.
    /// </summary>
    private static bool TickPlaying => SoundManager.instance.GetSoundFromID(SoundItem.time_runnung_out_notification_tick).isPlaying;

    [Fact]
    public void TheCountdownShowsInTheTextWarnsAndTicksUnderTheLimitAndStoppingRestoresTheText()
    {
        StartLevelTimer(8, 5);
        // The countdown has not started yet. The text already shows the full 8 s.
        Assert.Equal("00:08", text.text);

        // 2 s before the countdown starts, then 2.9 s off: 5.1 left.
        Host.Run(4.9f);
        // 5.1 s is still above the 5 s limit, so there is no pulse: the scale is one and the
        // colour white. The text floors 5.1 to "00:05".
        Assert.Equal("00:05", text.text);
        Assert.Equal(Vector3.one, text.transform.localScale);
        Assert.Equal(Color.white, text.color);

        // 0.3 s under the limit: the pulse is under way, its first step not done yet.
        Host.Run(0.4f);
        // 5.1 − 0.4 = 4.7 s, shown floored as "00:04".
        Assert.Equal("00:04", text.text);
        // The scale is already past 1.2 on its way to 1.5.
        Assert.True(text.transform.localScale.x > 1.2f);
        // Green has dropped while red stays full, so the text is tinted toward red.
        Assert.True(text.color.g < 0.7f && text.color.r == 1f);
        // No tick yet, because the first 0.5 s step has not ended.
        Assert.False(TickPlaying);

        // Each yoyo step ends at 0.5 s; every other one ticks, from the first.
        Host.Run(0.4f);
        // 0.7 s under the limit. Step one ended at 0.5 s and started the tick, which is now 0.2 s
        // into its 0.3 s.
        Assert.True(TickPlaying);
        Host.Run(0.5f);
        // 1.2 s under the limit. Step two ended at 1.0 s without a tick, and step one's tick
        // stopped at 0.8 s.
        Assert.False(TickPlaying);
        Host.Run(0.5f);
        // 1.7 s under the limit. Step three ended at 1.5 s and ticked again.
        Assert.True(TickPlaying);

        // Leaving the app stops the timer (StopTimer).
        Host.SendApplicationPause(true);
        // Checked in the same frame as the pause. Stopping cuts the tick and resets the scale and
        // colour at once, with no frame run.
        Assert.False(TickPlaying);
        Assert.Equal(Vector3.one, text.transform.localScale);
        Assert.Equal(Color.white, text.color);
        Host.Run(1.5f);
        // 5.1 − 1.8 = 3.3 s were left at the pause. After 1.5 s more the text still shows "00:03",
        // so the countdown stands still while paused.
        Assert.Equal("00:03", text.text);
        Assert.Equal(Vector3.one, text.transform.localScale);
        Assert.False(TickPlaying);
    }

    [Fact]
    public void RunningOutOpensTheTimeOutDialogInsteadOfTheGameplayMenu()
    {
        // Limit 0: the warning never fires, so only running out matters here.
        StartLevelTimer(1, 0);

        Host.Run(2.9f);
        // 2 s wait plus 0.9 s counted leaves 0.1 s, which is shown as "00:00". No dialog is
        // requested until the time actually runs out.
        Assert.Equal("00:00", text.text);
        Assert.Empty(shown);

        Host.Run(0.2f);
        // Crossing zero sends exactly one showDialog (TimeOutDialog) and one closeDialog
        // (GamePlayMenu).
        Assert.Equal(new[] { DialogIDs.TimeOutDialog }, shown);
        Assert.Equal(new[] { DialogIDs.GamePlayMenu }, closed);
    }

    [Fact]
    public void TheTimeButtonUsesATimeItemToAddTimeWhichUnderTheLimitEndsTheWarning()
    {
        StartLevelTimer(6, 5);
        Make<BG_ProfileData>("BG_ProfileData").profileName = "P";
        UserInventory inventory = ScriptableObject.CreateInstance<UserInventory>();
        // Exactly one time item, so the second button press has nothing to spend.
        inventory.timeBalance = 1;
        Make<EconomyManager>("EconomyManager").inventory = inventory;
        HintManager hints = Make<HintManager>("HintManager");
        // Its Start reads the loaded level, which is not this route.
        hints.enabled = false;
        // 2 s wait plus 1.5 s counted leaves 4.5 s, under the 5 s limit, so the pulse is running.
        Host.Run(3.5f);
        Assert.True(text.transform.localScale.x > 1f);

        // The HUD's time button.
        hints.TimeButtonClicked();
        Host.Run(0.6f);
        // 4.5 + 30 − 0.6 = 33.9, which is back above the limit. The text shows "00:33" and the
        // pulse is undone: scale one, colour white.
        Assert.Equal("00:33", text.text);
        Assert.Equal(Vector3.one, text.transform.localScale);
        Assert.Equal(Color.white, text.color);
        // The spent item is saved at once. The inventory's stored text under the profile-prefixed
        // key holds a timeBalance of 0.
        Assert.Contains("\"timeBalance\":0", PlayerPrefs.GetString("PLocalUserInventory"));

        // None left: no time is added.
        hints.TimeButtonClicked();
        Host.Run(1f);
        // 33.9 − 1 = 32.9 shows as "00:32". With a balance of 0, the click added nothing.
        Assert.Equal("00:32", text.text);
    }

    [Fact]
    public void LeavingAndReturningToTheAppAfterTimeRanOutDoesNotOpenTheTimeOutDialogAgain()
    {
        StartLevelTimer(1, 0);
        // 2 s wait plus 1.1 s passes the single second, so the timer has run out.
        Host.Run(3.1f);
        Assert.Equal(new[] { DialogIDs.TimeOutDialog }, shown);

        Host.SendApplicationPause(true);
        Host.SendApplicationPause(false);
        Host.Run(1.5f);
        // The lists are unchanged after the pause and the resume. The run-out is not reported a
        // second time.
        Assert.Equal(new[] { DialogIDs.TimeOutDialog }, shown);
        Assert.Equal(new[] { DialogIDs.GamePlayMenu }, closed);
    }

    [Fact]
    public void AddingTimeOnTheTimeOutDialogGivesMoreSecondsAndReturnsToTheGameplayMenu()
    {
        StartLevelTimer(1, 0);
        SingleLevel level = ScriptableObject.CreateInstance<SingleLevel>();
        level.name = "Room_05_01";
        // The current level is replaced after the load end. It is read later, when the dialog's
        // button is clicked.
        LevelManager.instance.singleLevel = level;
        Make<BG_ProfileData>("BG_ProfileData").profileName = "P";
        UserInventory inventory = ScriptableObject.CreateInstance<UserInventory>();
        // No time item yet, so the first click takes the shop route.
        inventory.timeBalance = 0;
        Make<EconomyManager>("EconomyManager").inventory = inventory;
        GameObject dialog = new GameObject("TimeOutDialog", typeof(RectTransform));
        // Built inactive so that it comes up only when the test activates it, the way the dialog
        // queue would.
        dialog.SetActive(false);
        BGTimeOutDialog timeOut = dialog.AddComponent<BGTimeOutDialog>();
        timeOut.addMoreTimeButton = new GameObject("AddTime", typeof(RectTransform)).AddComponent<Button>();
        timeOut.addMoreTimeButton.transform.SetParent(dialog.transform);
        Host.Run(3.1f);
        Assert.Equal(new[] { DialogIDs.TimeOutDialog }, shown);

        // The dialog queue swaps the gameplay menu (the timer's screen) for the dialog, and back after the click.
        timer.gameObject.SetActive(false);
        dialog.SetActive(true);
        // With no time item left, the time shop opens over the dialog and no time is added.
        Host.ClickButton(timeOut.addMoreTimeButton.gameObject);
        Assert.Equal(new[] { DialogIDs.TimeOutDialog, DialogIDs.ShopTimeDialogOutOfTime }, shown);
        // currentTime stays at 0 because nothing was spent or added.
        Assert.Equal(0f, timer.currentTime);

        // Gives exactly one item for the second click to spend.
        inventory.AddTime(1);
        Host.ClickButton(timeOut.addMoreTimeButton.gameObject);
        dialog.SetActive(false);
        timer.gameObject.SetActive(true);
        Host.Run(1.6f);
        // The timer counts down from the 30 s the spent item added.
        Assert.Equal("00:29", text.text);
        // The dialog's close follows the earlier GamePlayMenu close. The final show re-requests
        // the gameplay menu.
        Assert.Equal(new[] { DialogIDs.GamePlayMenu, DialogIDs.TimeOutDialog }, closed);
        Assert.Equal(new[] { DialogIDs.TimeOutDialog, DialogIDs.ShopTimeDialogOutOfTime, DialogIDs.GamePlayMenu }, shown);
        // The second click spent the single item that AddTime gave.
        Assert.Equal(0, inventory.timeBalance);
    }

    [Fact]
    public void WrongToolClicksCountUpToTheLimitOnlyInTheGameplayMenuAndAnAllowedClickResetsTheCount()
    {
        Host.BeginScene();
        SingleLevel level = ScriptableObject.CreateInstance<SingleLevel>();
        Make<LevelManager>("LevelManager").singleLevel = level;
        // A separate SingleLevel is set as the hub, so the current level is not the hub.
        Make<BgLevelChoseMainHub>("BgLevelChoseMainHub").mainHubLevel = ScriptableObject.CreateInstance<SingleLevel>();
        GameObject loading = new GameObject("Loading");
        loading.SetActive(false);
        Make<LoadingPanel>("LoadingPanel").loadingObject = loading;
        Make<UIManager>("UIManager").enabled = false;
        Make<HOLevelOrder>("HOLevelOrder");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        BgMisclickController misclicks = Make<BgMisclickController>("BgMisclickController");
        // The third wrong click in a row fires onLimitReachEvent.
        misclicks.misclickLimit = 3;
        int limitReached = 0;
        misclicks.onLimitReachEvent.AddListener(() => limitReached++);
        BgInteractableObject vase = Make<BgInteractableObject>("Vase");
        // With allowAction false, every click on the vase counts as a wrong-tool click, but only
        // while the gameplay menu is open.
        vase.allowAction = false;
        ClickEventObject click = vase.gameObject.AddComponent<ClickEventObject>();
        Host.EndScene();
        // One frame, so the new components run their start-up before any click.
        Host.Step();

        // Outside the gameplay menu nothing counts.
        click.InteractableClicked();
        Assert.Equal(0, misclicks.misclickCount);
        // UIManager is disabled, so the open-dialog list is filled by hand to mark the gameplay
        // menu as open.
        UIManager.instance.currentlyOpenDialogs.Add(DialogIDs.GamePlayMenu);
        click.InteractableClicked();
        click.InteractableClicked();
        Assert.Equal(2, misclicks.misclickCount);
        vase.allowAction = true;
        click.InteractableClicked();
        // One allowed click drops the count back from 2 to 0.
        Assert.Equal(0, misclicks.misclickCount);

        vase.allowAction = false;
        for (int i = 0; i < 3; i++)
        {
            click.InteractableClicked();
        }
        // Misses one to three reach the limit of 3: the event fires once, the dialog flag is set,
        // and the count restarts at 0.
        Assert.Equal(1, limitReached);
        Assert.True(misclicks.differentToolDialogOpen);
        Assert.Equal(0, misclicks.misclickCount);
    }

    [Fact]
    public void TheHintButtonIsReadyOnlyAfterItsCooldownGivesTheNextHintAndMovesOnByItselfOnceThatStepIsDone()
    {
        TaskCollection tasks = ScriptableObject.CreateInstance<TaskCollection>();
        tasks.isActive = true;
        // Two steps of one task, in order. The hint offers the first condition that is not yet
        // completed.
        TaskCondition open = new TaskCondition { conditionEvent = ConditionEvent.Clicked, reactionID = "Open drawer", interactableNames = new List<string> { "Drawer" }, showPointerHint = false };
        TaskCondition take = new TaskCondition { conditionEvent = ConditionEvent.Clicked, reactionID = "Take key", interactableNames = new List<string> { "Key" }, showPointerHint = false };
        tasks.tasks = new List<SingleTask> { new SingleTask { conditions = new List<TaskCondition> { open, take } } };
        TaskCollection next = ScriptableObject.CreateInstance<TaskCollection>();
        next.isActive = true;
        // A second collection in hint group 1. Its step is hinted only once the first group is
        // done.
        next.hintGroup = 1;
        next.tasks = new List<SingleTask> { new SingleTask { conditions = new List<TaskCondition> { new TaskCondition { reactionID = "Open box", interactableNames = new List<string> { "Box" }, showPointerHint = false } } } };
        SingleLevel level = ScriptableObject.CreateInstance<SingleLevel>();
        level.name = "Room_05_01";
        level.taskCollection = new[] { tasks, next };
        UserInventory inventory = ScriptableObject.CreateInstance<UserInventory>();
        // A single hint, so the later group-1 hint is given with a balance of 0.
        inventory.hintsBalance = 1;
        List<string> reactions = new List<string>();

        Host.BeginScene();
        BuildLevelManagers(level);
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        Make<ReactionController>("ReactionController");
        Make<EconomyManager>("EconomyManager").inventory = inventory;
        AudioMixer mixer = Host.CreateAudioMixer("Mixer", new[] { "Standard" }, new[] { "UISounds", "Music" });
        Make<SoundManager>("SoundManager").defaultAudioMixer = mixer;
        Make<MixerController>("MixerController").standardSnapshot = mixer.FindSnapshot("Standard");
        Make<ZoomZoneController>("ZoomZoneController").enabled = false;
        Camera cam = Make<Camera>("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        Make<InputManager>("InputManager").staticCamera = cam;
        Make<CameraMoveController>("CameraMoveController").mainCam = cam;
        // The drawer sits under the level's InteractionController. Its collection name "Drawer"
        // matches the open condition's interactableNames.
        ClickEventObject drawer = Make<ClickEventObject>("Drawer", Make<InteractionController>("Level").transform);
        drawer.gameObject.AddComponent<BoxCollider2D>();
        drawer.GetComponent<InteractableCollection>().interactableName = "Drawer";
        HintHandController hand = Make<HintHandController>("HintHand");
        hand.spriteMask = Make<SpriteMask>("Mask").gameObject;
        hand.hand = Make<SpriteRenderer>("Hand");
        hand.tap = Make<SpriteRenderer>("Tap");
        HintManager hints = Make<HintManager>("HintManager");
        Make<SingleLevelController>("SingleLevelController").level = level;
        Make<BG_PCHelpEventListener>("HelpEventListener");
        GameplayScreen screen = Make<GameplayScreen>("GameplayScreen");
        screen.enabled = false;
        screen.helpButton = new GameObject("HintButton", typeof(RectTransform));
        screen.helpButton.AddComponent<Image>();
        // The button calls HintButtonClicked, as the HUD would. The cooldown component sits on the
        // same object.
        screen.helpButton.AddComponent<Button>().onClick.AddListener(hints.HintButtonClicked);
        BG_PCHelpSystem cooldown = screen.helpButton.AddComponent<BG_PCHelpSystem>();
        cooldown.helpType = HelpType.HINT;
        cooldown.fillImage = new GameObject("Fill", typeof(RectTransform));
        cooldown.fillImage.AddComponent<Image>();
        cooldown.fullParticle = Make<Coffee.UIExtensions.UIParticle>("Particle");
        Host.EndScene();
        // Records each hint reaction as "id type", so the tests can tell BeforeHint from Normal.
        ReactionController.instance.hint.AddListener((id, type) => reactions.Add(id + " " + type));
        Host.Step();

        // The level load's end starts the help timers (LevelManager.OnStartHelpTimer): an easy profile's hint refills in 15 s.
        BG_PCHelpEventListener.Instance.StartTimer();
        Host.Run(14.5f);
        Assert.False(cooldown.helpReady);
        // 14.5 / 15 = 0.967, which is 0.97 at two decimals. One half second is still missing.
        Assert.Equal(0.97f, cooldown.fillImage.GetComponent<Image>().fillAmount, 2);
        // A direct call while the cooldown is not ready gives no hint.
        hints.HintButtonClicked();
        Assert.Empty(reactions);

        Host.Run(1f);
        // 15.5 s have passed the 15 s refill, so the hint is ready.
        Assert.True(cooldown.helpReady);
        Host.ClickButton(screen.helpButton);
        // The first undone condition, "Open drawer", is offered as BeforeHint.
        Assert.Equal(new[] { "Open drawer BeforeHint" }, reactions);
        Assert.False(cooldown.helpReady);
        // Using the hint restarts the cooldown with an empty fill.
        Assert.Equal(0f, cooldown.fillImage.GetComponent<Image>().fillAmount);

        // Once the hinted step is done, the hint moves on to the group's next step a second after its reactions.
        Host.ClickObject(drawer.gameObject);
        Host.Run(0.9f);
        // After 0.9 s only the drawer click's own Normal reaction has arrived.
        Assert.Equal(new[] { "Open drawer BeforeHint", "Open drawer Normal" }, reactions);
        Host.Run(0.2f);
        // Past the 1 s mark, the next step "Take key" is hinted with no button press.
        Assert.Equal(new[] { "Open drawer BeforeHint", "Open drawer Normal", "Take key BeforeHint" }, reactions);
        // The one hint was spent by the button press and saved under the profile-prefixed key. The
        // automatic follow-up hint spent nothing.
        Assert.Contains("\"hintsBalance\":0", PlayerPrefs.GetString("PLocalUserInventory"));

        // The next hint group's hint, with no hints left, still shows and leaves the balance at 0.
        take.completed = true;
        Host.Run(15.5f);
        Host.ClickButton(screen.helpButton);
        // The fourth reaction is group 1's only step.
        Assert.Equal("Open box BeforeHint", reactions[3]);
        // The hint shows, and the balance stays at 0 instead of going below it.
        Assert.Equal(0, inventory.hintsBalance);
    }

    [Fact]
    public void AHintCooldownRunningWhenTheGameplayMenuIsSwappedOutGoesOnWhenItComesBack()
    {
        SingleLevel level = ScriptableObject.CreateInstance<SingleLevel>();
        level.name = "Room_05_01";
        Host.BeginScene();
        BuildLevelManagers(level);
        AudioMixer mixer = Host.CreateAudioMixer("Mixer", new[] { "Standard" }, new[] { "UISounds", "Music" });
        Make<SoundManager>("SoundManager").defaultAudioMixer = mixer;
        Make<MixerController>("MixerController").standardSnapshot = mixer.FindSnapshot("Standard");
        Make<BG_PCHelpEventListener>("HelpEventListener");
        GameObject menu = new GameObject("GameplayMenu", typeof(RectTransform));
        GameplayScreen screen = Make<GameplayScreen>("GameplayScreen", menu.transform);
        screen.enabled = false;
        screen.helpButton = new GameObject("HintButton", typeof(RectTransform));
        screen.helpButton.transform.SetParent(menu.transform);
        screen.helpButton.AddComponent<Image>();
        screen.helpButton.AddComponent<Button>();
        BG_PCHelpSystem cooldown = screen.helpButton.AddComponent<BG_PCHelpSystem>();
        cooldown.helpType = HelpType.HINT;
        cooldown.fillImage = new GameObject("Fill", typeof(RectTransform));
        cooldown.fillImage.AddComponent<Image>();
        cooldown.fullParticle = Make<Coffee.UIExtensions.UIParticle>("Particle");
        Host.EndScene();
        Host.Step();

        // An easy profile's hint refills in 15 s; 5 s in, the dialog queue swaps the gameplay menu out for a second.
        BG_PCHelpEventListener.Instance.StartTimer();
        Host.Run(5f);
        // The whole menu, with the hint button and its cooldown, goes inactive for 1 s.
        menu.SetActive(false);
        Host.Run(1f);
        menu.SetActive(true);
        Host.Run(9.5f);
        // 5 + 1 + 9.5 = 15.5 s have passed, yet the hint is not ready. The second spent inactive
        // was not counted, leaving 14.5 s.
        Assert.False(cooldown.helpReady);
        Host.Run(1f);
        // 15.5 s of active time is past the 15 s refill, and the button can be pressed again.
        Assert.True(cooldown.helpReady);
        Assert.True(screen.helpButton.GetComponent<Button>().interactable);
    }

    [Fact]
    public void TheHelpDialogShowsTheVariantsForTheBalancesTheTutorialStepAndAMinigameThatIsNext()
    {
        TaskCollection tasks = ScriptableObject.CreateInstance<TaskCollection>();
        tasks.isActive = true;
        // The safe's step is done by completing its minigame rather than by a click.
        TaskCondition solve = new TaskCondition { conditionEvent = ConditionEvent.CompleteMiniGame, interactableNames = new List<string> { "Safe" } };
        tasks.tasks = new List<SingleTask> { new SingleTask { conditions = new List<TaskCondition> { solve } } };
        UserInventory inventory = ScriptableObject.CreateInstance<UserInventory>();
        // No hints, so the dialog offers the "missing" hint variant first.
        inventory.hintsBalance = 0;

        Host.BeginScene();
        Make<BG_ProfileData>("BG_ProfileData").profileName = "P";
        Make<EconomyManager>("EconomyManager").inventory = inventory;
        Make<MinigameController>("MinigameController");
        HintManager hints = Make<HintManager>("HintManager");
        // Its Start reads the loaded level; the level is set as HintManager.Setup sets it.
        hints.enabled = false;
        // HintManager is disabled, so its level and task collection are set by hand.
        hints.currentLevel = ScriptableObject.CreateInstance<SingleLevel>();
        hints.currentLevel.taskCollection = new[] { tasks };
        BgTutorialDialog tutorial = Make<BgTutorialDialog>("TutorialDialog");
        MinigameObject safe = Make<MinigameObject>("Safe");
        // The safe counts as present in the scene.
        safe.isInScene = true;
        GameObject go = new GameObject("HelpDialog", typeof(RectTransform));
        // Inactive until the test opens it. Activation is when the dialog picks its variants.
        go.SetActive(false);
        HelpDialog help = go.AddComponent<HelpDialog>();
        help.inventory = inventory;
        // Five variant buttons. The tests identify them only by position in the list.
        for (int i = 0; i < 5; i++)
        {
            help.helpButtons.Add(new GameObject("Variant" + i, typeof(RectTransform)));
        }
        help.hintButtonTutorial = new GameObject("TutorialHint", typeof(RectTransform)).AddComponent<Button>();
        help.skipButtonTutorial = new GameObject("TutorialSkip", typeof(RectTransform)).AddComponent<Button>();
        help.closePanel = new GameObject("Close", typeof(RectTransform)).AddComponent<Button>();
        Host.EndScene();
        Host.Step();
        // A snapshot of which variants are active, in list order.
        bool[] Shown() => help.helpButtons.ConvertAll(b => b.activeSelf).ToArray();

        // A finished tutorial step's event (as the Inspector wires it) sets help step 1, which allows only the hint;
        // no hints left shows the "missing" hint, one skip the active skip.
        BG_TutorialStep step = new BG_TutorialStep { onFinishEvent = new BgEvent { eventToInvoke = new UnityEngine.Events.UnityEvent() } };
        step.onFinishEvent.eventToInvoke.AddListener(() => tutorial.SetTutorialUiStep(1));
        step.onFinishEvent.Invoke();
        // Opening the dialog applies tutorial step 1 and the current balances.
        go.SetActive(true);
        Assert.True(help.hintButtonTutorial.interactable);
        Assert.False(help.skipButtonTutorial.interactable);
        Assert.False(help.closePanel.gameObject.activeSelf);
        // With 0 hints, variant 2 is shown as the missing hint and variant 3 as the skip.
        Assert.Equal(new[] { false, false, true, true, false }, Shown());

        PurchasableItem pack = ScriptableObject.CreateInstance<PurchasableItem>();
        pack.itemType = PurchasableItem.ItemType.Hints;
        pack.amount = 2;
        // Buying two hints changes the variants while the dialog stays open: variant 0 replaces
        // variant 2.
        EconomyManager.instance.ItemPurchased(pack);
        Assert.Equal(new[] { true, false, false, true, false }, Shown());

        // The zoom zone's reaction makes the next task's minigame current: the hint shows disabled.
        safe.SetCurrentMG(safe);
        go.SetActive(false);
        go.SetActive(true);
        // Closing and reopening makes the dialog read the new current minigame, so variant 1, the
        // disabled hint, replaces variant 0.
        Assert.Equal(new[] { false, true, false, true, false }, Shown());
    }
}
