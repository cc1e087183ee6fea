// House-cleaning tools.
using System.Collections.Generic;
using System.Linq;
using Interfaces.Interactable;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>
/// Runs house-cleaning tools inside a loaded level: each test builds a scene between
/// Host.BeginScene and Host.EndScene, wires the click route so a clicked object calls its
/// OnInteractableClick, advances simulated time with Host.Step and Host.Run, then checks what the
/// tools did. BuildLevel (one cloth tool and one stain) or LoadLevel (toolbar, vacuum, dialogs,
/// sounds and level finish) must run first, because they fill the shared fields that the tests,
/// Cleaned and Sweep read. Results are read from the played, shown and closed lists, which
/// listeners fill as animations start and dialogs are requested, and from toolbar state, mask piece
/// counts and saved PlayerPrefs.
/// </summary>
public class CleaningToolTests : GameTest
{
    /// <summary>
    /// The level root. Cleaned looks up the stain's entry in its interactablsObjects list.
    /// </summary>
    private BgInteractableCollection collection;
    private BgInteractableObject stain;
    private GameObject clothButton;
    /// <summary>
    /// Each Tool skeleton appends "name:animation" here when an animation starts, so a clip that
    /// repeats appears once per repeat. The list is shared by all tools, so in the chained test the
    /// cloth's four entries come before the spray's.
    /// </summary>
    private readonly List<string> played = new List<string>();
    /// <summary>
    /// Only LoadLevel hooks this list and the closed list to UIManager, so they stay empty in
    /// BuildLevel tests.
    /// </summary>
    private readonly List<DialogIDs> shown = new List<DialogIDs>();
    private readonly List<DialogIDs> closed = new List<DialogIDs>();
    /// <summary>
    /// Set only by LoadLevel; its buttons are PICK, VACUUM and BRUSH at indices 0, 1 and 2.
    /// </summary>
    private BgToolbar toolbar;
    private BgToolsDialog toolsDialog;
    /// <summary>
    /// The BgFollowMouse on the vacuum tool object; tests use its GameObject's active state to tell
    /// whether the vacuum is in hand.
    /// </summary>
    private BgFollowMouse vacuumTool;

    /// <summary>
    /// A tool object as the controller holds it: a skeleton with start (0.5 s), clean (0.4 s) and finish (0.6 s)
    /// animations in its animation order, played once, twice (cleaning) and once.
    /// </summary>
    private BgOnClickObjectAnimation Tool(string name, int toolID = -1)
    {
        SkeletonAnimation spine = Make<SkeletonAnimation>(name);
        spine.Skeleton.Data.Animations.Add(new Spine.Animation("start", 0.5f));
        spine.Skeleton.Data.Animations.Add(new Spine.Animation("clean", 0.4f));
        spine.Skeleton.Data.Animations.Add(new Spine.Animation("finish", 0.6f));
        // The Start listener is what fills played; its name prefix tells the cloth's entries apart
        // from the spray's.
        spine.AnimationState.Start += e => played.Add(name + ":" + e.Animation.Name);
        // Set writes the animation order by its member name. The clean and finish indices below
        // refer to positions in this list (1 is "clean", 2 is "finish").
        Set(spine.gameObject.AddComponent<BgAnimationOrder>(), "animationNames", new List<string> { "start", "clean", "finish" });
        BgOnClickObjectAnimation tool = spine.gameObject.AddComponent<BgOnClickObjectAnimation>();
        tool.cleaningToolObjects = new List<BgOnClickObjectAnimation.CleaningToolObject>
        {
            new BgOnClickObjectAnimation.CleaningToolObject
            {
                // At speed 1 one click plays 0.5 + 2 × 0.4 + 0.6 = 1.9 s of animation. The first
                // test relies on this: at 1.8 s the finish has started but not ended, and at 2.0 s
                // it has. toolID stays -1 unless a chained tool needs a matching ID.
                toolID = toolID, startAnimationSpeed = 1, cleaningAnimationIndex = 1, cleaningAnimationSpeed = 1,
                cleaningAnimationRepeat = 2, finishAnimationIndex = 2, finishAnimationSpeed = 1
            }
        };
        return tool;
    }

