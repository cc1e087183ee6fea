// Cutscenes, character dialogue and bonus story.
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

/// <summary>
/// Every key this fixture writes is prefixed with the profile name "P" that BeginDayScene sets:
/// PintroShown, Pcutsceneassetslist, PDialogueReaderSkip.
/// </summary>
public class CutsceneTests : GameTest
{
    private BgTimelineController timeline;
    private BG_Cutscene_ProgressSave progressSave;
    private BgTasks task;
    private GameObject skipButton;
    /// <summary>
    /// Gets one entry each time the global director starts, so Assert.Single proves the cutscene
    /// started exactly once.
    /// </summary>
    private readonly List<bool> played = new List<bool>();
    /// <summary>
    /// Filled by listeners added after EndScene, once UIManager.instance exists; they record
    /// requests whether or not UIManager is enabled.
    /// </summary>
    private readonly List<DialogIDs> shown = new List<DialogIDs>(), closed = new List<DialogIDs>();

    /// <summary>Opens a scene holding the profile, the economy and one day whose first task is the given one.</summary>
    private void BeginDayScene(BgTasks first)
    {
        task = first;
        BgDay day = ScriptableObject.CreateInstance<BgDay>();
        day.dayID = 1;
        day.tasks = new List<BgTasks> { task, new BgTasks { taskID = 1 } };

        Host.BeginScene();
        Make<BG_ProfileData>("BG_ProfileData").profileName = "P";
        UserInventory inventory = ScriptableObject.CreateInstance<UserInventory>();
        // The economy and the day controller share one inventory, so balances granted through
        // either are seen by both.
        Make<EconomyManager>("EconomyManager").inventory = inventory;
        BgDayController days = Make<BgDayController>("BgDayController");
        days.days = new List<BgDay> { day };
        days.userInventory = inventory;
    }

