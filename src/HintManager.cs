/*
 * Runs the in-level help buttons for hints, skips and extra time, and picks which task condition a
 * hint should point at. The button handlers spend items through EconomyManager, play sounds and
 * raise reactions. The hint and skip paths also fire the onHintAction and onSkipAction delegates
 * that OnEnable wires to local handlers. FindNextCondition walks currentLevel's task collections
 * in order and stores the hint group it last opened in activeHintGroup, which the query methods at
 * the end compare against. Start or Setup must set currentLevel before any hint lookup, and Setup
 * also resets the group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Interfaces.Tasks;
using Interfaces;
using System.Linq;
using Economy.Items;
using static NotificationController;
using Economy;

public class HintManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake with no duplicate check, so the last HintManager to wake is the one other code
    /// reaches.
    /// </summary>
    public static HintManager instance;
    public SingleLevel currentLevel;
    TaskCondition activeCondition = null;
    public UnityAction onHintAction;
    public UnityAction onSkipAction;
    public UnityAction onTimeAction;
    [HideInInspector]
    public int usedHintsInLevel;

    [HideInInspector]
    public string hintedObject;

    /// <summary>
    /// Raised with USE_SKIP when a normal-level skip is spent and with USE_HINT on each ready hint
    /// press; the ?. call does nothing when there are no subscribers.
    /// </summary>
    public delegate void AchievementIncrement(GoalType goalType, int amount);

    public static event AchievementIncrement OnAchievementIncrement;

    private void Awake()
    {
        instance = this;
    }

    #region BUTTON_LISTENERS
    /// <summary>
    /// Ties the handlers to the enabled state; onHintAction and onSkipAction are later invoked
    /// without a null check, so at least these handlers must be attached.
    /// </summary>
    void OnEnable()
    {
        onHintAction += OnHintButtonActionCall;
        onSkipAction += OnSkipButtonActionCall;
        onTimeAction += OnTimeButtonActionCall;
    }
    /// <summary>
    /// Removes the same three handlers, so disabling and re-enabling does not stack duplicate
    /// calls.
    /// </summary>
    void OnDisable()
    {
        onHintAction -= OnHintButtonActionCall;
        onSkipAction -= OnSkipButtonActionCall;
        onTimeAction -= OnTimeButtonActionCall;
    }
    void OnHintButtonActionCall()
    {
        if (SoundManager.instance)
            SoundManager.instance.PlaySound(SoundItem.hint_invoke);
    }
    void OnSkipButtonActionCall()
    {
    }
    public void OnTimeButtonActionCall()
    {
    }
    #endregion

    void Start()
    {
        currentLevel = SingleLevelController.instance.level;
    }

    /// <summary>
    /// Unlike Start, resets activeHintGroup to -1, so on the next HintButtonClicked the first
    /// eligible collection's group counts as new and a hint is spent.
    /// </summary>
    public void Setup()
    {
        activeHintGroup = -1;
        currentLevel = Interfaces.SingleLevelController.instance.level;
    }
    void Update()
    {
    }

    /// <summary>
    /// Chooses one of three paths: the named puzzle room goes through TutorialSkipButtonClicked, a
    /// mini-game level skips the mini-game and spends a skip, and any other level checks the Skips
    /// balance first.
    /// </summary>
    public void SkipButtonClicked()
    {
        // puzzle special case
        if (LevelManager.instance.singleLevel.name.Equals("Room_03_01"))
        {
            TutorialSkipButtonClicked();
            return;
        }

        // mini-game special case
        if (HOLevelOrder.instance.IsMgLevel())
        {
            ReactionController.instance.InvokeReaction("MiniGame Skipped", ReactionObject.CompletionType.Normal);
            MinigameController.instance.Skip();
            InputManager.instance.MiniGameSkipped(MinigameController.instance.currentMinigame.GetInteractableName());
            EconomyManager.instance.SpendSkip();
            return;
        }

        // normal level case
        if (EconomyManager.instance.GetBalance(PurchasableItem.ItemType.Skips) > 0)
        {
            // The balance check covers only this path; the mini-game branch above spends a skip
            // without checking it.
            ReactionController.instance.InvokeReaction("Level Skipped", ReactionObject.CompletionType.Normal);
            OnAchievementIncrement?.Invoke(GoalType.USE_SKIP, 1);
            EconomyManager.instance.SpendSkip();

            if (SoundManager.instance)
                SoundManager.instance.PlaySound(SoundItem.skip_invoke);

            if (BgToolsDialog.instance)
                BgToolsDialog.instance.DeactivateAllTools();

            onSkipAction.Invoke();

        }
        else
        {
            // With zero skips only SpendSkip runs, with no reaction, sound, achievement or
            // onSkipAction.
            EconomyManager.instance.SpendSkip();

        }
    }

    /// <summary>
    /// Forwards to the button's own ButtonAction only when its BG_PCHelpSystem reports helpReady,
    /// so the click runs through the same handler as a real press.
    /// </summary>
    public void SkipButtonGameplayClick()
    {
        if (GameplayScreen.instance && GameplayScreen.instance.skipLevelButton != null && GameplayScreen.instance.skipLevelButton.GetComponent<BG_PCHelpSystem>().helpReady)
        {
            if (GameplayScreen.instance.skipLevelButton.GetComponent<ButtonAction>())
                GameplayScreen.instance.skipLevelButton.GetComponent<ButtonAction>().ButtonClicked();
        }
    }

    /// <summary>
    /// Has the same effects as the normal skip path but spends no skip and raises no achievement.
    /// </summary>
    public void TutorialSkipButtonClicked()
    {
        ReactionController.instance.InvokeReaction("Level Skipped", ReactionObject.CompletionType.Normal);

        if (SoundManager.instance)
            SoundManager.instance.PlaySound(SoundItem.skip_invoke);

        if (BgToolsDialog.instance)
            BgToolsDialog.instance.DeactivateAllTools();

        onSkipAction.Invoke();
    }

    /// <summary>
    /// Runs the same steps as the mini-game branch of SkipButtonClicked, without the level-type
    /// check.
    /// </summary>
    public void SkipMiniGameClicked()
    {
        ReactionController.instance.InvokeReaction("MiniGame Skipped", ReactionObject.CompletionType.Normal);
        MinigameController.instance.Skip();
        InputManager.instance.MiniGameSkipped(MinigameController.instance.currentMinigame.GetInteractableName());

        EconomyManager.instance.SpendSkip();

    }

    public void HintButtonClicked()
    {
        Debug.Log("Hint button clicked");
        if (GameplayScreen.instance.helpButton.GetComponent<BG_PCHelpSystem>().helpReady)
        {
            Debug.Log("Hint is ready");
            // Disabling the mask and setting both sprites to SpriteMaskInteraction.None lets the
            // hint hand and tap render anywhere, not only inside the mask area.
            HintHandController.instance.spriteMask.GetComponent<SpriteMask>().enabled = false;
            HintHandController.instance.hand.maskInteraction = SpriteMaskInteraction.None;
            HintHandController.instance.tap.maskInteraction = SpriteMaskInteraction.None;
            onHintAction();
            // Passing true lets FindNextCondition open a new hint group and spend a hint; the
            // timer reset and USE_HINT achievement happen whether or not a condition was found.
            FindNextCondition(true);
            GameplayScreen.instance.helpButton.GetComponent<BG_PCHelpSystem>().ResetTimer();
            OnAchievementIncrement?.Invoke(GoalType.USE_HINT, 1);
        }
    }

    /// <summary>
    /// Tutorial variant with no helpReady check, no timer reset and no achievement; tutorialActive
    /// true keeps FindNextCondition from spending a hint.
    /// </summary>
    public void TutorialHintButtonClicked()
    {
        HintHandController.instance.spriteMask.GetComponent<SpriteMask>().enabled = false;
        HintHandController.instance.hand.maskInteraction = SpriteMaskInteraction.None;
        HintHandController.instance.tap.maskInteraction = SpriteMaskInteraction.None;
        onHintAction();
        FindNextCondition(true, true);
    }

    /// <summary>
    /// Spends time only when a gameplay timer exists, but plays the sound either way.
    /// </summary>
    public void TimeButtonClicked()
    {
        if (BG_GameplayTimer.instance)
        {
            EconomyManager.instance.SpendTime();
        }

        if (SoundManager.instance)
            SoundManager.instance.PlaySound(SoundItem.hint_invoke);

    }

    /// <summary>
    /// Adds time straight to the timer without going through EconomyManager, so no inventory item
    /// is spent.
    /// </summary>
    public void TutorialTimeButtonClicked()
    {
        if (BG_GameplayTimer.instance)
        {
            BG_GameplayTimer.instance.AddTime();
        }

        if (SoundManager.instance)
            SoundManager.instance.PlaySound(SoundItem.hint_invoke);
    }

    /// <summary>
    /// -1 is the reset value from Setup; it holds the hintGroup of the collection whose hint was
    /// last opened by a button press.
    /// </summary>
    int activeHintGroup = -1;
    string currentZone = "default";

    /// <summary>
    /// Finds the first uncompleted condition of the first eligible task, shows a hint for it, then
    /// returns. Collections must be active, unfinished and not skipHint. In hidden-object levels a
    /// task also needs one of the first four HO slots to hold one of its interactable names, and
    /// its first condition's first interactable must be an isAlwaysActive entry. If the condition's
    /// group differs from activeHintGroup and checkForNewGroup is false, it returns without showing
    /// anything. Example: with activeHintGroup 2 and the next condition in group 3, RepeatHint
    /// shows nothing, while HintButtonClicked sets the group to 3 and spends a hint.
    /// </summary>
    private void FindNextCondition(bool checkForNewGroup, bool tutorialActive = false)
    {
        foreach (TaskCollection taskCollection in currentLevel.taskCollection)
        {
            if (taskCollection.isActive && !taskCollection.isFinished && !taskCollection.skipHint)
            {
                foreach (SingleTask task in taskCollection.tasks)
                {
                    if (HOLevelOrder.instance.GetLevelHoType() != HO_Type.NONE)
                    {
                        bool isOk = false;
                        string itemInSlot = "";
                        // Checks exactly four slots, so HOItemsController.itemSlots needs at least
                        // four entries; isOk stays true once any slot name matches any condition's
                        // name.
                        for (int i = 0; i < 4; i++)
                        {
                            itemInSlot = HOItemsController.instance.itemSlots[i].GetComponent<HOItemSlot>().objectName;
                            foreach (var condition1 in task.conditions)
                            {
                                foreach (string tskname in condition1.interactableNames)
                                {
                                    if (itemInSlot.Equals(tskname))
                                    {
                                        isOk = true;
                                    }
                                }
                            }
                        }
                        if (!isOk)
                        {
                            continue;
                        }
                    }
                    bool furnitureToActivate = false;
                    if (HOLevelOrder.instance.GetLevelHoType() != HO_Type.NONE)
                    {
                        for (int i = 0; i < BgInteractableCollection.instance.interactablsObjects.Count; i++)
                        {
                            // Uses only the first condition's first interactable name, which must
                            // exist; a later entry with isAlwaysActive false does not reset the
                            // flag.
                            if (task.conditions[0].interactableNames[0].Equals(BgInteractableCollection.instance.interactablsObjects[i].interactable.name))
                            {
                                if (BgInteractableCollection.instance.interactablsObjects[i].isAlwaysActive)
                                    furnitureToActivate = true;
                            }
                        }

                    }
                    if (HOLevelOrder.instance.GetLevelHoType() == HO_Type.NONE || furnitureToActivate)
                    {
                        // Writes "default" into the task itself when its zone is empty, so later
                        // comparisons with GetActiveZone see the same id.
                        if (task.zoomZone == "")
                        {
                            task.zoomZone = "default";
                        }
                        if (!task.isCompleted)
                        {
                            Debug.Log("next task: " + task.conditions[0].reactionID);
                            foreach (var condition in task.conditions)
                            {
                                if (!condition.completed)
                                {
                                    // A new group opens only when checkForNewGroup is true; the
                                    // return below ends the search either way.
                                    if (taskCollection.hintGroup != activeHintGroup)
                                    {
                                        if (checkForNewGroup)
                                        {
                                            activeHintGroup = taskCollection.hintGroup;

                                            if (task.zoomZone != GetActiveZone())
                                            {
                                                ShowHintForZoomZone(task.zoomZone);
                                            }
                                            else
                                            {
                                                ShowStandardHintForCondition(condition);
                                            }

                                            // The hint is spent only when a new group opens;
                                            // repeated hints inside the same group cost nothing.
                                            if (!tutorialActive)
                                            {
                                                EconomyManager.instance.SpendHint();
                                            }
                                        }

                                    }
                                    else
                                    {
                                        if (task.zoomZone != GetActiveZone())
                                        {
                                            ShowHintForZoomZone(task.zoomZone);
                                            return;
                                        }
                                        else
                                        {
                                            ShowStandardHintForCondition(condition);
                                        }
                                    }
                                    return;
                                }
                            }
                        }
                    }

                }
            }
        }
    }
    /// <summary>
    /// Fires the condition's BeforeHint reaction, optionally shows the pointer hand, moves the
    /// camera if needed, then auto-selects the tool bound to the first interactable name.
    /// </summary>
    private void ShowStandardHintForCondition(TaskCondition condition)
    {
        ReactionController.instance.InvokeReaction(condition.reactionID, ReactionObject.CompletionType.BeforeHint);
        if (condition.showPointerHint)
        {
            HintHandController.instance.ShowHint(condition.conditionEvent, condition.interactableNames);
        }

        // DroppedOn conditions pass isDrag true, which feeds HintHandController.isZoomable for the
        // camera move.
        CheckIfVisible(condition.interactableNames, null, condition.conditionEvent == ConditionEvent.DroppedOn);

        //auto select the tool
        if (BgInteractableCollection.instance != null)
        {
            for (int i = 0; i < BgInteractableCollection.instance.interactablsObjects.Count; i++)
            {
                if (BgInteractableCollection.instance.interactablsObjects[i].interactable.name == condition.interactableNames[0])
                {
                    // Stops at the first matching entry; an entry marked done selects nothing.
                    if (BgInteractableCollection.instance.interactablsObjects[i].isDone) //if action completed, don't select the new tool
                        break;
                    InteractableAction action = BgInteractableCollection.instance.interactablsObjects[i].action;
                    BgInteractableCollection.instance.AutomaticSelectTool(action);

                    break;
                }
            }
        }
    }

    string moveCameraString;
    /// <summary>
    /// Moves to the zone first; CheckIfVisible then moves the camera only if the active zone still
    /// reads as default or empty after that call.
    /// </summary>
    private void ShowHintForZoomZone(string zoomZone)
    {
        ZoomZoneController.instance.GoToZoomZone(zoomZone);

        CheckIfVisible(null, zoomZone);
    }

    private string GetActiveZone()
    {
        return ZoomZoneController.instance.GetOpenedZoomZoneId();
    }

    /// <summary>
    /// Moves the camera only while no zoom zone is open (id "default" or empty). With no zone
    /// given, the target is the last interactable name, which needs a non-empty list. Otherwise the
    /// target is the zone itself if the hand can point at it, else its parent zone's name.
    /// </summary>
    private void CheckIfVisible(List<string> interactableNames = null, string zoomZone = null, bool isDrag = false)
    {
        if (GetActiveZone().Equals("default") || GetActiveZone().Equals(""))

        {
            if (zoomZone == null)
            {
                moveCameraString = interactableNames[interactableNames.Count - 1];
            }
            else
            {
                Debug.Log(zoomZone);
                if (HintHandController.instance.canShowHintOnIt(zoomZone))
                {
                    moveCameraString = zoomZone;
                }
                else
                {
                    moveCameraString = ZoomZoneController.instance.GetParentName(zoomZone);
                }
            }
            CameraMoveController.instance.MoveCameraToPosition(HintHandController.instance.FindInteractablePosition(moveCameraString), HintHandController.instance.isZoomable(moveCameraString, isDrag));
        }
    }

    /// <summary>
    /// Passing false keeps the current group: the hint repeats inside it, or nothing shows once the
    /// next condition belongs to another group.
    /// </summary>
    public void RepeatHint()
    {
        Debug.Log("RepeatHint");
        FindNextCondition(false);
    }

    public void RepeatTutorialHint()
    {
    }

    /// <summary>
    /// Uses the same lookup as RepeatHint, so a task change re-points the hint within the open
    /// group without spending anything.
    /// </summary>
    public void TasksChanged()
    {
        FindNextCondition(false);
    }

    /// <summary>
    /// Decides on the first uncompleted condition found: true only if its collection's group is
    /// activeHintGroup, otherwise false without looking further. Empty zoom zones are set to
    /// "default" along the way, as in FindNextCondition.
    /// </summary>
    public bool HasUnfinishedTasksInActiveGroup()
    {
        foreach (TaskCollection taskCollection in currentLevel.taskCollection)
        {
            if (taskCollection.isActive && !taskCollection.isFinished && !taskCollection.skipHint)
            {
                foreach (SingleTask task in taskCollection.tasks)
                {

                    if (task.zoomZone == "")
                    {
                        task.zoomZone = "default";
                    }
                    if (!task.isCompleted)
                    {
                        foreach (var condition in task.conditions)
                        {
                            if (!condition.completed)
                            {
                                if (taskCollection.hintGroup == activeHintGroup)
                                {
                                    return true;
                                }
                                else return false;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// For the first uncompleted task, returns true if the task or its first condition has
    /// reactionID "Finish level". Only that first condition is checked, whether completed or not.
    /// Tasks without conditions are passed over.
    /// </summary>
    public bool IsFinishLevelNext()
    {
        foreach (TaskCollection taskCollection in currentLevel.taskCollection)
        {
            if (taskCollection.isActive && !taskCollection.isFinished && !taskCollection.skipHint)
            {
                foreach (SingleTask task in taskCollection.tasks)
                {

                    if (task.zoomZone == "")
                    {
                        task.zoomZone = "default";
                    }
                    if (!task.isCompleted)
                    {
                        if (task.reactionID == "Finish level")
                        {
                            return true;
                        }
                        foreach (var condition in task.conditions)
                        {
                            if (condition.reactionID == "Finish level")
                            {
                                return true;
                            }
                            else return false;
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Unlike the methods above, scans every uncompleted condition and returns true if any in group
    /// activeHintGroup + 1 is CompleteMiniGame. After Setup, -1 + 1 means group 0 is checked.
    /// </summary>
    public bool IsMiniGameNext()
    {
        foreach (TaskCollection taskCollection in currentLevel.taskCollection)
        {
            if (taskCollection.isActive && !taskCollection.isFinished && !taskCollection.skipHint)
            {
                foreach (SingleTask task in taskCollection.tasks)
                {

                    if (task.zoomZone == "")
                    {
                        task.zoomZone = "default";
                    }
                    if (!task.isCompleted)
                    {
                        foreach (var condition in task.conditions)
                        {
                            if (!condition.completed
                                && taskCollection.hintGroup == activeHintGroup + 1
                                && condition.conditionEvent == ConditionEvent.CompleteMiniGame)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

}