    /// <summary>
    /// A loaded cleaning level: one cloth-and-spray stain under the collection, the tool controller with its tools,
    /// the toolbar's cloth button, and the input route of a click. The level's reaction to clicking the stain calls
    /// its OnInteractableClick. The level load collects the objects (and selects the pick tool).
    /// </summary>
    private BgOnClickObjectAnimation BuildLevel()
    {
        // Objects made between BeginScene and EndScene form the level. The click listener is added
        // only after EndScene, because it goes through InteractableObjectEvents.instance.
        Host.BeginScene();
        Camera cam = Make<Camera>("Main Camera");
        cam.gameObject.tag = "MainCamera";
        // The camera sits 10 units in front of the z = 0 plane where the stain lies, and
        // InputManager maps clicks through it.
        cam.transform.position = new Vector3(0, 0, -10);
        Make<InputManager>("InputManager").staticCamera = cam;
        Make<HOLevelOrder>("HOLevelOrder");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        // Only its masking buttons (none here) are read; its Start builds the inventory bar, not this route.
        Make<AssetBar>("AssetBar").enabled = false;
        // Every tool slot of the controller gets an object. Only clothAndSpray holds a working
        // tool; the rest are empty placeholders.
        BgInteractableController tools = Make<BgInteractableController>("Tools");
        tools.brush = new GameObject("Brush");
        tools.vacuum = new GameObject("Vacuum");
        tools.paint = new GameObject("Paint");
        tools.leafblower = new GameObject("Leafblower");
        tools.airfreshner = new GameObject("AirFreshener");
        tools.webster = new GameObject("Webster");
        tools.fix = new GameObject("Fix");
        tools.trowel = new GameObject("Trowel");
        tools.bugSpray = new GameObject("BugSpray");
        BgOnClickObjectAnimation cloth = Tool("Cloth");
        tools.clothAndSpray = cloth.gameObject;
        clothButton = new GameObject("ClothButton", typeof(RectTransform));
        clothButton.AddComponent<Image>();
        // Clicking this button is what selects the cloth. A test that skips it leaves the tool
        // chosen by the level load selected.
        clothButton.AddComponent<Button>().onClick.AddListener(tools.ActivateClothAndSpray);

        collection = Make<BgInteractableCollection>("Level");
        collection.gameObject.AddComponent<InteractionController>();
        // The stain is a child of the collection so the collection call below finds it. Its
        // CLOTHSPRAY action matches the cloth tool, and the collider and ClickEventObject let
        // Host.ClickObject hit it.
        stain = Make<BgInteractableObject>("Stain", collection.transform);
        stain.action = InteractableAction.CLOTHSPRAY;
        stain.transform.position = new Vector3(2, 1, 0);
        stain.gameObject.AddComponent<BoxCollider2D>();
        stain.gameObject.AddComponent<ClickEventObject>();
        Host.EndScene();
        // Every clicked interactable reaches this listener, which passes on only clicks on the
        // stain.
        InteractableObjectEvents.instance.interactableClicked.AddListener(o =>
        {
            if (o.gameObject == stain.gameObject)
            {
                stain.OnInteractableClick();
            }
        });
        // One Step, the collection call, then 0.4 s of running: the same load sequence LoadLevel
        // ends with.
        Host.Step();
        collection.CollectInteractableObjects(0.3f);
        Host.Run(0.4f);
        return cloth;
    }

    /// <summary>
    /// Reads the collection's own record of the stain, not stain.isDone. The first test checks
    /// both, since they must agree once the finish ends.
    /// </summary>
    private bool Cleaned => collection.interactablsObjects.Find(i => i.interactable == stain.gameObject).isDone;

    [Fact]
    public void ClickingWithTheToolPlaysItsAnimationsAndTheFinishCleansTheObject()
    {
        BuildLevel();
        Host.ClickButton(clothButton);

        Host.ClickObject(stain.gameObject);
        // 1.8 s is short of the 1.9 s sequence: all four starts are recorded but the finish is
        // still playing, so neither flag is set.
        Host.Run(1.8f);
        Assert.Equal(new[] { "Cloth:start", "Cloth:clean", "Cloth:clean", "Cloth:finish" }, played);
        Assert.False(Cleaned);
        Assert.False(stain.isDone);

        // The total is now 2.0 s, past 1.9 s, so the finish has completed and the stain is marked
        // cleaned in both places.
        Host.Run(0.2f);
        Assert.True(Cleaned);
        Assert.True(stain.isDone);
    }

