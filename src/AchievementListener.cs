/*
 * Connects progress events raised by gameplay, dialog, economy, energy and timer classes to the
 * assigned AchievementController while this component is enabled. Each handler added in OnEnable
 * is removed in OnDisable with the same event and method, so adding a source means editing both
 * lists together. achievementController must be set before the component is enabled.
 */
using UnityEngine;

public class AchievementListener : MonoBehaviour
{
    public AchievementController achievementController;

    private void OnEnable()
    {
        BgInteractableObject.OnAchievementIncrement += achievementController.IncrementAchievement;
        BgTaskDialog.OnAchievementIncrement += achievementController.IncrementAchievement;
        BgUpgradeDialog.OnAchievementIncrement += achievementController.IncrementAchievement;
        BgCharacterDialogueDialog.OnAchievementIncrement += achievementController.IncrementAchievement;
        BgDayController.OnAchievementIncrement += achievementController.IncrementAchievement;
        // Dialogue progress goes to IncrementAchievementAllSteps, which advances every step of the
        // type rather than only the active one.
        DialogueReaderHelper.OnAchievementIncrement += achievementController.IncrementAchievementAllSteps;
        // Streak events set a value instead of adding to it, and they only ever raise progress.
        ClearLevelsStreak.OnSetAchievementHighest += achievementController.SetAchievementToHighestValue;
        DayStreak.OnSetAchievementHighest += achievementController.SetAchievementToHighestValue;
        HintManager.OnAchievementIncrement += achievementController.IncrementAchievement;
        Economy.EconomyManager.OnAchievementIncrement += achievementController.IncrementAchievement;
        DorbeRia.BG_EnergySystem.OnAchievementIncrement += achievementController.IncrementAchievement;
        BG_GameplayTimer.OnAchievementIncrement += achievementController.IncrementAchievement;
    }

    /// <summary>
    /// Removal must mirror OnEnable exactly, because a handler left attached keeps a static event
    /// pointing at this controller after the listener is disabled.
    /// </summary>
    private void OnDisable()
    {
        BgInteractableObject.OnAchievementIncrement -= achievementController.IncrementAchievement;
        BgTaskDialog.OnAchievementIncrement -= achievementController.IncrementAchievement;
        BgUpgradeDialog.OnAchievementIncrement -= achievementController.IncrementAchievement;
        BgCharacterDialogueDialog.OnAchievementIncrement -= achievementController.IncrementAchievement;
        BgDayController.OnAchievementIncrement -= achievementController.IncrementAchievement;
        DialogueReaderHelper.OnAchievementIncrement -= achievementController.IncrementAchievementAllSteps;
        ClearLevelsStreak.OnSetAchievementHighest -= achievementController.SetAchievementToHighestValue;
        DayStreak.OnSetAchievementHighest -= achievementController.SetAchievementToHighestValue;
        HintManager.OnAchievementIncrement -= achievementController.IncrementAchievement;
        Economy.EconomyManager.OnAchievementIncrement -= achievementController.IncrementAchievement;
        DorbeRia.BG_EnergySystem.OnAchievementIncrement -= achievementController.IncrementAchievement;
        BG_GameplayTimer.OnAchievementIncrement -= achievementController.IncrementAchievement;
    }
}
