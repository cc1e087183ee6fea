// Story progression (days, tasks, stars and decor upgrades).
using System.Collections.Generic;
using System.Reflection;
using DorbeRia;
using Economy;
using Economy.Inventory;
using Interfaces.Interactable;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>
/// Story tests share one builder; the shown and closed lists record every dialog request made after
/// BuildStory subscribes them.
/// </summary>
public class StoryTests : GameTest
{
    private UserInventory inventory;
    private BgDayController days;
    private BgMainHubDialog hub;
    /// <summary>
    /// xUnit creates a new instance for each test, so these lists start empty in every test.
    /// </summary>
    private readonly List<DialogIDs> shown = new List<DialogIDs>();
    private readonly List<DialogIDs> closed = new List<DialogIDs>();

    /// <summary>
    /// The one name fills taskName, the description and the localized text, so the dialog text the
    /// tests compare reads the same whichever of them is displayed.
    /// </summary>
    private static BgTasks Task(int id, int price, string name)
    {
        ScriptableText text = ScriptableObject.CreateInstance<ScriptableText>();
        text.textData = name;
        return new BgTasks { taskID = id, taskPrice = price, taskName = name, taskDescription = name, localizedText = text };
    }

    private static BgDay Day(int id, params BgTasks[] tasks)
    {
        BgDay day = ScriptableObject.CreateInstance<BgDay>();
        day.dayID = id;
        day.tasks = new List<BgTasks>(tasks);
        return day;
    }

    /// <summary>
    /// MainScene's story layer for profile "P" (intro seen) with the given days: the day controller and the managers it
    /// calls, the hub, and the UI manager as a recorder of dialog requests (its queue is DialogTests' route).
    /// </summary>
    private void BuildStory(int stars, params BgDay[] dayList)
    {
        // Saved under the profile's P prefix before the scene starts.
        PlayerPrefs.SetString("PintroShown", "introShown");
        Host.BeginScene();
        new GameObject("Assets");
        Make<BG_ProfileData>("BG_ProfileData").profileName = "P";
        UIManager ui = Make<UIManager>("UIManager");
        ui.enabled = false;
        ui.gameplayBlocker = new GameObject("GameplayBlocker");
        Camera camera = Make<Camera>("Main Camera");
        camera.tag = "MainCamera";
        camera.orthographic = true;
        camera.transform.position = new Vector3(0, 0, -10);
        Make<CameraMoveController>("CameraMoveController").mainCam = camera;
        Make<InputManager>("InputManager").staticCamera = camera;
        Make<EventSystem>("EventSystem");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        Make<ZoomZoneController>("ZoomZoneController").contentObj = new GameObject("Level");
        Make<HOLevelOrder>("HOLevelOrder");
        // A mixer with one snapshot, Standard, which the mixer controller receives, and the groups
        // UISounds and Music.
        UnityEngine.Audio.AudioMixer mixer = Host.CreateAudioMixer("Mixer", new[] { "Standard" }, new[] { "UISounds", "Music" });
        Make<SoundManager>("SoundManager").defaultAudioMixer = mixer;
        Make<MixerController>("MixerController").standardSnapshot = mixer.FindSnapshot("Standard");
        inventory = ScriptableObject.CreateInstance<UserInventory>();
        inventory.starsBalance = stars;
        Make<EconomyManager>("EconomyManager").inventory = inventory;
        days = Make<BgDayController>("BgDayController");
        days.days = new List<BgDay>(dayList);
        days.userInventory = inventory;
        Make<BgTimelineController>("BgTimelineController").globalPlayableDirector = Make<UnityEngine.Playables.PlayableDirector>("Director");
        Make<BG_SpecialOfferController>("BG_SpecialOfferController");
        BG_IngameEvent offerEvent = ScriptableObject.CreateInstance<BG_IngameEvent>();
        offerEvent.eventID = 2;
        Make<BG_EventController>("BG_EventController").allEvents.Add(offerEvent);
        Make<BG_TutorialObject>("Tutorial");
        BG_EnergySystem energy = Make<BG_EnergySystem>("BG_EnergySystem");
        energy.currentEnergy = energy.maxEnergy = 100;
        hub = Make<BgMainHubDialog>("MainHub");
        // Set before Wire, which fills only unset references, so this button keeps its nested
        // holder.
        hub.playButtonNoLevels = UI("NoLevels", UI("NoLevelsHolder", hub.transform).transform).AddComponent<Button>();
        Wire(hub);
        // The notification button's animator, whose ShowDialog trigger a test reads, and a Glow
        // child under it.
        hub.taskNotificationButton.gameObject.AddComponent<Animator>();
        UI("Glow", hub.taskNotificationButton.transform);
        Host.EndScene();
        ui.showDialog.AddListener(shown.Add);
        ui.closeDialog.AddListener(closed.Add);
        Host.Step();
    }

