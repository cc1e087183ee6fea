// Achievements and live events.
using System;
using System.Collections.Generic;
using Economy;
using Economy.Inventory;
using Economy.Rewards;
using Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>
/// Drives the achievement, notification, achievement window, dialogue reading and live event code
/// through hand-built MainScene objects, then checks their counters, UI state, dialog requests and
/// what they save to PlayerPrefs. Most tests call BeginMainScene, add the objects their route
/// needs, then call EndMainScene, which records UIManager's dialog requests into shown and closed,
/// runs a frame and loads achievements. Four event tests build their scene through BeginEventScene,
/// which itself calls BeginMainScene. Two tests end a session with Host.Quit, Host.Reset and
/// Host.SetDataFolder, so the second scene reads what the first saved.
/// </summary>
public class AchievementEventTests : GameTest, IDisposable
{
    /// <summary>
    /// Set by BeginMainScene for each scene it builds, so a second scene in the same test replaces
    /// them.
    /// </summary>
    private UserInventory inventory;
    private AchievementController achievements;
    private BgDayController dayController;
    /// <summary>
    /// Every DialogIDs raised by UIManager.instance's showDialog and closeDialog after EndMainScene
    /// hooks them, in order. The tests compare whole lists, so one extra request makes them fail.
    /// </summary>
    private readonly List<DialogIDs> shown = new List<DialogIDs>();
    private readonly List<DialogIDs> closed = new List<DialogIDs>();

    /// <summary>Unhooks the static game events, as disabling the listeners does, before the world is cleared.</summary>
    void IDisposable.Dispose()
    {
        foreach (AchievementListener listener in UnityEngine.Object.FindObjectsOfType<AchievementListener>())
        {
            listener.enabled = false;
        }
        foreach (AchievementNotification toast in UnityEngine.Object.FindObjectsOfType<AchievementNotification>())
        {
            toast.enabled = false;
        }
        foreach (BG_LevelStreakController streak in UnityEngine.Object.FindObjectsOfType<BG_LevelStreakController>())
        {
            streak.enabled = false;
        }
        foreach (DialogueReaderHelper reader in UnityEngine.Object.FindObjectsOfType<DialogueReaderHelper>())
        {
            reader.enabled = false;
        }
        // A bare Dispose() call cannot reach this explicit interface implementation, so it binds
        // to the inherited public Dispose and does not recurse.
        Dispose();
    }

