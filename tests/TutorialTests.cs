// Tutorials.
using System.Collections.Generic;
using Interfaces.Interactable;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class TutorialTests : GameTest
{
    /// <summary>
    /// The tutorial object that BuildLevel creates; each test drives its steps.
    /// </summary>
    private BG_TutorialObject tutorial;
    private BG_TutorialDialog dialog;
    private GameObject content;
    /// <summary>
    /// Ids of the steps whose finish event has run, in order.
    /// </summary>
    private readonly List<int> finished = new List<int>();

    /// <summary>
    /// Creates a UI object with a RectTransform under parent, keeping its local layout instead of
    /// its world position.
    /// </summary>
    private static GameObject Ui(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Builds a step with the given id and text that points at target 1, and wires its finish event
    /// to record the id in finished.
    /// </summary>
    private BG_TutorialStep Step(int id, string text)
    {
        BG_TutorialStep step = new BG_TutorialStep
        {
            tutorialID = id, text = text, dontShowInFTU = true,
            firstTarget = new BG_TutorialTarget { targetID = 1 },
            secondTarget = new BG_TutorialTarget(),
            onFinishEvent = new BgEvent { eventToInvoke = new UnityEvent() }
        };
        step.onFinishEvent.eventToInvoke.AddListener(() => finished.Add(id));
        return step;
    }

    /// <summary>
    /// A level (Room_02_01) with its tutorial object of two steps, the managers the dialog queue and the tutorial
    /// dialog call, and the TutorialDialog: child 0 the panel, its child the content with BG_TutorialDialog (shown by
    /// setting it active) and its five UI targets; its button finishes the step as the Inspector wires it.
    /// </summary>
    private void BuildLevel()
    {
        PlayerPrefs.SetString("PintroShown", "introShown");
        Host.BeginScene();
        // The MainCamera tag is what lets Camera.main find this camera, which the camera
        // controller and the pan test both use.
        Make<Camera>("Main Camera").tag = "MainCamera";
        Make<BG_ProfileData>("ProfileData").profileName = "P";
        Make<BgDayController>("BgDayController");
        LevelManager levelManager = Make<LevelManager>("LevelManager");
        // The level manager stays disabled and supplies only its level data. Its name, Room_02_01,
        // appears in the key under which finished steps are saved.
        levelManager.enabled = false;
        levelManager.singleLevel = ScriptableObject.CreateInstance<SingleLevel>();
        levelManager.singleLevel.name = levelManager.singleLevel.levelName = "Room_02_01";
        Make<BgLevelChoseMainHub>("LevelOrder").mainHubLevel = ScriptableObject.CreateInstance<SingleLevel>();
        Make<HOLevelOrder>("HOLevelOrder");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        Make<ZoomZoneController>("ZoomZoneController").contentObj = new GameObject("Environment");
        Make<CameraMoveController>("CameraMoveController").mainCam = Camera.main;
        Make<InputManager>("InputManager");
        HintHandController hand = Make<HintHandController>("HintHand");
        hand.gameObject.AddComponent<Animator>();
        hand.assetBarHand = Make<Animator>("AssetBarHand").transform;
        Transform canvas = Ui("Canvas", null).transform;
        Make<UIManager>("UIManager").gameplayBlocker = Ui("GameplayBlocker", canvas);
        DialogInstance instance = Ui("TutorialDialog", canvas).AddComponent<DialogInstance>();
        instance.dialogInstanceId = DialogIDs.TutorialDialog;
        instance.playAnimation = false;
        content = Ui("Content", Ui("Panel", instance.transform).transform);
        // The content starts hidden, and showing the dialog is expected to activate it.
        content.SetActive(false);
        dialog = content.AddComponent<BG_TutorialDialog>();
        dialog.tutorialText = Ui("Text", content.transform).AddComponent<TextMeshProUGUI>();
        dialog.tutorialWindow = Ui("Window", content.transform);
        dialog.cutout = Ui("Cutout", content.transform);
        dialog.hintHand = Ui("Hand", content.transform);
        dialog.hintHandAnimator = dialog.hintHand.AddComponent<Animator>();
        dialog.mouseMove = Ui("MouseMove", content.transform);
        dialog.pcMoveCameraAnimator = dialog.mouseMove.AddComponent<Animator>();
        // Five targets with ids 1 to 5 sit on the canvas; each step built by Step points at target
        // 1.
        for (int i = 0; i < 5; i++)
        {
            dialog.tutorialTargets.Add(new TutorialTargetObject { targetId = i + 1, targetObject = Ui("Target" + i, canvas) });
        }
        GameObject button = Ui("TutorialButton", content.transform);
        button.AddComponent<Image>();
        dialog.tutorialButton = button.AddComponent<Button>();
        dialog.tutorialButton.onClick.AddListener(dialog.FinishTutorial);
        tutorial = Make<BG_TutorialObject>("Tutorial");
        tutorial.tutorialSteps = new List<BG_TutorialStep> { Step(1, "Tap the vase"), Step(2, "Open the drawer") };
        Host.EndScene();
        Host.Step();
    }

    /// <summary>
    /// The dialog opens with step 1's text within 0.6 s, while its button stays disabled. Repeating
    /// step 1, or asking for step 2 during a two-finger touch, queues nothing. The button enables
    /// about 1.9 s after the first request.
    /// </summary>
    [Fact]
    public void ActivatingAStepOpensTheDialogWithItsTextAndLetsThePlayerOnAfterItsPause()
    {
        BuildLevel();

        tutorial.ActivateTutorial(1);
        Host.Run(0.6f);
        Assert.True(content.activeSelf);
        Assert.Equal("Tap the vase", dialog.tutorialText.text);
        Assert.Equal(new[] { DialogIDs.TutorialDialog }, UIManager.instance.currentlyOpenDialogs);
        Assert.False(dialog.tutorialButton.interactable);

        // An active step, and any step while two fingers touch, asks for nothing more.
        tutorial.ActivateTutorial(1);
        Host.SetTouches(new Touch(), new Touch());
        Host.Step();
        tutorial.ActivateTutorial(2);
        Host.SetTouches();
        Host.Run(1.3f);
        Assert.Empty(UIManager.instance.uiElementsQueue);
        // Step 2, asked for while two touches were down, never became active.
        Assert.False(tutorial.GetTutorialStep(2).isActive);
        Assert.True(dialog.tutorialButton.interactable);
    }

    /// <summary>
    /// Step 1's finish event is wired to ask for step 2, so one press finishes and saves step 1 and
    /// leads into step 2. Finishing the last step also sets the tutorial-done flag.
    /// </summary>
    [Fact]
    public void TheButtonFinishesTheStepSavesItClosesTheDialogAndTheLastStepMarksTheTutorialDone()
    {
        BuildLevel();
        tutorial.tutorialSteps[0].onFinishEvent.eventToInvoke.AddListener(() => tutorial.ActivateTutorial(2));
        tutorial.ActivateTutorial(1);
        // Two seconds is enough for the button to become interactable.
        Host.Run(2f);

        Host.ClickButton(dialog.tutorialButton.gameObject);
        Host.Step();
        Assert.Equal(new[] { 1 }, finished);
        // Finished step ids are saved under a key built from the level name.
        Assert.Equal(new[] { 1 }, PlayerPrefsX.GetIntArray("PRoom_02_01_TutorialSteps"));
        Assert.False(content.activeSelf);
        Assert.False(PlayerPrefsX.GetBool("Pistutorialdone"));

        // The finish event opened step 2; a second finger holds its finish back.
        Host.Run(2f);
        Assert.Equal("Open the drawer", dialog.tutorialText.text);
        Host.SetTouches(new Touch(), new Touch());
        Host.Step();
        Host.ClickButton(dialog.tutorialButton.gameObject);
        Host.SetTouches();
        Host.Step();
        // The press made under two fingers finished nothing; only step 1's finish event has run.
        Assert.Equal(new[] { 1 }, finished);
        Host.ClickButton(dialog.tutorialButton.gameObject);
        Assert.Equal(new[] { 1, 2 }, PlayerPrefsX.GetIntArray("PRoom_02_01_TutorialSteps"));
        // Finishing step 2, the last in the list, sets the done flag.
        Assert.True(PlayerPrefsX.GetBool("Pistutorialdone"));
    }

    /// <summary>
    /// The click on the vase is raised through InteractableObjectEvents between 0.4 s and 0.6 s
    /// after the request.
    /// </summary>
    [Fact]
    public void AStepEventClicksTheTaughtObjectForThePlayerHalfASecondLater()
    {
        BuildLevel();
        ClickEventObject vase = Make<ClickEventObject>("Vase");
        List<InteractableObject> clicked = new List<InteractableObject>();
        InteractableObjectEvents.instance.interactableClicked.AddListener(clicked.Add);

        tutorial.OnLateInteractableClick(vase);
        Host.Run(0.4f);
        Assert.Empty(clicked);
        Host.Run(0.2f);
        Assert.Equal(new InteractableObject[] { vase }, clicked);
    }

    /// <summary>
    /// The camera-move step triggers the dialog's move animation, pans the main camera to about x
    /// -3.3 and brings it back to x 0.
    /// </summary>
    [Fact]
    public void TheMoveCameraStepPansTheCameraLeftAndBackWhileTheDialogShows()
    {
        BuildLevel();
        BgCameraControl pan = Make<BgCameraControl>("CameraControl");
        pan.cameraPosition = new GameObject("CameraPosition").transform;
        tutorial.ActivateTutorial(1);
        Host.Run(2f);

        tutorial.StartMoveCamera();
        Host.Run(0.3f);
        // After 0.3 s the animator has received only the tutorial_animation trigger.
        Assert.Equal(new[] { "tutorial_animation" }, Host.AnimatorTriggers(dialog.pcMoveCameraAnimator));
        Host.Run(1.6f);
        // About 1.9 s after the start, the camera sits between x -3.39 and -3.3.
        Assert.InRange(Camera.main.transform.position.x, -3.39f, -3.3f);
        Host.Run(1.8f);
        // By 3.7 s it is back at x 0 to one decimal, and the pan has ended.
        Assert.Equal(0f, Camera.main.transform.position.x, 1);
        Assert.False(pan.moveCamera);
        pan.gameObject.SetActive(false);
    }

    /// <summary>
    /// The star step needs a star in the balance and waits until the main hub dialog shows. Step 5
    /// is asked for before the balance is set and step 4 after.
    /// </summary>
    [Fact]
    public void TheStarTutorialNeedsAStarAndWaitsForTheHubToOpen()
    {
        BuildLevel();
        Make<Economy.EconomyManager>("EconomyManager").inventory = ScriptableObject.CreateInstance<Economy.Inventory.UserInventory>();
        tutorial.tutorialSteps.Add(Step(4, "Spend your star"));
        tutorial.tutorialSteps.Add(Step(5, "Spend another star"));

        tutorial.StartStarTutorial(5);
        Economy.EconomyManager.instance.inventory.starsBalance = 1;
        tutorial.StartStarTutorial(4);
        Host.Run(1f);
        // With a star but no hub shown, step 4 is still not active.
        Assert.False(tutorial.GetTutorialStep(4).isActive);

        // Showing the main hub dialog lets the waiting step 4 start.
        UIManager.instance.showDialog.Invoke(DialogIDs.MainHub);
        Host.Run(1f);
        Assert.True(tutorial.GetTutorialStep(4).isActive);
        // Step 5, asked for before the star was added, did not start.
        Assert.False(tutorial.GetTutorialStep(5).isActive);
        Assert.Equal("Spend your star", dialog.tutorialText.text);
    }
}
