// Dialogs through UIManager's queue (DialogInstance, dialog conditions, the cutscene lock).
using System.Collections.Generic;
using Interfaces.Interactable;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class DialogTests : GameTest
{
    /// <summary>
    /// Filled by BuildScene, one entry per id; Triggers reads each dialog's panel Animator through
    /// it.
    /// </summary>
    private readonly Dictionary<DialogIDs, DialogInstance> dialogs = new Dictionary<DialogIDs, DialogInstance>();

    private static UIManager UI => UIManager.instance;

    private static GameObject Ui(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>MainScene's managers that the queue calls on, and one DialogInstance per id: child 0 the animated
    /// panel, its child the content (shown by the panel's animation, or set active when the dialog plays none).</summary>
    private void BuildScene(params DialogIDs[] ids)
    {
        // A returning player: UIManager.Start plays no intro.
        PlayerPrefs.SetString("introShown", "introShown");
        // The intro flag is set before the scene starts, because UIManager.Start reads it.
        Host.BeginScene();
        new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
        Make<BG_ProfileData>("ProfileData");
        Make<BgDayController>("BgDayController");
        Make<LevelManager>("LevelManager");
        Make<BgLevelChoseMainHub>("LevelOrder");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        Make<ZoomZoneController>("ZoomZoneController").contentObj = new GameObject("Environment");
        Make<InputManager>("InputManager");
        Transform canvas = Ui("Canvas", null).transform;
        Make<UIManager>("UIManager").gameplayBlocker = Ui("GameplayBlocker", canvas);
        foreach (DialogIDs id in ids)
        {
            DialogInstance dialog = Ui(id.ToString(), canvas).AddComponent<DialogInstance>();
            dialog.dialogInstanceId = id;
            GameObject panel = Ui("Panel", dialog.transform);
            panel.AddComponent<Animator>();
            // The content starts inactive, so an active content object means the dialog was shown
            // without an animation.
            Ui("Content", panel.transform).SetActive(false);
            dialogs[id] = dialog;
        }
        Host.EndScene();
        // One step after EndScene lets the components' Start run before a test drives the queue.
        Host.Step();
    }

    private void Show(DialogIDs id)
    {
        UI.showDialog.Invoke(id);
        // The queue acts on a request during a frame, so each request is followed by a step before
        // anything is asserted.
        Host.Step();
    }

    private void Close(DialogIDs id)
    {
        UI.closeDialog.Invoke(id);
        Host.Step();
    }

    /// <summary>
    /// Triggers come from the Animator on child 0, the panel BuildScene adds.
    /// </summary>
    private IReadOnlyList<string> Triggers(DialogIDs id) => Host.AnimatorTriggers(dialogs[id].transform.GetChild(0).GetComponent<Animator>());

    [Fact]
    public void AShowRequestShowsTheDialogOnceAndItsCloseClosesIt()
    {
        BuildScene(DialogIDs.SettingsDialog, DialogIDs.MusicDialog);

        Show(DialogIDs.SettingsDialog);
        // A second request for an open dialog neither queues it nor triggers ShowDialog again.
        Show(DialogIDs.SettingsDialog);
        Assert.Equal(new[] { "ShowDialog" }, Triggers(DialogIDs.SettingsDialog));
        Assert.Equal(new[] { DialogIDs.SettingsDialog }, UI.currentlyOpenDialogs);

        // Closing a dialog that is not open leaves the open one alone.
        Close(DialogIDs.MusicDialog);
        Assert.Empty(Triggers(DialogIDs.MusicDialog));
        Assert.Equal(new[] { "ShowDialog" }, Triggers(DialogIDs.SettingsDialog));
        Assert.Equal(new[] { DialogIDs.SettingsDialog }, UI.currentlyOpenDialogs);

        Close(DialogIDs.SettingsDialog);
        Assert.Equal(new[] { "ShowDialog", "CloseDialog" }, Triggers(DialogIDs.SettingsDialog));
        Assert.Empty(UI.currentlyOpenDialogs);
    }

    [Fact]
    public void ADialogWaitsBehindAnOpenOneUnlessItsConditionIsAdditive()
    {
        BuildScene(DialogIDs.SettingsDialog, DialogIDs.ShopDialog, DialogIDs.ShopDialogAdditive);
        DialogInstance additive = dialogs[DialogIDs.ShopDialogAdditive];
        additive.playAnimation = false;
        UI.dialogConditions.Add(new DialogCondition { dialog = DialogIDs.ShopDialogAdditive, conditionType = DialogConditionType.NONE, isAdditive = true });

        Show(DialogIDs.SettingsDialog);
        Show(DialogIDs.ShopDialog);
        // Several frames pass, so the shop dialog is held in the queue, not just late by one
        // frame.
        Host.RunFrames(3);
        Assert.Empty(Triggers(DialogIDs.ShopDialog));
        Assert.Equal(new[] { DialogIDs.ShopDialog }, UI.uiElementsQueue);

        Close(DialogIDs.SettingsDialog);
        Assert.Equal(new[] { "ShowDialog" }, Triggers(DialogIDs.ShopDialog));

        Show(DialogIDs.ShopDialogAdditive);
        Assert.True(additive.transform.GetChild(0).GetChild(0).gameObject.activeSelf);
        Assert.Equal(new[] { DialogIDs.ShopDialog, DialogIDs.ShopDialogAdditive }, UI.currentlyOpenDialogs);
    }

    [Fact]
    public void AShownCutsceneHoldsTheQueueButForCharacterDialoguesUntilItCloses()
    {
        BuildScene(DialogIDs.CutsceneDialog, DialogIDs.CharacterDialoguesDialog, DialogIDs.SettingsDialog, DialogIDs.MusicDialog);

        Show(DialogIDs.CutsceneDialog);
        Show(DialogIDs.SettingsDialog);
        // Character dialogues pass the cutscene lock, while the settings dialog shown before them
        // stays queued.
        Show(DialogIDs.CharacterDialoguesDialog);
        Assert.Equal(new[] { "ShowDialog" }, Triggers(DialogIDs.CharacterDialoguesDialog));
        Assert.Empty(Triggers(DialogIDs.SettingsDialog));

        Close(DialogIDs.CharacterDialoguesDialog);
        // The queued settings dialog opens only once the cutscene itself closes, not when the
        // character dialogue does.
        Close(DialogIDs.CutsceneDialog);
        Assert.Equal(new[] { "ShowDialog" }, Triggers(DialogIDs.SettingsDialog));

        Close(DialogIDs.SettingsDialog);
        // With everything closed, a new request opens at once, so the lock is gone.
        Show(DialogIDs.MusicDialog);
        Assert.Equal(new[] { DialogIDs.MusicDialog }, UI.currentlyOpenDialogs);
    }
}
