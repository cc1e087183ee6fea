// The scene scripting engine (tasks, reactions, event chains, counters, relays, collision events).
using System.Collections.Generic;
using System.Globalization;
using Interfaces;
using Interfaces.Interactable;
using Interfaces.InteractableEvents._Events.ActionsToPerform;
using Interfaces.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityStandIn;
using Xunit;

public class ScriptingEngineTests : GameTest
{
    private AddressablesHolder holder;
    private readonly List<string> reactions = new List<string>();
    private readonly List<string> log = new List<string>();
    /// <summary>
    /// Each test builds its own level through BuildLevel and then reads two recorded lists:
    /// reactions holds the ids the reaction controller's hint event reports, in firing order, and
    /// log holds the entries appended by the events that Logs makes.
    /// </summary>
    private ClickEventObject vase;
    private ClickEventObject lamp;

    /// <summary>
    /// A loaded level (Room_01_01) holding the given task collections: the input route of a click, the reaction
    /// controller, the task controller and its hint manager, and one content holder with two clickable objects
    /// and any more content the test adds.
    /// </summary>
    private void BuildLevel(TaskCollection[] collections = null, System.Action content = null)
    {
        // Objects made between BeginScene and EndScene form the scene that the closing Step
        // starts.
        Host.BeginScene();
        new GameObject("Assets");
        Camera cam = Make<Camera>("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        Make<InputManager>("InputManager").staticCamera = cam;
        // Only read when inputs come back on; their Start is not this route.
        Make<ZoomZoneController>("ZoomZoneController").enabled = false;
        Make<UIManager>("UIManager").enabled = false;
        Make<HOLevelOrder>("HOLevelOrder");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        Make<ReactionController>("ReactionController");
        // Both the asset name and levelName are "Room_01_01", so a level-dependent reaction entry
        // for "Room_02_01" is skipped in this level.
        SingleLevel level = ScriptableObject.CreateInstance<SingleLevel>();
        level.name = level.levelName = "Room_01_01";
        // Without collections the level gets an empty array rather than null.
        level.taskCollection = collections ?? new TaskCollection[0];
        LevelManager levelManager = Make<LevelManager>("LevelManager");
        // The level manager is disabled and its level and holders are set by hand further down.
        levelManager.enabled = false;
        levelManager.singleLevel = level;
        Make<HintManager>("HintManager");
        Make<SingleLevelController>("SingleLevelController").level = level;
        // Clickables, reaction objects and test content are parented under this holder, which sits
        // under the object that carries the InteractionController.
        holder = Make<AddressablesHolder>("Interactables", Make<InteractionController>("Level").transform);
        levelManager.holders = new List<AddressablesHolder> { holder };
        // Both clickables exist before the content callback runs, so the callback can already use
        // holder.
        vase = Clickable("Vase", new Vector3(2, 1, 0));
        lamp = Clickable("Lamp", new Vector3(-2, -1, 0));
        content?.Invoke();
        Host.EndScene();
        // Only the id is recorded here, and the completion type is dropped; the toggle test adds
        // its own listener to capture types.
        ReactionController.instance.hint.AddListener((id, type) => reactions.Add(id));
        Host.Step();
    }

    private ClickEventObject Clickable(string name, Vector3 at)
    {
        // The box collider lets a click land on the object, and interactableName is the name that
        // task conditions match.
        ClickEventObject obj = Make<ClickEventObject>(name, holder.transform);
        obj.transform.position = at;
        obj.gameObject.AddComponent<BoxCollider2D>();
        obj.GetComponent<InteractableCollection>().interactableName = name;
        return obj;
    }

    /// <summary>
    /// The collection's reactionId fires after all of its tasks finish, as "Finish level" follows
    /// "VaseTask" in the first test.
    /// </summary>
    private static TaskCollection Collection(string reactionId, params SingleTask[] tasks)
    {
        TaskCollection collection = ScriptableObject.CreateInstance<TaskCollection>();
        collection.reactionID = reactionId;
        collection.tasks = new List<SingleTask>(tasks);
        return collection;
    }

    /// <summary>
    /// Each task gets a single condition in slot 0. The condition's amount counts down on every
    /// matching event, and conditionReaction fires when the condition completes. For example, an
    /// amount of 2 needs two clicks and reads 1 after the first click.
    /// </summary>
    private static SingleTask Task(string reactionId, ConditionEvent on, string name, int amount, string conditionReaction)
    {
        SingleTask task = new SingleTask { reactionID = reactionId };
        task.conditions[0] = new TaskCondition { conditionEvent = on, amount = amount, reactionID = conditionReaction };
        task.conditions[0].interactableNames[0] = name;
        return task;
    }

    /// <summary>
    /// Each call returns a fresh UnityEvent, so entries from different events can be told apart in
    /// log.
    /// </summary>
    private UnityEvent Logs(string entry)
    {
        UnityEvent e = new UnityEvent();
        e.AddListener(() => log.Add(entry));
        return e;
    }

    [Fact]
    public void ClicksCountDownTheConditionAndItsTaskAndCollectionFireTheirReactionsInTurn()
    {
        TaskCollection vaseTasks = Collection("Finish level", Task("VaseTask", ConditionEvent.Clicked, "Vase", 2, "VaseClean"));
        TaskCollection lampTasks = Collection("LampDone", Task("LampTask", ConditionEvent.Clicked, "Lamp", 1, "LampOn"));
        // The lamp collection depends on the vase collection, so it only becomes active after the
        // vase collection finishes.
        lampTasks.dependentTasks.Add(vaseTasks);
        BuildLevel(new[] { vaseTasks, lampTasks });

        // The lamp's collection waits for the vase's; a click matching no open condition counts nothing.
        Host.ClickObject(lamp.gameObject);
        // The first vase click brings the condition from 2 to 1 and fires nothing.
        Host.ClickObject(vase.gameObject);
        Assert.Empty(reactions);
        Assert.Equal(1, vaseTasks.tasks[0].conditions[0].amount);
        Assert.False(lampTasks.isActive);

        // The second vase click completes the condition, then the task, then the collection, and
        // that order shows up in reactions. Finishing the vase collection also activates the lamp
        // collection.
        Host.ClickObject(vase.gameObject);
        Assert.Equal(new[] { "VaseClean", "VaseTask", "Finish level" }, reactions);
        Assert.True(lampTasks.isActive);
        Host.ClickObject(lamp.gameObject);
        Assert.Equal(new[] { "VaseClean", "VaseTask", "Finish level", "LampOn", "LampTask", "LampDone" }, reactions);
    }

    [Fact]
    public void AToggleConditionIsUndoneByItsNextMatchAndReopensItsTaskAndCollection()
    {
        SingleTask task = Task("LampTask", ConditionEvent.Clicked, "Lamp", 1, "LampOn");
        // canBeUnfinished makes the next matching click undo a completed condition instead of
        // counting again.
        task.conditions[0].canBeUnfinished = true;
        TaskCollection lampTasks = Collection("LampDone", task);
        BuildLevel(new[] { lampTasks });
        List<ReactionObject.CompletionType> types = new List<ReactionObject.CompletionType>();
        ReactionController.instance.hint.AddListener((id, type) => types.Add(type));

        Host.ClickObject(lamp.gameObject);
        Assert.True(lampTasks.isFinished);
        // The undoing click reports "LampOn" a second time with the Undone completion type. The
        // task and collection report nothing and simply reopen.
        Host.ClickObject(lamp.gameObject);
        Assert.Equal(new[] { "LampOn", "LampTask", "LampDone", "LampOn" }, reactions);
        Assert.Equal(ReactionObject.CompletionType.Undone, types[3]);
        Assert.False(task.isCompleted);
        Assert.False(lampTasks.isFinished);

        // The third click completes the condition again and refires all three reactions.
        Host.ClickObject(lamp.gameObject);
        Assert.Equal(new[] { "LampOn", "LampTask", "LampDone", "LampOn", "LampOn", "LampTask", "LampDone" }, reactions);
    }

    [Fact]
    public void AReactionPlaysEachEntryOfItsIdAndCompletionAfterItsDelayAndLevelDependentOnesOnlyInTheirLevel()
    {
        BuildLevel();
        GameObject door = new GameObject("Door");
        // The "Open" reaction has four entries. The toggle entry flips the active door after 0.5
        // s, the plain event logs "now" at once, the Room_02_01 entry never plays in this level,
        // and the Undone entry plays only on an undo. The "Close" entry is never invoked.
        Make<ReactionObject>("Reactions", holder.transform).reactionEvents = new List<ReactionObject.ReactionEvent>
        {
            new ReactionObject.ReactionEvent { reactionId = "Open", reactionType = ReactionObject.ReactionType.Toggle, toogleSelf = false, objectToToggle = door, delay = 0.5f },
            new ReactionObject.ReactionEvent { reactionId = "Open", reactionType = ReactionObject.ReactionType.Event, multiEvent = Logs("now") },
            new ReactionObject.ReactionEvent { reactionId = "Open", reactionType = ReactionObject.ReactionType.Event, multiEvent = Logs("Room_02_01"), isLevelDependant = true, levelName = "Room_02_01" },
            new ReactionObject.ReactionEvent { reactionId = "Open", reactionType = ReactionObject.ReactionType.Event, multiEvent = Logs("undone"), completionType = ReactionObject.CompletionType.Undone },
            new ReactionObject.ReactionEvent { reactionId = "Close", reactionType = ReactionObject.ReactionType.Event, multiEvent = Logs("close") }
        };
        // The level load hooks the level's reaction objects to the controller.
        ReactionController.instance.FindInInteractables();

        // After one Step only "now" has run, and the door is still active until its 0.5 s delay
        // ends.
        ReactionController.instance.InvokeReaction("Open");
        Host.Step();
        Assert.Equal(new[] { "now" }, log);
        Assert.True(door.activeSelf);
        Host.Run(0.5f);
        Assert.False(door.activeSelf);

        // Invoking with Undone plays only the entry marked with that completion type.
        ReactionController.instance.InvokeReaction("Open", ReactionObject.CompletionType.Undone);
        Host.Step();
        Assert.Equal(new[] { "now", "undone" }, log);
    }

    [Fact]
    public void AnAnimationReactionSetsAFloatParameterWrittenWithAPointWhateverTheMachinesCulture()
    {
        BuildLevel();
        ReactionObject lamp = Make<ReactionObject>("Lamp", holder.transform);
        Animator animator = lamp.gameObject.AddComponent<Animator>();
        animator.runtimeAnimatorController = Host.CreateAnimatorController("Lamp");
        lamp.reactionEvents = new List<ReactionObject.ReactionEvent>
        {
            new ReactionObject.ReactionEvent { reactionId = "Dim", reactionType = ReactionObject.ReactionType.Animation, parameterType = AnimationToPerform.AnimParameterType.Float, parameterName = "Light", parameterValue = "0.5" }
        };
        ReactionController.instance.FindInInteractables();
        CultureInfo culture = CultureInfo.CurrentCulture;
        // This culture reads a comma as the decimal point and a point as a group separator. Under
        // it, a culture-sensitive float.Parse of "0.5" would give 5, so reading 0.5 back shows the
        // value is parsed with a point.
        CultureInfo commaDecimals = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        commaDecimals.NumberFormat.NumberDecimalSeparator = ",";
        commaDecimals.NumberFormat.NumberGroupSeparator = ".";
        try
        {
            CultureInfo.CurrentCulture = commaDecimals;
            ReactionController.instance.InvokeReaction("Dim");
            Host.Step();
        }
        finally
        {
            // The finally block restores the thread's culture even if the reaction throws, so
            // later tests run under the usual culture.
            CultureInfo.CurrentCulture = culture;
        }
        Assert.Equal(0.5f, animator.GetFloat("Light"));
    }

    [Fact]
    public void AnEnabledObjectRunsItsChainInSequenceSettingInputAndDeactivatingItDropsTheRest()
    {
        BuildLevel();
        GameObject panel = new GameObject("Panel");
        // The panel starts inactive so that SetActive(true) is what starts the chain.
        panel.SetActive(false);
        panel.AddComponent<BgOnEnable>().onEnableEvent = new BgEventSystem
        {
            isSequence = true, invokeWhileObjectIsActive = true, obj = panel, events = new[]
            {
                new BgEvent { delayTime = 1f, inputState = BgEvent.InputState.Inactive, eventToInvoke = Logs("first") },
                new BgEvent { delayTime = 1f, inputState = BgEvent.InputState.Active, eventToInvoke = Logs("second") }
            }
        };

        panel.SetActive(true);
        // In a sequence each delay counts from the previous event. At 1.1 s only "first" has run,
        // and its Inactive input state leaves isBlockerActive false.
        Host.Run(1.1f);
        Assert.Equal(new[] { "first" }, log);
        Assert.False(InputManager.instance.isBlockerActive());
        // At 2.1 s "second" runs and its Active state turns isBlockerActive true.
        Host.Run(1f);
        Assert.Equal(new[] { "first", "second" }, log);
        Assert.True(InputManager.instance.isBlockerActive());

        // Toggling the panel off and on restarts the chain from the first event.
        panel.SetActive(false);
        panel.SetActive(true);
        Host.Run(1.1f);
        // Deactivating the panel after "first" drops the rest of the chain, so two more seconds
        // add nothing.
        panel.SetActive(false);
        Host.Run(2f);
        Assert.Equal(new[] { "first", "second", "first" }, log);
    }

    [Fact]
    public void UnsequencedEventsCountTheirDelaysFromTheCallAndFireTheirReactions()
    {
        BuildLevel();
        BgDelayEvent delayed = Make<BgDelayEvent>("Delayed");
        delayed.bgEvent = new BgEventSystem
        {
            events = new[]
            {
                new BgEvent { delayTime = 1f, reactionId = new[] { "Ding" }, eventToInvoke = Logs("late") },
                new BgEvent { delayTime = 0.5f, eventToInvoke = Logs("early") }
            }
        };

        // Without isSequence every delay counts from this call. The 0.5 s event therefore logs
        // before the 1 s event even though it comes second in the list.
        delayed.InvokeEvent();
        Host.Run(0.6f);
        Assert.Equal(new[] { "early" }, log);
        Assert.Empty(reactions);
        // At 1.1 s the late event fires, and its "Ding" reaction fires with it.
        Host.Run(0.5f);
        Assert.Equal(new[] { "early", "late" }, log);
        Assert.Equal(new[] { "Ding" }, reactions);
    }

    [Fact]
    public void TheCounterRunsItsStepValueAndCompleteEventsAndAtZeroFinishesItsMinigameTask()
    {
        // The counter is assigned inside the content callback because holder only exists while
        // BuildLevel runs.
        BgCounter counter = null;
        BuildLevel(new[] { Collection("MgDone", Task("MgTask", ConditionEvent.CompleteMiniGame, "Counter", 1, "MgWon")) }, () =>
        {
            // Reaching zero completes the counter's minigame, so the controller and the gameplay
            // screen it closes must exist.
            Make<MinigameController>("MinigameController");
            // Only its minigame buttons are touched when the minigame closes.
            GameplayScreen screen = Make<GameplayScreen>("GameplayScreen");
            screen.enabled = false;
            screen.helpButton = new GameObject("Help", typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button));
            screen.skipMiniGameMissingButton = new GameObject("SkipMissing");
            counter = Make<BgCounter>("Counter", holder.transform);
            // The name "Counter" on the minigame object is what the CompleteMiniGame condition
            // matches.
            counter.gameObject.AddComponent<MinigameObject>().GetComponent<InteractableCollection>().interactableName = "Counter";
            counter.counter.startingCounterValue = 3;
            counter.counter.OnCounterDecrese.Add(new EventToInvoke { eventToTrigger = Logs("step") });
            counter.counter.OnSpecificValue.Add(new CounterValueTrigger { value = 1, eventToInvoke = new List<EventToInvoke> { new EventToInvoke { eventToTrigger = Logs("one") } } });
            counter.counter.OnCounterComplete.Add(new EventToInvoke { delayTime = 0.5f, eventToTrigger = Logs("done"), reactionId = new[] { "Ding" } });
        });

        // Up from the start value goes nowhere without canGoOwer.
        counter.IncreseCounter();
        // Trace from 3: going to 2 logs "step", and going to 1 logs "step" and "one".
        counter.DecreseCounter();
        counter.DecreseCounter();
        Assert.Equal(new[] { "step", "step", "one" }, log);
        Assert.Empty(reactions);

        // Going to 0 completes the minigame task at once, firing "MgWon", "MgTask" and "MgDone".
        // The complete event waits its 0.5 s delay.
        counter.DecreseCounter();
        Assert.Equal(new[] { "MgWon", "MgTask", "MgDone" }, reactions);
        Host.Run(0.6f);
        Assert.Equal(new[] { "step", "step", "one", "step", "done" }, log);
        // The complete event's reaction "Ding" fires after its delay, behind the three task
        // reactions.
        Assert.Equal("Ding", reactions[3]);

        // A decrease at 0 leaves the value at 0 and runs no step, no complete event and no
        // reaction.
        counter.DecreseCounter();
        Host.Run(0.6f);
        Assert.Equal(0, counter.counter.currentCounterValue);
        Assert.Equal(5, log.Count);
        Assert.Equal(4, reactions.Count);
    }

