/*
 * Singleton that tracks whether a non-zero level is in progress and advances the event whose
 * increment condition is LEVEL_WIN_FIRST_TRY. When LevelDoneDialog raises its streak event,
 * ContinueStreak runs before LevelEnded, because C# invokes handlers in subscription order.
 * ContinueStreak adds one to the first unfinished stage and saves. EndStreak marks the event
 * failed unless its last stage is complete. Quitting while levelStarted is still true calls
 * EndStreak, so leaving mid-level breaks the streak.
 */
using UnityEngine;

public class BG_LevelStreakController : MonoBehaviour
{
    #region Events

    /// <summary>
    /// Listeners get the stage's value before it is incremented, plus its target and its zero-based
    /// stage index.
    /// </summary>
    public delegate void EventProgressIncrement(int eventId, int currentValue, int targetValue, int stage);
    public static event EventProgressIncrement OnProgressIncrement;

    #endregion

    #region Variables

    public static BG_LevelStreakController Instance;

    public bool levelStarted;
    public bool levelStartedThisSession;

    private int currentLevelStarted;

    [HideInInspector]
    public bool eventWinStreak;

    #endregion

    #region Base methods

    void Awake()
    {
        if(Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    private void OnEnable()
    {
        LevelOrder.OnLevelStarted += LevelStarted;
        LevelDoneDialog.OnLevelStreakEvent += ContinueStreak;
        LevelDoneDialog.OnLevelStreakEvent += LevelEnded;
    }

    private void OnDisable()
    {
        LevelOrder.OnLevelStarted -= LevelStarted;
        LevelDoneDialog.OnLevelStreakEvent -= ContinueStreak;
        LevelDoneDialog.OnLevelStreakEvent -= LevelEnded;
    }

    #endregion

    #region Custom methods

    private void LevelStarted(int index)
    {
        // Index 0 is ignored entirely, so it neither marks a level as started nor replaces
        // currentLevelStarted.
        if (index == 0)
            return;

        levelStarted = true;
        levelStartedThisSession = true;
        currentLevelStarted = index;
    }

    public void LevelEnded()
    {
        // currentLevelStarted is never reset, so once any non-zero level has started, this always
        // clears levelStarted.
        if (currentLevelStarted != 0)
            levelStarted = false;
    }

    public void ContinueStreak()
    {
        BG_IngameEvent currentEvent = BG_EventController.Instance.GetEventByIncrementType(EventIncrementCondition.LEVEL_WIN_FIRST_TRY);

        // A failed or inactive event is left untouched, and eventWinStreak keeps its previous
        // value.
        if (currentEvent && currentEvent.isActive && !currentEvent.isFailed)
        {
            eventWinStreak = true;

            // Only the first stage that is not completed is advanced, since both branches break.
            // Example: with targets 3, 5 and 7, stage 0 completed and stage 1 at 2, this raises
            // (id, 2, 5, 1) and stage 1 becomes 3.
            for (int i = 0; i < currentEvent.eventStages.Count; i++)
            {
                if (!currentEvent.eventStages[i].isCompleted)
                {
                    if (OnProgressIncrement != null)
                        OnProgressIncrement(currentEvent.eventID, currentEvent.eventStages[i].current, currentEvent.eventStages[i].target, i);

                    currentEvent.eventStages[i].current += 1;

                    if (currentEvent.eventStages[i].current >= currentEvent.eventStages[i].target)
                    {
                        // Finishing the first stage is what lets the special-offer controller
                        // switch the offer on.
                        if (i == 0)
                            BG_SpecialOfferController.Instance.CheckCondition();

                        currentEvent.eventStages[i].isCompleted = true;
                        break;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        BG_EventController.Instance.SaveChanges();
    }

    public void EndStreak()
    {
        eventWinStreak = false;
        BG_IngameEvent currentEvent = BG_EventController.Instance.GetEventByIncrementType(EventIncrementCondition.LEVEL_WIN_FIRST_TRY);

        if (currentEvent && currentEvent.isActive)
        {
            bool completed = false;

            // Each pass overwrites completed, so only the last stage decides. An empty stage list
            // leaves it false, and the event fails.
            for (int i = 0; i < currentEvent.eventStages.Count; i++)
            {
                if (currentEvent.eventStages[i].isCompleted)
                    completed = true;
                else
                    completed = false;
            }

            if (!completed)
                currentEvent.isFailed = true;
        }

        BG_EventController.Instance.SaveChanges();
    }

    private void OnApplicationQuit()
    {
        if (levelStarted)
            EndStreak();
    }

    #endregion
}