    /// <summary>
    /// Day 1's first task plays a 1.2 s cutscene that hides a door (its animation track ends at alpha 0), keeps a lamp
    /// lit, and signals FinishCutscene at 1 s (with the dialogue signals, StartDialogueDialog at 0.4 s and
    /// FinishDialogueDialog at 0.7 s before it); a cutscene dialog holds the skip button. With soundTrack an audio
    /// track sits before the signal track.
    /// </summary>
    private void BuildCutscene(bool dialogueSignals = false, bool soundTrack = false)
    {
        // Marks the intro as seen for profile "P", so day 1's first task plays its cutscene.
        PlayerPrefs.SetString("PintroShown", "introShown");
        TimelineAsset asset = ScriptableObject.CreateInstance<TimelineAsset>();
        asset.name = "Cutscene01";
        // Together with the 0.3 s run after PlayCutscene, a further 1.0 s reaches 1.3 s. That
        // passes both the 1.0 s finish signal and this 1.2 s end.
        asset.fixedDuration = 1.2;
        asset.CreateTrack<AnimationTrack>("Animation Track");
        asset.CreateTrack<AnimationTrack>("Animation Track (1)");
        if (soundTrack)
        {
            // This adds a fourth track while trackList keeps three objects (door, lamp, signals).
            // The sound-track case checks that the signals still reach their receiver.
            asset.CreateTrack<AudioTrack>("Audio Track");
        }
        SignalTrack signalTrack = asset.CreateTrack<SignalTrack>("Signal Track");
        // The finish marker is created first, at 1.0 s. The dialogue markers at 0.4 s and 0.7 s
        // come after it.
        signalTrack.CreateMarker<SignalEmitter>(1.0);
        SignalAsset finish = ScriptableObject.CreateInstance<SignalAsset>();
        SignalAsset openDialogue = ScriptableObject.CreateInstance<SignalAsset>(), closeDialogue = ScriptableObject.CreateInstance<SignalAsset>();
        if (dialogueSignals)
        {
            signalTrack.CreateMarker<SignalEmitter>(0.4);
            signalTrack.CreateMarker<SignalEmitter>(0.7);
        }

        BgCutscenes cutscene = ScriptableObject.CreateInstance<BgCutscenes>();
        cutscene.cutsceneAsset = asset;
        BeginDayScene(new BgTasks { taskID = 0, cutscene = cutscene });
        UIManager ui = Make<UIManager>("UIManager");
        ui.gameplayBlocker = new GameObject("GameplayBlocker");
        // What the UI queue needs to open the cutscene dialog: the inputs it re-enables.
        Make<Camera>("Main Camera").tag = "MainCamera";
        Make<InputManager>("InputManager");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        Make<ZoomZoneController>("ZoomZoneController").contentObj = new GameObject("Level");
        // What closing a dialog asks: whether the hub is the level.
        Make<LevelManager>("LevelManager").enabled = false;
        Make<BgLevelChoseMainHub>("LevelOrder").mainHubLevel = ScriptableObject.CreateInstance<SingleLevel>();

        GameObject door = Make<SpriteRenderer>("Door").gameObject;
        // The door's sprite ends at alpha 0 and the lamp keeps the default alpha 1. The saved
        // lists show the door under disabled objects and the lamp under enabled ones.
        door.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        GameObject lamp = Make<SpriteRenderer>("Lamp").gameObject;
        GameObject signals = new GameObject("Signals");
        PlayableDirector director = Make<PlayableDirector>("GlobalDirector");
        // With wrap mode None the director stops at the asset's end instead of holding or looping,
        // so timelineIsRunning can drop to false.
        director.extrapolationMode = DirectorWrapMode.None;
        director.played += d => played.Add(true);

        timeline = Make<BgTimelineController>("TimelineController");
        timeline.globalPlayableDirector = director;
        // Named like the timeline asset, Cutscene01, and parented under the controller.
        BgTimelineAssetRecordList record = Make<BgTimelineAssetRecordList>("Cutscene01", timeline.transform);
        record.playableDirector = director;
        record.playableAsset = asset;
        record.trackList = new List<GameObject> { door, lamp, signals };
        // The signal assets are listed in time order (open 0.4 s, close 0.7 s, finish 1.0 s), not
        // in the order the markers were created.
        record.signalAssets = dialogueSignals ? new List<SignalAsset> { openDialogue, closeDialogue, finish } : new List<SignalAsset> { finish };
        UnityEvent onFinish = new UnityEvent(), onOpen = new UnityEvent(), onClose = new UnityEvent();
        onFinish.AddListener(timeline.FinishCutscene);
        onOpen.AddListener(timeline.StartDialogueDialog);
        onClose.AddListener(timeline.FinishDialogueDialog);
        SignalReceiver receiver = signals.AddComponent<SignalReceiver>();
        receiver.AddReaction(finish, onFinish);
        receiver.AddReaction(openDialogue, onOpen);
        receiver.AddReaction(closeDialogue, onClose);
        progressSave = Make<BG_Cutscene_ProgressSave>("CutsceneProgressSave");

        BgCutsceneDialog dialog = Make<BgCutsceneDialog>("CutsceneDialog");
        skipButton = new GameObject("SkipButton", typeof(RectTransform));
        skipButton.transform.SetParent(dialog.transform, false);
        dialog.skipCutsceneButton = skipButton.AddComponent<Button>();
        dialog.skipCutsceneButton.onClick.AddListener(dialog.SkipCutscene);
        Host.EndScene();
        // One frame lets the scene's objects initialise before the cutscene is requested.
        Host.Step();

        BgDayController.instance.PlayCutscene(0f);
        // After 0.3 s the cutscene is running but no signal has fired yet; the first one is at 0.4
        // s.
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
        // Task completion is stored as profile, day and task: "P" + "1_" + description + "_0" for
        // day 1, task 0.
        Assert.True(PlayerPrefsX.GetBool("P1_" + task.taskDescription + "_0"));
    }

    [Fact]
    public void ACutsceneWithASoundTrackBeforeItsSignalsStillFinishesTheTask()
    {
        BuildCutscene(soundTrack: true);

        Host.Run(1.0f);
        Assert.False(timeline.timelineIsRunning);
        Assert.True(task.isDone);
    }

    [Fact]
    public void TheCutscenesDialogueSignalsOpenAndThenCloseTheCharacterDialogue()
    {
        BuildCutscene(true);
        UIManager.instance.showDialog.AddListener(shown.Add);
        UIManager.instance.closeDialog.AddListener(closed.Add);

        // 0.3 + 0.2 = 0.5 s passes the 0.4 s open signal. The next 0.3 s reaches 0.8 s, past the
        // 0.7 s close signal.
        Host.Run(0.2f);
        Assert.Equal(new[] { DialogIDs.CharacterDialoguesDialog }, shown);
        Assert.Empty(closed);
        Host.Run(0.3f);
        Assert.Equal(new[] { DialogIDs.CharacterDialoguesDialog }, closed);
    }

