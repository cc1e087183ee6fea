/*
 * Binds one achievement row to its Achievement data. On each enable, UISetup fills in the title,
 * description, current/goal progress text, fill bar, icon, reward amount, claim buttons and
 * checkmark. ClaimReward grants the step's reward through EconomyManager and marks the step
 * collected. It then has AchievementController recheck pending rewards and save.
 * AchievementSorting reads achievementData from this component to order the rows.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementUI : MonoBehaviour
{
    //achievement
    public Achievement achievementData;
    public Image icon;
    public TextMeshProUGUI title, description, rewardAmount, progressBarText;

    //gameobjects to enable and disable
    public GameObject reward, checkmark, fillBar, claimButton, inactiveClaimButton;

    public AchievementSorting achievementSorting;

    private void OnEnable()
    {
        UISetup();
    }

    private void UISetup()
    {
        // A non-null localized entry takes precedence over the plain string; the description below
        // follows the same rule.
        if(achievementData.step.localizedTitle != null)
        {
            title.SetText(achievementData.step.localizedTitle.textData);
        }
        else
        {
            title.SetText(achievementData.step.title);
        }

        if (achievementData.step.localizedDescription != null)
        {
            description.SetText(achievementData.step.localizedDescription.textData);
        }
        else
        {
            description.SetText(achievementData.step.description);
        }

        progressBarText.SetText(achievementData.step.GetCurrentAmount().ToString() + "/" + achievementData.step.goalAmount.ToString());

        // The fill is current over goal as a fraction, so 3 of 4 fills 0.75 of the bar.
        fillBar.GetComponent<Image>().fillAmount = FillPercent(achievementData.step.GetCurrentAmount(), achievementData.step.goalAmount);
        PreviousRewardsCollectedCheck();
        if (achievementData.step.icon != null)
        {
            icon.sprite = achievementData.step.icon;
            icon.preserveAspect = true;
        }

        if (achievementData.step.reward != null)
        {
            // Only the first entry in the reward list is displayed.
            rewardAmount.SetText(achievementData.step.reward.rewards[0].amount.ToString());
        }

        if (achievementData.step.isCompleted)
        {
            CompleteAchievement();
        }
        
    }

    /// <summary>
    /// Claim shows on a completed, unclaimed row and the inactive claim on an unfinished one; a
    /// collected row shows neither, nor its reward.
    /// </summary>
    void PreviousRewardsCollectedCheck()
    {
        claimButton.SetActive(achievementData.step.isCompleted && !achievementData.step.rewardCollected);
        inactiveClaimButton.SetActive(!achievementData.step.isCompleted);
        reward.SetActive(!achievementData.step.rewardCollected);
    }

    float FillPercent(int currentAmount, int goalAmount)
    {
        // Float division keeps the fraction; a goal of 0 gives Infinity or NaN instead of
        // throwing.
        return (float)((float)currentAmount / (float)goalAmount);
    }

    public void ClaimReward()
    {
        // Once rewardCollected is set, the guard makes further clicks do nothing, so a reward is
        // granted at most once per step.
        if(achievementData.step.isCompleted && !achievementData.step.rewardCollected)
        {
            SoundManager.instance.PlaySound(SoundItem.notification_achievement_collected);
            Economy.EconomyManager.instance.RewardItem(achievementData.step.reward);
            PreviousRewardsCollectedCheck();
            CompleteAchievement();
            // The collected flag is set before AchievementController clears its pending flag,
            // rechecks rewards and saves, so the save includes this claim.
            achievementData.step.rewardCollected = true;
            AchievementController.Instance.achievementRewardToCollect = false;
            AchievementController.Instance.CheckIfRewardsToCollect();
            AchievementController.Instance.SaveAchievements();
        }
    }

    public void CompleteAchievement()
    {
        checkmark.SetActive(true);
    }
}