    /// <summary>
    /// Gives a new GameObject with a RectTransform. SetParent with worldPositionStays false keeps
    /// its local layout, and a null parent leaves it at the scene root.
    /// </summary>
    private static GameObject Ui(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Builds an achievement with a single step whose description is the title plus "!" and whose
    /// reward is goal × 10 coins. For example, Goal(PICK, 1, ...) pays 10 coins, the amount the
    /// window test expects after one claim.
    /// </summary>
    private static Achievement Goal(GoalType type, int goal, bool active, string title)
    {
        Achievement a = ScriptableObject.CreateInstance<Achievement>();
        a.goalType = type;
        a.step = new AchievementStep { goalAmount = goal, isActive = active, title = title, description = title + "!" };
        a.step.reward = ScriptableObject.CreateInstance<RewardableItem>();
        a.step.reward.rewards = new List<RewardableItem.OneReward> { new RewardableItem.OneReward { itemType = RewardableItem.OneReward.ItemType.Coins, amount = goal * 10 } };
        return a;
    }

    /// <summary>
    /// MainScene's profile, economy, day controller, sound manager, achievement controller with its listener, and
    /// UIManager, whose dialog requests are recorded (its queue is not this route).
    /// </summary>
    private void BeginMainScene(params Achievement[] list)
    {
        Host.BeginScene();
        // The tests read the per-profile PlayerPrefs keys under this name as a prefix, such as
        // "AnaLocalAchievements" and "AnaDialogueReaderSkip".
        Make<BG_ProfileData>("ProfileData").profileName = "Ana";
        inventory = ScriptableObject.CreateInstance<UserInventory>();
        Make<EconomyManager>("EconomyManager").inventory = inventory;
        dayController = Make<BgDayController>("BgDayController");
        // One snapshot named Standard and two groups. MixerController looks that snapshot up by
        // the same name, so the two names must match.
        AudioMixer mixer = Host.CreateAudioMixer("Mixer", new[] { "Standard" }, new[] { "UISounds", "Music" });
        Make<SoundManager>("SoundManager").defaultAudioMixer = mixer;
        Make<MixerController>("MixerController").standardSnapshot = mixer.FindSnapshot("Standard");
        achievements = Make<AchievementController>("AchievementController");
        // A copy of the passed array, so achievements.achievements[i] is the i-th Achievement
        // given, which is how the tests index it.
        achievements.achievements = new List<Achievement>(list);
        Make<AchievementListener>("AchievementListener").achievementController = achievements;
        Make<UIManager>("UIManager").enabled = false;
    }

    /// <summary>Ends the scene, runs its first frame and loads the profile's progress (FirebaseCustomController.Start).</summary>
    private void EndMainScene()
    {
        Host.EndScene();
        // Hooked only after EndScene, because UIManager.instance is read here. Host.Step comes
        // next, so requests made in that frame are recorded too.
        UIManager.instance.showDialog.AddListener(shown.Add);
        UIManager.instance.closeDialog.AddListener(closed.Add);
        Host.Step();
        // Runs last, so any saved progress is applied to the very Achievement objects the test
        // holds and later asserts.
        achievements.LoadAchievements();
    }

    [Fact]
    public void ASkipCompletesTheActiveSkipStepOnceActivatesTheNextAndSavesTheProgress()
    {
        // first is active and needs one skip. second starts inactive and needs three, so it can
        // only move after first completes.
        Achievement first = Goal(GoalType.USE_SKIP, 1, true, "Skipper"), second = Goal(GoalType.USE_SKIP, 3, false, "Skipper II");
        BeginMainScene(first, second, Goal(GoalType.USE_HINT, 1, true, "Hinter"));
        // Two skips in stock, so both clicks below have one to spend.
        inventory.skipsBalance = 2;
        SingleLevel level = ScriptableObject.CreateInstance<SingleLevel>();
        level.name = "Room_05_01";
        Make<LevelManager>("LevelManager").singleLevel = level;
        // Kept disabled, so only the objects the skip route reads take part.
        Make<SingleLevelController>("SingleLevelController").enabled = false;
        Make<HOLevelOrder>("HOLevelOrder");
        Make<ReactionController>("ReactionController");
        HintManager hints = Make<HintManager>("HintManager");
        EndMainScene();
        List<string> toasts = new List<string>();
        // Collects only the titles. It is removed again before the asserts, so the static event
        // keeps no listener from this test.
        AchievementController.AchievementNotification listener = (title, desc, icon) => toasts.Add(title);
        AchievementController.OnAchievementNotification += listener;

        // The first click completes Skipper (1/1) and activates Skipper II. The second click adds
        // 1 to Skipper II, giving 1/3, and raises no second toast.
        hints.SkipButtonClicked();
        hints.SkipButtonClicked();
        AchievementController.OnAchievementNotification -= listener;
        Assert.Equal(new[] { "Skipper" }, toasts);
        Assert.True(first.step.isCompleted);
        Assert.Equal(1, first.step.GetCurrentAmount());
        Assert.True(second.step.isActive);
        Assert.Equal(1, second.step.GetCurrentAmount());
        // Index 2 is the hint achievement, which skips leave untouched.
        Assert.False(achievements.achievements[2].step.isCompleted);
        Assert.True(achievements.achievementRewardToCollect);
        // The saved list keeps the order given: index 0 is Skipper and index 1 is Skipper II.
        AchievementsDataJson saved = JsonUtility.FromJson<AchievementsDataJson>(PlayerPrefs.GetString("AnaLocalAchievements"));
        Assert.True(saved.achievements[0].step.isCompleted && saved.achievements[1].step.isActive);
        Assert.Equal(1, saved.achievements[1].step.GetCurrentAmount());
    }

    [Fact]
    public void AnAchievementAddedByAnUpdateLeavesTheSavedProgressLoadedAndStillSaved()
    {
        Achievement hints = Goal(GoalType.USE_HINT, 5, true, "Hinter");
        BeginMainScene(hints);
        EndMainScene();
        // 2 of 5 hints. Host.Quit then writes PlayerPrefs to the data folder, and Reset plus
        // SetDataFolder make the next scene read that file.
        achievements.IncrementAchievement(GoalType.USE_HINT, 2);
        Host.Quit();
        Host.Reset();
        Host.SetDataFolder(dataFolder);

        // A fresh Achievement object, as a new run would load, followed by a second achievement
        // appended the way an update would add one.
        hints = Goal(GoalType.USE_HINT, 5, true, "Hinter");
        BeginMainScene(hints, Goal(GoalType.USE_SKIP, 1, true, "Skipper"));
        EndMainScene();
        // The saved 2 lands on the first achievement even though the list is now longer. One more
        // hint makes 3, and the save still holds it at index 0.
        Assert.Equal(2, hints.step.GetCurrentAmount());
        achievements.IncrementAchievement(GoalType.USE_HINT, 1);
        Assert.Equal(3, JsonUtility.FromJson<AchievementsDataJson>(PlayerPrefs.GetString("AnaLocalAchievements")).achievements[0].step.GetCurrentAmount());
    }

    [Fact]
    public void UsingATimeItemAndSpendingEnergyAdvanceTheirAchievements()
    {
        // Timer completes at one use. Spender needs 50, so 20 energy leaves it at 20 without
        // completing.
        Achievement time = Goal(GoalType.USE_TIME, 1, true, "Timer"), energy = Goal(GoalType.SPEND_ENERGY, 50, true, "Spender");
        BeginMainScene(time, energy);
        Make<LevelManager>("LevelManager").enabled = false;
        Make<BG_GameplayTimer>("GameplayTimer");
        DorbeRia.BG_EnergySystem holder = Make<DorbeRia.BG_EnergySystem>("BG_EnergySystem");
        holder.maxEnergy = 100;
        holder.regenerateRate = 300;
        HintManager hints = Make<HintManager>("HintManager");
        // Its Start reads the loaded level, which is not this route.
        hints.enabled = false;
        EndMainScene();
        // A second frame after the one EndMainScene runs.
        Host.Step();

        // The HUD's time button, then the F key's 20 energy.
        hints.TimeButtonClicked();
        Host.KeyDown(KeyCode.F);
        Host.Step();
        Assert.True(time.step.isCompleted);
        Assert.Equal(20, energy.step.GetCurrentAmount());
    }

    [Fact]
    public void FinishingALevelInItsLastSecondAdvancesTheLastSecondAchievement()
    {
        Achievement lastSecond = Goal(GoalType.BEAT_LEVEL_LAST_SECOND, 1, true, "Just in time");
        BeginMainScene(lastSecond);
        Make<LevelManager>("LevelManager");
        // Only its level index is read; its Start loads levels, which is not this route.
        Make<LevelOrder>("LevelOrder").enabled = false;
        BgInteractableCollection collection = Make<BgInteractableCollection>("BgInteractableCollection");
        BG_GameplayTimer timer = Make<BG_GameplayTimer>("GameplayTimer");
        timer.timerText = Ui("TimerText").AddComponent<TextMeshProUGUI>();
        // One starting value of 3, the countdown length against which the 3.5 s run below is
        // measured.
        timer.timerStartingValues = new List<int> { 3 };
        EndMainScene();
        // Raised by hand, as the end of level loading would raise it.
        LevelManager.instance.onLoadFinish.Invoke();

        // 2 s before the countdown starts, then 1.5 s off; the collection's finish, as its last object raises it.
        Host.Run(3.5f);
        collection.onLevelFinishAction();
        Assert.True(lastSecond.step.isCompleted);
    }

    [Fact]
    public void NotificationsShowOneAtATimeAndTheNextFollowsWhenTheShownOneHides()
    {
        BeginMainScene(Goal(GoalType.PICK, 1, true, "Picker"), Goal(GoalType.PICK, 1, true, "Collector"), Goal(GoalType.PICK, 1, true, "Hoarder"));
        // The toast gets an Animator whose triggers the host records, plus the title, description
        // and icon it fills.
        AchievementNotification toast = Ui("AchievementNotification").AddComponent<AchievementNotification>();
        toast.notificationAnimator = toast.gameObject.AddComponent<Animator>();
        toast.title = Ui("Title", toast.transform).AddComponent<TextMeshProUGUI>();
        toast.description = Ui("Description", toast.transform).AddComponent<TextMeshProUGUI>();
        toast.icon = Ui("Icon", toast.transform).AddComponent<Image>();
        EndMainScene();
        // The host keeps this list for the Animator and the test reads it again after each step,
        // so it grows with later triggers.
        IReadOnlyList<string> triggers = Host.AnimatorTriggers(toast.notificationAnimator);

        // A picked object completes all three at once (BgInteractableObject's PICK increment).
        achievements.IncrementAchievement(GoalType.PICK, 1);
        // Only Picker is shown, while Collector and Hoarder wait in the queue.
        Assert.Equal(new[] { "ShowDialog" }, triggers);
        Assert.Equal("Picker", toast.title.text);
        Assert.Equal("Picker!", toast.description.text);

        // After 3.1 s the first toast closes and the queued Collector is shown.
        Host.Run(3.1f);
        Assert.Equal(new[] { "ShowDialog", "CloseDialog", "ShowDialog" }, triggers);
        Assert.Equal("Collector", toast.title.text);

        // A click hides it at once; the queued one waits for the next notification.
        toast.OnClickHideNotification();
        Host.Run(3.1f);
        Assert.Equal(new[] { "ShowDialog", "CloseDialog", "ShowDialog", "CloseDialog" }, triggers);
        // Hoarder is still queued: no ShowDialog followed the CloseDialog caused by the click.
        Assert.Equal("Collector", toast.title.text);
    }

    [Fact]
    public void TheWindowSortsClaimablesLastAndPaysACompletedRewardOnceThenClosesToTheHub()
    {
        // done is complete and unclaimed at 1/1, going is active at 1/3, and locked is inactive
        // with a goal of 5.
        Achievement done = Goal(GoalType.PICK, 1, true, "Picker"), going = Goal(GoalType.USE_HINT, 3, true, "Hinter"), locked = Goal(GoalType.PICK, 5, false, "Collector");
        done.step.SetCurrentAmount(1);
        done.step.isCompleted = true;
        going.step.SetCurrentAmount(1);
        BeginMainScene(done, going, locked);
        GameObject window = Ui("AchievementsDialog");
        // Kept inactive, so the SetActive(true) after EndMainScene opens the window with the
        // progress already loaded.
        window.SetActive(false);
        AchievementSorting sorting = window.AddComponent<AchievementSorting>();
        sorting.scrollView = window.AddComponent<ScrollRect>();
        sorting.scrollView.content = Ui("Content", window.transform).GetComponent<RectTransform>();
        List<AchievementUI> rows = new List<AchievementUI>();
        foreach (Achievement a in new[] { done, going, locked })
        {
            AchievementUI row = Ui(a.step.title, sorting.scrollView.content).AddComponent<AchievementUI>();
            row.achievementData = a;
            row.icon = Ui("Icon", row.transform).AddComponent<Image>();
            // Each row gets a TextMeshProUGUI child for each of these names, which is passed to
            // Set under the same name.
            foreach (string text in new[] { "title", "description", "rewardAmount", "progressBarText" })
            {
                Set(row, text, Ui(text, row.transform).AddComponent<TextMeshProUGUI>());
            }
            row.fillBar = Ui("Fill", row.transform);
            row.fillBar.AddComponent<Image>();
            row.checkmark = Ui("Checkmark", row.transform);
            row.checkmark.SetActive(false);
            row.claimButton = Ui("Claim", row.transform);
            // The claim button calls ClaimReward on its own row. Host.ClickButton presses it
            // below.
            row.claimButton.AddComponent<Button>().onClick.AddListener(row.ClaimReward);
            row.inactiveClaimButton = Ui("InactiveClaim", row.transform);
            row.reward = Ui("Reward", row.transform);
            sorting.achievements.Add(row.gameObject);
            rows.Add(row);
        }
        EndMainScene();

        window.SetActive(true);
        // After opening, the sibling order is going 0, locked 1 and done 2, so the claimable row
        // is last.
        Assert.Equal(new[] { 2, 0, 1 }, rows.ConvertAll(r => r.transform.GetSiblingIndex()));
        Assert.Equal("1/3", rows[1].progressBarText.text);
        Assert.True(rows[0].checkmark.activeSelf && !rows[1].checkmark.activeSelf);
        // Claim only on the completed, unclaimed row; the unfinished ones show the inactive claim.
        Assert.True(rows[0].claimButton.activeSelf && !rows[0].inactiveClaimButton.activeSelf && rows[0].reward.activeSelf);
        Assert.True(!rows[1].claimButton.activeSelf && rows[1].inactiveClaimButton.activeSelf && !rows[2].claimButton.activeSelf);

        // Two clicks on done's claim pay 10 coins only once (goal 1 × 10). The click on going's
        // hidden claim button adds nothing.
        Host.ClickButton(rows[0].claimButton);
        Host.ClickButton(rows[0].claimButton);
        Host.ClickButton(rows[1].claimButton);
        Assert.Equal(10, inventory.coinsBalance);
        Assert.True(done.step.rewardCollected);
        Assert.False(achievements.achievementRewardToCollect);
        Assert.True(JsonUtility.FromJson<AchievementsDataJson>(PlayerPrefs.GetString("AnaLocalAchievements")).achievements[0].step.rewardCollected);
        // Reopened, the collected row shows neither claim nor its reward.
        window.SetActive(false);
        window.SetActive(true);
        Assert.True(!rows[0].claimButton.activeSelf && !rows[0].inactiveClaimButton.activeSelf && !rows[0].reward.activeSelf);

        // After 0.6 s the window has closed itself and requested the hub, exactly one request of
        // each kind.
        window.AddComponent<AchievementWindowHelper>().CloseAchievementWindow();
        Host.Run(0.6f);
        Assert.Equal(new[] { DialogIDs.AchievementsDialog }, closed);
        Assert.Equal(new[] { DialogIDs.MainHub }, shown);
    }

    [Fact]
    public void AFinishedDayCountsTowardEveryReadDialoguesStepUnlessADialogueWasSkippedThatDay()
    {
        // The player skipped a dialogue before quitting yesterday's session.
        PlayerPrefs.SetInt("AnaDialogueReaderSkip", 1);
        // Reader needs one finished day. Avid reader needs five and starts inactive, yet both
        // count.
        Achievement reader = Goal(GoalType.READ_DIALOGUES, 1, true, "Reader"), avid = Goal(GoalType.READ_DIALOGUES, 5, false, "Avid reader");
        BeginMainScene(reader, avid);
        // Three days, so each of the two finishes below has a next day to move to.
        for (int d = 1; d <= 3; d++)
        {
            BgDay day = ScriptableObject.CreateInstance<BgDay>();
            day.dayID = d;
            day.tasks = new List<BgTasks>();
            dayController.days.Add(day);
        }
        Make<BG_SpecialOfferController>("BG_SpecialOfferController").enabled = false;
        // A finished day also re-arms the special offer (event 2).
        BG_IngameEvent offer = ScriptableObject.CreateInstance<BG_IngameEvent>();
        offer.eventID = 2;
        Make<BG_EventController>("BG_EventController").allEvents = new List<BG_IngameEvent> { offer };
        Make<DialogueReaderHelper>("DialogueReaderHelper");
        EndMainScene();

        // The skip flag stored before this scene makes the first finished day count nothing,
        // though the current day still moves on to 2.
        dayController.FinishCurrentDay();
        Assert.Equal(0, reader.step.GetCurrentAmount());
        Assert.Equal(2, dayController.GetCurrentDay().dayID);

        // The second day adds 1 to both steps: Reader completes at 1/1, and the inactive Avid
        // reader reaches 1/5.
        dayController.FinishCurrentDay();
        Assert.Equal(1, reader.step.GetCurrentAmount());
        Assert.Equal(1, avid.step.GetCurrentAmount());
        Assert.True(reader.step.isCompleted);
    }

    /// <summary>
    /// The "no mistakes" event (id 1: level streak, won first try, 5 s long) that starts once one level is done, with
    /// stages of 3, 5 and 7 wins, in a scene with the event, streak and offer controllers and an open main hub.
    /// </summary>
    private BG_IngameEvent BeginEventScene()
    {
        BG_IngameEvent streak = ScriptableObject.CreateInstance<BG_IngameEvent>();
        streak.eventID = 1;
        streak.eventType = IngameEventType.LEVEL_STREAK;
        streak.startingCondition = EventStartingCondition.LEVEL_REACHED;
        // Level 1, with the two Completed levels and the Active one below, so the event's level
        // counts as reached when events load.
        streak.activateAtLevel = 1;
        streak.incrementCondition = EventIncrementCondition.LEVEL_WIN_FIRST_TRY;
        streak.isTimedEvent = true;
        streak.eventDuration = 5;
        streak.streakEnded = EventWindowsList.NoMistakeStreakOver;
        streak.eventExpired = EventWindowsList.NoMistakeExpired;
        // Three stages with targets 3, 5 and 7. The streak test's fourth win shows a win goes to
        // the first stage that is not yet full.
        foreach (int target in new[] { 3, 5, 7 })
        {
            BG_IngameEventStage stage = ScriptableObject.CreateInstance<BG_IngameEventStage>();
            stage.target = target;
            stage.stageReward = ScriptableObject.CreateInstance<RewardableItem>();
            streak.eventStages.Add(stage);
        }
        BeginMainScene();
        LevelOrder order = Make<LevelOrder>("LevelOrder");
        order.enabled = false;
        foreach (SingleLevel.LevelState state in new[] { SingleLevel.LevelState.Completed, SingleLevel.LevelState.Completed, SingleLevel.LevelState.Active })
        {
            SingleLevel level = ScriptableObject.CreateInstance<SingleLevel>();
            level.levelState = state;
            order.defaultLevels.Add(level);
        }
        BG_EventController events = Make<BG_EventController>("BG_EventController");
        events.allEvents = new List<BG_IngameEvent> { streak };
        events.additiveShopGO = new GameObject("AdditiveShop");
        events.additiveShopGO.SetActive(false);
        Make<BG_SpecialOfferController>("BG_SpecialOfferController").enabled = false;
        Make<BG_LevelStreakController>("BG_LevelStreakController");
        // The hub's icons listen once it is shown; its own widgets are not this route.
        GameObject hub = Ui("MainHub");
        hub.SetActive(false);
        // The instance is set by hand while its GameObject is inactive, and isMainHubEnabled marks
        // the hub as open.
        BgMainHubDialog.instance = hub.AddComponent<BgMainHubDialog>();
        BgMainHubDialog.instance.isMainHubEnabled = true;
        return streak;
    }

    [Fact]
    public void AnEventAddedByAnUpdateLeavesTheSavedEventLoadedAndStillSaved()
    {
        BeginMainScene();
        BG_EventController events = Make<BG_EventController>("BG_EventController");
        // One event now, then two in the second session, as an update that adds an event would
        // list them.
        events.allEvents = new List<BG_IngameEvent> { ScriptableObject.CreateInstance<BG_IngameEvent>() };
        EndMainScene();
        events.LoadEvents();
        events.allEvents[0].isActive = true;
        // As the energy system stores the session's end.
        PlayerPrefs.SetString("LastPlayedDateTime", DateTime.Now.ToBinary().ToString());
        // Quit writes PlayerPrefs. Reset and SetDataFolder start a new session that reads that
        // file.
        Host.Quit();
        Host.Reset();
        Host.SetDataFolder(dataFolder);

        BeginMainScene();
        events = Make<BG_EventController>("BG_EventController");
        events.allEvents = new List<BG_IngameEvent> { ScriptableObject.CreateInstance<BG_IngameEvent>(), ScriptableObject.CreateInstance<BG_IngameEvent>() };
        EndMainScene();
        events.LoadEvents();
        // The saved isActive is applied to the first event. Setting the new second event and
        // saving writes it at index 1 of LocalEvents.
        Assert.True(events.allEvents[0].isActive);
        events.allEvents[1].isActive = true;
        events.SaveChanges();
        Assert.True(JsonUtility.FromJson<EventDataHolderWrapper>(PlayerPrefs.GetString("LocalEvents")).events[1].ingameEvent.isActive);
    }

    [Fact]
    public void TheStreakEventStartsAtItsLevelCountsWinsFailsOnALossAndOffersAnExtensionWhenItTimesOut()
    {
        BG_IngameEvent streak = BeginEventScene();
        List<bool> icon = new List<bool>();
        // Records each bool the icon event raises, in order.
        BG_EventController.EnableEventIcon listener = icon.Add;
        BG_EventController.OnEnableLevelsInRowEvent += listener;
        EndMainScene();
        BG_EventController events = BG_EventController.Instance;
        BG_LevelStreakController wins = BG_LevelStreakController.Instance;

        // Loaded at start, checked on the hub.
        events.LoadEvents();
        events.CheckForUnlockedEvents();
        Host.Step();
        Assert.True(streak.isActive && streak.started && events.eventToShow);
        // remainingDuration starts at the eventDuration of 5.
        Assert.Equal(5, streak.remainingDuration);
        Assert.Equal(new[] { true }, icon);

        // Four wins: three fill stage 0 (target 3), the fourth gives stage 1 its first win, and a
        // special offer is armed.
        for (int i = 0; i < 4; i++)
        {
            wins.ContinueStreak();
        }
        Assert.True(streak.eventStages[0].isCompleted);
        Assert.Equal(1, streak.eventStages[1].current);
        Assert.True(BG_SpecialOfferController.Instance.specialOffer);

        // A level lost: the streak fails and counts no more wins until the player keeps the progress.
        wins.EndStreak();
        wins.ContinueStreak();
        events.CheckForActiveEvents();
        Assert.True(streak.isFailed);
        // The win after the loss is ignored, so stage 1 stays at 1.
        Assert.Equal(1, streak.eventStages[1].current);
        Assert.Equal(EventWindowsList.NoMistakeStreakOver, events.activeWindow);
        // KeepProgress clears the failure, so the next win counts and stage 1 reaches 2.
        events.KeepProgress(IngameEventType.LEVEL_STREAK);
        wins.ContinueStreak();
        Assert.Equal(2, streak.eventStages[1].current);

        // Each tick takes a little over a second; the fifth times it out and hides the icon.
        Host.Run(8f, 0.25f);
        // Removed before the asserts. The last entry in icon is false, the hide raised at the
        // time-out.
        BG_EventController.OnEnableLevelsInRowEvent -= listener;
        Assert.True(streak.remainingDuration < 0);
        Assert.Equal(false, icon[icon.Count - 1]);
        // A timed-out event that has not been extended stays active and offers the expired window.
        // ExtendEventDuration(1) then adds 86400 s, as the windows test's 5 + 86400 shows, and the
        // save holds isFailed false.
        events.CheckForActiveEvents();
        Assert.Equal(EventWindowsList.NoMistakeExpired, events.activeWindow);
        Assert.True(streak.isActive);
        events.ExtendEventDuration(1);
        Assert.True(streak.remainingDuration > 86000);
        Assert.Contains("\"isFailed\":false", PlayerPrefs.GetString("LocalEvents"));
    }

    [Fact]
    public void WithNothingSavedTheReadyHubStartsTheReachedEventSavesItShowsItsIconAndOpensItsIntroWindow()
    {
        BG_IngameEvent streak = BeginEventScene();
        Make<Firebase.FirebaseCustomController>("FirebaseCustomController");
        BGIconsPanel panel = Make<BGIconsPanel>("IconsPanel");
        // One FLAWLESS icon on the left side, hidden until the event shows it.
        panel.icons.Add(new IconInfo { iconName = IconName.FLAWLESS, iconPrefferedSide = IconSide.LEFT, iconGOLeft = Ui("FlawlessIcon") });
        panel.icons[0].iconGOLeft.SetActive(false);
        GameObject dialog = Ui("EventsDialog");
        dialog.SetActive(false);
        BG_EventsWindows windows = dialog.AddComponent<BG_EventsWindows>();
        // Only the intro window is registered, so it is the one the dialog can show.
        windows.windows.Add(new EventWindowsData { windowId = EventWindowsList.NoMistakeIntro, windowObject = Ui("Intro", dialog.transform) });
        // This time the hub itself, shown from the start: it is ready once its content brings the tutorial object.
        BgMainHubDialog hub = BgMainHubDialog.instance;
        hub.isMainHubEnabled = false;
        hub.playButton = Ui("Play", hub.transform).AddComponent<Button>();
        hub.taskNotificationButton = Ui("TaskNotification", hub.transform).AddComponent<Button>();
        Ui("Glow", hub.taskNotificationButton.transform);
        hub.gameObject.SetActive(true);
        EndMainScene();
        // EndMainScene has already saved LocalEvents, yet the event has not started, because the
        // hub is not ready.
        Assert.True(PlayerPrefs.HasKey("LocalEvents"));
        Assert.False(streak.isActive);

        // Adding the tutorial object makes the hub ready. The next frame starts the event, saves
        // isActive and started, shows the icon and requests EventsDialog.
        Make<BG_TutorialObject>("Tutorial");
        Host.Step();
        Assert.True(streak.isActive && streak.started);
        Assert.Contains("\"isActive\":true,\"started\":true", PlayerPrefs.GetString("LocalEvents"));
        Assert.True(panel.icons[0].iconGOLeft.activeSelf);
        Assert.Equal(new[] { DialogIDs.EventsDialog }, shown);

        // The dialog's animation shows it: the intro window, which consumes the request.
        dialog.SetActive(true);
        Assert.True(windows.windows[0].windowObject.activeSelf);
        Assert.False(BG_EventController.Instance.eventToShow);
    }

    [Fact]
    public void ClaimingEachFilledStageHandsItsRewardToTheChestDialogAndTheLastClaimCompletesTheEvent()
    {
        BG_IngameEvent streak = BeginEventScene();
        GameObject dialog = Ui("EventsDialog");
        dialog.SetActive(false);
        BG_UILevelsInRowEvent window = dialog.AddComponent<BG_UILevelsInRowEvent>();
        // Every public GameObject field of the window gets its own child named after the field, so
        // the claim buttons and chest states have objects to toggle.
        foreach (System.Reflection.FieldInfo field in typeof(BG_UILevelsInRowEvent).GetFields())
        {
            if (field.FieldType == typeof(GameObject))
            {
                field.SetValue(window, Ui(field.Name, dialog.transform));
            }
        }
        window.timer = Ui("Timer", dialog.transform).AddComponent<TextMeshProUGUI>();
        int[] phases = { 1, 2, 3 };
        GameObject[] claims = { window.phaseOneClaim, window.phaseTwoClaim, window.phaseThreeClaim };
        for (int i = 0; i < 3; i++)
        {
            // phase is copied on each pass. A lambda reading phases[i] would see i as 3 after the
            // loop and index past the array.
            int phase = phases[i];
            claims[i].AddComponent<Button>().onClick.AddListener(() => window.CollectReward(phase));
            claims[i].SetActive(false);
            // Each stage is full and completed but unclaimed, and the event is active, before the
            // controller loads.
            streak.eventStages[i].current = streak.eventStages[i].target;
            streak.eventStages[i].isCompleted = true;
        }
        streak.isActive = true;
        List<int> completed = new List<int>();
        BG_UILevelsInRowEvent.EventRewardCollected listener = completed.Add;
        BG_UILevelsInRowEvent.OnEventRewardCollected += listener;
        EndMainScene();
        BG_EventController.Instance.LoadEvents();

        dialog.SetActive(true);
        // Opening the dialog shows phase one's claim button and its closed chest.
        Assert.True(window.phaseOneClaim.activeSelf && window.phaseOneChestClosed.activeSelf && !window.phaseOneChest.activeSelf);
        Assert.True(Host.ClickButton(window.phaseOneClaim));
        Assert.True(streak.eventStages[0].rewardCollected && !window.phaseOneClaim.activeSelf && window.phaseOneChest.activeSelf);
        Assert.True(BG_EventController.Instance.isEventReward);
        // Claiming stage 1 hands its stageReward to the controller with index 1 and requests the
        // chest dialog. The event stays active while any stage is unclaimed.
        Assert.Equal(1, BG_EventController.Instance.collectRewardIndex);
        Assert.Same(streak.eventStages[0].stageReward, BG_EventController.Instance.currentReward);
        Assert.Equal(new[] { DialogIDs.DailyRewardAnimationDialog }, shown);
        Assert.True(streak.isActive);

        // Claimed out of order: phase three sets the index to 6 and the event stays active. Phase
        // two is then the last unclaimed stage, and claiming it completes the event.
        Host.ClickButton(window.phaseThreeClaim);
        Assert.Equal(6, BG_EventController.Instance.collectRewardIndex);
        Assert.True(streak.isActive);
        Host.ClickButton(window.phaseTwoClaim);
        BG_UILevelsInRowEvent.OnEventRewardCollected -= listener;
        Assert.True(!streak.isActive && streak.isCompleted);
        // The collected event fired once per claim, each time with 1.
        Assert.Equal(new[] { 1, 1, 1 }, completed);
        Assert.Contains("\"isCompleted\":true,\"canBeExtended\"", PlayerPrefs.GetString("LocalEvents"));
    }

    [Fact]
    public void TheEventsDialogShowsOnlyTheActiveWindowAndItsButtonsResetExtendOnceAndPlay()
    {
        BG_IngameEvent streak = BeginEventScene();
        // An ended window, so the final time-out has one to name.
        streak.eventEnded = EventWindowsList.NoMistakeEnded;
        GameObject dialog = Ui("EventsDialog");
        dialog.SetActive(false);
        BG_EventsWindows windows = dialog.AddComponent<BG_EventsWindows>();
        // Only the Main and StreakOver windows. The dialog must show just the one matching
        // activeWindow.
        foreach (EventWindowsList id in new[] { EventWindowsList.NoMistakeMain, EventWindowsList.NoMistakeStreakOver })
        {
            windows.windows.Add(new EventWindowsData { windowId = id, windowObject = Ui(id.ToString(), dialog.transform) });
        }
        int played = 0;
        BG_EventController.PlayLevelEvent listener = () => played++;
        BG_EventController.OnPlayLevelEvent += listener;
        EndMainScene();
        BG_EventController events = BG_EventController.Instance;
        events.LoadEvents();
        events.CheckForUnlockedEvents();
        // One win, then a loss, fails the streak, so the check sets activeWindow to
        // NoMistakeStreakOver.
        BG_LevelStreakController.Instance.ContinueStreak();
        BG_LevelStreakController.Instance.EndStreak();
        events.CheckForActiveEvents();

        dialog.SetActive(true);
        Assert.False(windows.windows[0].windowObject.activeSelf);
        Assert.True(windows.windows[1].windowObject.activeSelf);
        Assert.False(events.eventToShow);

        // Reset clears the failure and empties stage 0. The extension adds 86400 s to the 5 left,
        // giving 86405.
        windows.NoMistakesReset();
        Assert.False(streak.isFailed);
        Assert.Equal(0, streak.eventStages[0].current);
        windows.ExtendEventDuration();
        Assert.Equal(5 + 86400, streak.remainingDuration);
        // Extended once: the next time-out ends the event instead of offering more time.
        streak.remainingDuration = -1;
        events.CheckForActiveEvents();
        Assert.Equal(EventWindowsList.NoMistakeEnded, events.activeWindow);
        Assert.False(streak.isActive);

        // PlayLevel raises OnPlayLevelEvent once and clears activeWindow. After a frame, the
        // events dialog has closed and the hub has been requested.
        windows.PlayLevel();
        Host.Step();
        BG_EventController.OnPlayLevelEvent -= listener;
        Assert.Equal(1, played);
        Assert.Null(events.activeWindow);
        Assert.Equal(new[] { DialogIDs.EventsDialog }, closed);
        Assert.Equal(new[] { DialogIDs.MainHub }, shown);
    }

    [Fact]
    public void SavedTrackerEventProgressIsKeptWhileItsDefinitionLoadsAtStart()
    {
        // A new key on every run, so the addressable registered under it cannot collide with
        // another test's.
        string key = Guid.NewGuid().ToString("N");
        BGEventSystem.EventTracker definition = new GameObject("Event7").AddComponent<BGEventSystem.EventTracker>();
        Set(definition, "id", 7);
        Set(definition, "tasks", new List<BGEventSystem.TaskTracker>());
        Host.RegisterAddressable(key, definition);
        // Progress for event 7 at task 1 is saved before the scene exists, as a previous session
        // would leave it.
        Serializer.SaveEvents(new HashSet<BGEventSystem.EventData> { new BGEventSystem.EventData { id = 7, currentTaskIndex = 1, tasks = new List<BGEventSystem.TaskData>(), timeStarted = Assets.Scripts.DateConverter.GetNowString() } });
        Host.BeginScene();
        BGEventSystem.EventSystemController controller = Make<BGEventSystem.EventSystemController>("EventSystemController");
        Set(controller, "allEventsRef", new[] { new UnityEngine.AddressableAssets.AssetReference(key) });
        Host.EndScene();
        // Three frames give the controller time to load the referenced definition. The saved event
        // 7 must still be at task 1 afterward.
        Host.RunFrames(3);

        Assert.Contains(Serializer.LoadEvents<HashSet<BGEventSystem.EventData>>(), e => e.id == 7 && e.currentTaskIndex == 1);
    }
}
