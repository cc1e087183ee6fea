// Scene interactable kinds and the inventory (asset bar); the click route is PcController -> InputManager -> ClickableObject.
using System.Collections.Generic;
using Interfaces;
using Interfaces.Interactable;
using Interfaces.Inventory;
using Interfaces.Tasks;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// Each test builds a small level and drives the pointer through Host: press, move and release at
/// screen points computed from world points. It then checks the events and reactions recorded.
/// </summary>
public class InteractableTests : GameTest
{
    /// <summary>
    /// Every object sent through InteractableObjectEvents.interactableClicked after BuildScene
    /// subscribes.
    /// </summary>
    private readonly List<InteractableObject> clicked = new List<InteractableObject>();
    /// <summary>
    /// The one clickable object BuildScene places.
    /// </summary>
    private ClickEventObject vase;

    /// <summary>A level holding one clickable object at (2, 1), the input singletons and, if asked, the camera mover a pan needs.</summary>
    private void BuildScene(bool withCameraMover)
    {
        Host.BeginScene();
        Camera cam = Make<Camera>("Main Camera");
        // The MainCamera tag is what Camera.main looks up.
        cam.gameObject.tag = "MainCamera";
        // Objects sit on z 0, ten units in front of the camera.
        cam.transform.position = new Vector3(0, 0, -10);
        InputManager input = Make<InputManager>("InputManager");
        input.staticCamera = cam;
        Make<HOLevelOrder>("HOLevelOrder");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        // Only the pan test needs the camera mover. With it, presses that do not click become
        // pans.
        if (withCameraMover)
        {
            Make<CameraMoveController>("CameraMoveController").mainCam = cam;
            // Idle frames ask UIManager about the hub; its Start (profile and intro) is not part of this route.
            Make<UIManager>("UIManager").enabled = false;
        }
        InteractionController level = Make<InteractionController>("Level");
        vase = Make<ClickEventObject>("Vase", level.transform);
        // The miss at (−2, −1) lies opposite this point, clear of the collider.
        vase.transform.position = new Vector3(2, 1, 0);
        // Without a collider the press would hit nothing, and no click would be reported.
        vase.gameObject.AddComponent<BoxCollider2D>();
        // The name that task conditions match on.
        vase.GetComponent<InteractableCollection>().interactableName = "Vase";
        Host.EndScene();
        // Subscribed after EndScene, so only the clicks made in the test are recorded.
        InteractableObjectEvents.instance.interactableClicked.AddListener(o => clicked.Add(o));
        Host.Step();
    }

    /// <summary>Press over a world point, hold for the given frames while moving by the offset, then release.</summary>
    private static void Press(Vector3 world, int heldFrames, Vector2 move)
    {
        Vector2 at = Host.ScreenPointOf(world);
        Host.SetPointer(at);
        Host.PointerDown();
        Host.Step();
        // Counting from 1 to heldFrames makes the last frame land exactly on the full offset. Each
        // frame lasts 0.1 s, so 10 frames hold for 1 s.
        for (int i = 1; i <= heldFrames; i++)
        {
            // With move (50, 0) over 2 frames, the pointer is 25 px off, then 50 px off.
            Host.SetPointer(at + move * i / heldFrames);
            Host.Step(0.1f);
        }
        Host.PointerUp();
        Host.Step();
    }

    [Fact]
    public void APressAndReleaseOverTheObjectIsAClickAndOffEveryColliderNothing()
    {
        BuildScene(false);

        Host.ClickObject(vase.gameObject);
        Assert.Equal(new InteractableObject[] { vase }, clicked);

        // No collider is under (−2, −1), so nothing new is recorded.
        Host.ClickWorld(new Vector3(-2, -1, 0));
        Assert.Single(clicked);
    }

