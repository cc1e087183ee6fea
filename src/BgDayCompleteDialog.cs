/*
 * Shows and grants the reward for a completed day from the day controller's reward list. Enabling
 * plays a gift sound, applies the first unfinished reward group at once, and blocks gameplay 0.3
 * seconds later; disabling unblocks it. Each showing consumes one group and records its index
 * under the rewardId preference.
 */
using System.Collections;
using System.Collections.Generic;
using Economy;
using DorbeRia;
using TMPro;
using UnityEngine;

public class BgDayCompleteDialog : MonoBehaviour
{
    public static BgDayCompleteDialog instance;

    public TextMeshProUGUI energyText;
    public TextMeshProUGUI coinText;
    public TextMeshProUGUI starText;
    public TextMeshProUGUI hintText;
    public TextMeshProUGUI skipText;
    public TextMeshProUGUI timeText;
    
    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        if (SoundManager.instance)
        {
            SoundManager.instance.PlaySound(SoundItem.day_complete_gift);    
        }
        StartCoroutine(LateOnEnable());
        AddReward(BgDayController.instance.rewardList);
    }

    /// <summary>
    /// Blocking waits 0.3 seconds of scaled time and comes after the reward has already been
    /// applied in OnEnable.
    /// </summary>
    IEnumerator LateOnEnable()
    {
        yield return new WaitForSeconds(0.3f);
        
        if (UIManager.instance)
        {
            UIManager.instance.BlockGameplay();
        }
    }

    private void OnDisable()
    {
        if (UIManager.instance)
        {
            UIManager.instance.UnblockGameplay();
        }
    }

    void AddReward(List<RewardGroup> rewardGroup)
    {
        foreach (var rewards in rewardGroup)
        {
            // Only the first group not yet done is handled, and the break stops after it; e.g.
            // with groups [done, open, open] the second is granted and rewardId becomes 1.
            if (!rewards.isDone)
            {
                // Zero amounts and unassigned labels are skipped, so those labels keep their
                // previous text.
                if (energyText != null && rewards.energyAmmount != 0)
                {
                    energyText.text = rewards.energyAmmount.ToString();
                }
                
                if (coinText != null && rewards.coinAmmount != 0)
                {
                    coinText.text = rewards.coinAmmount.ToString();
                }
                
                if (starText != null && rewards.starAmmount != 0)
                {
                    starText.text = rewards.starAmmount.ToString();
                }
                
                if (hintText != null && rewards.hintAmmount != 0)
                {
                    hintText.text = rewards.hintAmmount.ToString();
                }
                
                if (skipText != null && rewards.skipAmmount != 0)
                {
                    skipText.text = rewards.skipAmmount.ToString();
                }
                
                if (timeText != null && rewards.timeAmmount != 0)
                {
                    timeText.text = rewards.timeAmmount.ToString();
                }
                
                EconomyManager.instance.inventory.AddCoins(rewards.coinAmmount);
                EconomyManager.instance.inventory.AddHints(rewards.hintAmmount);
                EconomyManager.instance.inventory.AddSkips(rewards.skipAmmount);
                EconomyManager.instance.inventory.AddTime(rewards.timeAmmount);

                // Energy is granted through the energy system rather than the inventory.
                BG_EnergySystem.Instance.BuyEnergy(rewards.energyAmmount);
                
                PlayerPrefs.SetInt("rewardId",
                    BgDayController.instance.rewardList.IndexOf(rewards));
                
                rewards.isDone = true;
                break;
            }
        }
    }
}

/// <summary>
/// One day's reward amounts; AddReward sets isDone once the group is granted, so that method never
/// grants the same group twice.
/// </summary>
[System.Serializable]
public class RewardGroup
{
    [ReadOnly] public bool isDone;
    public int starAmmount;
    public int energyAmmount;
    public int coinAmmount;
    public int hintAmmount;
    public int skipAmmount;
    public int timeAmmount;
}