    [Fact]
    public void ClickingWithAnotherToolSelectedPlaysNothingAndLeavesTheObject()
    {
        BuildLevel();

        // No cloth button click here, so another tool is selected. 2.5 s is longer than a whole
        // cloth sequence, so any cleaning would have shown by now.
        Host.ClickObject(stain.gameObject);
        Host.Run(2.5f);
        Assert.Empty(played);
        Assert.False(Cleaned);
        Assert.False(stain.allowAction);
    }

    [Fact]
    public void AChainedToolCleansTheObjectOnlyAtItsOwnFinishAndThenHides()
    {
        BgOnClickObjectAnimation cloth = BuildLevel();
        // Built after the load with toolID 4, the ID that nextToolID names below. It starts hidden
        // so the test can see the chain show it.
        BgOnClickObjectAnimation spray = Tool("Spray", 4);
        spray.gameObject.SetActive(false);
        cloth.cleaningToolObjects[0].onFinishPlayAnotherAnimation = true;
        cloth.cleaningToolObjects[0].spineOnClickObject = spray;
        cloth.cleaningToolObjects[0].nextToolID = 4;
        Host.ClickButton(clothButton);

        Host.ClickObject(stain.gameObject);
        // After 2.0 s the cloth's 1.9 s sequence is over and the spray has started. The stain is
        // still not cleaned because the cloth hands over instead of finishing it.
        Host.Run(2.0f);
        Assert.Equal("Spray:start", played[played.Count - 1]);
        Assert.True(spray.gameObject.activeSelf);
        Assert.False(Cleaned);

        // Another 2.0 s covers the spray's own 1.9 s sequence. GetRange(4, 4) skips the cloth's
        // four entries; the stain is cleaned only now, and the spray hides itself.
        Host.Run(2.0f);
        Assert.Equal(new[] { "Spray:start", "Spray:clean", "Spray:clean", "Spray:finish" }, played.GetRange(4, 4));
        Assert.True(Cleaned);
        Assert.False(spray.gameObject.activeSelf);
    }

    private ToolButton ToolbarButton(InteractableAction action, UnityEngine.Events.UnityAction activate)
    {
        // Each button is a child of the toolbar and has an Icon child. Its glow and disabled
        // images are separate objects, not under the button.
        GameObject go = new GameObject(action + "Button", typeof(RectTransform));
        go.transform.SetParent(toolbar.transform, false);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        new GameObject("Icon", typeof(RectTransform)).transform.SetParent(go.transform, false);
        // Clicking the button calls the given controller method, which selects that tool.
        button.onClick.AddListener(activate);
        return new ToolButton { action = action, button = button, glow = new GameObject("Glow").AddComponent<Image>(), disabled = new GameObject("Disabled").AddComponent<Image>() };
    }