    [Fact]
    public void APressHeldTooLongOrMovedTooFarPansInsteadOfClicking()
    {
        BuildScene(true);

        // Held in place for 10 × 0.1 = 1 s: too long to count as a click.
        Press(vase.transform.position, 10, Vector2.zero);
        // 50 px in 0.2 s: too far to count as a click.
        Press(vase.transform.position, 2, new Vector2(50, 0));
        Assert.Empty(clicked);

        Press(vase.transform.position, 2, new Vector2(30, 0));
        // 30 px in the same 0.2 s still counts as a click. The move limit therefore lies between
        // 30 and 50 px.
        Assert.Equal(new InteractableObject[] { vase }, clicked);
    }

    [Fact]
    public void ClickingASelectableObjectSelectsAndDeselectsItInTurnCompletingItsConditions()
    {
        // One task with both conditions on the lamp. Its "Task" reaction comes only after both are
        // done.
        BuildLevelWithBar(Condition(ConditionEvent.Selected, "LampOn", "Lamp"), Condition(ConditionEvent.Deselected, "LampOff", "Lamp"));
        Interfaces.Interactable.SelectableObject lamp = Place<Interfaces.Interactable.SelectableObject>("Lamp");
        List<string> events = new List<string>();
        InteractableObjectEvents.instance.interactableSelected.AddListener(o => events.Add("selected " + o.name));
        InteractableObjectEvents.instance.interactableDeselected.AddListener(o => events.Add("deselected " + o.name));

        Host.ClickObject(lamp.gameObject);
        // The first click selects, completing only the LampOn condition.
        Assert.True(lamp.selected);
        Assert.Equal(new[] { "LampOn" }, reactions);
        Host.ClickObject(lamp.gameObject);
        // The second click deselects, which completes the second condition and then the task.
        Assert.Equal(new[] { "LampOn", "LampOff", "Task" }, reactions);
        Host.ClickObject(lamp.gameObject);
        // The third click selects again, so selection alternates with each click.
        Assert.Equal(new[] { "selected Lamp", "deselected Lamp", "selected Lamp" }, events);
    }

    /// <summary>Holds the pointer on the object and swings it right and left, one swing a frame.</summary>
    private static void Swing(GameObject obj, int swings, float dt)
    {
        Vector2 at = Host.ScreenPointOf(obj.transform.position);
        Host.SetPointer(at);
        Host.PointerDown();
        Host.Step(dt);
        for (int i = 0; i < swings; i++)
        {
            // The offset flips between +20 and −20 px each frame, so every frame after the first
            // reverses direction.
            Host.SetPointer(at + new Vector2(i % 2 == 0 ? 20 : -20, 0));
            Host.Step(dt);
        }
        Host.PointerUp();
        Host.Step(dt);
    }

    [Fact]
    public void ShakingTheMouseFastEnoughShakesTheRegisteredObjects()
    {
        BuildLevelWithBar();
        ShakeObject jar = Place<ShakeObject>("Jar");
        List<InteractableObject> shaken = new List<InteractableObject>();
        InteractableObjectEvents.instance.objectShaken.AddListener(shaken.Add);

        // Six reversals over more than 0.7 s are too slow.
        Swing(jar.gameObject, 8, 0.2f);
        Assert.Empty(shaken);

        // The same 8 swings at 0.05 s per frame take 0.4 s, which is fast enough.
        Swing(jar.gameObject, 8, 0.05f);
        Assert.Contains(jar, shaken);
    }

    /// <summary>
    /// Each id passed to ReactionController.hint, in order, once BuildLevelWithBar subscribes.
    /// </summary>
    private readonly List<string> reactions = new List<string>();

