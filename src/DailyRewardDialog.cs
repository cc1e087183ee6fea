/*
 * Enables only the reward button whose list index equals the stored streak, so streak 2 enables
 * the third button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class DailyRewardDialog : MonoBehaviour
{
    public List<Button> rewardButtons;

    private void Awake()
    {
        for (int i = 0; i < rewardButtons.Count; i++)
            rewardButtons[i].interactable = false;

        rewardButtons[PlayerPrefs.GetInt("DayStreakReward")].interactable = true;
    }
}