    /// <summary>
    /// A loaded cleaning level with the objects that add puts under the collection, the toolbar (PICK, VACUUM and BRUSH
    /// buttons wired to their tools), the asset bar's masking buttons, the tools dialog, the vacuum tool that follows the
    /// pointer and erases masks, the hint hand, the sounds, and what the finish reaches (progress bar, the level order
    /// holding this level, dialogs as requests). The click route is the level's reaction to a click calling the object's
    /// OnInteractableClick; the load collects the objects (and selects the pick tool).
    /// </summary>
    private void LoadLevel(System.Action<Transform> add, string levelName = "Room_01_01")
    {
        // Registers the win clip under the "UISounds" group before the scene exists. The new-tool
        // test later expects SoundItem.level_win_congrats to be playing.
        Host.RegisterAddressable("win", AudioClip.Create("level_win_congrats", 3000, 1, 10000, false), "UISounds");
        Host.BeginScene();
        // The mixer's "Standard" snapshot goes to MixerController; its UISounds group matches the
        // group the win clip is registered under.
        AudioMixer mixer = Host.CreateAudioMixer("Mixer", new[] { "Standard" }, new[] { "UISounds", "Music" });
        Make<SoundManager>("SoundManager").defaultAudioMixer = mixer;
        Make<MixerController>("MixerController").standardSnapshot = mixer.FindSnapshot("Standard");
        Make<RandomMusicController>("RandomMusicController");
        Camera cam = Make<Camera>("Main Camera");
        cam.gameObject.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        Make<InputManager>("InputManager").staticCamera = cam;
        // Only its open zones (none) are read; its Start maps the level's zones. Its background collider lies off the play area.
        ZoomZoneController zones = Make<ZoomZoneController>("ZoomZoneController");
        zones.enabled = false;
        zones.transform.position = new Vector3(0, 20, 0);
        // The 40 × 20 collider centred at y = 20 covers y 10 to 30, clear of items placed near y =
        // 0. It also serves as the camera mover's background collider.
        zones.GetComponent<BoxCollider2D>().size = new Vector2(40, 20);
        CameraMoveController mover = Make<CameraMoveController>("CameraMoveController");
        mover.mainCam = cam;
        Set(mover, "backgroundCollider", zones.GetComponent<BoxCollider2D>());
        Make<HOLevelOrder>("HOLevelOrder");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        AssetBar assetBar = Make<AssetBar>("AssetBar");
        assetBar.enabled = false;
        assetBar.maskingButton = new GameObject("Masking", typeof(RectTransform), typeof(Image)).AddComponent<Button>();
        assetBar.completeMaskingButton = new GameObject("CompleteMasking", typeof(RectTransform), typeof(Image)).AddComponent<Button>();
        new GameObject("Assets");
        UIManager ui = Make<UIManager>("UIManager");
        ui.enabled = false;
        ui.gameplayBlocker = new GameObject("GameplayBlocker");
        ui.gameplayBlocker.SetActive(false);
        // The prefs keys checked by the finish tests, such as PLevelStateRoom00Room_01_01, begin
        // with this profile name and end with the level name.
        Make<BG_ProfileData>("ProfileData").profileName = "P";
        SingleLevel level = ScriptableObject.CreateInstance<SingleLevel>();
        // name and levelName both carry the test's level name; the saved key ends with it.
        level.name = level.levelName = levelName;
        LevelManager levelManager = Make<LevelManager>("LevelManager");
        levelManager.enabled = false;
        levelManager.singleLevel = level;
        // Only its finish reaction is this route; its Start builds the level order.
        LevelOrder order = Make<LevelOrder>("LevelOrder");
        order.enabled = false;
        // This level is the only entry in the level order's final levels.
        order.finalLevels = new List<SingleLevel> { level };
        BgInteractableController tools = Make<BgInteractableController>("Tools");
        // The masking test counts the children added under the stain's mask holder while masking
        // runs.
        tools.erasingBrushMaksprefab = new GameObject("Stamp");
        // The asset bar's masking buttons call the controller directly, the same way the toolbar
        // buttons do.
        assetBar.maskingButton.onClick.AddListener(tools.ActivateMasking);
        assetBar.completeMaskingButton.onClick.AddListener(tools.CompleteMasking);
        // Set assigns each tool slot by member name; all get empty objects except the vacuum,
        // which is built below.
        foreach (string tool in new[] { "brush", "paint", "leafblower", "airfreshner", "webster", "fix", "trowel", "bugSpray", "clothAndSpray" })
        {
            Set(tools, tool, new GameObject(tool));
        }
        // The vacuum is the only working tool here. It starts inactive so selecting it shows it,
        // carries a collider and a Rigidbody2D, erases masks through BGMaskEraser, and follows the
        // pointer at speed 1.
        tools.vacuum = new GameObject("VacuumTool");
        tools.vacuum.SetActive(false);
        tools.vacuum.AddComponent<BoxCollider2D>();
        tools.vacuum.AddComponent<Rigidbody2D>();
        tools.vacuum.AddComponent<BGMaskEraser>();
        vacuumTool = tools.vacuum.AddComponent<BgFollowMouse>();
        vacuumTool.moveSpeed = 1;
        toolsDialog = Make<BgToolsDialog>("ToolsDialog");
        // Each dialog part is an empty object; the toolbar test reads only the vacuum part's
        // active state.
        foreach (string part in new[] { "brushTool", "vacuum", "paintBrush", "leafblower", "rootTarget", "hoseRoot", "vacumHead", "resetPositionObject" })
        {
            Set(toolsDialog, part, new GameObject(part));
        }
        HintHandController hand = Make<HintHandController>("HintHand");
        hand.gameObject.AddComponent<Animator>();
        hand.assetBarHand = new GameObject("AssetBarHand", typeof(RectTransform)).transform;
        hand.assetBarHand.gameObject.AddComponent<Animator>();
        toolbar = Make<BgToolbar>("Toolbar");
        // Its Update only fades it under dialogs.
        toolbar.enabled = false;
        // The order PICK, VACUUM, BRUSH fixes the indices the tests use; a level without brush
        // objects hides the BRUSH button.
        toolbar.buttons = new List<ToolButton>
        {
            ToolbarButton(InteractableAction.PICK, tools.ActivatePickableObjects), ToolbarButton(InteractableAction.VACUUM, tools.ActivateVacuumObjects),
            ToolbarButton(InteractableAction.BRUSH, tools.ActivateBrushObject)
        };
        // Only its progress bar is this route; its OnEnable (balances, buttons) is not.
        GameplayScreen screen = Make<GameplayScreen>("GameplayScreen");
        screen.enabled = false;
        // The fill, particle and exit-zoom objects are the progress-bar parts the finish reaches;
        // the screen itself stays disabled.
        screen.fillImage = new GameObject("Fill").AddComponent<Image>();
        screen.particleProgress = new GameObject("Particles").AddComponent<Image>();
        screen.exitZoomZoneButton = new GameObject("ExitZoomZone").AddComponent<Button>();
        collection = Make<BgInteractableCollection>("Level");
        collection.gameObject.AddComponent<InteractionController>();
        // The test's own objects go under the collection before EndScene, so the collection call
        // finds them.
        add(collection.transform);
        Host.EndScene();
        // Unlike BuildLevel, every clicked object forwards the click to its own
        // BgInteractableObject.
        InteractableObjectEvents.instance.interactableClicked.AddListener(o => o.GetComponent<BgInteractableObject>().OnInteractableClick());
        // Dialogs are only recorded as requests; no dialog object opens.
        UIManager.instance.showDialog.AddListener(shown.Add);
        UIManager.instance.closeDialog.AddListener(closed.Add);
        Host.Step();
        collection.CollectInteractableObjects(0.3f);
        Host.Run(0.4f);
    }

