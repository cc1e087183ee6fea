// Group 11: house-cleaning tools.
using System.Collections.Generic;
using Interfaces.Interactable;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class CleaningToolTests : GameTest
{
    private BgInteractableCollection collection;
    private BgInteractableObject stain;
    private GameObject clothButton;
    private readonly List<string> played = new List<string>();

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
        spine.AnimationState.Start += e => played.Add(name + ":" + e.Animation.Name);
        Set(spine.gameObject.AddComponent<BgAnimationOrder>(), "animationNames", new List<string> { "start", "clean", "finish" });
        BgOnClickObjectAnimation tool = spine.gameObject.AddComponent<BgOnClickObjectAnimation>();
        tool.cleaningToolObjects = new List<BgOnClickObjectAnimation.CleaningToolObject>
        {
            new BgOnClickObjectAnimation.CleaningToolObject
            {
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
        Host.BeginScene();
        Camera cam = Make<Camera>("Main Camera");
        cam.gameObject.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        Make<InputManager>("InputManager").staticCamera = cam;
        Make<HOLevelOrder>("HOLevelOrder");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        // Only its masking buttons (none here) are read; its Start builds the inventory bar, not this route.
        Make<AssetBar>("AssetBar").enabled = false;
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
        clothButton.AddComponent<Button>().onClick.AddListener(tools.ActivateClothAndSpray);

        collection = Make<BgInteractableCollection>("Level");
        collection.gameObject.AddComponent<InteractionController>();
        stain = Make<BgInteractableObject>("Stain", collection.transform);
        stain.action = InteractableAction.CLOTHSPRAY;
        stain.transform.position = new Vector3(2, 1, 0);
        stain.gameObject.AddComponent<BoxCollider2D>();
        stain.gameObject.AddComponent<ClickEventObject>();
        Host.EndScene();
        InteractableObjectEvents.instance.interactableClicked.AddListener(o =>
        {
            if (o.gameObject == stain.gameObject)
            {
                stain.OnInteractableClick();
            }
        });
        Host.Step();
        collection.CollectInteractableObjects(0.3f);
        Host.Run(0.4f);
        return cloth;
    }

    private bool Cleaned => collection.interactablsObjects.Find(i => i.interactable == stain.gameObject).isDone;

    [Fact]
    public void ClickingWithTheToolPlaysItsAnimationsAndTheFinishCleansTheObject()
    {
        BuildLevel();
        Host.ClickButton(clothButton);

        Host.ClickObject(stain.gameObject);
        Host.Run(1.8f);
        Assert.Equal(new[] { "Cloth:start", "Cloth:clean", "Cloth:clean", "Cloth:finish" }, played);
        Assert.False(Cleaned);
        Assert.False(stain.isDone);

        Host.Run(0.2f);
        Assert.True(Cleaned);
        Assert.True(stain.isDone);
    }

    [Fact]
    public void ClickingWithAnotherToolSelectedPlaysNothingAndLeavesTheObject()
    {
        BuildLevel();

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
        BgOnClickObjectAnimation spray = Tool("Spray", 4);
        spray.gameObject.SetActive(false);
        cloth.cleaningToolObjects[0].onFinishPlayAnotherAnimation = true;
        cloth.cleaningToolObjects[0].spineOnClickObject = spray;
        cloth.cleaningToolObjects[0].nextToolID = 4;
        Host.ClickButton(clothButton);

        Host.ClickObject(stain.gameObject);
        Host.Run(2.0f);
        Assert.Equal("Spray:start", played[played.Count - 1]);
        Assert.True(spray.gameObject.activeSelf);
        Assert.False(Cleaned);

        Host.Run(2.0f);
        Assert.Equal(new[] { "Spray:start", "Spray:clean", "Spray:clean", "Spray:finish" }, played.GetRange(4, 4));
        Assert.True(Cleaned);
        Assert.False(spray.gameObject.activeSelf);
    }
}
