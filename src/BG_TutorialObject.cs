/*
 * Drives a level's scripted tutorial: an ordered list of BG_TutorialStep entries, each activated
 * by id, shown through the tutorial dialog and later finished. Completed step ids are restored per
 * profile and level from PlayerPrefsX once LevelManager exists, and saved back after each finish;
 * when every step is done a profile-wide flag is written. Activation skips steps that are already
 * active or done, and FinishActiveTutorial closes the first step that is active and not yet done.
 * The remaining public methods are hooks that forward to other singletons (tools, zoom zones,
 * hints, camera, main hub), several of them after a short coroutine delay.
 */
using System.Collections;
using System.Collections.Generic;
using Interfaces;
using Interfaces.Interactable;
using MyBox;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BG_TutorialObject : MonoBehaviour
{
    public delegate void MoveCamera();

    /// <summary>
    /// Set in Awake; if several instances wake, the last one to run Awake is the one other code
    /// reaches.
    /// </summary>
    public static BG_TutorialObject instance;

    public List<BG_TutorialStep> tutorialSteps;
    public List<TutorialTargetObject> tutorialTargets;

    /// <summary>
    /// Ids of finished steps, stored under the key profile name + level name + "_TutorialSteps". It
    /// stays null until SetupTutorialSteps has passed its wait, so FinishActiveTutorial depends on
    /// that coroutine having completed.
    /// </summary>
    private List<int> completedTutorialSteps;
    
    /// <summary>
    /// Cached result of CheckIfDone; read through GetIsDone, which refreshes it first.
    /// </summary>
    private bool isDone = false;
    private bool isTutorialDone;
    
    private void Awake()
    {
        instance = this;
        // Loading runs as a coroutine because LevelManager may wake after this object; every
        // step's isDone stays false until it completes.
        StartCoroutine(nameof(SetupTutorialSteps));
    }

    private System.Collections.IEnumerator SetupTutorialSteps()
    {
        yield return  new WaitUntil(()=> LevelManager.instance != null);

        if (LevelManager.instance != null)
        {
            if (LevelManager.instance.singleLevel != null)
            {
                // Example key: profile "p1" on level "Room_31_01" gives
                // "p1Room_31_01_TutorialSteps".
                if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + LevelManager.instance.singleLevel.levelName + "_TutorialSteps"))
                {
                    completedTutorialSteps = new List<int>(PlayerPrefsX.GetIntArray(BG_ProfileData.Instance.profileName + LevelManager.instance.singleLevel.levelName + "_TutorialSteps"));
                }
                else
                {
                    completedTutorialSteps = new List<int>();
                }
            }
            else
            {
                completedTutorialSteps = new List<int>();
            }
        }
        else
        {
            completedTutorialSteps = new List<int>();
        }

        if (tutorialSteps.Count > 0)
        {
            // Marks each step whose id appears in the saved list as done; isActive is left
            // untouched.
            foreach (BG_TutorialStep step in tutorialSteps)
            {
                if (completedTutorialSteps.Count > 0)
                {
                    foreach (int list in completedTutorialSteps)
                    {
                        if (step.tutorialID == list)
                        {
                            step.isDone = true;
                        }
                    }
                }
            }
        }
    }

    public void ActivateTutorial(int id)
    {
        // Two or more simultaneous touches cancel the request; the step stays inactive and a later
        // call can still activate it.
        if (Input.touchCount >= 2)
        {
            return;
        }

        foreach (BG_TutorialStep step in tutorialSteps)
        {
            if (step.tutorialID == id)
            {
                // break ends the whole search, so a second step with the same id is never
                // considered, and an already active or finished step is never shown again.
                if (step.isActive || step.isDone)
                {
                    break;
                }
                step.isActive = true;

                if (!step.dontShowInFTU)
                {
                    StartCoroutine(LateActivateTutorialFirebase(id));
                }

                UIManager.instance.showDialog.Invoke(DialogIDs.TutorialDialog);

                return;
            }
        }
    }

    /// <summary>
    /// Works like ActivateTutorial, but the dialog opens after step.showDelay seconds and input is
    /// disabled for that same span, so taps cannot land before it shows. Example: showDelay 1.5
    /// blocks input for 1.5 s and then opens the dialog.
    /// </summary>
    public void LateActivateTutorial(int id)
    {
        if (Input.touchCount >= 2)
        {
            return;
        }

        foreach (BG_TutorialStep step in tutorialSteps)
        {
            if (step.tutorialID == id)
            {
                if (step.isActive || step.isDone)
                {
                    break;
                }
                step.isActive = true;

                if (!step.dontShowInFTU)
                {
                    StartCoroutine(LateActivateTutorialFirebase(id));
                }

                UIManager.instance.ShowDialogWithDelay(DialogIDs.TutorialDialog, step.showDelay);
                InputManager.instance.DisableInputsForDuration(step.showDelay);
                return;
            }
        }
    }

    /// <summary>
    /// Linear search by id; returns the first match, or null when no step has that id.
    /// </summary>
    public BG_TutorialStep GetTutorialStep(int id)
    {
        foreach (BG_TutorialStep step in tutorialSteps)
        {
            if (step.tutorialID == id)
            {
                return step;
            }
        }

        return null;
    }

    private System.Collections.IEnumerator LateActivateTutorialFirebase(int id)
    {
        yield return new WaitUntil(
                    () =>
                    BG_TutorialDialog.instance != null
                );

        if (LevelManager.instance.singleLevel != BgLevelChoseMainHub.instance.mainHubLevel)
        {
            string levelSuffix = "";
            var namesplits = LevelManager.instance.singleLevel.levelName.Split('_');
            for (int j = 1; j < namesplits.Length; j++)
            {
                levelSuffix = levelSuffix + "_" + namesplits[j];
            }
            LevelOrder.instance.finalLevels.IndexOf(LevelManager.instance.singleLevel);
        }
    }

    /// <summary>
    /// Returns the first step in list order that is active and not done, or null.
    /// GetActiveTutorialStepObject returns the last such step instead, which only differs when
    /// several are active.
    /// </summary>
    public BG_TutorialStep GetActiveTutorialStep()
    {
        BG_TutorialStep ret = null;
        foreach (BG_TutorialStep step in tutorialSteps)
        {
            if (step.isActive && !step.isDone)
            {
                ret = step;
                break;
            }
            else
            {
                ret = null;
            }
        }

        return ret;
    }

    /// <summary>
    /// Finishes only the first active, unfinished step: marks it done, records its id once, closes
    /// the tutorial dialog, stops the hint hand, logs an analytics end event, then raises the
    /// step's onFinishEvent. The saved list is written and CheckIfDone runs even when no step was
    /// active.
    /// </summary>
    public void FinishActiveTutorial()
    {
        foreach (BG_TutorialStep step in tutorialSteps)
        {
            if (!step.isDone && step.isActive)
            {
                step.isActive = false;
                step.isDone = true;

                // Both branches add the id at most once; an empty list needs no Contains check.
                if (completedTutorialSteps.Count > 0)
                {
                    if (!completedTutorialSteps.Contains(step.tutorialID))
                    {
                        completedTutorialSteps.Add(step.tutorialID);
                    }
                }
                else
                {
                    completedTutorialSteps.Add(step.tutorialID);
                }

                // On the level whose name contains "Room_31_01", finishing step 3 while the help
                // system's firstLevelHint is set also fires that help system's hint and resets its
                // timer.
                if (LevelManager.instance.singleLevel.name.Contains("Room_31_01") && step.tutorialID == 3 && GameplayScreen.instance.helpButton.GetComponent<BG_PCHelpSystem>().firstLevelHint)
                {
                    GameplayScreen.instance.helpButton.GetComponent<BG_PCHelpSystem>().TutorialHintButtonClicked();
                    GameplayScreen.instance.helpButton.GetComponent<BG_PCHelpSystem>().ResetTimer();
                }

                UIManager.instance.closeDialog.Invoke(DialogIDs.TutorialDialog);

                HintHandController.instance.StopHint();

                // Main hub steps log "hub_tutorial_<id>_end", so id 2 gives "hub_tutorial_2_end".
                if (LevelManager.instance.singleLevel == BgLevelChoseMainHub.instance.mainHubLevel)
                {
                    if (!step.dontShowInFTU)
                    {
                        FirebaseAnalyticsEvents.LogDependentEvent("hub_tutorial_" + step.tutorialID.ToString() + "_end", FirebaseAnalyticsEvents.LogType.FtuOnly, FirebaseAnalyticsEvents.Suffix._imp, false);
                    }
                }
                else
                {
                    // The suffix drops the text before the first underscore: "Room_31_01" splits
                    // into Room, 31, 01 and yields "_31_01", so step 3 logs "lv_31_01_tut_3_end".
                    string levelSuffix = "";
                    var namesplits = LevelManager.instance.singleLevel.levelName.Split('_');
                    for (int j = 1; j < namesplits.Length; j++)
                    {
                        levelSuffix = levelSuffix + "_" + namesplits[j];
                    }
                    // Logged only for the first 15 entries of finalLevels (index 0 to 14). A level
                    // that is not in the list gets IndexOf -1 and passes as well, since 0 <= 15.
                    if (!step.dontShowInFTU && LevelOrder.instance.finalLevels.IndexOf(LevelManager.instance.singleLevel) + 1 <= 15)
                    {
                        FirebaseAnalyticsEvents.LogDependentEvent("lv" + levelSuffix + "_tut_" + step.tutorialID.ToString() + "_end", FirebaseAnalyticsEvents.LogType.FtuOnly, FirebaseAnalyticsEvents.Suffix._imp, false);
                    }
                }

                // Raised after the dialog has closed and the step is marked done, so a handler
                // that activates the next step finds this one already finished.
                step.onFinishEvent.Invoke();

                break;
            }
        }
        // Written on every call, using the same per-profile, per-level key that SetupTutorialSteps
        // reads.
        PlayerPrefsX.SetIntArray(BG_ProfileData.Instance.profileName + LevelManager.instance.singleLevel.levelName + "_TutorialSteps", completedTutorialSteps.ToArray());
        CheckIfDone();
    }

    /// <summary>
    /// An empty step list counts as done. The profile-wide "istutorialdone" flag is only ever set
    /// to true here and never cleared.
    /// </summary>
    public void CheckIfDone()
    {
        bool done = true;
        foreach (BG_TutorialStep step in tutorialSteps)
        {
            if (!step.isDone)
            {
                done = false;
                break;
            }
        }

        isDone = done;

        if (isDone)
        {
            PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "istutorialdone", true);
        }
    }

    public bool GetIsDone()
    {
        CheckIfDone();
        return isDone;
    }

    /// <summary>
    /// Each Activate...Tool method forwards to BgInteractableController when it exists and does
    /// nothing otherwise.
    /// </summary>
    public void ActivateBrushTool()
    {
        if(BgInteractableController.instance)
        {
            BgInteractableController.instance.ActivateBrushObject();
        }
    }

    public void ActivatePickTool()
    {
        if (BgInteractableController.instance)
        {
            BgInteractableController.instance.ActivatePickableObjects();
        }
    }

    public void ActivateClothAndSprayTool()
    {
        if (BgInteractableController.instance)
        {
            BgInteractableController.instance.ActivateClothAndSpray();
        }
    }

    public void ActivateVacuumTool()
    {
        if (BgInteractableController.instance)
        {
            BgInteractableController.instance.ActivateVacuumObjects();
        }
    }
    public void ActivateAirfreshTool()
    {
        if (BgInteractableController.instance)
        {
            BgInteractableController.instance.ActivateAirFreshener();
        }
    }
    public void ActivateWebsterTool()
    {
        if (BgInteractableController.instance)
        {
            BgInteractableController.instance.ActivateWebsterObjects();
        }
    }
    public void ActivatePaintTool()
    {
        if (BgInteractableController.instance)
        {
            BgInteractableController.instance.ActivatePaint();
        }
    }
    public void ActivateBugSprayTool()
    {
        if (BgInteractableController.instance)
        {
            BgInteractableController.instance.ActivateBugSpay();
        }
    }
    public void ActivateTrowelTool()
    {
        if (BgInteractableController.instance)
        {
            BgInteractableController.instance.ActivateTrowel();
        }
    }
    public void ActivateFixTool()
    {
        if (BgInteractableController.instance)
        {
            BgInteractableController.instance.ActivateFix();
        }
    }
    public void ActivateLeafblowerTool()
    {
        if (BgInteractableController.instance)
        {
            BgInteractableController.instance.ActivateLeafblowerObjects();
        }
    }
    public void OpenZoomZone()
    {
        if (BG_ZZTutorialHelper.instance != null)
        {
            BG_ZZTutorialHelper.instance.OpenZoomZone();
        }
    }

    /// <summary>
    /// Skipped when the player has no stars. Otherwise the step is activated once the main hub is
    /// the last opened dialog.
    /// </summary>
    public void StartStarTutorial(int tutorialId)
    {
        if (Economy.EconomyManager.instance)
        {
            if(Economy.EconomyManager.instance.inventory.starsBalance <= 0)
            {
                return;
            }
            StartCoroutine(LateStarTutorial(tutorialId));
        }
    }

    IEnumerator LateStarTutorial(int tutorialId)
    {
        yield return new WaitUntil(
            () => UIManager.instance.lastOpenedDialog == DialogIDs.MainHub
            );
        ActivateTutorial(tutorialId);
    }
    
    public void StartPlayButtonEffect()
    {
        if(BgMainHubDialog.instance)
        {
            BgMainHubDialog.instance.StartPlayButtonEffect();
        }
    }

    /// <summary>
    /// Presses the hint button for the player after delayTime seconds of scaled time.
    /// </summary>
    public void UseHint(float delayTime)
    {
        StartCoroutine(LateUseHint(delayTime));
    }

    private IEnumerator LateUseHint(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        if (HintManager.instance)
        {
            HintManager.instance.TutorialHintButtonClicked();
        }
    }

    public void UseTime(float delayTime)
    {
        StartCoroutine(LateUseTime(delayTime));
    }

    private IEnumerator LateUseTime(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        if (HintManager.instance)
        {
            HintManager.instance.TutorialTimeButtonClicked();
        }

        // The time button animation plays only while some time balance is left; the hint manager
        // call above runs either way.
        if (BG_GameplayTimer.instance && Economy.EconomyManager.instance.inventory.timeBalance > 0)
        {
            BG_GameplayTimer.instance.timeButtonAnimator.SetTrigger("play");
        }
    }

    public void StartZoomInOut()
    {
        StartCoroutine(ZoomInOut());
    }

    /// <summary>
    /// Timeline when both the camera controller and the dialog exist: 0.5 s pause, then a zoom to
    /// Vector3.zero with hand animation 0, then 1.5 + 1.5 s, then a zoom reset with hand animation
    /// 1, and 3 s later the mouse hint hides, about 6.5 s in all. If either object is missing at
    /// the first check, the second check comes after only 2 s.
    /// </summary>
    private IEnumerator ZoomInOut()
    {
        Debug.Log("Tut Obj Zoom In Out");
        yield return new WaitForSeconds(0.5f);

        if(CameraMoveController.instance && BG_TutorialDialog.instance)
        {
            BG_TutorialDialog.instance.mouse.SetActive(true);
            BG_TutorialDialog.instance.PlayZoomInOutHandAnimation(0);
            CameraMoveController.instance.MoveCameraToPosition(Vector3.zero, true);
            yield return new WaitForSeconds(1.5f);
        }

        yield return new WaitForSeconds(1.5f);
        if (CameraMoveController.instance && BG_TutorialDialog.instance)
        {
            BG_TutorialDialog.instance.PlayZoomInOutHandAnimation(1);
            CameraMoveController.instance.ResetCameraPostionAndZoomWithEvent();
            yield return new WaitForSeconds(3f);
            BG_TutorialDialog.instance.mouse.SetActive(false);
        }
    }

    /// <summary>
    /// Unlike GetActiveTutorialStep, this keeps scanning and returns the last active, unfinished
    /// step.
    /// </summary>
    public BG_TutorialStep GetActiveTutorialStepObject()
    {
        BG_TutorialStep ret = null;

        for (int i = 0; i < tutorialSteps.Count; i++)
        {
            if (tutorialSteps[i].isActive && !tutorialSteps[i].isDone)
            {
                ret = tutorialSteps[i];
            }
        }

        return ret;
    }

    public void StartMoveCamera()
    {
        Debug.Log("Start Move Camera");
        StartCoroutine(MoveCameraCoroutine());
    }

    /// <summary>
    /// Static, so it is shared by all instances and subscribers stay attached until they
    /// unsubscribe.
    /// </summary>
    public static event MoveCamera OnMoveCamera; 

    /// <summary>
    /// Raised 0.2 s after StartMoveCamera, right after the dialog's move-camera animation is
    /// triggered, and only when both the camera controller and the tutorial dialog exist.
    /// </summary>
    IEnumerator MoveCameraCoroutine()
    {
        Debug.Log("Tut Obj Move");
        yield return new WaitForSeconds(0.2f);
        if (CameraMoveController.instance && BG_TutorialDialog.instance)
        {
            BG_TutorialDialog.instance.pcMoveCameraAnimator.SetTrigger("tutorial_animation");
            OnMoveCamera?.Invoke();
        }
    }

    public void ResetCameraPosition()
    {
        if(CameraMoveController.instance)
        {
            CameraMoveController.instance.ResetCameraPostionAndZoomWithEvent();
        } 
    }

    /// <summary>
    /// Clicks the zoom zone's tutorial interactable through its ClickEventObject component, which
    /// must be present on that object.
    /// </summary>
    public void OnInteractableClickInZoomZone()
    {
        if(BG_ZZTutorialHelper.instance != null && BG_ZZTutorialHelper.instance.zzInteractableForTutorial != null)
        {
            BG_ZZTutorialHelper.instance.zzInteractableForTutorial.GetComponent<ClickEventObject>().InteractableClicked();
        }
    }

    /// <summary>
    /// Returns null when there is no zoom-zone helper or it has no tutorial interactable.
    /// </summary>
    public GameObject GetInteractableFromZoomZone()
    {
        GameObject ret = null;
        if (BG_ZZTutorialHelper.instance != null && BG_ZZTutorialHelper.instance.zzInteractableForTutorial != null)
        {
            ret =  BG_ZZTutorialHelper.instance.zzInteractableForTutorial;
        }

        return ret;
    }

    /// <summary>
    /// Presses the main hub's task button, but only when the dialog, the button and its
    /// ButtonAction all exist.
    /// </summary>
    public void OpenTaskWindow()
    {
        if(BgMainHubDialog.instance && BgMainHubDialog.instance.taskButton != null && BgMainHubDialog.instance.taskButton.GetComponent<ButtonAction>())
        {
            BgMainHubDialog.instance.taskButton.GetComponent<ButtonAction>().ButtonClicked();
        }
    }

    public void DoTask()
    {
        if(BgTaskDialog.instance)
        {
            BgTaskDialog.instance.SpendStar();
        }
    }

    public void OnLateInteractableClick(ClickEventObject ceo)
    {
        StartCoroutine(LateInteractableClick(ceo));
    }

    /// <summary>
    /// Clicks the given object half a second later, in scaled time.
    /// </summary>
    IEnumerator LateInteractableClick(ClickEventObject ceo)
    {
        yield return new WaitForSeconds(0.5f);
        ceo.InteractableClicked();
    }
}
