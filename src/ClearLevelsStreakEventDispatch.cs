/*
 * Relays streak signals: StreakEnd and StreakContinue raise static events that ClearLevelsStreak
 * handles, and quitting can end the streak.
 */
using UnityEngine;

public class ClearLevelsStreakEventDispatch : MonoBehaviour
{
    public delegate void ClearLevelsStreakEnd();
    public delegate void ClearLevelsStreanContinue();

    public static event ClearLevelsStreakEnd OnClearLevelsStreakEnd;
    public static event ClearLevelsStreanContinue OnClearLevelsStreakContinue;

    public void StreakEnd()
    {
        OnClearLevelsStreakEnd?.Invoke();
    }

    public void StreakContinue()
    {
        OnClearLevelsStreakContinue?.Invoke();
    }

    private void OnApplicationQuit()
    {
        // Parsed as (!singleLevel) == mainHubLevel, so this fires when exactly one flag is true.
        // With singleLevel true and mainHubLevel false, the test is false == false, and the streak
        // ends.
        if(!(bool)LevelManager.instance.singleLevel == (bool)BgLevelChoseMainHub.instance.mainHubLevel)
        {
            StreakEnd();
        }
    }
}
