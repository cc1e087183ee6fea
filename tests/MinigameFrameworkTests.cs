// The minigame framework (activation, input routing, finish, skip, keypad hint steps).
using System.Collections.Generic;
using Economy.Inventory;
using Interfaces.Interactable;
using Interfaces.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class MinigameFrameworkTests : MinigameTest
{
    /// <summary>
    /// The gameplay screen's help button and skip-missing button are the outputs these tests read
    /// for each minigame state change.
    /// </summary>
    private GameplayScreen screen;
    private readonly List<InteractableObject> skipped = new List<InteractableObject>();
    /// <summary>
    /// This dictionary hides the base class's member of the same name. It maps each hook puzzle's
    /// name to the number of presses it has received.
    /// </summary>
    private new readonly Dictionary<string, int> clicks = new Dictionary<string, int>();

    /// <summary>The camera, the input and minigame singletons, and the gameplay screen a minigame switches the help buttons of.</summary>
    private void BuildScene()
    {
        Host.BeginScene();
        BuildInput();
        Make<MinigameController>("MinigameController");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        // Its OnEnable wires the whole gameplay HUD; only the help and skip buttons are this route.
        screen = Make<GameplayScreen>("GameplayScreen");
        // Only the help and skip fields below are set by hand, so the screen is kept from running
        // its own enable-time wiring.
        screen.enabled = false;
        screen.helpButton = new GameObject("HelpButton", typeof(RectTransform));
        screen.helpButton.AddComponent<Button>();
        screen.skipMiniGameMissingButton = new GameObject("SkipMissing");
        screen.skipMiniGameMissingButton.SetActive(false);
        screen.inventoryObject = ScriptableObject.CreateInstance<UserInventory>();
        // With no skips in stock, the skip-missing button is the one expected to appear while a
        // minigame is active.
        screen.inventoryObject.skipsBalance = 0;
    }

    /// <summary>As the shared EndScene, recording skipMinigame too.</summary>
    private new void EndScene()
    {
        Host.EndScene();
        InteractableObjectEvents.instance.completeMinigame.AddListener(completed.Add);
        InteractableObjectEvents.instance.skipMinigame.AddListener(skipped.Add);
        Host.Step();
    }

    /// <summary>
    /// Marks the object as an in-scene minigame and names its collection after the GameObject, the
    /// name that finishers, conditions and hints look up. An active minigame also registers when
    /// enabled.
    /// </summary>
    private static MinigameObject Minigame(GameObject go, bool active)
    {
        MinigameObject mgo = go.AddComponent<MinigameObject>();
        go.GetComponent<InteractableCollection>().interactableName = go.name;
        mgo.isInScene = true;
        mgo.isActive = active;
        mgo.registerOnEnable = active;
        return mgo;
    }

    /// <summary>A hook puzzle with free hooks two units apart from x, counting its presses in clicks[name].</summary>
    private BgHookMg Hooks(string name, float x, int count, bool minigame)
    {
        // Only hook objects with minigame set get a MinigameObject; otherwise the puzzle is a bare
        // input controller.
        GameObject go = new GameObject(name);
        if (minigame)
        {
            Minigame(go, true);
        }
        BgHookMg mg = go.AddComponent<BgHookMg>();
        mg.hook = new BgHookMg.Hook[count];
        for (int i = 0; i < count; i++)
        {
            Transform h = new GameObject(name + i).transform;
            // Hooks sit two units apart (A at x 0, 2, 4; B at 10, 12), and each has a 2D collider
            // so a click can hit one hook only.
            h.position = new Vector3(x + 2 * i, 0, 0);
            h.gameObject.AddComponent<BoxCollider2D>();
            // Each hook has no locks and empty reactions, so a press only reaches onClick and the
            // win check.
            mg.hook[i] = new BgHookMg.Hook { obj = h, lockedBy = new Transform[0], onCorrect = None(), onWrong = None() };
        }
        clicks[name] = 0;
        mg.onClick = On(() => clicks[name]++);
        return mg;
    }

    /// <summary>
    /// The help button is interactable whenever no minigame is active.
    /// </summary>
    private bool HelpInteractable => screen.helpButton.GetComponent<Button>().interactable;

    [Fact]
    public void AMinigameRegistersWhenEnabledAndItsActivationSwitchesTheHelpAndSkipButtons()
    {
        BuildScene();
        GameObject zoneGo = new GameObject("ZoneMg");
        zoneGo.SetActive(false);
        MinigameObject zone = Minigame(zoneGo, false);
        zone.registerOnEnable = true;
        zone.isInScene = false;
        GameObject idleGo = new GameObject("IdleMg");
        idleGo.SetActive(false);
        MinigameObject idle = Minigame(idleGo, false);
        // This one asks to register only when it is already active, which it is not.
        idle.registerOnEnableIfActive = true;
        EndScene();

        // An inactive one registers only with registerOnEnable.
        idleGo.SetActive(true);
        Assert.Null(MinigameController.instance.currentMinigame);
        zoneGo.SetActive(true);
        Assert.Same(zone, MinigameController.instance.currentMinigame);
        Assert.False(MinigameController.instance.IsMiniGameActive());
        Assert.True(HelpInteractable);

        zone.EnableMiniGame();
        Assert.True(MinigameController.instance.IsMiniGameActive());
        Assert.False(HelpInteractable);
        // Activation locks the help button and, with zero skips, shows the skip-missing button.
        Assert.True(screen.skipMiniGameMissingButton.activeSelf);

        zone.ActivateSkipButton(false);
        Assert.True(HelpInteractable);
        Assert.False(screen.skipMiniGameMissingButton.activeSelf);
    }

    [Fact]
    public void LeavingAnOpenMinigameUnfinishedGivesTheHelpButtonBack()
    {
        BuildScene();
        GameObject zoneGo = new GameObject("ZoneMg");
        MinigameObject zone = Minigame(zoneGo, false);
        zone.isInScene = false;
        EndScene();
        zone.EnableMiniGame();
        Assert.False(HelpInteractable);

        // Closing its zoom zone hides the minigame while it is still active.
        zoneGo.SetActive(false);
        Assert.True(HelpInteractable);
        Assert.False(screen.skipMiniGameMissingButton.activeSelf);
    }

    [Fact]
    public void EveryEnabledControllerGetsEachPressAndADisabledOneOrBlockedInputGetsNone()
    {
        BuildScene();
        // Two separate puzzles take input at the same time.
        BgHookMg a = Hooks("A", 0, 3, false);
        BgHookMg b = Hooks("B", 10, 2, false);
        EndScene();

        Host.ClickObject(a.hook[0].obj.gameObject);
        Host.ClickObject(b.hook[0].obj.gameObject);
        Assert.Equal(1, clicks["A"]);
        Assert.Equal(1, clicks["B"]);

        b.enabled = false;
        Host.ClickObject(b.hook[1].obj.gameObject);
        // A disabled controller gets no press, even on its own hook.
        Assert.Equal(1, clicks["B"]);

        InputManager.instance.DisableInputs();
        Host.ClickObject(a.hook[1].obj.gameObject);
        Assert.Equal(1, clicks["A"]);
        InputManager.instance.EnableInputs();
        Host.ClickObject(a.hook[1].obj.gameObject);
        Assert.Equal(2, clicks["A"]);
    }

    [Fact]
    public void AWonMinigameIsFinishedOnceAndAnExternalFinishNeedsAnActiveOne()
    {
        BuildScene();
        BgHookMg puzzle = Hooks("Puzzle", 0, 1, true);
        int finished = 0;
        puzzle.onFinish = On(() => finished++);
        MinigameObject mgo = puzzle.GetComponent<MinigameObject>();
        EndScene();
        // Registered while active, the puzzle has already locked the help button before any click.
        Assert.False(HelpInteractable);

        // The puzzle's only hook is its win, so one click completes it.
        Host.ClickObject(puzzle.hook[0].obj.gameObject);
        Assert.Equal(new InteractableObject[] { mgo }, completed);
        Assert.Equal(1, finished);
        Assert.False(mgo.isActive);
        Assert.True(HelpInteractable);

        // Wired to a task reaction: it acts only while a minigame is active.
        puzzle.FinishMinigame(true);
        Assert.Single(completed);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void AButtonWiredToTheFinisherCompletesTheNamedMinigameAndItsTaskCondition()
    {
        BuildScene();
        Make<LevelManager>("LevelManager");
        Make<ReactionController>("ReactionController");
        // The condition waits for a CompleteMiniGame on the object named "Safe", the same name the
        // finisher targets.
        TaskCondition solve = new TaskCondition { conditionEvent = ConditionEvent.CompleteMiniGame, interactableNames = new List<string> { "Safe" } };
        SingleLevel level = ScriptableObject.CreateInstance<SingleLevel>();
        level.taskCollection = new[] { ScriptableObject.CreateInstance<TaskCollection>() };
        level.taskCollection[0].tasks = new List<SingleTask> { new SingleTask { conditions = new List<TaskCondition> { solve } } };
        Make<HintManager>("HintManager");
        Make<Interfaces.SingleLevelController>("SingleLevelController").level = level;
        MinigameObject safe = Minigame(new GameObject("Safe"), true);
        MiniGameFinisher finisher = Make<MiniGameFinisher>("Finisher");
        finisher.minigameName = "Safe";
        Button button = new GameObject("FinishButton", typeof(RectTransform)).AddComponent<Button>();
        button.onClick.AddListener(finisher.Finish);
        EndScene();

        Host.ClickButton(button.gameObject);
        Assert.Equal(new InteractableObject[] { safe }, completed);
        Assert.False(safe.isActive);
        // The click goes through the finisher, completes the named minigame and marks the level's
        // task condition completed.
        Assert.True(solve.completed);
    }

    [Fact]
    public void SkippingRaisesTheSkipEventAndAnAutoSolvingPuzzleFinishes()
    {
        BuildScene();
        Make<LevelManager>("LevelManager");
        Make<ReactionController>("ReactionController");
        Make<BG_ProfileData>("BG_ProfileData").profileName = "P";
        UserInventory inventory = ScriptableObject.CreateInstance<UserInventory>();
        Make<Economy.EconomyManager>("EconomyManager").inventory = inventory;
        // Its Start reads the level, which is not this route.
        Make<HintManager>("HintManager").enabled = false;
        GameObject go = new GameObject("DragMg");
        MinigameObject mgo = Minigame(go, true);
        BgDragRotation drag = go.AddComponent<BgDragRotation>();
        drag.circle = new GameObject("Circle");
        // A rotation puzzle with a one-step sequence, which a skip solves on its own.
        drag.sequence = new List<BgDragRotation.Direction> { BgDragRotation.Direction.Left };
        EndScene();
        List<string> reactions = new List<string>();
        ReactionController.instance.hint.AddListener((id, type) => reactions.Add(id));

        HintManager.instance.SkipMiniGameClicked();
        Assert.Equal(new InteractableObject[] { mgo }, skipped);
        Assert.Contains("MiniGame Skipped", reactions);
        Assert.Equal(new InteractableObject[] { mgo }, completed);
        // The skip is expected to leave the empty skip balance at 0.
        Assert.Equal(0, inventory.skipsBalance);
    }

    [Fact]
    public void TheKeypadHintPointsAtTheFirstOpenStepAndStopsWhenAllAreDone()
    {
        BuildScene();
        HintHandController hand = Make<HintHandController>("HintHand");
        hand.gameObject.AddComponent<Animator>();
        hand.assetBarHand = new GameObject("AssetBarHand").transform;
        hand.assetBarHand.gameObject.AddComponent<Animator>();
        GameObject go = new GameObject("KeypadMg");
        MinigameObject mgo = Minigame(go, true);
        mgo.keypadHint = true;
        mgo.keypadSlots = new MinigameObject.KeypadSlot[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject pos = new GameObject("Step" + i);
            // The keypad steps sit at (1, 2, 0) and (2, 2, 0), the positions the hint hand should
            // move to.
            pos.transform.position = new Vector3(i + 1, 2, 0);
            mgo.keypadSlots[i] = new MinigameObject.KeypadSlot { position = pos };
        }
        EndScene();

        // The hint button's next condition is CompleteMiniGame on this object.
        hand.ShowHint(ConditionEvent.CompleteMiniGame, new List<string> { "KeypadMg" });
        Host.Run(1f);
        // The hand points at step 0, the first one not done.
        Assert.Equal(new Vector3(1, 2, 0), hand.transform.position);

        mgo.SetStepDone(0);
        Host.Run(1f);
        Assert.Equal(new Vector3(2, 2, 0), hand.transform.position);

        mgo.SetStepDone(1);
        // Once all steps are done, the hand moves straight to (1000, 1000, 0) and stays there on
        // later frames.
        Assert.Equal(new Vector3(1000, 1000, 0), hand.transform.position);
        Host.Run(3f);
        Assert.Equal(new Vector3(1000, 1000, 0), hand.transform.position);
    }
}