    /// <summary>Gives each unset UI reference of a dialog its own object, as the dialog's prefab holds them.</summary>
    private static void Wire(MonoBehaviour dialog)
    {
        // Only public instance fields are filled.
        foreach (FieldInfo f in dialog.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            // UI types here are anything from UnityEngine.UI or TMPro, plus Animator and
            // CanvasGroup.
            bool ui = f.FieldType.Namespace == "UnityEngine.UI" || f.FieldType.Namespace == "TMPro" || f.FieldType == typeof(Animator) || f.FieldType == typeof(CanvasGroup);
            // The cast lets UnityEngine.Object's equality treat a destroyed reference as null too,
            // so those fields are refilled as well.
            if ((f.FieldType == typeof(GameObject) || ui) && f.GetValue(dialog) as Object == null)
            {
                GameObject go = UI(f.Name, dialog.transform);
                // A UI-typed field gets a component of exactly its type on a new child; a
                // GameObject field gets the bare child.
                f.SetValue(dialog, ui ? go.AddComponent(f.FieldType) : go);
            }
        }
    }

    private static GameObject UI(string name, Transform parent)
    {
        // A RectTransform object attached without keeping its world position; a null parent leaves
        // it at the scene root.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    [Fact]
    public void DoItSpendsTheTasksStarsOncePerOpeningAndStartsTheTaskButWithTooFewStarsSpendsNothing()
    {
        // The first task of day 1 costs 2 stars and belongs to bonus chapter 3.
        BgTasks porch = Task(1, 2, "Fix the porch");
        porch.isBonusChapterTask = true;
        porch.bonusChapterID = 3;
        BuildStory(5, Day(1, porch, Task(2, 1, "Paint")));
        Make<BgBonusChapterController>("BgBonusChapterController");
        // The blur's own set-up (camera texture) is not this route.
        BlurRenderer.instance = Make<BlurRenderer>("Blur");
        BlurRenderer.instance.enabled = false;
        GameObject tasksDialog = UI("TasksDialog", null);
        tasksDialog.SetActive(false);
        BgTaskDialog dialog = tasksDialog.AddComponent<BgTaskDialog>();
        Wire(dialog);
        dialog.taskList.AddComponent<Animator>();
        // The Inspector: Do-it spends, and the delayed event on it starts the task.
        dialog.taskStart.onClick.AddListener(dialog.SpendStar);
        BgEvent start = new BgEvent { eventToInvoke = new UnityEngine.Events.UnityEvent() };
        start.eventToInvoke.AddListener(dialog.OnTaskActivation);
        dialog.taskStart.gameObject.AddComponent<BgDelayEvent>().bgEvent.events = new[] { start };
        int cutscenes = 0;
        days.onCutscenePlay.AddListener(() => cutscenes++);

        // Opening shows the first task and its price of 2, and the out-of-stars button stays
        // hidden because 5 ≥ 2.
        tasksDialog.SetActive(true);
        Host.Run(0.1f);
        Assert.Equal("Fix the porch", dialog.taskName.text);
        Assert.Equal("2", dialog.starAmmount.text);
        Assert.False(dialog.outOfStarsButton.activeSelf);
        // Two clicks spend only once: 5 − 2 = 3.
        Host.ClickButton(dialog.taskStart.gameObject);
        Host.ClickButton(dialog.taskStart.gameObject);
        Assert.Equal(3, inventory.starsBalance);
        // After 0.6 s the task dialog is closed but no cutscene has played yet; by 1.0 s one has
        // played, the extra story dialog is shown and chapter 3 is current.
        Host.Run(0.6f);
        Assert.Equal(new[] { DialogIDs.TasksDialog }, closed);
        Assert.Equal(0, cutscenes);
        Host.Run(0.4f);
        Assert.Equal(1, cutscenes);
        Assert.Equal(new[] { DialogIDs.ExtraStoryDialog }, shown);
        Assert.Equal(3, BgBonusChapterController.Instance.currentChapterID);

        // With 1 star, fewer than the 2 needed, reopening shows the out-of-stars button, and a
        // later click spends nothing and starts no cutscene.
        inventory.starsBalance = 1;
        tasksDialog.SetActive(false);
        tasksDialog.SetActive(true);
        Host.Run(0.1f);
        Assert.True(dialog.outOfStarsButton.activeSelf);
        Host.Run(3f);
        Host.ClickButton(dialog.taskStart.gameObject);
        Host.Run(1f);
        Assert.Equal(1, inventory.starsBalance);
        Assert.Equal(1, cutscenes);
    }

    [Fact]
    public void FinishingTheLastTaskOfADaySavesItOpensDayCompleteAndTheHubShowsTheNextDaysTask()
    {
        BgDay first = Day(1, Task(0, 0, "Arrive"), Task(1, 2, "Fix the porch"));
        BuildStory(0, first, Day(2, Task(0, 3, "Paint the fence")));
        int dayFinished = 0;
        // OnDayFinish is static; it is removed in finally so it cannot count days finished in
        // other tests.
        BgDayController.FinishDay onDayFinish = () => dayFinished++;
        BgDayController.OnDayFinish += onDayFinish;
        int cutsceneFinished = 0;
        days.onCutsceneFinish.AddListener(() => cutsceneFinished++);
        try
        {
            // Each FinishTask call finishes the current task, so the day is saved only after its
            // second task.
            days.FinishTask("cutscene");
            Assert.False(PlayerPrefsX.GetBool("PcurrentDay_1"));
            days.FinishTask("cutscene");
        }
        finally
        {
            BgDayController.OnDayFinish -= onDayFinish;
        }
        // Keys are built from the profile, day ID, task name and task ID, as in P1_Arrive_0.
        Assert.True(PlayerPrefsX.GetBool("P1_Arrive_0") && PlayerPrefsX.GetBool("P1_Fix the porch_1"));
        Assert.True(PlayerPrefsX.GetBool("PcurrentDay_1"));
        Assert.True(first.isDone);
        Assert.Equal(1, dayFinished);
        Assert.Equal(new[] { DialogIDs.DayCompleteDialog }, shown);
        Assert.Equal(2, days.GetCurrentDay().dayID);

        // After 0.2 s the cutscene-finish event has fired once per task, the hub shows day 2's
        // task and its notification animator received ShowDialog.
        Host.Run(0.2f);
        Assert.Equal(2, cutsceneFinished);
        Assert.Equal("Paint the fence", hub.taskName.text);
        Assert.Contains("ShowDialog", Host.AnimatorTriggers(hub.taskNotificationButton.GetComponent<Animator>()));
    }

    [Fact]
    public void ACompletedDayGrantsAndShowsTheFirstRewardGroupNotYetGivenThenBlocksGameplay()
    {
        BuildStory(0, Day(1, Task(0, 0, "Arrive")), Day(2, Task(0, 3, "Paint the fence")));
        // The first group is already done, so the day grants the second: 50 coins, 1 hint, 2 skips
        // and 3 time.
        days.rewardList = new List<RewardGroup> { new RewardGroup { isDone = true, coinAmmount = 10 }, new RewardGroup { coinAmmount = 50, hintAmmount = 1, skipAmmount = 2, timeAmmount = 3 } };
        GameObject dayComplete = UI("DayCompleteDialog", null);
        dayComplete.SetActive(false);
        BgDayCompleteDialog dialog = dayComplete.AddComponent<BgDayCompleteDialog>();
        Wire(dialog);
        UIManager.instance.gameplayBlocker.SetActive(false);
        int[] before = { inventory.coinsBalance, inventory.hintsBalance, inventory.skipsBalance, inventory.timeBalance };

        // The only task of day 1 finishes it, which requests the day-complete dialog.
        days.FinishTask("cutscene");
        Assert.Equal(new[] { DialogIDs.DayCompleteDialog }, shown);
        // Its animation shows the dialog.
        dayComplete.SetActive(true);
        Assert.Equal(new[] { before[0] + 50, before[1] + 1, before[2] + 2, before[3] + 3 }, new[] { inventory.coinsBalance, inventory.hintsBalance, inventory.skipsBalance, inventory.timeBalance });
        Assert.Equal("50", dialog.coinText.text);
        Assert.Equal("3", dialog.timeText.text);
        Assert.True(days.rewardList[1].isDone);
        // rewardId is saved as 1, the index of the group just granted.
        Assert.Equal(1, PlayerPrefs.GetInt("rewardId"));
        // The gameplay blocker stays off when the dialog opens and is on again 0.35 s later.
        Assert.False(UIManager.instance.gameplayBlocker.activeSelf);
        Host.Run(0.35f);
        Assert.True(UIManager.instance.gameplayBlocker.activeSelf);
    }

    [Fact]
    public void ContinueAfterTheLastDayOpensTheEndScreenWhichSavesTheEditionFinish()
    {
        // Both days are already saved as done, so Continue follows the last day.
        PlayerPrefsX.SetBool("PcurrentDay_1", true);
        PlayerPrefsX.SetBool("PcurrentDay_2", true);
        BuildStory(0, Day(1, Task(0, 1, "Fix the porch")), Day(2, Task(0, 1, "Paint")));

        days.DayCompleteContinueButtonClick(0.5f);
        Assert.True(days.isStandardEditionDone);
        Assert.Equal(new[] { DialogIDs.DemoDialog }, shown);
        GameObject demoDialog = UI("DemoDialog", null);
        demoDialog.SetActive(false);
        BgDemoDialog demo = demoDialog.AddComponent<BgDemoDialog>();
        demo.text = UI("Text", demoDialog.transform).AddComponent<TextMeshProUGUI>();
        demo.standard = ScriptableObject.CreateInstance<ScriptableText>();
        demo.standard.textData = "Thanks";
        // Enabling the end screen saves PStandardFinish but not PCollectorsFinish and shows the
        // standard text.
        demoDialog.SetActive(true);
        Assert.True(PlayerPrefsX.GetBool("PStandardFinish"));
        Assert.False(PlayerPrefsX.GetBool("PCollectorsFinish"));
        Assert.Equal("Thanks", demo.text.text);
    }

    /// <summary>The hub's bench with two variants over its old version, and the upgrade dialog (open when asked).</summary>
    private BgUpgradeable BuildBench(bool dialogOpen, out BgUpgradeDialog dialog)
    {
        BuildStory(0, Day(1, Task(0, 1, "Fix the porch")));
        Make<BgUpgradesCollection>("BgUpgradesCollection");
        UI("Fill", hub.upgradeIndicatorArrow.transform).AddComponent<Image>();
        // The 2D collider lets the pointer hit the bench; the saved choice is read back under
        // Pbench_01, which matches this name.
        BgUpgradeable bench = Make<BoxCollider2D>("bench_01").gameObject.AddComponent<BgUpgradeable>();
        bench.isActive = true;
        bench.oldVersion = new GameObject("old");
        bench.oldVersion.transform.SetParent(bench.transform, false);
        GameObject dialogObject = UI("UpgradeDialogue", null);
        dialogObject.SetActive(dialogOpen);
        dialog = dialogObject.AddComponent<BgUpgradeDialog>();
        Wire(dialog);
        // Two inactive variants, each paired with a choice button that has its own glow and image.
        for (int i = 0; i < 2; i++)
        {
            GameObject variant = Make<SpriteRenderer>("variant" + i, bench.transform).gameObject;
            variant.SetActive(false);
            bench.upgradeChoices.Add(new UpgradeChoice { upgradeObject = variant });
            dialog.choiceButtons.Add(new ChoiceButton { choiceButton = UI("choice" + i, dialogObject.transform).AddComponent<Button>(), choiceButtonGlow = UI("glow" + i, dialogObject.transform), choiceButtonImage = UI("image" + i, dialogObject.transform).AddComponent<Image>() });
        }
        Host.Step();
        return bench;
    }

    [Fact]
    public void AHeldPressOnADecorationOpensItsUpgradeAndConfirmSavesTheChoiceWhileCancelRestoresIt()
    {
        BgUpgradeable bench = BuildBench(false, out BgUpgradeDialog dialog);
        Host.SetPointer(Host.ScreenPointOf(bench.transform.position));
        // A 0.6 s hold opens nothing.
        Host.PointerDown();
        Host.Run(0.6f);
        Host.PointerUp();
        Host.Run(0.6f);
        Assert.Empty(shown);

        // A 1.1 s hold requests the upgrade dialog and closes the hub.
        Host.PointerDown();
        Host.Run(1.1f);
        Host.PointerUp();
        Host.Step();
        Assert.Equal(new[] { DialogIDs.UpgradeDialogue }, shown);
        Assert.Equal(new[] { DialogIDs.MainHub }, closed);

        dialog.gameObject.SetActive(true);
        Host.Step();
        Assert.Same(bench, dialog.currentUpgradeable);
        Assert.True(PlayerPrefsX.GetBool("PfirstUpgrade"));
        // Selection numbers start at 1: 2 picks the second variant, shows it, hides the old
        // version and lights that button's glow.
        dialog.PressSelectButton(2);
        Assert.True(bench.upgradeChoices[1].upgradeObject.activeSelf);
        Assert.False(bench.oldVersion.activeSelf);
        Assert.True(dialog.choiceButtons[1].choiceButtonGlow.activeSelf);
        List<bool> done = new List<bool>();
        BgUpgradeDialog.UpgradeDone onDone = done.Add;
        // OnUpgradeDone is static, so it is removed in finally after the confirmation.
        BgUpgradeDialog.OnUpgradeDone += onDone;
        try
        {
            dialog.ConfirmUpgrade();
        }
        finally
        {
            BgUpgradeDialog.OnUpgradeDone -= onDone;
        }
        // Confirming saves choice 2 and raises OnUpgradeDone with true.
        Assert.Equal(2, PlayerPrefs.GetInt("Pbench_01"));
        Assert.Equal(new[] { true }, done);

        dialog.SetButtonGraphics();
        // Picking choice 1 and then cancelling brings back the saved choice 2.
        dialog.PressSelectButton(1);
        dialog.CancelUpgrade();
        Assert.True(bench.upgradeChoices[1].upgradeObject.activeSelf);
        Assert.False(bench.upgradeChoices[0].upgradeObject.activeSelf);
        Assert.Equal(2, bench.currentSelection);
    }

    [Fact]
    public void AStoryUpgradeOpensTheDialogOnTheNamedDecorationPresetToTheFirstChoiceAndAnUnknownNameReturnsToTheHub()
    {
        BgUpgradeable bench = BuildBench(true, out BgUpgradeDialog dialog);
        // The name "bench" finds the decoration named bench_01.
        BgUpgradesCollection.instance.UpgradeObjectFromCutscene("bench");
        // The dialog is requested between 0.9 and 1.1 s after the call.
        Host.Run(0.9f);
        Assert.Empty(shown);
        Host.Run(0.2f);
        Assert.Equal(new[] { DialogIDs.UpgradeDialogue }, shown);
        Assert.Same(bench, dialog.currentUpgradeable);
        // The dialog opens preset to choice 1, saved as 1, with confirm and cancel hidden and
        // gameplay blocked.
        Assert.Equal(1, PlayerPrefs.GetInt("Pbench_01"));
        Assert.False(dialog.confirm.gameObject.activeSelf || dialog.cancel.gameObject.activeSelf);
        Assert.True(GameObject.Find("GameplayBlocker").activeSelf);

        // No decoration matches "lamp", so the main hub is shown again.
        BgUpgradesCollection.instance.UpgradeObjectFromCutscene("lamp");
        Assert.Equal(new[] { DialogIDs.UpgradeDialogue, DialogIDs.MainHub }, shown);
    }
}