    /// <summary>
    /// A level whose one task holds the given conditions, with the task engine, the level's content holder, and the
    /// asset bar holding a hidden slot for "Key" (its four slot anchors up right of the scene).
    /// </summary>
    private AssetBar BuildLevelWithBar(params TaskCondition[] conditions)
    {
        Host.BeginScene();
        Camera cam = Make<Camera>("Main Camera");
        cam.gameObject.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        Make<InputManager>("InputManager").staticCamera = cam;
        Make<CameraMoveController>("CameraMoveController").mainCam = cam;
        // The UIManager object must exist for the camera mover, but it is disabled so its Start
        // does not run.
        Make<UIManager>("UIManager").enabled = false;
        // Asked by the zoom switch whether a minigame runs.
        Make<MinigameController>("MinigameController").enabled = false;
        ZoomZoneController zoom = Make<ZoomZoneController>("ZoomZoneController");
        zoom.enabled = false;
        // An empty holder, so the zoom switch has content to work on.
        zoom.contentObj = new GameObject("ZoomZones");
        Make<HOLevelOrder>("HOLevelOrder");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        Make<ReactionController>("ReactionController");
        // The task's own reaction, "Task", arrives after its last condition.
        SingleTask task = new SingleTask { reactionID = "Task", conditions = new List<TaskCondition>(conditions) };
        TaskCollection collection = ScriptableObject.CreateInstance<TaskCollection>();
        collection.tasks = new List<SingleTask> { task };
        SingleLevel level = ScriptableObject.CreateInstance<SingleLevel>();
        level.name = level.levelName = "Room_01_01";
        level.taskCollection = new[] { collection };
        LevelManager levelManager = Make<LevelManager>("LevelManager");
        // Disabled so its Start does not load content. Only its level and holders are used.
        levelManager.enabled = false;
        levelManager.singleLevel = level;
        Make<HintManager>("HintManager");
        Make<SingleLevelController>("SingleLevelController").level = level;
        InteractionController content = Make<InteractionController>("Level");
        content.interactionCamera = cam;
        AddressablesHolder holder = Make<AddressablesHolder>("Interactables", content.transform);
        // holders[0] is where Put places every scene object.
        levelManager.holders = new List<AddressablesHolder> { holder };
        AssetBar bar = Make<AssetBar>("AssetBar");
        bar.ContentObj = new GameObject("Content", typeof(RectTransform));
        bar.ContentObj.AddComponent<UnityEngine.UI.VerticalLayoutGroup>();
        // Parented without keeping world position, so the layout sits inside the bar.
        bar.ContentObj.transform.SetParent(bar.transform, false);
        GameObject slot = new GameObject("KeySlot", typeof(RectTransform));
        slot.transform.SetParent(bar.ContentObj.transform, false);
        slot.AddComponent<Animator>();
        // The slot answers to "Key", so collecting the key fills this slot and no other.
        slot.AddComponent<InventoryObjectCollection>().interactableName = "Key";
        slot.AddComponent<SelectableInventoryObject>();
        slot.AddComponent<DraggableInventoryObject>();
        new GameObject("Icon", typeof(RectTransform), typeof(UnityEngine.UI.Image)).transform.SetParent(slot.transform, false);
        // Starts hidden. The collect test shows it staying hidden until the key has arrived.
        slot.SetActive(false);
        bar.slotPrefab = slot;
        // The selection highlight. Selecting a slot reparents it under that slot.
        bar.select = new GameObject("Select", typeof(RectTransform), typeof(UnityEngine.UI.Image)).AddComponent<ImageFade>();
        bar.assetPositions = new GameObject("Anchors");
        for (int i = 0; i < 4; i++)
        {
            // The anchors run down from (6, 3) to (6, 0). The first collected item lands on (6,
            // 3).
            new GameObject("Anchor" + i).transform.position = new Vector3(6, 3 - i, 0);
            // Reparented keeping world position, so each anchor keeps its coordinates.
            GameObject.Find("Anchor" + i).transform.SetParent(bar.assetPositions.transform, true);
        }
        Host.EndScene();
        ReactionController.instance.hint.AddListener((id, type) => reactions.Add(id));
        Host.Step();
        return bar;
    }

