/*
 * Event screen for the LEVEL_WIN_FIRST_TRY streak event, laid out as three phases of three, five
 * and seven steps matching the event's first three stages. OnEnable reads each stage's current
 * count and switches on one group of step indicators per counted step. A full phase shows a claim
 * object with a closed chest, or an open chest once rewardCollected is set, and unlocks the next
 * phase's marker. CollectReward marks a stage's reward collected and hands its reward to the event
 * controller. It completes the event once every reward is taken, saves, and swaps to the reward
 * animation dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class BG_UILevelsInRowEvent : MonoBehaviour
{
    /// <summary>
    /// Raised at the end of every CollectReward call with the event's id, whether or not that call
    /// completed the event.
    /// </summary>
    public delegate void EventRewardCollected(int id);
    public static event EventRewardCollected OnEventRewardCollected;

    /// <summary>
    /// Each list holds every object that lights up for one step, and UIElementsSwitch toggles the
    /// whole list together. Phase one has three step lists, phase two five and phase three seven,
    /// matching the highest count each stage's switch handles.
    /// </summary>
    [Header("Phase 1")]
    [Space(1)]
    public List<GameObject> phaseOneFirstStep;
    [Header("Phase 1")]
    [Space(1)]
    public List<GameObject> phaseOneSecondStep;
    [Header("Phase 1")]
    [Space(1)]
    public List<GameObject> phaseOneThirdStep;

    [Header("Phase 2")]
    [Space(1)]
    public List<GameObject> phaseTwoFirstStep;
    [Header("Phase 2")]
    [Space(1)]
    public List<GameObject> phaseTwoSecondStep;
    [Header("Phase 2")]
    [Space(1)]
    public List<GameObject> phaseTwoThirdStep;
    [Header("Phase 2")]
    [Space(1)]
    public List<GameObject> phaseTwoFourthStep;
    [Header("Phase 2")]
    [Space(1)]
    public List<GameObject> phaseTwoFifthStep;

    [Header("Phase 3")]
    [Space(1)]
    public List<GameObject> phaseThreeFirstStep;
    [Header("Phase 3")]
    [Space(1)]
    public List<GameObject> phaseThreeSecondStep;
    [Header("Phase 3")]
    [Space(1)]
    public List<GameObject> phaseThreeThirdStep;
    [Header("Phase 3")]
    [Space(1)]
    public List<GameObject> phaseThreeFourthStep;
    [Header("Phase 3")]
    [Space(1)]
    public List<GameObject> phaseThreeFifthStep;
    [Header("Phase 3")]
    [Space(1)]
    public List<GameObject> phaseThreeSixthStep;
    [Header("Phase 3")]
    [Space(1)]
    public List<GameObject> phaseThreeSeventhStep;

    /// <summary>
    /// Per phase, the claim object and the closed chest are shown together while the stage's reward
    /// is uncollected; after that only the open chest is shown.
    /// </summary>
    [Space(5)]
    [Header("Rewards")]
    public GameObject phaseOneClaim;
    [Space(5)]
    [Header("Rewards")]
    public GameObject phaseOneChest;
    [Space(5)]
    [Header("Rewards")]
    public GameObject phaseOneChestClosed;

    [Space(5)]
    [Header("Rewards")]
    public GameObject phaseTwoClaim;
    [Space(5)]
    [Header("Rewards")]
    public GameObject phaseTwoChest;
    [Space(5)]
    [Header("Rewards")]
    public GameObject phaseTwoChestClosed;

    [Space(5)]
    [Header("Rewards")]
    public GameObject phaseThreeClaim;
    [Space(5)]
    [Header("Rewards")]
    public GameObject phaseThreeChest;
    [Space(5)]
    [Header("Rewards")]
    public GameObject phaseThreeChestClosed;

    /// <summary>
    /// Completing phase one hides phaseTwoLock and shows phaseTwoCheckmark. Completing phase two
    /// does this again and also hides phaseThreeLock and shows phaseThreeCheckmark. Nothing here
    /// shows a lock again, so each keeps its previous active state until then.
    /// </summary>
    [Space(5)]
    public GameObject phaseTwoLock;
    [Space(5)]
    public GameObject phaseTwoCheckmark;

    [Space(5)]
    public GameObject phaseThreeLock;
    [Space(5)]
    public GameObject phaseThreeCheckmark;

    public TextMeshProUGUI timer;
    /// <summary>
    /// Fetched in OnEnable. CollectReward and UpdateTimer both read it, and CollectReward assumes
    /// it is not null.
    /// </summary>
    public BG_IngameEvent currentEvent;

    private void OnEnable()
    {
        // Looked up on every enable, so the screen reflects the stage counts as they are when it
        // opens.
        currentEvent = BG_EventController.Instance.GetEventByIncrementType(EventIncrementCondition.LEVEL_WIN_FIRST_TRY);

        // With no such event nothing is switched and every object keeps its previous state, yet
        // the timer subscription below still happens.
        if (currentEvent != null)
        {
            // Only indices 0, 1 and 2 are drawn and any further stage is ignored. Each index has
            // its own switch, so a stage's count only affects its own phase.
            for (int i = 0; i < currentEvent.eventStages.Count; i++)
            {
                if (i == 0)
                {
                    // A count with no case, such as a negative value or anything above three,
                    // leaves phase one untouched. Example: current 2 turns on the first two step
                    // lists and hides the third.
                    switch (currentEvent.eventStages[i].current)
                    {
                        case 0:
                            UIElementsSwitch(phaseOneFirstStep, false);
                            UIElementsSwitch(phaseOneSecondStep, false);
                            UIElementsSwitch(phaseOneThirdStep, false);
                            break;
                        case 1:
                            UIElementsSwitch(phaseOneFirstStep, true);
                            UIElementsSwitch(phaseOneSecondStep, false);
                            UIElementsSwitch(phaseOneThirdStep, false);
                            break;
                        case 2:
                            UIElementsSwitch(phaseOneFirstStep, true);
                            UIElementsSwitch(phaseOneSecondStep, true);
                            UIElementsSwitch(phaseOneThirdStep, false);
                            break;
                        case 3:
                            UIElementsSwitch(phaseOneFirstStep, true);
                            UIElementsSwitch(phaseOneSecondStep, true);
                            UIElementsSwitch(phaseOneThirdStep, true);

                            // The claim stays available until CollectReward(1) sets
                            // rewardCollected on stage 0.
                            if (!currentEvent.eventStages[i].rewardCollected)
                            {
                                phaseOneClaim.SetActive(true);
                                phaseOneChestClosed.SetActive(true);
                                phaseOneChest.SetActive(false);
                            }
                            else
                            {
                                phaseOneClaim.SetActive(false);
                                phaseOneChestClosed.SetActive(false);
                                phaseOneChest.SetActive(true);
                            }

                            // Within this method, phase two's marker is unlocked by phase one only
                            // when its count is exactly three.
                            phaseTwoLock.SetActive(false);
                            phaseTwoCheckmark.SetActive(true);
                            break;
                    }
                }

                if (i == 1)
                {
                    // Phase two follows the same rule with five steps; only a count of exactly
                    // five shows its chest.
                    switch (currentEvent.eventStages[i].current)
                    {
                        case 0:
                            UIElementsSwitch(phaseTwoFirstStep, false);
                            UIElementsSwitch(phaseTwoSecondStep, false);
                            UIElementsSwitch(phaseTwoThirdStep, false);
                            UIElementsSwitch(phaseTwoFourthStep, false);
                            UIElementsSwitch(phaseTwoFifthStep, false);
                            break;
                        case 1:
                            UIElementsSwitch(phaseTwoFirstStep, true);
                            UIElementsSwitch(phaseTwoSecondStep, false);
                            UIElementsSwitch(phaseTwoThirdStep, false);
                            UIElementsSwitch(phaseTwoFourthStep, false);
                            UIElementsSwitch(phaseTwoFifthStep, false);
                            break;
                        case 2:
                            UIElementsSwitch(phaseTwoFirstStep, true);
                            UIElementsSwitch(phaseTwoSecondStep, true);
                            UIElementsSwitch(phaseTwoThirdStep, false);
                            UIElementsSwitch(phaseTwoFourthStep, false);
                            UIElementsSwitch(phaseTwoFifthStep, false);
                            break;
                        case 3:
                            UIElementsSwitch(phaseTwoFirstStep, true);
                            UIElementsSwitch(phaseTwoSecondStep, true);
                            UIElementsSwitch(phaseTwoThirdStep, true);
                            UIElementsSwitch(phaseTwoFourthStep, false);
                            UIElementsSwitch(phaseTwoFifthStep, false);
                            break;
                        case 4:
                            UIElementsSwitch(phaseTwoFirstStep, true);
                            UIElementsSwitch(phaseTwoSecondStep, true);
                            UIElementsSwitch(phaseTwoThirdStep, true);
                            UIElementsSwitch(phaseTwoFourthStep, true);
                            UIElementsSwitch(phaseTwoFifthStep, false);
                            break;
                        case 5:
                            UIElementsSwitch(phaseTwoFirstStep, true);
                            UIElementsSwitch(phaseTwoSecondStep, true);
                            UIElementsSwitch(phaseTwoThirdStep, true);
                            UIElementsSwitch(phaseTwoFourthStep, true);
                            UIElementsSwitch(phaseTwoFifthStep, true);

                            // The order of calls differs from phase one, but the resulting states
                            // match: claim and closed chest stay on until CollectReward(2).
                            if (!currentEvent.eventStages[i].rewardCollected)
                            {
                                phaseTwoChest.SetActive(false);
                                phaseTwoChestClosed.SetActive(true);
                                phaseTwoClaim.SetActive(true);
                            }
                            else
                            {
                                phaseTwoChest.SetActive(true);
                                phaseTwoChestClosed.SetActive(false);
                                phaseTwoClaim.SetActive(false);
                            }

                            // Completing phase two sets phase two's lock and checkmark as well, so
                            // they are set even when phase one's count is not exactly three. It
                            // then unlocks phase three's marker.
                            phaseTwoLock.SetActive(false);
                            phaseTwoCheckmark.SetActive(true);
                            phaseThreeLock.SetActive(false);
                            phaseThreeCheckmark.SetActive(true);
                            break;
                    }
                }

                if (i == 2)
                {
                    // Phase three has seven steps; reaching seven shows its chest but unlocks
                    // nothing further.
                    switch (currentEvent.eventStages[i].current)
                    {
                        case 0:
                            UIElementsSwitch(phaseThreeFirstStep, false);
                            UIElementsSwitch(phaseThreeSecondStep, false);
                            UIElementsSwitch(phaseThreeThirdStep, false);
                            UIElementsSwitch(phaseThreeFourthStep, false);
                            UIElementsSwitch(phaseThreeFifthStep, false);
                            UIElementsSwitch(phaseThreeSixthStep, false);
                            UIElementsSwitch(phaseThreeSeventhStep, false);
                            break;
                        case 1:
                            UIElementsSwitch(phaseThreeFirstStep, true);
                            UIElementsSwitch(phaseThreeSecondStep, false);
                            UIElementsSwitch(phaseThreeThirdStep, false);
                            UIElementsSwitch(phaseThreeFourthStep, false);
                            UIElementsSwitch(phaseThreeFifthStep, false);
                            UIElementsSwitch(phaseThreeSixthStep, false);
                            UIElementsSwitch(phaseThreeSeventhStep, false);
                            break;
                        case 2:
                            UIElementsSwitch(phaseThreeFirstStep, true);
                            UIElementsSwitch(phaseThreeSecondStep, true);
                            UIElementsSwitch(phaseThreeThirdStep, false);
                            UIElementsSwitch(phaseThreeFourthStep, false);
                            UIElementsSwitch(phaseThreeFifthStep, false);
                            UIElementsSwitch(phaseThreeSixthStep, false);
                            UIElementsSwitch(phaseThreeSeventhStep, false);
                            break;
                        case 3:
                            UIElementsSwitch(phaseThreeFirstStep, true);
                            UIElementsSwitch(phaseThreeSecondStep, true);
                            UIElementsSwitch(phaseThreeThirdStep, true);
                            UIElementsSwitch(phaseThreeFourthStep, false);
                            UIElementsSwitch(phaseThreeFifthStep, false);
                            UIElementsSwitch(phaseThreeSixthStep, false);
                            UIElementsSwitch(phaseThreeSeventhStep, false);
                            break;
                        case 4:
                            UIElementsSwitch(phaseThreeFirstStep, true);
                            UIElementsSwitch(phaseThreeSecondStep, true);
                            UIElementsSwitch(phaseThreeThirdStep, true);
                            UIElementsSwitch(phaseThreeFourthStep, true);
                            UIElementsSwitch(phaseThreeFifthStep, false);
                            UIElementsSwitch(phaseThreeSixthStep, false);
                            UIElementsSwitch(phaseThreeSeventhStep, false);
                            break;
                        case 5:
                            UIElementsSwitch(phaseThreeFirstStep, true);
                            UIElementsSwitch(phaseThreeSecondStep, true);
                            UIElementsSwitch(phaseThreeThirdStep, true);
                            UIElementsSwitch(phaseThreeFourthStep, true);
                            UIElementsSwitch(phaseThreeFifthStep, true);
                            UIElementsSwitch(phaseThreeSixthStep, false);
                            UIElementsSwitch(phaseThreeSeventhStep, false);
                            break;
                        case 6:
                            UIElementsSwitch(phaseThreeFirstStep, true);
                            UIElementsSwitch(phaseThreeSecondStep, true);
                            UIElementsSwitch(phaseThreeThirdStep, true);
                            UIElementsSwitch(phaseThreeFourthStep, true);
                            UIElementsSwitch(phaseThreeFifthStep, true);
                            UIElementsSwitch(phaseThreeSixthStep, true);
                            UIElementsSwitch(phaseThreeSeventhStep, false);
                            break;
                        case 7:
                            UIElementsSwitch(phaseThreeFirstStep, true);
                            UIElementsSwitch(phaseThreeSecondStep, true);
                            UIElementsSwitch(phaseThreeThirdStep, true);
                            UIElementsSwitch(phaseThreeFourthStep, true);
                            UIElementsSwitch(phaseThreeFifthStep, true);
                            UIElementsSwitch(phaseThreeSixthStep, true);
                            UIElementsSwitch(phaseThreeSeventhStep, true);

                            // Phase three's claim follows the same rule and is cleared by
                            // CollectReward(3).
                            if (!currentEvent.eventStages[i].rewardCollected)
                            {
                                phaseThreeClaim.SetActive(true);
                                phaseThreeChestClosed.SetActive(true);
                                phaseThreeChest.SetActive(false);
                            }
                            else
                            {
                                phaseThreeClaim.SetActive(false);
                                phaseThreeChestClosed.SetActive(false);
                                phaseThreeChest.SetActive(true);
                            }
                            break;
                    }
                }
            }
        }

        // Subscribed after the stages are drawn and removed again in OnDisable, so the timer text
        // only changes while the screen is enabled.
        BG_EventController.OnRemainingTimeChange += UpdateTimer;
    }

    private void OnDisable()
    {
        BG_EventController.OnRemainingTimeChange -= UpdateTimer;
    }

    public void UpdateTimer(string time, int eventId)
    {
        // Before OnEnable finds an event, or when none exists, every broadcast is ignored.
        // Otherwise only the matching event id updates the text.
        if (currentEvent != null)
        {
            if (currentEvent.eventID == eventId)
                timer.SetText(time);
        }
    }

    /// <summary>
    /// index is the one-based phase number: 1, 2 and 3 map to stages 0, 1 and 2 and pass
    /// collectRewardIndex 1, 5 and 6 to the event controller. Any other index skips those blocks
    /// but still runs the completion check, raises the event, saves and swaps dialogs.
    /// </summary>
    public void CollectReward(int index)
    {
        if (index == 1)
        {
            phaseOneClaim.SetActive(false);
            phaseOneChest.SetActive(true);
            phaseOneChestClosed.SetActive(false);
            // rewardCollected is written on the asset itself, so the next OnEnable draws the open
            // chest for this phase.
            currentEvent.eventStages[0].rewardCollected = true;
            BG_EventController.Instance.isEventReward = true;
            BG_EventController.Instance.collectRewardIndex = 1;

            // currentReward is set only when the stage has a reward assigned; otherwise the event
            // controller keeps whatever reward it held before.
            if (currentEvent.eventStages[0].stageReward)
            {
                BG_EventController.Instance.currentReward = currentEvent.eventStages[0].stageReward;
            }
        }

        if (index == 2)
        {
            phaseTwoClaim.SetActive(false);
            phaseTwoChest.SetActive(true);
            phaseTwoChestClosed.SetActive(false);
            currentEvent.eventStages[1].rewardCollected = true;
            BG_EventController.Instance.isEventReward = true;
            BG_EventController.Instance.collectRewardIndex = 5;

            if (currentEvent.eventStages[1].stageReward)
            {
                BG_EventController.Instance.currentReward = currentEvent.eventStages[1].stageReward;
            }
        }

        if (index == 3)
        {
            phaseThreeClaim.SetActive(false);
            phaseThreeChest.SetActive(true);
            phaseThreeChestClosed.SetActive(false);
            currentEvent.eventStages[2].rewardCollected = true;
            BG_EventController.Instance.isEventReward = true;
            BG_EventController.Instance.collectRewardIndex = 6;

            if (currentEvent.eventStages[2].stageReward)
            {
                BG_EventController.Instance.currentReward = currentEvent.eventStages[2].stageReward;
            }
        }

        // The event finishes only when every stage's reward is collected, including any stages
        // past index 2 that this screen never draws. Example: with three stages, claiming phases
        // one and two leaves stage 2 uncollected and the event active.
        bool allRewardsCollected = true;

        for (int i = 0; i < currentEvent.eventStages.Count; i++)
        {
            if (!currentEvent.eventStages[i].rewardCollected)
            {
                allRewardsCollected = false;
            }
        }

        if (allRewardsCollected)
        {
            // Once isActive is false, ContinueStreak and EndStreak skip this event, so later wins
            // no longer change it.
            currentEvent.isActive = false;
            currentEvent.isCompleted = true;
        }

        // Listeners hear of the claim before the state is saved.
        if (OnEventRewardCollected != null)
            OnEventRewardCollected(currentEvent.eventID);

        // The state is saved before the events dialog closes and the reward animation dialog
        // opens.
        BG_EventController.Instance.SaveChanges();
        UIManager.instance.closeDialog?.Invoke(DialogIDs.EventsDialog);
        UIManager.instance.showDialog?.Invoke(DialogIDs.DailyRewardAnimationDialog);
    }

    void UIElementsSwitch(List<GameObject> elements, bool enable)
    {
        // Sets every object in the list to the requested state; an empty list does nothing.
        for (int i = 0; i < elements.Count; i++)
        {
            if (enable)
            {
                elements[i].SetActive(true);
            }
            else
            {
                elements[i].SetActive(false);
            }
        }
    }
}