    [Fact]
    public void TheMultiEventRelaysANameToAMoverThatFindsTheSpawnedCopyOfThatObject()
    {
        BuildLevel();
        MultiEventController relay = Make<MultiEventController>("MultiEvent");
        BgSetPosition cat = Make<BgSetPosition>("Cat");
        relay.multiEvent.AddListener(cat.CopyPositionFrom);
        // Only an object named "Shelf(Clone)" exists, and the cat still moves to it when the relay
        // passes "Shelf".
        new GameObject("Shelf(Clone)").transform.position = new Vector3(3, 2, 0);

        relay.InvokeMultiEvent("Shelf");
        Assert.Equal(new Vector3(3, 2, 0), cat.transform.position);
        new GameObject("Shelf").transform.position = new Vector3(5, 5, 0);
        // A name that matches no object leaves the cat where it was.
        relay.InvokeMultiEvent("Nowhere");
        Assert.Equal(new Vector3(3, 2, 0), cat.transform.position);
    }

    [Fact]
    public void ReleasingTheAKeyPlaysTheFirstCustomAnimation()
    {
        BuildLevel();
        CustomAnimationObject sign = Make<CustomAnimationObject>("Sign");
        sign.animations = new List<CustomAnimationObject.AnimationType>
        {
            new CustomAnimationObject.AnimationType { reactionId = "Raise", translateType = CustomAnimationObject.AnimationType.TranslateType.TranslateOut, translateOffset = new Vector3(0, 2, 0) }
        };
        // This Step starts the sign before any key input arrives.
        Host.Step();

        Host.KeyDown(KeyCode.A);
        Host.Step();
        Host.KeyUp(KeyCode.A);
        // After release the TranslateOut by (0, 2, 0) moves the sign up along y only, so x stays 0
        // and y lies between 1.5 and 2 after 1.2 s.
        Host.Run(1.2f);
        Assert.Equal(0f, sign.transform.position.x);
        Assert.InRange(sign.transform.position.y, 1.5f, 2f);
    }