    private static TaskCondition Condition(ConditionEvent on, string reaction, params string[] names)
    {
        // amount 1: a single matching event completes the condition.
        return new TaskCondition { conditionEvent = on, amount = 1, reactionID = reaction, interactableNames = new List<string>(names) };
    }

    /// <summary>A scene object of the given kind in the level's holder at (2, 1), with a collider and a graphics child.</summary>
    private static T Put<T>(string name) where T : InteractableObject
    {
        T obj = Make<T>(name, LevelManager.instance.holders[0].transform);
        obj.transform.position = new Vector3(2, 1, 0);
        obj.gameObject.AddComponent<BoxCollider2D>();
        // Named after the object, so conditions can refer to it by name.
        obj.GetComponent<InteractableCollection>().interactableName = name;
        // A child that the object kinds are given as their graphics.
        new GameObject("Graphics").transform.SetParent(obj.transform, false);
        return obj;
    }

    /// <summary>One object of the given kind put in the level as its load does (set up, started on the next frame).</summary>
    private static T Place<T>(string name) where T : InteractableObject
    {
        Host.BeginScene();
        T obj = Put<T>(name);
        Host.EndScene();
        // Runs the setup a level load does for new content. The objects start on the next frame.
        InteractionController.instance.SetupInteractableCollections();
        return obj;
    }

    [Fact]
    public void ACollectedItemFliesIntoItsAssetBarSlotAndOneNoTaskWantsStaysInTheScene()
    {
        AssetBar bar = BuildLevelWithBar(Condition(ConditionEvent.Collected, "Done", "Key"));
        Host.BeginScene();
        CollectableObject coin = Put<CollectableObject>("Coin");
        CollectableObject key = Put<CollectableObject>("Key");
        key.transform.position = new Vector3(-2, -1, 0);
        Host.EndScene();
        // The level load sets up the content it brought.
        InteractionController.instance.SetupInteractableCollections();
        Host.Step();
        // The bar's first slot, built from the hidden "Key" template.
        InventoryObjectCollection slot = bar.listOfAssets[0];

        Host.ClickObject(coin.gameObject);
        Host.Run(2f);
        Assert.True(coin.gameObject.activeSelf);
        // No condition wants the coin, so clicking it neither collects nor moves it.
        Assert.Equal(new Vector3(2, 1, 0), coin.transform.position);

        Host.ClickObject(key.gameObject);
        // Both reactions fire on the click itself, before the flight.
        Assert.Equal(new[] { "Done", "Task" }, reactions);
        Host.Run(0.2f);
        // 0.2 s into the flight the slot is still hidden.
        Assert.False(slot.gameObject.activeSelf);
        Host.Run(2f);
        Assert.False(key.gameObject.activeSelf);
        // The key ends inactive, on the first anchor at (6, 3).
        Assert.Equal(new Vector3(6, 3, 0), key.transform.position);
        Assert.True(slot.gameObject.activeSelf);
        Assert.True(slot.isCollected());
    }

    /// <summary>Builds the level with the given conditions, a collectable (and droppable) key and a door spot, and collects the key.</summary>
    private InventoryObjectCollection CollectKey(params TaskCondition[] conditions)
    {
        AssetBar bar = BuildLevelWithBar(conditions);
        Host.BeginScene();
        CollectableObject key = Put<CollectableObject>("Key");
        // Droppable, so it can be used on a spot. The Door sits at (−2, −1), away from the key.
        key.gameObject.AddComponent<DroppableObject>();
        key.gameObject.AddComponent<Rigidbody2D>();
        Put<DropSpotObject>("Door").transform.position = new Vector3(-2, -1, 0);
        Host.EndScene();
        InteractionController.instance.SetupInteractableCollections();
        Host.Step();
        Host.ClickObject(GameObject.Find("Key"));
        // 2 s covers the key's flight into the bar.
        Host.Run(2f);
        return bar.listOfAssets[0];
    }

