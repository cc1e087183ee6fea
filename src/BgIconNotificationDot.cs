/*
 * Toggles a notification dot for either event rewards or achievement rewards. Event dots follow
 * two static events while enabled. Achievement dots read the controller's flag once per enable and
 * do not update until re-enabled.
 */
using MyBox;
using UnityEngine;

public class BgIconNotificationDot : MonoBehaviour
{
    public GameObject dotObject;
    public NotificationDotType dotType;
    [ConditionalField("dotType", false, NotificationDotType.EVENT)] public int eventID;


    private void OnEnable()
    {
        if (dotType == NotificationDotType.EVENT)
        {
            BG_EventController.OnEventRewardToCollect += ShowEventDot;
            BG_UILevelsInRowEvent.OnEventRewardCollected += HideEventDot;
            // Subscribing first means a reward event raised during this call already reaches
            // ShowEventDot.
            BG_EventController.Instance.RewardsToCollect();
        }

        else if (dotType == NotificationDotType.ACHIEVEMENT)
        {
            if (AchievementController.Instance.achievementRewardToCollect)
            {
                Debug.Log("Enable Dot");
                dotObject.SetActive(true);
            }
            else
            {
                Debug.Log("Disable Dot");
                dotObject.SetActive(false);
            }
        }
    }

    private void OnDisable()
    {
        if (dotType == NotificationDotType.EVENT)
        {
            BG_EventController.OnEventRewardToCollect -= ShowEventDot;
            BG_UILevelsInRowEvent.OnEventRewardCollected -= HideEventDot;
        }
    }

    /// <summary>
    /// The id argument is not checked against eventID, so a reward for any event shows this dot and
    /// any collection hides it.
    /// </summary>
    void ShowEventDot(int id)
    {
        dotObject.SetActive(true);
    }

    void HideEventDot(int id)
    {
        dotObject.SetActive(false);
    }
}