    private static BgInteractableObject Item(string name, InteractableAction action, Vector3 position, Transform parent)
    {
        // A clickable item under the given parent, with its tool action and a default
        // BoxCollider2D at the given position.
        BgInteractableObject item = Make<BgInteractableObject>(name, parent);
        item.action = action;
        item.transform.position = position;
        item.gameObject.AddComponent<BoxCollider2D>();
        item.gameObject.AddComponent<ClickEventObject>();
        return item;
    }

    [Fact]
    public void TheToolbarOffersTheLevelsToolsAndMovesOnToTheVacuumOnceNothingIsLeftToPick()
    {
        BgInteractableObject cup = null, dust = null;
        LoadLevel(level =>
        {
            cup = Item("Cup", InteractableAction.PICK, new Vector3(-2, 0, 0), level);
            dust = Item("Dust", InteractableAction.VACUUM, new Vector3(2, 0, 0), level);
        });
        // The level holds one PICK and one VACUUM item and no BRUSH item, so only the first two
        // buttons are shown.
        ToolButton pick = toolbar.buttons[0], vacuum = toolbar.buttons[1];
        Assert.True(pick.button.gameObject.activeSelf && vacuum.button.gameObject.activeSelf);
        Assert.False(toolbar.buttons[2].button.gameObject.activeSelf);
        Assert.True(pick.isSelected);
        Assert.True(cup.allowAction);
        Assert.False(dust.allowAction);
        // VACUUM counts as active while the pick tool is selected: the dust is still waiting for
        // its tool.
        Assert.True(collection.IsActiveAction(InteractableAction.VACUUM));

        // An object of another tool is no pick.
        Host.ClickObject(dust.gameObject);
        Assert.False(dust.isDone);

        // Picking the only PICK item ends the pick stage. The pick button is disabled, the vacuum
        // is selected with its glow, and the tools dialog is requested showing its vacuum part.
        Host.ClickObject(cup.gameObject);
        Assert.True(cup.isDone);
        Assert.False(pick.button.interactable);
        Assert.True(vacuum.isSelected && !pick.isSelected);
        Assert.True(vacuum.glow.gameObject.activeSelf);
        Assert.Equal(new[] { DialogIDs.ToolsDialog }, shown);
        Assert.True(toolsDialog.vacuum.activeSelf);
        Assert.True(dust.allowAction);
        Assert.False(cup.allowAction);
        Assert.False(collection.IsActiveAction(InteractableAction.PICK));
    }

