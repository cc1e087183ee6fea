// Group 5: cutscenes, character dialogue and bonus story.
using System.Collections.Generic;
using Economy;
using Economy.Inventory;
using Interfaces.Interactable;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class CutsceneTests : GameTest
{
    private BgTimelineController timeline;
    private BG_Cutscene_ProgressSave progressSave;
    private BgTasks task;
    private GameObject skipButton;
    private readonly List<bool> played = new List<bool>();

    /// <summary>
    /// Day 1's first task plays a 1.2 s cutscene that hides a door (its animation track ends at alpha 0), keeps a lamp
    /// lit, and signals FinishCutscene at 1 s; a cutscene dialog holds the skip button.
    /// </summary>
    private void BuildCutscene()
    {
        PlayerPrefs.SetString("PintroShown", "introShown");
        TimelineAsset asset = ScriptableObject.CreateInstance<TimelineAsset>();
        asset.name = "Cutscene01";
        asset.fixedDuration = 1.2;
        asset.CreateTrack<AnimationTrack>("Animation Track");
        asset.CreateTrack<AnimationTrack>("Animation Track (1)");
        asset.CreateTrack<SignalTrack>("Signal Track").CreateMarker<SignalEmitter>(1.0);
        SignalAsset finish = ScriptableObject.CreateInstance<SignalAsset>();

        BgCutscenes cutscene = ScriptableObject.CreateInstance<BgCutscenes>();
        cutscene.cutsceneAsset = asset;
        task = new BgTasks { taskID = 0, cutscene = cutscene };
        BgDay day = ScriptableObject.CreateInstance<BgDay>();
        day.dayID = 1;
        day.tasks = new List<BgTasks> { task, new BgTasks { taskID = 1 } };

        Host.BeginScene();
        Make<BG_ProfileData>("BG_ProfileData").profileName = "P";
        UserInventory inventory = ScriptableObject.CreateInstance<UserInventory>();
        Make<EconomyManager>("EconomyManager").inventory = inventory;
        BgDayController days = Make<BgDayController>("BgDayController");
        days.days = new List<BgDay> { day };
        days.userInventory = inventory;
        UIManager ui = Make<UIManager>("UIManager");
        ui.gameplayBlocker = new GameObject("GameplayBlocker");
        // What the UI queue needs to open the cutscene dialog: the inputs it re-enables.
        Make<Camera>("Main Camera").tag = "MainCamera";
        Make<InputManager>("InputManager");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        Make<ZoomZoneController>("ZoomZoneController").contentObj = new GameObject("Level");

        GameObject door = Make<SpriteRenderer>("Door").gameObject;
        door.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        GameObject lamp = Make<SpriteRenderer>("Lamp").gameObject;
        GameObject signals = new GameObject("Signals");
        PlayableDirector director = Make<PlayableDirector>("GlobalDirector");
        director.extrapolationMode = DirectorWrapMode.None;
        director.played += d => played.Add(true);

        timeline = Make<BgTimelineController>("TimelineController");
        timeline.globalPlayableDirector = director;
        BgTimelineAssetRecordList record = Make<BgTimelineAssetRecordList>("Cutscene01", timeline.transform);
        record.playableDirector = director;
        record.playableAsset = asset;
        record.trackList = new List<GameObject> { door, lamp, signals };
        record.signalAssets = new List<SignalAsset> { finish };
        UnityEvent onFinish = new UnityEvent();
        onFinish.AddListener(timeline.FinishCutscene);
        signals.AddComponent<SignalReceiver>().AddReaction(finish, onFinish);
        progressSave = Make<BG_Cutscene_ProgressSave>("CutsceneProgressSave");

        BgCutsceneDialog dialog = Make<BgCutsceneDialog>("CutsceneDialog");
        skipButton = new GameObject("SkipButton", typeof(RectTransform));
        skipButton.transform.SetParent(dialog.transform, false);
        dialog.skipCutsceneButton = skipButton.AddComponent<Button>();
        dialog.skipCutsceneButton.onClick.AddListener(dialog.SkipCutscene);
        Host.EndScene();
        Host.Step();

        BgDayController.instance.PlayCutscene(0f);
        Host.Run(0.3f);
    }

    [Fact]
    public void ACutscenePlaysToItsEndSavesItsTrackObjectsAndFinishesTheTask()
    {
        BuildCutscene();
        Assert.Single(played);
        Assert.True(timeline.timelineIsRunning);
        Assert.False(task.isDone);

        Host.Run(1.0f);
        Assert.False(timeline.timelineIsRunning);
        Assert.True(task.isDone);
        Assert.Equal(new[] { "Door" }, progressSave.cutsceneAssetsDisable);
        Assert.Equal(new[] { "Lamp" }, progressSave.cutsceneAssetsEnable);
        Assert.Equal(new[] { "Door" }, PlayerPrefsX.GetStringArray("Pcutsceneassetslist"));
        Assert.True(PlayerPrefsX.GetBool("P1_" + task.taskDescription + "_0"));
    }

    [Fact]
    public void SkippingARunningCutscenePlaysTheRestAtDoubleSpeed()
    {
        BuildCutscene();

        Host.ClickButton(skipButton);
        Host.Run(0.5f);
        Assert.True(task.isDone);
        Assert.False(timeline.timelineIsRunning);
    }
}