    [Fact]
    public void ClickingAnAssetBarItemSelectsItAndClickingItAgainDeselectsIt()
    {
        InventoryObjectCollection slot = CollectKey(Condition(ConditionEvent.Collected, "Got", "Key"),
            Condition(ConditionEvent.Selected, "Picked", "Key"), Condition(ConditionEvent.Deselected, "PutBack", "Key"));

        Host.ClickButton(slot.gameObject);
        Assert.Same(slot.gameObject, AssetBar.instance.selected);
        // The highlight moves under the selected slot.
        Assert.Same(slot.transform, AssetBar.instance.select.transform.parent);
        Assert.Equal(new[] { "Got", "Picked" }, reactions);

        Host.ClickButton(slot.gameObject);
        Assert.Null(AssetBar.instance.selected);
        // Selection runs no task refresh: the task is noticed done on the next event that refreshes.
        Assert.Equal(new[] { "Got", "Picked", "PutBack" }, reactions);
    }

    [Fact]
    public void ClickingADropSpotWithTheRightItemSelectedUsesItUp()
    {
        InventoryObjectCollection slot = CollectKey(Condition(ConditionEvent.Collected, "Got", "Key"),
            Condition(ConditionEvent.DroppedOn, "Opened", "Key", "Door"));
        GameObject door = GameObject.Find("Door");

        Host.ClickObject(door);
        // With nothing selected, clicking the door does nothing.
        Assert.Equal(new[] { "Got" }, reactions);

        Host.ClickButton(slot.gameObject);
        Host.ClickObject(door);
        // With the key selected, the door click counts as the drop and completes the task.
        Assert.Equal(new[] { "Got", "Opened", "Task" }, reactions);
        // The used key leaves the bar, and the selection is cleared.
        Assert.False(slot.gameObject.activeSelf);
        Assert.Null(AssetBar.instance.selected);
    }

    [Fact]
    public void ClickingACollectableThatIsTheSelectedItemsSpotTakesTheDropAndLeavesItInTheScene()
    {
        InventoryObjectCollection slot = CollectKey(Condition(ConditionEvent.Collected, "Got", "Key"),
            Condition(ConditionEvent.DroppedOn, "Opened", "Key", "Chest"), Condition(ConditionEvent.Collected, "Taken", "Chest"));
        Host.BeginScene();
        GameObject chest = Put<CollectableObject>("Chest").gameObject;
        // The chest is both collectable and a drop spot.
        chest.AddComponent<DropSpotObject>();
        Host.EndScene();
        InteractionController.instance.SetupInteractableCollections();
        Host.Step();

        Host.ClickButton(slot.gameObject);
        Host.ClickObject(chest);
        Host.Run(2f);
        // With the key selected, the click counts as the drop. "Taken" never fires, and the chest
        // stays in the scene.
        Assert.Equal(new[] { "Got", "Opened" }, reactions);
        Assert.True(chest.activeSelf);
    }

    /// <summary>Presses at one world point, drags to another over five frames, and releases there.</summary>
    private static void Drag(Vector3 from, Vector3 to)
    {
        Hold(from, to);
        Host.PointerUp();
        Host.Step();
    }

    /// <summary>Presses at one world point and drags to another over five frames, still holding.</summary>
    private static void Hold(Vector3 from, Vector3 to)
    {
        Host.SetPointer(Host.ScreenPointOf(from));
        Host.PointerDown();
        Host.Step();
        // Lerp at i / 5 reaches the target exactly on the fifth frame.
        for (int i = 1; i <= 5; i++)
        {
            Host.SetPointer(Host.ScreenPointOf(Vector3.Lerp(from, to, i / 5f)));
            Host.Step();
        }
    }