    /// <summary>Press at one point, move the pointer a frame at a time to the others, release.</summary>
    private static void Sweep(params Vector3[] points)
    {
        // Pressing on the first point and stepping once makes the drag start there before the tool
        // is taken.
        Host.SetPointer(Host.ScreenPointOf(points[0]));
        Host.PointerDown();
        Host.Step();
        // The drag that starts on the dialog's vacuum takes the tool (the Inspector-wired ActivateToolEraser).
        BgToolsDialog.instance.ActivateToolEraser(BgToolsDialog.instance.vacuum);
        foreach (Vector3 p in points)
        {
            Host.SetPointer(Host.ScreenPointOf(p));
            Host.Step();
        }
        // The extra Step lets the last move register before the release, and 0.1 s follows the
        // release.
        Host.Step();
        Host.PointerUp();
        Host.Run(0.1f);
    }

    [Fact]
    public void SweepingTheVacuumOverTheDustErasesItsMaskAndCleansItOnlyPastTheFinishShare()
    {
        BgInteractableObject dust = null;
        Transform pieces = null;
        LoadLevel(level =>
        {
            dust = Item("Dust", InteractableAction.VACUUM, Vector3.zero, level);
            // A 5 × 1 collider spans x from -2.5 to 2.5 and covers all ten mask pieces.
            dust.GetComponent<BoxCollider2D>().size = new Vector2(5, 1);
            dust.gameObject.AddComponent<SkipChangingZoomZoneLayer>();
            pieces = new GameObject("Masks").transform;
            pieces.SetParent(dust.transform, false);
            for (int i = 0; i < 10; i++)
            {
                new GameObject("Mask" + i).transform.SetParent(pieces, false);
                // Pieces sit at x = -2.25 + 0.5·i, that is -2.25, -1.75 … 2.25, one every half
                // unit.
                pieces.GetChild(i).position = new Vector3(-2.25f + 0.5f * i, 0, 0);
            }
            BgCreateMask mask = dust.gameObject.AddComponent<BgCreateMask>();
            mask.maskHolder = pieces.gameObject;
            // With 10 pieces and a 90 % finish share, the mask finishes only once at most one
            // piece is left.
            mask.finishPercentage = 90;
            UnityEngine.Events.UnityEvent done = new UnityEngine.Events.UnityEvent();
            done.AddListener(dust.OnInteractableClick);
            // Clicking is not what finishes the dust: the mask's finish event calls
            // OnInteractableClick, which marks it done.
            mask.onFinishEvent = new BgEventSystem { events = new[] { new BgEvent { eventToInvoke = done } } };
        });
        // Button index 1 is VACUUM; selecting it allows the dust's action.
        Host.ClickButton(toolbar.buttons[1].button.gameObject);
        Assert.True(dust.allowAction);

        // This sweep runs from x = -3 to -0.5, over the left pieces only. Some but not all are
        // erased, the vacuum is put away on release, and 90 % is not reached.
        Sweep(new Vector3(-3, 0, 0), new Vector3(-2, 0, 0), new Vector3(-1.5f, 0, 0), new Vector3(-1, 0, 0), new Vector3(-0.5f, 0, 0));
        Assert.False(vacuumTool.gameObject.activeSelf);
        Assert.InRange(pieces.childCount, 2, 8);
        Assert.False(dust.isDone);

        // The second sweep covers x 0 to 2.5 and the remaining pieces. At most one is left, which
        // passes 90 % and fires the finish event.
        Sweep(new Vector3(0, 0, 0), new Vector3(0.5f, 0, 0), new Vector3(1, 0, 0), new Vector3(1.5f, 0, 0), new Vector3(2, 0, 0), new Vector3(2.5f, 0, 0));
        Assert.True(pieces.childCount <= 1);
        Assert.True(dust.isDone);
    }

    [Fact]
    public void AHeldToolsColliderIsOffWhileADialogIsOpen()
    {
        LoadLevel(level => Item("Dust", InteractableAction.VACUUM, Vector3.zero, level));
        Host.ClickButton(toolbar.buttons[1].button.gameObject);
        Host.SetPointer(Host.ScreenPointOf(new Vector3(-3, 0, 0)));
        Host.PointerDown();
        Host.Step();
        BgToolsDialog.instance.ActivateToolEraser(BgToolsDialog.instance.vacuum);
        Collider2D collider = vacuumTool.GetComponent<Collider2D>();

        // Invoking the UIManager events directly stands in for a dialog opening and closing while
        // the vacuum is held.
        UIManager.instance.showDialog.Invoke(DialogIDs.PauseDialog);
        Assert.False(collider.enabled);
        UIManager.instance.closeDialog.Invoke(DialogIDs.PauseDialog);
        Assert.True(collider.enabled);
    }

