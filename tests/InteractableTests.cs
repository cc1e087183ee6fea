// Group 13: scene interactable kinds (the click route of section 0.6: PcController -> InputManager -> ClickableObject).
using System.Collections.Generic;
using Interfaces.Interactable;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class InteractableTests : GameTest
{
    private readonly List<InteractableObject> clicked = new List<InteractableObject>();
    private ClickEventObject vase;

    /// <summary>A level holding one clickable object at (2, 1), the input singletons and, if asked, the camera mover a pan needs.</summary>
    private void BuildScene(bool withCameraMover)
    {
        Host.BeginScene();
        Camera cam = Make<Camera>("Main Camera");
        cam.gameObject.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        InputManager input = Make<InputManager>("InputManager");
        input.staticCamera = cam;
        Make<HOLevelOrder>("HOLevelOrder");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        if (withCameraMover)
        {
            Make<CameraMoveController>("CameraMoveController").mainCam = cam;
            // Idle frames ask UIManager about the hub; its Start (profile and intro) is not part of this route.
            Make<UIManager>("UIManager").enabled = false;
        }
        InteractionController level = Make<InteractionController>("Level");
        vase = Make<ClickEventObject>("Vase", level.transform);
        vase.transform.position = new Vector3(2, 1, 0);
        vase.gameObject.AddComponent<BoxCollider2D>();
        vase.GetComponent<InteractableCollection>().interactableName = "Vase";
        Host.EndScene();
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
        for (int i = 1; i <= heldFrames; i++)
        {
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

        Host.ClickWorld(new Vector3(-2, -1, 0));
        Assert.Single(clicked);
    }

    [Fact]
    public void APressHeldTooLongOrMovedTooFarPansInsteadOfClicking()
    {
        BuildScene(true);

        Press(vase.transform.position, 10, Vector2.zero);
        Press(vase.transform.position, 2, new Vector2(50, 0));
        Assert.Empty(clicked);

        Press(vase.transform.position, 2, new Vector2(30, 0));
        Assert.Equal(new InteractableObject[] { vase }, clicked);
    }
}
