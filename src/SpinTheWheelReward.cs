/*
 * Shows one wheel slot's reward by activating the icon object that matches the first reward's type
 * and writing its amount as X<amount>.
 */
using System;
using System.Collections.Generic;
using Economy.Rewards;
using TMPro;
using UnityEngine;

public class SpinTheWheelReward : MonoBehaviour
{
    public List<GameObject> rewards;
    
    public TextMeshProUGUI amountText;

    public void SetReward(RewardableItem item)
    {
        switch (item.rewards[0].itemType)
        {
            case RewardableItem.OneReward.ItemType.Coins:
                // Icon order in rewards is fixed: 0 is coins, 1 is hints and 2 is skips; any other
                // type throws.
                SetRewardType(0);
                break;
            case RewardableItem.OneReward.ItemType.Hints:
                SetRewardType(1);
                break;
            case RewardableItem.OneReward.ItemType.Skips:
                SetRewardType(2);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        
        SetAmountText(item.rewards[0].amount);
    }

    private void SetRewardType(int index)
    {
        for (int i = 0; i < rewards.Count; i++)
        {
            // Only the chosen icon stays active, and all others are hidden.
            rewards[i].SetActive(i == index);
        }
    }
    
    private void SetAmountText(int rewardAmount)
    {
        amountText.text = "X" + rewardAmount;
    }
}
