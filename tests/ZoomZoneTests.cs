// Zoom zones and camera.
using Interfaces.Interactable;
using Interfaces.Inventory;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class ZoomZoneTests : GameTest
{
    /// <summary>
    /// Each of these four fields is set by BuildScene. The tests below then read them to check the
    /// camera, the controller's open-zone list and the zone layout.
    /// </summary>
    private Camera cam;
    private ZoomZoneController zones;
    private Transform environment;
    /// <summary>
    /// Hook that BuildScene calls after the root zones exist and before the scene ends, so a test
    /// can add nested zones or extra singletons first. Tests that leave it null get the plain
    /// scene.
    /// </summary>
    private System.Action<ZoomZoneClickObject[]> nest;

    /// <summary>
    /// The level's input and camera singletons, a 40x20 background, and the zoom-zone controller whose content holds
    /// the given zones: each a clickable ZoomZoneClickObject at (x, 0) with its hidden panel (child 0, holding a
    /// minigame) and its close-button marker.
    /// </summary>
    private ZoomZoneClickObject[] BuildScene(params float[] xs)
    {
        // The flag is static, so it carries over from one test to the next. The click test leaves
        // it false, so every scene sets it back to true.
        CameraMoveController.moveEnabled = true;
        Host.BeginScene();
        cam = Make<Camera>("Main Camera");
        cam.gameObject.tag = "MainCamera";
        cam.orthographic = true;
        // A half-height of 6.21 is the value the pan and zoom checks work from. At 16:9 the
        // half-width is 6.21 × 16 / 9 ≈ 11.04.
        cam.orthographicSize = 6.21f;
        cam.transform.position = new Vector3(0, 0, -10);
        Make<InputManager>("InputManager").staticCamera = cam;
        Make<UIManager>("UIManager").enabled = false;
        Make<BG_ProfileData>("ProfileData");
        Make<BgDayController>("BgDayController");
        Make<HOLevelOrder>("HOLevelOrder");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        Make<MinigameController>("MinigameController");
        Make<BgMisclickController>("BgMisclickController");
        HintHandController hand = Make<HintHandController>("HintHand");
        hand.gameObject.AddComponent<Animator>();
        hand.assetBarHand = new GameObject("AssetBarHand", typeof(RectTransform)).transform;
        hand.assetBarHand.gameObject.AddComponent<Animator>();
        CameraMoveController mover = Make<CameraMoveController>("CameraMoveController");
        mover.mainCam = cam;
        mover.leftFillScreen = new GameObject("LeftFill").transform;
        mover.rightFillScreen = new GameObject("RightFill").transform;
        GraphicRaycaster canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<GraphicRaycaster>();
        BgGraphicRaycasterHelper raycast = Make<BgGraphicRaycasterHelper>("RaycasterHelper");
        raycast.raycaster = canvas;
        AssetBar bar = Make<AssetBar>("AssetBar");
        bar.enabled = false;
        bar.fadePanel = new GameObject("FadePanel", typeof(RectTransform)).AddComponent<ImageFade>();
        bar.fadePanel.gameObject.AddComponent<Image>();
        InteractionController level = Make<InteractionController>("Level");
        Background background = Make<Background>("Background", level.transform);
        background.transform.position = new Vector3(0, 0, 1);
        // This 40 × 20 collider sets the area the camera may pan over, from x = -20 to 20. The
        // drag test clamps against it.
        background.GetComponent<BoxCollider2D>().size = new Vector2(40, 20);
        environment = new GameObject("Environment").transform;
        environment.SetParent(level.transform, false);
        zones = Make<ZoomZoneController>("ZoomZoneController");
        zones.contentObj = environment.gameObject;
        // There are two materials because the tests read the alpha of materials[0]. It is 1 while
        // a zone is open and 0 once all zones are closed.
        zones.materials = new[] { new Material((Shader)null), new Material((Shader)null) };
        ZoomZoneClickObject[] result = new ZoomZoneClickObject[xs.Length];
        for (int i = 0; i < xs.Length; i++)
        {
            result[i] = Zone("Zone" + i, environment, xs[i]);
        }
        // Runs before EndScene, so anything the hook adds is part of the scene when it first
        // steps.
        nest?.Invoke(result);
        Host.EndScene();
        Host.Step();
        return result;
    }

    /// <summary>A zone (or, under a panel, the spot that opens one): its panel holding a minigame, its button marker.</summary>
    private static ZoomZoneClickObject Zone(string id, Transform parent, float x, bool clickable = true)
    {
        ZoomZoneClickObject zone = Make<ZoomZoneClickObject>(id, parent);
        zone.zoomZoneId = id;
        zone.GetComponent<InteractableCollection>().interactableName = id;
        zone.transform.position = new Vector3(x, 0, 0);
        if (clickable)
        {
            // Without a collider the zone can't be clicked. The hint test relies on this for its
            // non-clickable "Inner" copy.
            zone.gameObject.AddComponent<BoxCollider2D>();
        }
        // The panel must be the first child, because the tests reach it through GetChild(0). The
        // xPosition marker is added after it for that reason.
        GameObject panel = new GameObject("Panel");
        panel.transform.SetParent(zone.transform, false);
        new GameObject("Drawer").AddComponent<MinigameObject>().transform.SetParent(panel.transform, false);
        // Panels start hidden. Opening a zone must activate its panel, and closing it must hide it
        // again.
        panel.SetActive(false);
        new GameObject("xPosition").transform.SetParent(zone.transform, false);
        return zone;
    }

    [Fact]
    public void ClickingAZoneZoomsItsPanelInAndMakesItsMinigameCurrentButNotWhileAnotherIsMoving()
    {
        // The two zones sit on either side of the camera, at x = 3 and x = -3.
        ZoomZoneClickObject[] zone = BuildScene(3, -3);

        Host.ClickObject(zone[0].gameObject);
        // This click lands while zone 0 is still zooming in. The assertions show that it is
        // ignored: only zone 0 ends up in zoomZones, and zone 1's panel stays hidden.
        Host.ClickObject(zone[1].gameObject);
        Host.Run(0.5f);
        Transform panel = zone[0].transform.GetChild(0);
        Assert.Equal(new[] { zone[0] }, zones.zoomZones);
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal(Vector3.one, panel.localScale);
        // The panel is zoomed in front of the camera's view, at the centre and z = -4.
        Assert.Equal(new Vector3(0, 0, -4), panel.position);
        Assert.Equal(panel.GetComponentInChildren<MinigameObject>(), MinigameController.instance.currentMinigame);
        // While a zone is open, the controller's own collider is enabled. The escape test expects
        // it disabled again after closing.
        Assert.True(zones.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(1f, zones.materials[0].color.a);
        Assert.False(CameraMoveController.moveEnabled);
        Assert.False(zone[1].transform.GetChild(0).gameObject.activeSelf);
    }

    private static void PressEscape()
    {
        Host.KeyDown(KeyCode.Escape);
        Host.Step();
        Host.KeyUp(KeyCode.Escape);
        Host.Step();
    }

    [Fact]
    public void EscapeClosesTheTopZoneUnlessClosingIsBlockedForAWhile()
    {
        ZoomZoneClickObject zone = BuildScene(3)[0];
        Host.ClickObject(zone.gameObject);
        Host.Run(0.5f);

        // Closing is blocked for 1 s. PressEscape plus a 0.5 s run is still inside that window, so
        // the zone stays open. After another 0.5 s the window is over and Escape closes it.
        zones.DisableCloseZoomZoneForDuration(1f);
        PressEscape();
        Host.Run(0.5f);
        Assert.Equal(new[] { zone }, zones.zoomZones);

        Host.Run(0.5f);
        PressEscape();
        Host.Run(0.5f);
        Assert.Empty(zones.zoomZones);
        Assert.False(zone.transform.GetChild(0).gameObject.activeSelf);
        Assert.Null(MinigameController.instance.currentMinigame);
        Assert.False(zones.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(0f, zones.materials[0].color.a);
        Assert.True(CameraMoveController.moveEnabled);
    }

    [Fact]
    public void CompletingTheCraftedItemClosesTheCraftingZoneAfterItsDelayAndAClickElsewhereClosesItFirst()
    {
        ZoomZoneClickObject[] zone = BuildScene(3, -3);
        // A crafting zone waits craftsIntoDelay (0.5 s) after its item is completed before it
        // closes.
        zone[0].craftingObject = true;
        zone[0].craftsIntoDelay = 0.5f;
        InventoryObjectCollection item = Make<InventoryObjectCollection>("Lamp");
        item.interactableName = "Zone0";
        zone[0].craftsInto = "Lamp";
        Host.ClickObject(zone[0].gameObject);
        Host.Run(0.5f);

        // The last piece placed in the zone (AssetBar.DroppedOn) completes the item.
        item.SetCompleteIndex(-1);
        // After 0.4 s, the input controller is switched off and the zone is still listed as open.
        // After a further 0.5 s the input controller is active again and the list is empty.
        Host.Run(0.4f);
        Assert.False(InputManager.instance.GetController().gameObject.activeSelf);
        Assert.Equal(new[] { zone[0] }, zones.zoomZones);
        Host.Run(0.5f);
        Assert.True(InputManager.instance.GetController().gameObject.activeSelf);
        Assert.Empty(zones.zoomZones);

        // Reopens the crafting zone and then clicks the other zone. After 0.1 s nothing is listed
        // as open because zone 0 is closing. After 0.5 s more, zone 1 is open and zone 0's panel
        // is hidden.
        Host.ClickObject(zone[0].gameObject);
        Host.Run(0.5f);
        Host.ClickObject(zone[1].gameObject);
        Host.Run(0.1f);
        Assert.Empty(zones.zoomZones);
        Host.Run(0.5f);
        Assert.Equal(new[] { zone[1] }, zones.zoomZones);
        Assert.False(zone[0].transform.GetChild(0).gameObject.activeSelf);
    }

    /// <summary>
    /// Sends one wheel notch per frame, then runs 1 s so the zoom can settle before the size is
    /// read.
    /// </summary>
    private static void Scroll(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Host.Scroll(1);
            Host.Step();
        }
        Host.Run(1f);
    }

    [Fact]
    public void DraggingTheBackgroundPansWithinItsBoundsAndTheWheelZoomsButNotWithAZoneOpen()
    {
        ZoomZoneClickObject zone = BuildScene(3)[0];

        // The pointer goes down at world x = -5, on the background rather than on the zone at x =
        // 3. It is held for two frames before it moves.
        Vector2 at = Host.ScreenPointOf(new Vector3(-5, 0, 0));
        Host.SetPointer(at);
        Host.PointerDown();
        Host.Step();
        Host.Step();
        // Dragging the pointer left moves the camera right, so a 100-pixel drag already carries it
        // past x = 0.5.
        Host.SetPointer(at + new Vector2(-100, 0));
        Host.Step();
        Assert.True(cam.transform.position.x > 0.5f);
        // A 1500-pixel drag would overshoot, so the camera centre is clamped at the right edge of
        // the background.
        Host.SetPointer(at + new Vector2(-1500, 0));
        Host.Step();
        Host.PointerUp();
        Host.Run(1f);
        // 40 wide, 6.21 high at 16:9: the centre stops 20 - 11.04 from the middle.
        Assert.Equal(8.96f, cam.transform.position.x, 2);

        // Twenty notches bring the orthographic size from 6.21 down to 3.9.
        Scroll(20);
        Assert.Equal(3.9f, cam.orthographicSize, 3);

        // Opening a zone brings the size back to 6.21. While the zone is open, the wheel no longer
        // changes the size.
        Host.ClickObject(zone.gameObject);
        Host.Run(1f);
        Assert.Equal(6.21f, cam.orthographicSize, 3);
        Scroll(3);
        Assert.Equal(6.21f, cam.orthographicSize, 3);
    }

    [Fact]
    public void TheGoToZoneHintPointsAtTheExitThenAtEachZoneOnThePathUntilTheTargetIsOpen()
    {
        ZoomZoneClickObject spot = null;
        GameplayScreen screen = null;
        // Inner opens from a spot inside Zone0's panel; as a nested zone it has no collider of its own.
        nest = zone =>
        {
            // The spot's parent is Zone0's panel, which is still hidden when this runs.
            spot = Zone("Inner", zone[0].transform.GetChild(0), 2);
            Zone("Inner", environment, 0, false);
            // The gameplay screen only holds the exit button here (its minigame buttons are not this route).
            screen = Make<GameplayScreen>("GameplayScreen");
            screen.enabled = false;
            // Passing true includes objects under the hidden panels, so every minigame in the
            // environment, nested ones included, gets isActive false.
            foreach (MinigameObject minigame in environment.GetComponentsInChildren<MinigameObject>(true))
            {
                minigame.isActive = false;
            }
        };
        ZoomZoneClickObject[] roots = BuildScene(3, -3);
        Make<HintManager>("HintManager").enabled = false;
        // Gives the hint manager a fresh, empty SingleLevel as its current level.
        Set(HintManager.instance, "currentLevel", ScriptableObject.CreateInstance<SingleLevel>());
        screen.exitZoomZoneButton = new GameObject("Exit", typeof(RectTransform)).AddComponent<Button>();
        // This position is where the hand is expected to go first. Zone1 is open and not on the
        // path to "Inner", so the hint must first point at the exit.
        screen.exitZoomZoneButton.transform.position = new Vector3(7, 4, 0);
        Transform hand = HintHandController.instance.transform;
        // Opens Zone1 at x = -3, the zone that is off the route to "Inner".
        Host.ClickObject(roots[1].gameObject);
        Host.Run(0.5f);

        zones.GoToZoomZone("Inner");
        Host.Run(0.8f);
        Assert.Equal(new Vector3(7, 4, 0), hand.position);
        PressEscape();
        Host.Run(1.2f);
        // Once Zone1 is closed, the hint moves to Zone0, the root zone that leads to "Inner".
        Assert.Equal(roots[0].transform.position, hand.position);
        Host.ClickObject(roots[0].gameObject);
        Host.Run(1.2f);
        // Inside Zone0, the hint points at the spot that opens "Inner".
        Assert.Equal(spot.transform.position, hand.position);
        Host.ClickObject(spot.gameObject);
        Host.Run(3f);
        Assert.Equal("Inner", zones.GetOpenedZoomZoneId());
        // With the target open, the hint is no longer active.
        Assert.False(HintHandController.instance.isHintActive());
        // Found: closing again brings no pointer back.
        PressEscape();
        Host.Run(1.2f);
        // When no hint is shown, the hand is parked at (1000, 1000, 0).
        Assert.Equal(new Vector3(1000, 1000, 0), hand.position);
    }
}
