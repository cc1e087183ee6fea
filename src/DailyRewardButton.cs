/*
 * Grants the daily reward once. If it is already collected, nothing happens. Otherwise it marks
 * the reward collected, saves the flag as 1 in PlayerPrefs, grants the item through EconomyManager
 * and closes the dialog one second later.
 */
using Economy.Rewards;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyRewardButton : MonoBehaviour
{
	public void RewardButtonAction(RewardableItem reward)
    {
		if (DailyRewardController.instance.dailyRewardCollected)
			return;
		DailyRewardController.instance.dailyRewardCollected = true;
		PlayerPrefs.SetInt("DailyRewardCollected",DailyRewardController.instance.dailyRewardCollected?1:0);
		Economy.EconomyManager.instance.RewardItem(reward);
		StartCoroutine(CloseDailyRewardDialog());
		
	}

	IEnumerator CloseDailyRewardDialog()
    {
		yield return new WaitForSeconds(1);
		UIManager.instance.closeDialog.Invoke(DialogIDs.DailyRewardDialog);
    }


}