    [Fact]
    public void ASceneObjectDraggedOntoItsSpotIsDroppedThereAndElsewhereNothingHappens()
    {
        BuildLevelWithBar(Condition(ConditionEvent.DroppedOn, "Placed", "Plate", "Shelf"));
        Host.BeginScene();
        DraggableObject plate = Put<DraggableObject>("Plate");
        plate.gameObject.AddComponent<DraggableOnDropObject>();
        plate.gameObject.AddComponent<Rigidbody2D>();
        Put<DropSpotObject>("Shelf").transform.position = new Vector3(-2, -1, 0);
        Host.EndScene();
        InteractionController.instance.SetupInteractableCollections();
        Host.Step();

        Drag(new Vector3(2, 1, 0), new Vector3(2, -3, 0));
        // Released away from any spot, the plate stays where it was dropped and nothing reacts.
        Assert.Equal(new Vector3(2, -3, 0), plate.transform.position);
        Assert.Empty(reactions);

        Drag(new Vector3(2, -3, 0), new Vector3(-2, -1, 0));
        // Dropped on the shelf at (−2, −1), it completes the task, and the plate stays active.
        Assert.Equal(new[] { "Placed", "Task" }, reactions);
        Assert.True(plate.gameObject.activeSelf);
    }

    [Fact]
    public void HoldingAnObjectOverASpotCountsEachRepeatUntilReleased()
    {
        TaskCondition scrub = Condition(ConditionEvent.StayInTime, "Scrubbed", "Brush", "Stain");
        // Three repeats are needed, and amount counts them down.
        scrub.amount = 3;
        BuildLevelWithBar(scrub);
        Host.BeginScene();
        StayingInTimeObject brush = Put<StayingInTimeObject>("Brush");
        // One repeat every 0.5 s while held over the spot.
        brush.repeatTime = 0.5f;
        brush.gameObject.AddComponent<DraggableOnDropObject>();
        brush.gameObject.AddComponent<Rigidbody2D>();
        Put<DropSpotObject>("Stain").transform.position = new Vector3(-2, -1, 0);
        Host.EndScene();
        InteractionController.instance.SetupInteractableCollections();
        Host.Step();

        int stays = 0;
        InteractableObjectEvents.instance.interactableStayingInTime.AddListener((o, spot) => stays++);

        // Repeats on entering and every 0.5 s after: the third one completes the condition.
        Hold(new Vector3(2, 1, 0), new Vector3(-2, -1, 0));
        Host.Run(0.6f);
        // The repeat on entering plus the one at 0.5 s bring amount from 3 down to 1.
        Assert.Equal(1, scrub.amount);
        Assert.Empty(reactions);
        Host.Run(0.5f);
        // At 1.1 s the third repeat brings it to 0, completing the condition and the task.
        Assert.Equal(new[] { "Scrubbed", "Task" }, reactions);

        // Releasing stops the repeats.
        Host.PointerUp();
        Host.Run(2f);
        // Three repeats in total, so the 2 s after release added none.
        Assert.Equal(3, stays);
    }

    [Fact]
    public void AShotObjectFliesTowardItsAnchorPastOtherSpotsAndStopsOnItsTarget()
    {
        BuildLevelWithBar();
        Host.BeginScene();
        TargetShootingObject arrow = Put<TargetShootingObject>("Arrow");
        // The flight aims at (−8, 1), level with the arrow, at 10 units per second.
        arrow.anchorPosition = new Vector3(-8, 1, 0);
        arrow.speed = 10;
        arrow.gameObject.AddComponent<Rigidbody2D>();
        foreach (TargetSpotObject spot in new[] { Put<TargetSpotObject>("Bottle"), Put<TargetSpotObject>("target") })
        {
            spot.GetComponent<BoxCollider2D>().isTrigger = true;
            // The bottle at x −1 lies in the path before the spot named "target" at x −4.
            spot.transform.position = new Vector3(spot.name == "Bottle" ? -1 : -4, 1, 0);
        }
        Host.EndScene();
        InteractionController.instance.SetupInteractableCollections();
        Host.Step();

        Host.ClickObject(arrow.gameObject);
        // From x 2 to about −3 is 5 units, which takes 0.5 s at speed 10.
        Host.Run(2f);
        // It stops as its collider meets the target's, a unit short of the target's centre.
        Assert.InRange(arrow.transform.position.x, -3.2f, -2.8f);
        Assert.Equal(1f, arrow.transform.position.y);
    }