    private static GameObject Body(string name)
    {
        GameObject body = new GameObject(name);
        // Bodies start at x = 10, away from the basket, and a test moves a body to the origin to
        // make it enter. The Rigidbody2D is what lets the physics step report the contact.
        body.transform.position = new Vector3(10, 0, 0);
        body.AddComponent<Rigidbody2D>();
        body.AddComponent<BoxCollider2D>();
        return body;
    }

    [Fact]
    public void OnlyTheNamedObjectEnteringTheTriggerRunsItsEventsAfterTheDelayAndItsExitOnLeaving()
    {
        BuildLevel();
        BgCollisionDetection basket = Make<BgCollisionDetection>("Basket");
        basket.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        basket.collisionEnterEvents.Add(new CollisionEvent { specificObjects = new[] { "Ball" }, delayTime = 0.5f, collisionEvent = Logs("in"), reactionId = new[] { "Scored" } });
        basket.collisionExitEvents.Add(new CollisionEvent { specificObjects = new[] { "Ball" }, collisionEvent = Logs("out") });
        GameObject cat = Body("Cat");
        GameObject ball = Body("Ball");

        // The cat sits inside for 0.7 s, but only "Ball" is listed, so nothing fires.
        cat.transform.position = Vector3.zero;
        Host.Run(0.7f);
        cat.transform.position = new Vector3(10, 0, 0);
        ball.transform.position = Vector3.zero;
        // The ball is inside for 0.4 s, which is short of the 0.5 s delay. By 0.6 s "in" has been
        // logged and "Scored" has fired.
        Host.Run(0.4f);
        Assert.Empty(log);
        Host.Run(0.2f);
        Assert.Equal(new[] { "in" }, log);
        Assert.Equal(new[] { "Scored" }, reactions);

        // The exit event has no delay, so "out" is logged within 0.1 s of leaving.
        ball.transform.position = new Vector3(10, 0, 0);
        Host.Run(0.1f);
        Assert.Equal(new[] { "in", "out" }, log);
    }

