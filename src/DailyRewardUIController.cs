/*
 * Daily reward panel that shows five chests, each open or closed, and a glow on the current streak
 * day. OnEnable draws this state from the stored DayStreakReward value, disables the collect
 * buttons if DailyRewardController reports the reward taken, and subscribes to
 * OnDailyRewardCollected. When that event fires, CollectReward opens the chest for the rewarded
 * day and disables both buttons. The panel needs DailyRewardController.instance to be set before
 * it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardUIController : MonoBehaviour
{
    /// <summary>
    /// Each day has an open and a closed object, and every change here sets one of the pair active
    /// and the other inactive.
    /// </summary>
    public GameObject openChestDay1, closedChestDay1;
    public GameObject openChestDay2, closedChestDay2;
    public GameObject openChestDay3, closedChestDay3;
    public GameObject openChestDay4, closedChestDay4;
    public GameObject openChestDay5, closedChestDay5;

    public Button collectReward;
    public Button collectDoubleReward;

    //Glows Gameobjects
    public GameObject glowDay1;
    public GameObject glowDay2;
    public GameObject glowDay3;
    public GameObject glowDay4;
    public GameObject glowDay5;

    void OnEnable()
    {
        // For streak N, each chest before day N is set open and only glow N is lit, while chests
        // from day N on keep their scene state, except that case 1 closes chest 1. For example,
        // streak 3 opens chests 1 and 2 and lights glow 3. A streak of 0 or above 5 matches no
        // case and changes nothing.
        switch (PlayerPrefs.GetInt("DayStreakReward"))
        {
            case 1:
                //Day 1
                closedChestDay1.SetActive(true);
                openChestDay1.SetActive(false);
                glowDay1.SetActive(true);
                glowDay2.SetActive(false);
                glowDay3.SetActive(false);
                glowDay4.SetActive(false);
                glowDay5.SetActive(false);
                break;
            case 2:
                //Day 2
                closedChestDay1.SetActive(false);
                openChestDay1.SetActive(true);
                glowDay1.SetActive(false);
                glowDay2.SetActive(true);
                glowDay3.SetActive(false);
                glowDay4.SetActive(false);
                glowDay5.SetActive(false);
                break;
            case 3:
                //Day 3
                closedChestDay1.SetActive(false);
                openChestDay1.SetActive(true);
                closedChestDay2.SetActive(false);
                openChestDay2.SetActive(true);
                glowDay1.SetActive(false);
                glowDay2.SetActive(false);
                glowDay3.SetActive(true);
                glowDay4.SetActive(false);
                glowDay5.SetActive(false);
                break;
            case 4:
                //Day 4
                closedChestDay1.SetActive(false);
                openChestDay1.SetActive(true);
                closedChestDay2.SetActive(false);
                openChestDay2.SetActive(true);
                closedChestDay3.SetActive(false);
                openChestDay3.SetActive(true);
                glowDay1.SetActive(false);
                glowDay2.SetActive(false);
                glowDay3.SetActive(false);
                glowDay4.SetActive(true);
                glowDay5.SetActive(false);
                break;
            case 5:
                //Day 5
                closedChestDay1.SetActive(false);
                openChestDay1.SetActive(true);
                closedChestDay2.SetActive(false);
                openChestDay2.SetActive(true);
                closedChestDay3.SetActive(false);
                openChestDay3.SetActive(true);
                closedChestDay4.SetActive(false);
                openChestDay4.SetActive(true);
                glowDay1.SetActive(false);
                glowDay2.SetActive(false);
                glowDay3.SetActive(false);
                glowDay4.SetActive(false);
                glowDay5.SetActive(true);
                break;
        }

        // Stops a panel reopened after collection from offering the reward again.
        if (DailyRewardController.instance.dailyRewardCollected)
            DisableButtons();

        // Added on each enable and removed on disable, so exactly one handler is attached while
        // the panel is active.
        DailyRewardController.OnDailyRewardCollected += CollectReward;
    }
    void OnDisable()
    {
        DailyRewardController.OnDailyRewardCollected -= CollectReward;
    }


    #region Button Control
    public void DisableButtons()
    {
        collectReward.interactable = false;
        collectDoubleReward.interactable = false;
    }
    #endregion

    #region Chest Controls

    /// <summary>
    /// Receives the day passed to RewardDelay. Day 1 first closes every chest, clearing any opened
    /// earlier, while days 2 to 5 open only their own chest and leave the others as drawn.
    /// </summary>
    public void CollectReward(int day)
    {
        switch (day)
        {
            case 1:
                //Day 1
                ResetChests();
                closedChestDay1.SetActive(false);
                openChestDay1.SetActive(true);
                break;
            case 2:
                //Day 2
                closedChestDay2.SetActive(false);
                openChestDay2.SetActive(true);
                break;
            case 3:
                //Day 3
                closedChestDay3.SetActive(false);
                openChestDay3.SetActive(true);
                break;
            case 4:
                //Day 4
                closedChestDay4.SetActive(false);
                openChestDay4.SetActive(true);
                break;
            case 5:
                //Day 5
                closedChestDay5.SetActive(false);
                openChestDay5.SetActive(true);
                break;
        }
        // Runs for any day value, including ones outside 1 to 5.
        DisableButtons();
    }

    /// <summary>
    /// Activates every closed chest and hides every open one; within this class only CollectReward
    /// for day 1 calls it.
    /// </summary>
    public void ResetChests()
    {
        closedChestDay1.SetActive(true);
        closedChestDay2.SetActive(true);
        closedChestDay3.SetActive(true);
        closedChestDay4.SetActive(true);
        closedChestDay5.SetActive(true);
        openChestDay1.SetActive(false);
        openChestDay2.SetActive(false);
        openChestDay3.SetActive(false);
        openChestDay4.SetActive(false);
        openChestDay5.SetActive(false);
    }
    #endregion
}
