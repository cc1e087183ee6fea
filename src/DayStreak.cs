/*
 * Tracks consecutive days played for each profile. On Awake it compares the calendar date of the
 * timestamp saved at the last quit with today's date. It then raises the day streak and reports
 * DAYS_IN_A_ROW, or resets the streak and the "DayStreakReward" counter to 1. It also loads and
 * saves whether daily rewards are unlocked. The "DayStreakReward" and "dailysUnlocked" keys are
 * not prefixed with the profile name.
 */
using System;
using UnityEngine;

public class DayStreak : MonoBehaviour
{
    public static event SetAchievementHighest OnSetAchievementHighest;
    public static DayStreak Instance;
    public DailyRewardData dailyRewardData;
    public bool dailyRewardsUnlocked = false;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DayStreakCheck();

    }

    public void LoadDailyRewardStatus()
    {
        if (PlayerPrefs.HasKey("dailysUnlocked"))
        {
            dailyRewardsUnlocked = PlayerPrefsX.GetBool("dailysUnlocked");
        }
        else
        {
            dailyRewardsUnlocked = false;
            PlayerPrefsX.SetBool("dailysUnlocked", dailyRewardsUnlocked);
        }
    }

    public void ClearDailyRewardData()
    {
    }

    public void DayStreakCheck()
    {
        // With no saved timestamp for this profile, nothing is read or created here; the first
        // quit writes the timestamp.
        if(PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "LastPlayedDateTime"))
        {
            bool recurrent = false;
            bool hasPlayedLevelInSession = false;

            // The stored string is the DateTime.ToBinary value written in OnApplicationQuit, which
            // FromBinary turns back into a DateTime.
            DateTime lastPlayedTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(BG_ProfileData.Instance.profileName + "LastPlayedDateTime")));
            DateTime currentTime = DateTime.Now;

            // Only dates count: a quit at 23:50 and a launch at 00:10 the next day is recurrent.
            // The two flags can never both be true.
            recurrent = lastPlayedTime.Date.AddDays(1) == currentTime.Date;
            hasPlayedLevelInSession = lastPlayedTime.Date == currentTime.Date;

            LoadDailyRewardStatus();

            if (PlayerPrefs.HasKey("DayStreakReward"))
            {
                // Once daily rewards are unlocked, a counter at 6 or more wraps back to 1.
                if (dailyRewardsUnlocked && PlayerPrefs.GetInt("DayStreakReward") >= 6)
                {
                    PlayerPrefs.SetInt("DayStreakReward", 1);
                }
            }

            //if day streak achievement has an assosciated value and the date is consecutive and the daystreak reward claim exists = increase streak, else reset streak and reset claim

             //if value exists and recurrent
            if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "DayStreak") && recurrent && PlayerPrefs.HasKey("DayStreakReward")) 
            {
                if (!hasPlayedLevelInSession)
                {
                    // A stored streak of 4 with the last play yesterday becomes 5; it is saved,
                    // and listeners receive 5.
                    int streak = PlayerPrefs.GetInt(BG_ProfileData.Instance.profileName + "DayStreak");
                    streak++;
                    PlayerPrefs.SetInt(BG_ProfileData.Instance.profileName + "DayStreak", streak);
                    OnSetAchievementHighest?.Invoke(GoalType.DAYS_IN_A_ROW, streak);
                }
            }
            else if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "DayStreak") && !recurrent && PlayerPrefs.HasKey("DayStreakReward"))
            { 

                // A gap of more than a day resets both counters to 1, as does a timestamp dated
                // after today. A repeat launch on the same date changes nothing.
                if (hasPlayedLevelInSession)
                {
                    Debug.Log("but played today");
                }
                else
                {
                    Debug.Log("and didnt play today");
                    PlayerPrefs.SetInt(BG_ProfileData.Instance.profileName + "DayStreak", 1);
                    PlayerPrefs.SetInt("DayStreakReward", 1);
                }
            }
            else if (!PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "DayStreak"))
            {
                PlayerPrefs.SetInt(BG_ProfileData.Instance.profileName + "DayStreak", 1);
                PlayerPrefs.SetInt("DayStreakReward", 1);
            }
        }
    }

    public void UnlockDailyRewards()
    {
        Debug.Log("Unlocking daily rewards");
        PlayerPrefs.SetInt("DayStreakReward", 1);
        DailyRewardController.instance.dailyRewardCollected = false;
        dailyRewardsUnlocked = true;
        PlayerPrefsX.SetBool("dailysUnlocked", dailyRewardsUnlocked);
    }

    private void OnApplicationQuit()
    {
        // Written only at quit, so the next launch compares against the end time of the previous
        // session.
        PlayerPrefs.SetString(BG_ProfileData.Instance.profileName + "LastPlayedDateTime", DateTime.Now.ToBinary().ToString());
    }

    public delegate void SetAchievementHighest(GoalType goalType, int value);

}