    [Fact]
    public void CleaningTheLastObjectShinesThenFinishesTheLevel()
    {
        BgInteractableObject cup = null;
        LoadLevel(level => cup = Item("Cup", InteractableAction.PICK, Vector3.zero, level));

        Host.ClickObject(cup.gameObject);
        // At 1.4 s after the click nothing has been requested. By 1.6 s the shine dialog is shown
        // and the gameplay menu closed, but the level state is not saved yet (GetString returns
        // the null default).
        Host.Run(1.4f);
        Assert.Empty(shown);
        Host.Run(0.2f);
        Assert.Contains(DialogIDs.ShineDialog, shown);
        Assert.Contains(DialogIDs.GamePlayMenu, closed);
        Assert.Null(PlayerPrefs.GetString("PLevelStateRoom00Room_01_01", null));

        // The progress bar asks for the progress twice, so two finishes start; the level is finished once.
        Host.Run(0.9f);
        // Distinct drops the repeated requests from the two finishes; LevelDone itself is still
        // requested only once.
        Assert.Equal(new[] { DialogIDs.ShineDialog, DialogIDs.LevelDone }, shown.Distinct());
        Assert.Single(shown.FindAll(d => d == DialogIDs.LevelDone));
        Assert.Equal("Completed", PlayerPrefs.GetString("PLevelStateRoom00Room_01_01"));
    }

    [Fact]
    public void TheNewToolScreenShowsTheLevelsToolPlaysTheWinSoundAndItsButtonFinishesTheLevel()
    {
        // Level name Mg_03_01; the dialog shows the vacuum part for this level and saves under
        // PLevelStateRoom00Mg_03_01.
        LoadLevel(level => Item("Cup", InteractableAction.PICK, Vector3.zero, level), "Mg_03_01");
        BgShowNewToolDialog opener = Make<BgShowNewToolDialog>("NewToolOpener");
        GameObject dialog = new GameObject("NewToolDialog");
        dialog.SetActive(false);
        NewToolsDialog newTool = dialog.AddComponent<NewToolsDialog>();
        foreach (string tool in new[] { "sprayCloth", "vacuum", "airfreshener", "leafblower" })
        {
            Set(newTool, tool, new GameObject(tool));
        }

        // The request comes between 0.25 s and 0.35 s after the call.
        opener.ShowNewToolDialog();
        Host.Run(0.25f);
        Assert.Empty(shown);
        Host.Run(0.1f);
        Assert.Equal(new[] { DialogIDs.NewToolDialog }, shown);
        // shown records only a request, so the test activates the dialog itself.
        dialog.SetActive(true);
        Host.Run(0.1f);
        Assert.True(newTool.vacuum.activeSelf);
        Assert.False(newTool.sprayCloth.activeSelf || newTool.airfreshener.activeSelf || newTool.leafblower.activeSelf);
        Assert.True(SoundManager.instance.GetSoundFromID(SoundItem.level_win_congrats).isPlaying);

        // FinishLevel leads to shine, then level done, and saves Completed within 2.5 s.
        newTool.FinishLevel();
        Host.Run(2.5f);
        Assert.Equal(new[] { DialogIDs.NewToolDialog, DialogIDs.ShineDialog, DialogIDs.LevelDone }, shown);
        Assert.Equal("Completed", PlayerPrefs.GetString("PLevelStateRoom00Mg_03_01"));
    }