    [Fact]
    public void SkippingARunningCutscenePlaysTheRestAtDoubleSpeed()
    {
        BuildCutscene();

        Host.ClickButton(skipButton);
        // Skipped at 0.3 s, the remaining 0.9 s at double speed takes 0.45 s. That fits inside
        // this 0.5 s run.
        Host.Run(0.5f);
        Assert.True(task.isDone);
        Assert.False(timeline.timelineIsRunning);
    }

    [Fact]
    public void ABonusChapterTaskTypesItsPagesAndTheLastContinueFinishesTheTaskAndReopensTheHub()
    {
        PlayerPrefs.SetString("PintroShown", "introShown");
        BeginDayScene(new BgTasks { taskID = 0, isBonusChapterTask = true, bonusChapterID = 5 });
        // Dialog requests are still raised while UIManager is disabled, so shown and closed record
        // them without the queue opening anything.
        Make<UIManager>("UIManager").enabled = false;
        Make<Camera>("Main Camera").tag = "MainCamera";
        Make<InputManager>("InputManager");
        Make<BgTimelineController>("TimelineController").globalPlayableDirector = Make<PlayableDirector>("Director");
        Make<BgBonusChapterController>("BonusChapterController");
        GameObject dialog = new GameObject("ExtraStoryDialog", typeof(RectTransform));
        dialog.SetActive(false);
        BgExtraStoryController story = dialog.AddComponent<BgExtraStoryController>();
        story.textPrintSpeed = 0.1f;
        story.textBox = new GameObject("Text", typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>();
        story.finishTextButton = new GameObject("FinishText", typeof(RectTransform)).AddComponent<Button>();
        story.finishTextButton.onClick.AddListener(story.FinishTextPrint);
        story.continueButton = new GameObject("Continue", typeof(RectTransform)).AddComponent<Button>();
        story.continueButton.onClick.AddListener(story.ContinueButtonClick);
        story.Beth = new GameObject("Beth");
        story.Ana = new GameObject("Ana");
        ScriptableText first = ScriptableObject.CreateInstance<ScriptableText>(), second = ScriptableObject.CreateInstance<ScriptableText>();
        first.textData = "Long ago";
        second.textData = "Ana";
        // Six entries so that bonusChapterID 5 indexes the last one; entries 0 to 4 stay null.
        story.chapters = new List<StoryChapter>(new StoryChapter[6]);
        // Only the first screen has a next screen, so the continue on the second screen is the one
        // that ends the chapter.
        story.chapters[5] = new StoryChapter { screens = new List<ChapterScreen> { new ChapterScreen { localizedText = first, hasNextScreen = true }, new ChapterScreen { localizedText = second } } };
        Host.EndScene();
        UIManager.instance.showDialog.AddListener(shown.Add);
        UIManager.instance.closeDialog.AddListener(closed.Add);
        Host.Step();

        BgDayController.instance.StartLatePlayCutscene(0f);
        Host.Step();
        Assert.Equal(new[] { DialogIDs.ExtraStoryDialog }, shown);
        // The dialog queue opens it: chapter 5 is Ana's, typed a letter each 0.1 s after 0.5 s.
        dialog.SetActive(true);
        Assert.True(story.Ana.activeSelf && !story.Beth.activeSelf);
        Host.Run(0.75f);
        // 0.75 s minus the 0.5 s delay leaves 0.25 s, which is two letters at 0.1 s each.
        Assert.Equal("Lo", story.textBox.text);
        // A continue while the page is still printing does not turn it; the finish button then
        // completes the text.
        Host.ClickButton(story.continueButton.gameObject);
        Host.ClickButton(story.finishTextButton.gameObject);
        Assert.Equal("Long ago", story.textBox.text);

        Host.ClickButton(story.continueButton.gameObject);
        // "Ana" needs 0.5 + 3 × 0.1 = 0.8 s, inside this 1 s run.
        Host.Run(1f);
        Assert.Equal("Ana", story.textBox.text);
        Assert.False(task.isDone);
        Host.ClickButton(story.continueButton.gameObject);
        Assert.True(task.isDone);
        Assert.Equal(new[] { DialogIDs.ExtraStoryDialog }, closed);
        Assert.Equal(new[] { DialogIDs.ExtraStoryDialog, DialogIDs.MainHub }, shown);
    }

    /// <summary>A speaker's panel: its animator (under a holder, over an image child), text-box animator, portrait and texts.</summary>
    private static CharacterDialog Speaker(string name)
    {
        GameObject holder = new GameObject(name, typeof(RectTransform));
        GameObject body = new GameObject(name + "Body", typeof(RectTransform));
        body.transform.SetParent(holder.transform, false);
        new GameObject("Sprite", typeof(RectTransform)).transform.SetParent(body.transform, false);
        return new CharacterDialog { characterAnimator = body.AddComponent<Animator>(), characterDialogueBoxAnimator = holder.AddComponent<Animator>(), characterImage = new GameObject("Image", typeof(RectTransform)).AddComponent<Image>(), charcterName = new GameObject("Name", typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>(), characterText = new GameObject("Text", typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>() };
    }

    /// <summary>
    /// Day 1's first task has a two-line dialogue (Ana left, then the right speaker, whose line arms the given action);
    /// the timeline's signal then opens the character dialogue dialog, which types a letter each 0.1 s after 0.7 s.
    /// </summary>
    private BgCharacterDialogueDialog OpenDialogue(BgDialogue dialogue, OverrideActions lastLine = OverrideActions.FINISH_DIALOGUE)
    {
        PlayerPrefs.SetString("PintroShown", "introShown");
        dialogue.sequences = new List<DialogueSequence>
        {
            new DialogueSequence { side = DialogueSide.left, character = BgDayController.Characters.Ana, text = "Hello", showOtherSpeaker = false, characterAnimation = new CharacterAnimationChange() },
            new DialogueSequence { side = DialogueSide.right, text = "Bye", characterAnimation = new CharacterAnimationChange(), secondCharacterAnimation = new CharacterAnimationChange(), overrideAction = lastLine, overridePlayNextLine = true },
        };
        BgCutscenes cutscene = ScriptableObject.CreateInstance<BgCutscenes>();
        cutscene.dialogue = dialogue;
        BeginDayScene(new BgTasks { taskID = 0, cutscene = cutscene });
        // Disabled, the queue opens no dialog, so the dialogue object is activated by hand after
        // the first frame.
        Make<UIManager>("UIManager").enabled = false;
        timeline = Make<BgTimelineController>("TimelineController");
        timeline.globalPlayableDirector = Make<PlayableDirector>("Director");
        Make<BG_Cutscene_ProgressSave>("CutsceneProgressSave");
        Make<BgCutsceneDialog>("CutsceneDialog");
        Make<DialogueReaderHelper>("DialogueReaderHelper");
        GameObject go = new GameObject("CharacterDialoguesDialog", typeof(RectTransform));
        go.SetActive(false);
        BgCharacterDialogueDialog dialog = go.AddComponent<BgCharacterDialogueDialog>();
        dialog.leftCharacter = Speaker("Left");
        dialog.rightCharacter = Speaker("Right");
        dialog.textPrintSpeed = 0.1f;
        dialog.dialogAnimator = go.AddComponent<Animator>();
        dialog.finishLineButton = new GameObject("NextLine", typeof(RectTransform)).AddComponent<Button>();
        dialog.completeTextPrint = new GameObject("CompleteText", typeof(RectTransform)).AddComponent<Button>();
        dialog.completeTextPrint.onClick.AddListener(dialog.FinishTextPrint);
        dialog.skipCutsceneButton = new GameObject("Skip", typeof(RectTransform)).AddComponent<Button>();
        dialog.skipCutsceneButton.onClick.AddListener(dialog.SkipCutscene);
        Host.EndScene();
        UIManager.instance.showDialog.AddListener(shown.Add);
        UIManager.instance.closeDialog.AddListener(closed.Add);
        Host.Step();
        go.SetActive(true);
        return dialog;
    }

    [Fact]
    public void TheDialogueShowsLineByLineATapWhilePrintingCompletesTheLineAndTheLastLineFinishesTheTask()
    {
        BgDialogue dialogue = ScriptableObject.CreateInstance<BgDialogue>();
        BgCharacterDialogueDialog dialog = OpenDialogue(dialogue);
        Host.Run(0.95f);
        Assert.Equal("Ana", dialog.leftCharacter.charcterName.text);
        // 0.95 s minus the 0.7 s delay leaves 0.25 s, which is two letters: "He".
        Assert.Equal("He", dialog.leftCharacter.characterText.text);
        Host.ClickButton(dialog.completeTextPrint.gameObject);
        Assert.Equal("Hello", dialog.leftCharacter.characterText.text);
        // The complete-text button hides once the line is fully shown.
        Assert.False(dialog.completeTextPrint.gameObject.activeSelf);

        // The next-line button's Inspector call shows the last line, which arms the finish action on the same button.
        dialog.PlayNextDialogueStep();
        // "Bye" needs 0.7 + 0.3 = 1.0 s, inside this 1.5 s run.
        Host.Run(1.5f);
        Assert.Equal("Bye", dialog.rightCharacter.characterText.text);
        // The dialogue is marked done as soon as its last line shows. The task waits for the
        // finish-line button.
        Assert.True(dialogue.isDone);
        Assert.False(task.isDone);
        Host.ClickButton(dialog.finishLineButton.gameObject);
        Assert.True(task.isDone);
        // The cutscene dialog closes before the character dialogue dialog.
        Assert.Equal(new[] { DialogIDs.CutsceneDialog, DialogIDs.CharacterDialoguesDialog }, closed);
        Assert.Equal(new[] { DialogIDs.MainHub }, shown);
        Host.Quit();
        // Quit writes the skip flag: 0 after reading through here, 1 after a skip in the next
        // case.
        Assert.Equal(0, PlayerPrefs.GetInt("PDialogueReaderSkip"));
    }

    [Fact]
    public void SkippingTheDialogueMarksEveryLineReadFinishesTheTaskAndRemembersTheSkip()
    {
        BgDialogue dialogue = ScriptableObject.CreateInstance<BgDialogue>();
        // The skip path gets a FINISH_DIALOGUE finish action. The read-through case has none and
        // finishes from its last line instead.
        dialogue.dialogueFinishActions = new List<OverrideAction> { new OverrideAction { dialogueAction = OverrideActions.FINISH_DIALOGUE } };
        BgCharacterDialogueDialog dialog = OpenDialogue(dialogue);
        Host.Run(0.3f);

        Host.ClickButton(dialog.skipCutsceneButton.gameObject);
        Host.Step();
        Assert.True(dialogue.sequences.TrueForAll(line => line.isDone));
        Assert.True(task.isDone);
        // The skip flag is cleared again once the skip has finished the task.
        Assert.False(timeline.cutsceneSkip);
        Assert.Equal(new[] { DialogIDs.MainHub }, shown);
        Host.Quit();
        Assert.Equal(1, PlayerPrefs.GetInt("PDialogueReaderSkip"));
    }

    [Fact]
    public void ALineThatEndsInATransitionFadesTheScreenToItsTextAndBack()
    {
        BgDialogue dialogue = ScriptableObject.CreateInstance<BgDialogue>();
        dialogue.dialogueFinishActions = new List<OverrideAction> { new OverrideAction { dialogueAction = OverrideActions.PLAY_TRANSITION_SCREEN, overrideSettings = true, fadeInDuration = 0.5f, transitionText = "Later", fadeoutDelay = 0.5f, fadeOutDuration = 0.5f } };
        BgCharacterDialogueDialog dialog = OpenDialogue(dialogue, OverrideActions.PLAY_TRANSITION_SCREEN);
        GameObject screen = new GameObject("TransitionScreen", typeof(RectTransform));
        CanvasGroup fade = screen.AddComponent<CanvasGroup>();
        fade.alpha = 0f;
        BgCutsceneTransitionController transition = screen.AddComponent<BgCutsceneTransitionController>();
        transition.screenText = new GameObject("Text", typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>();
        dialog.PlayNextDialogueStep();
        Host.Run(1.5f);

        Host.ClickButton(dialog.finishLineButton.gameObject);
        Host.Run(1f);
        // Fade-in ends at 0.5 s and the 0.5 s delay holds full alpha until 1.0 s, so alpha is
        // still 1 here.
        Assert.Equal(1f, fade.alpha);
        Assert.Equal("Later", transition.screenText.text);
        Host.Run(1.1f);
        // 0.5 + 0.5 + 0.5 = 1.5 s ends the fade-out; 2.1 s in all is past it.
        Assert.Equal(0f, fade.alpha);
        // A line ending in a transition leaves the task open.
        Assert.False(task.isDone);
    }
}
