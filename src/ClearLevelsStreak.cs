/*
 * Keeps a per-profile count of levels cleared in a row, stored in PlayerPrefs under the profile
 * name plus "WinStreak". The dispatcher's end event resets the count to 0. Its continue event
 * increments the count, saves it, and raises OnSetAchievementHighest with LEVELS_IN_A_ROW.
 */
using UnityEngine;

public class ClearLevelsStreak : MonoBehaviour
{
    public static event SetAchievementHighest OnSetAchievementHighest;
    public static ClearLevelsStreak Instance;
    public int streak;

    private void OnEnable()
    {
        ClearLevelsStreakEventDispatch.OnClearLevelsStreakEnd += StreakEnd;
        ClearLevelsStreakEventDispatch.OnClearLevelsStreakContinue += StreakContinue;
    }

    private void OnDisable()
    {
        ClearLevelsStreakEventDispatch.OnClearLevelsStreakEnd -= StreakEnd;
        ClearLevelsStreakEventDispatch.OnClearLevelsStreakContinue -= StreakContinue;
    }


    private void Awake()
    {
        // Only the first instance keeps Instance and loads the saved streak; any later one
        // destroys its own GameObject.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        CheckForStreak();
    }


    void CheckForStreak()
    {

        if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "WinStreak"))
        {
            streak = PlayerPrefs.GetInt(BG_ProfileData.Instance.profileName + "WinStreak");
        }
        else
        {
            // A missing key is created with 0 so later reads find a stored value.
            streak = 0;
            PlayerPrefs.SetInt(BG_ProfileData.Instance.profileName + "WinStreak", 0);
        }
    }

    void StreakEnd()
    {
        streak = 0;
        PlayerPrefs.SetInt(BG_ProfileData.Instance.profileName + "WinStreak", streak);
    }

    void StreakContinue()
    {
        streak++;
        PlayerPrefs.SetInt(BG_ProfileData.Instance.profileName + "WinStreak", streak);
        // Listeners receive the running count: the third straight clear sends 3.
        OnSetAchievementHighest?.Invoke(GoalType.LEVELS_IN_A_ROW, streak );
    }

    public delegate void SetAchievementHighest(GoalType goalType, int value);

}