    [Fact]
    public void AnAssetBarItemDraggedOntoItsSpotIsUsedAndOneDroppedElsewhereGoesBack()
    {
        InventoryObjectCollection slot = CollectKey(Condition(ConditionEvent.Collected, "Got", "Key"),
            Condition(ConditionEvent.DroppedOn, "Opened", "Key", "Door"));
        // The scene object behind the bar slot, hidden since it was collected.
        GameObject key = AssetBar.instance.GetAssetInInteractables("Key").gameObject;

        void DragFromBar(Vector3 to)
        {
            Host.SetPointer(Host.ScreenPointOf(slot.transform.position));
            Host.PointerDown();
            // The slot's pointer-down handler is called directly, next to the Host press.
            slot.GetComponent<DraggableInventoryObject>().OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null));
            Host.Step();
            // Eight frames, ending exactly on the target point.
            for (int i = 1; i <= 8; i++)
            {
                Host.SetPointer(Host.ScreenPointOf(Vector3.Lerp(slot.transform.position, to, i / 8f)));
                Host.Step();
            }
            Host.PointerUp();
            Host.Step();
        }

        DragFromBar(new Vector3(2, -3, 0));
        Assert.False(key.activeSelf);
        Assert.True(slot.gameObject.activeSelf);
        // Dropped off the door, the key stays hidden, the slot comes back, and nothing reacts.
        Assert.Equal(new[] { "Got" }, reactions);

        DragFromBar(new Vector3(-2, -1, 0));
        Assert.Equal(new[] { "Got", "Opened", "Task" }, reactions);
        Assert.False(key.activeSelf);
        // Dropped on the door, the key is used, and both the key and its slot are hidden.
        Assert.False(slot.gameObject.activeSelf);
    }

    [Fact]
    public void AnObjectDraggedOnALineFollowsItAndStopsAtItsEnd()
    {
        BuildLevelWithBar();
        DraggableOnLineObject slider = Place<DraggableOnLineObject>("Slider");
        slider.startPosition = new Vector3(0, 0, 0);
        slider.endPosition = new Vector3(4, 2, 0);
        // With xIsPreferred set, the pointer's x is kept and y is taken from the line.
        slider.xIsPreferred = true;
        Host.Step();

        Drag(new Vector3(2, 1, 0), new Vector3(3, 4, 0));
        // The pointer is at x 3. On the line from (0, 0) to (4, 2), y = 3 / 4 × 2 = 1.5. Unity's
        // Vector3 == allows a tiny float error.
        Assert.True(slider.transform.position == new Vector3(3, 1.5f, 0));

        Drag(new Vector3(3, 1.5f, 0), new Vector3(9, 1.5f, 0));
        // x 9 is past the end, so the slider stops at (4, 2).
        Assert.True(slider.transform.position == new Vector3(4, 2, 0));
    }

    [Fact]
    public void AnObjectDraggedOnAFlatLineFollowsItAlongX()
    {
        BuildLevelWithBar();
        DraggableOnLineObject slider = Place<DraggableOnLineObject>("Slider");
        slider.startPosition = new Vector3(0, 1, 0);
        slider.endPosition = new Vector3(4, 1, 0);
        Host.Step();

        Drag(new Vector3(2, 1, 0), new Vector3(3, 2, 0));
        // On the flat line y stays 1, and the pointer's x of 3 is followed.
        Assert.True(slider.transform.position == new Vector3(3, 1, 0));
    }
}