    [Fact]
    public void TheBrushHintPointsAtTheBrushThenAtTheStainOrItsFirstLeftoverPiece()
    {
        BgInteractableObject stain = null;
        Transform pieces = null;
        LoadLevel(level =>
        {
            stain = Item("Stain", InteractableAction.BRUSH, new Vector3(3, 1, 0), level);
            pieces = new GameObject("Masks").transform;
            pieces.SetParent(stain.transform, false);
            for (int i = 0; i < 10; i++)
            {
                new GameObject("Mask" + i).transform.SetParent(pieces, false);
            }
            stain.gameObject.AddComponent<BgCreateMask>().maskHolder = pieces.gameObject;
        });
        // The hint first points at this brush target at (-4, -3, 0).
        toolsDialog.brushToolHintTarget = new GameObject("BrushTarget").transform;
        toolsDialog.brushToolHintTarget.position = new Vector3(-4, -3, 0);
        Transform hand = HintHandController.instance.transform;

        // After 0.8 s the hand is at the brush target; by 2.8 s it has moved on to the stain's own
        // position.
        stain.BrushHint();
        Host.Run(0.8f);
        Assert.Equal(new Vector3(-4, -3, 0), hand.position);
        Host.Run(2.0f);
        Assert.Equal(new Vector3(3, 1, 0), hand.position);

        // The first release counts the pieces; once most are erased the hint goes to the first one left.
        Host.ClickWorld(new Vector3(-6, 4, 0));
        // Destroys pieces 1 to 8, leaving pieces 0 and 9. Piece 0, the first left, is moved so the
        // hint's new target can be told apart from the stain.
        for (int i = 1; i < 9; i++)
        {
            Object.Destroy(pieces.GetChild(i).gameObject);
        }
        pieces.GetChild(0).position = new Vector3(2, 0, 0);
        // A Step follows the destroys before the hint reads the pieces again.
        Host.Step();
        stain.BrushHint();
        Host.Run(2.8f);
        // Two of ten pieces are left, so the stain is not done, and the hand points at the first
        // leftover piece.
        Assert.False(stain.isDone);
        Assert.Equal(new Vector3(2, 0, 0), hand.position);
    }

    [Fact]
    public void MaskingModeStampsMasksOverTheStainUntilCompletedAndThenGivesBackTheBrush()
    {
        BgInteractableObject stain = null;
        Transform stamps = null;
        LoadLevel(level =>
        {
            stain = Item("Stain", InteractableAction.BRUSH, Vector3.zero, level);
            // A 200 × 100 px texture at 100 pixels per unit is a 2 × 1 sprite, a little inside the
            // 2.2 × 1.2 collider.
            stain.GetComponent<BoxCollider2D>().size = new Vector2(2.2f, 1.2f);
            stain.gameObject.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(200, 100), new Rect(0, 0, 200, 100), new Vector2(0.5f, 0.5f), 100);
            stamps = new GameObject("Masks").transform;
            stamps.SetParent(stain.transform, false);
            stain.gameObject.AddComponent<BgCreateMask>().maskHolder = stamps.gameObject;
        });
        AssetBar bar = AssetBar.instance;
        BgInteractableController tools = BgInteractableController.instance;
        // Button index 2 is BRUSH. Selecting it shows the masking button but not the complete
        // button.
        Host.ClickButton(toolbar.buttons[2].button.gameObject);
        Assert.True(bar.maskingButton.gameObject.activeSelf);
        Assert.False(bar.completeMaskingButton.gameObject.activeSelf);

        // Masking makes the sprite visible outside masks and puts the brush away; the stamp count
        // is read after one second of running.
        Host.ClickButton(bar.maskingButton.gameObject);
        Assert.Equal(SpriteMaskInteraction.VisibleOutsideMask, stain.GetComponent<SpriteRenderer>().maskInteraction);
        Assert.True(bar.completeMaskingButton.gameObject.activeSelf);
        Assert.False(tools.brush.activeSelf);
        Host.Run(1.0f);
        int stamped = stamps.childCount;
        Assert.True(stamped > 3, stamped + " stamps");

        // Completing stops stamping: the count stays the same after another second, visibility
        // flips to inside the masks, and the brush comes back.
        Host.ClickButton(bar.completeMaskingButton.gameObject);
        Host.Run(1.0f);
        Assert.Equal(stamped, stamps.childCount);
        Assert.Equal(SpriteMaskInteraction.VisibleInsideMask, stain.GetComponent<SpriteRenderer>().maskInteraction);
        Assert.True(tools.brush.activeSelf);
        Assert.False(bar.completeMaskingButton.gameObject.activeSelf);
    }

    [Fact]
    public void CompletingMaskingWithTheVacuumGivesBackTheVacuum()
    {
        LoadLevel(level => Item("Dust", InteractableAction.VACUUM, Vector3.zero, level));
        Host.ClickButton(toolbar.buttons[1].button.gameObject);
        // Masking also puts the vacuum away.
        Host.ClickButton(AssetBar.instance.maskingButton.gameObject);
        Assert.False(vacuumTool.gameObject.activeSelf);

        // Completing gives back the tool that was selected before masking, here the vacuum, and
        // leaves the brush hidden.
        Host.ClickButton(AssetBar.instance.completeMaskingButton.gameObject);
        Assert.True(vacuumTool.gameObject.activeSelf);
        Assert.False(BgInteractableController.instance.brush.activeSelf);
    }
}
