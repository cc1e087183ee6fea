/*
 * Mirrors local achievement progress into Steam stats and only ever raises a stat. Once Steam and
 * AchievementController's data are both ready, a one-time pass pushes each named step's current
 * amount wherever Steam holds less. IncrementSteamAchievement does the same for a single stat, but
 * only if Steam use was enabled and initialized at Start. The startup pass checks
 * SteamManager.Initialized alone, not useSteamAchievements.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SteamAchievementsController : MonoBehaviour
{
    public static SteamAchievementsController Instance;

    bool isInitialized = false;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

    }

    // Start is called before the first frame update
    void Start()
    {

        // isInitialized is set only here; if Steam initializes after Start,
        // IncrementSteamAchievement stays a no-op for the session.
        if (BgDayController.instance.useSteamAchievements && SteamManager.Initialized)
        {
            Debug.Log("Steam Manager is initialized");
            isInitialized = true;
        }

        StartCoroutine(CompareLocalAndSteamAchievements());
    }

    IEnumerator CompareLocalAndSteamAchievements()
    {
        yield return new WaitUntil(() => SteamManager.Initialized);

        yield return new WaitUntil(() => AchievementController.Instance.isAchievementDataLoaded);

        for (int i = 0; i < AchievementController.Instance.achievements.Count; i++)
        {
            // A step with an empty Steam name has no Steam stat and is skipped.
            if (!AchievementController.Instance.achievements[i].step.steamAchievementName.Equals(""))
            {
                int steamResult = 0;
                Steamworks.SteamUserStats.GetStat(AchievementController.Instance.achievements[i].step.steamAchievementName, out steamResult);
                // If Steam holds 3 and the local amount is 5, the stat becomes 5 and is stored; at
                // 5 or more nothing is written, so Steam progress never decreases.
                if (steamResult < AchievementController.Instance.achievements[i].step.GetCurrentAmount())
                {
                    Steamworks.SteamUserStats.SetStat(AchievementController.Instance.achievements[i].step.steamAchievementName, AchievementController.Instance.achievements[i].step.GetCurrentAmount());
                    Steamworks.SteamUserStats.StoreStats();
                }
            }
        }
    }


    public void IncrementSteamAchievement(string achievementName, int localValue)
    {
        if (!isInitialized)
            return;


        int steamResult = 0;
        Steamworks.SteamUserStats.GetStat(achievementName, out steamResult);
        // Same rule as the startup pass: the stat is written and stored only when the local value
        // is higher.
        if (steamResult < localValue)
        {
            Steamworks.SteamUserStats.SetStat(achievementName, localValue);
            Steamworks.SteamUserStats.StoreStats();
        }
    }
}