    [Fact]
    public void WithSpecificInteractionsAnotherBodyLeavingTheColliderKeepsTheTrackedOneAndItsExit()
    {
        BuildLevel();
        BgCollisionDetection basket = Make<BgCollisionDetection>("Basket");
        basket.gameObject.AddComponent<BoxCollider2D>();
        // With specificInteractions the basket tracks the first body that touches it. An empty
        // specificObjects list is used for the exit event.
        basket.specificInteractions = true;
        basket.collisionExitEvents.Add(new CollisionEvent { specificObjects = new string[0], collisionEvent = Logs("out") });
        GameObject ball = Body("Ball");
        GameObject cat = Body("Cat");

        ball.transform.position = Vector3.zero;
        Host.Run(0.1f);
        cat.transform.position = Vector3.zero;
        Host.Run(0.1f);
        // The cat entering and leaving neither replaces the tracked ball nor runs the exit event.
        cat.transform.position = new Vector3(10, 0, 0);
        Host.Run(0.1f);
        Assert.Equal("Ball", basket.currentlyInteractingWith);
        Assert.Empty(log);

        // Only the tracked ball leaving runs "out".
        ball.transform.position = new Vector3(10, 0, 0);
        Host.Run(0.1f);
        Assert.Equal(new[] { "out" }, log);
    }
}
