/*
 * Reorders achievement rows under their parent every time the component is enabled.
 * SortAchievements computes each row's completion percentage, then groups the rows as in progress,
 * locked, claimable or already collected. It rebuilds the list in that group order and sets each
 * row's sibling index to match. At the end of the frame, WaitCoroutine scrolls the view to center
 * the first row.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementSorting : MonoBehaviour
{
    public List<GameObject> achievements;
    public ScrollRect scrollView;
    public RectTransform contentRectTransform;

    private void OnEnable()
    {
        SortAchievements();
    }
    
    IEnumerator LateSort()
    {
        yield return new WaitForSeconds(.5f);
        SortAchievements();
    }

    public void SortAchievements()
    {
        List<GameObject> claimable = new List<GameObject>();
        List<GameObject> inProgress = new List<GameObject>();
        List<GameObject> locked = new List<GameObject>();
        List<GameObject> alreadyCollected = new List<GameObject>();

        for (int i = 0; i < achievements.Count; i++)
        {
            //set achievement percentage
            AchievementUI achievementUI = achievements[i].GetComponent<AchievementUI>();
            achievementUI.achievementData.step.percentage = ((achievementUI.achievementData.step.GetCurrentAmount() / achievementUI.achievementData.step.goalAmount) * 100);

            // Both amounts are cast to float so a partial step keeps its fraction: 3 of 4 gives
            // 0.75 × 100 = 75. A goal of 0 yields Infinity or NaN rather than an exception.
            float currentAmount = (float)achievementUI.achievementData.step.GetCurrentAmount();
            float goalAmount = (float)achievementUI.achievementData.step.goalAmount;
            float percent = (currentAmount / goalAmount) * 100f;
            achievementUI.achievementData.step.percentage = percent;


            // The checks run in priority order: collected wins over completed, and completed wins
            // over active. The last branch's condition always holds once the earlier ones fail, so
            // each row lands in exactly one bucket.
            if (achievementUI.achievementData.step.rewardCollected)
            {
                alreadyCollected.Add(achievements[i]);
            }
            else if(achievementUI.achievementData.step.isCompleted)
            {
                claimable.Add(achievements[i]);
            }
            else if (achievementUI.achievementData.step.isActive)
            {
                inProgress.Add(achievements[i]);
            }
            else if(!achievementUI.achievementData.step.isCompleted && !achievementUI.achievementData.step.isActive)
            {
                locked.Add(achievements[i]);
            }
        }

        // Comparing y to x sorts in descending order, so a row at 80 percent comes before one at
        // 40.
        inProgress.Sort((x, y) => y.GetComponent<AchievementUI>().achievementData.step.percentage.CompareTo(x.GetComponent<AchievementUI>().achievementData.step.percentage));

        // The field is replaced by the sorted list, so each later sort starts from the previous
        // sort's order.
        achievements = new List<GameObject>();
        achievements.AddRange(inProgress);
        achievements.AddRange(locked);
        achievements.AddRange(claimable);
        achievements.AddRange(alreadyCollected);

        for (int i = 0; i < achievements.Count; i++)
        {
            // The child order under the parent follows the list order, with index 0 first.
            achievements[i].transform.SetSiblingIndex(i);
        }
        StartCoroutine(WaitCoroutine());
    }

    IEnumerator WaitCoroutine()
    {
        yield return new WaitForEndOfFrame();
        // After sorting, achievements[0] is the top in-progress row, or else the first row of the
        // next non-empty group.
        BgUIExtensions.ScrollToCenter(scrollView, achievements[0].GetComponent<RectTransform>(), RectTransform.Axis.Vertical);
    }
}
