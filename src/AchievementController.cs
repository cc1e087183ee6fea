/*
 * Tracks progress on a list of achievement assets and stores it per profile in PlayerPrefs as
 * JSON. Progress arrives through the increment and set methods. Each one updates the matching
 * steps, clamps them to their goal and mirrors the value to Steam when BgDayController enables
 * that. It then calls IncrementAchievementLate, which completes steps, activates the next step of
 * the same goal type and raises OnAchievementNotification. LoadAchievements must run before
 * anything is written, because SaveAchievements does nothing until isAchievementDataLoaded is set.
 * Saved entries are matched back to the asset list by position.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root object of the saved JSON, holding one entry per achievement in list order.
/// </summary>
[System.Serializable]
public class AchievementsDataJson
{
    public List<AchievementsDataWrapper> achievements;
}

/// <summary>
/// One saved entry: data copies the asset's goal type and step index, and step holds the title,
/// progress and three flags while its other fields stay at their defaults.
/// </summary>
[System.Serializable]
public class AchievementsDataWrapper
{
    public AchievementData data;
    public AchievementStep step;
}

[System.Serializable]
public class AchievementData
{
    public GoalType goalData;
    public int currentStepData;
    public AchievementStep stepData;
}

public class AchievementController : MonoBehaviour
{
    /// <summary>
    /// Set by the first controller to wake; any later copy destroys its whole GameObject.
    /// </summary>
    public static AchievementController Instance;

    public List<Achievement> achievements;

    public bool isAchievementDataLoaded;

    // Event
    public delegate void AchievementNotification(string title, string description, Sprite icon);
    public static event AchievementNotification OnAchievementNotification;

    public delegate void EventRewardToCollect(int id);
    public static event EventRewardToCollect OnEventRewardToCollect;
    /// <summary>
    /// Raised when a completed step still has an uncollected reward, and cleared whenever the
    /// component is enabled or disabled.
    /// </summary>
    [HideInInspector] public bool achievementRewardToCollect;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void OnEnable()
    {
        if (achievementRewardToCollect)
        {
            achievementRewardToCollect = false;
        }
    }

    private void OnDisable()
    {
        if (achievementRewardToCollect)
        {
            achievementRewardToCollect = false;
        }
    }

    /// <summary>
    /// Adds amount only to active steps of the given type, so later steps of a chain that are not
    /// yet active do not advance. Example: goal 10, current 8 and amount 5 give 13, which is
    /// clamped to 10, and IncrementAchievementLate then marks the step completed.
    /// </summary>
    public void IncrementAchievement(GoalType goalType, int amount)
    {
        for (int a = 0; a < achievements.Count; a++)
        {
            if (achievements[a].goalType == goalType && achievements[a].step.isActive)
            {
                achievements[a].step.IncrementCurrentAmount(amount);

                // Steam is passed the step's total after the addition and before the clamp below.
                if (BgDayController.instance.useSteamAchievements)
                {
                    SteamAchievementsController.Instance.IncrementSteamAchievement(achievements[a].step.steamAchievementName, achievements[a].step.GetCurrentAmount());
                }

                // Keeps progress at or below goalAmount; reaching it is what
                // IncrementAchievementLate checks for.
                if (achievements[a].step.GetCurrentAmount() > achievements[a].step.goalAmount)
                {
                    achievements[a].step.SetCurrentAmount(achievements[a].step.goalAmount);
                }
            }
        }

        IncrementAchievementLate();
        SaveAchievements();
    }

    /// <summary>
    /// Works like IncrementAchievement but ignores isActive, so every step of the type advances at
    /// once, including ones not yet reached in the chain.
    /// </summary>
    public void IncrementAchievementAllSteps(GoalType goalType, int amount)
    {
        for (int a = 0; a < achievements.Count; a++)
        {
            if (achievements[a].goalType == goalType)
            {
                achievements[a].step.IncrementCurrentAmount(amount);

                if (BgDayController.instance.useSteamAchievements)
                {
                    SteamAchievementsController.Instance.IncrementSteamAchievement(achievements[a].step.steamAchievementName, achievements[a].step.GetCurrentAmount());
                }

                if (achievements[a].step.GetCurrentAmount() > achievements[a].step.goalAmount)
                {
                    achievements[a].step.SetCurrentAmount(achievements[a].step.goalAmount);
                }
            }
        }

        IncrementAchievementLate();
        SaveAchievements();
    }

    /// <summary>
    /// Overwrites progress for every step of the type, active or not, so a lower value moves
    /// progress backwards; completed flags are not cleared.
    /// </summary>
    public void SetAchievement(GoalType goalType, int value)
    {
        for (int a = 0; a < achievements.Count; a++)
        {
            if (achievements[a].goalType == goalType)
            {
                achievements[a].step.SetCurrentAmount(value);

                if (BgDayController.instance.useSteamAchievements)
                {
                    SteamAchievementsController.Instance.IncrementSteamAchievement(achievements[a].step.steamAchievementName, achievements[a].step.GetCurrentAmount());
                }

                if (achievements[a].step.GetCurrentAmount() > achievements[a].step.goalAmount)
                {
                    achievements[a].step.SetCurrentAmount(achievements[a].step.goalAmount);
                }
            }
        }

        IncrementAchievementLate();
        SaveAchievements();
    }

    /// <summary>
    /// Only raises progress. With current 9, a value of 7 leaves it at 9 and skips the Steam call,
    /// while a value of 12 sets 12 before the clamp. The listener wires the streak events here.
    /// </summary>
    public void SetAchievementToHighestValue(GoalType goalType, int value)
    {
        for (int a = 0; a < achievements.Count; a++)
        {
            if (achievements[a].goalType == goalType)
            {
                if (value > achievements[a].step.GetCurrentAmount())
                {
                    achievements[a].step.SetCurrentAmount(value);
                    if (BgDayController.instance.useSteamAchievements)
                    {
                        SteamAchievementsController.Instance.IncrementSteamAchievement(achievements[a].step.steamAchievementName, achievements[a].step.GetCurrentAmount());
                    }
                }

                if (achievements[a].step.GetCurrentAmount() > achievements[a].step.goalAmount)
                {
                    achievements[a].step.SetCurrentAmount(achievements[a].step.goalAmount);
                }
            }
        }

        IncrementAchievementLate();
        SaveAchievements();
    }

    /// <summary>
    /// Completion pass run after every progress change. A step completes when its progress is at or
    /// above its goal and it is not yet completed, so each step notifies once. Completing a step
    /// flags the pending reward and activates the next step of the same type. It then raises the
    /// notification with localized text when present, falling back to the plain strings.
    /// </summary>
    public void IncrementAchievementLate()
    {
        for (int a = 0; a < achievements.Count; a++)
        {
            if (achievements[a].step.GetCurrentAmount() >= achievements[a].step.goalAmount && achievements[a].step.isCompleted == false)
            {
                achievements[a].step.isCompleted = true;

                if (!achievements[a].step.rewardCollected)
                {
                    achievementRewardToCollect = true;
                }

                // Runs after isCompleted is set, so the step just finished is left out of the
                // search for the next one.
                FindNextAchievementOfType(achievements[a].goalType);

                string titleText = "";
                if (achievements[a].step.localizedTitle != null)
                {
                    titleText = achievements[a].step.localizedTitle.textData;
                }
                else
                {
                    titleText = achievements[a].step.title;
                }

                string descriptionText = "";
                if (achievements[a].step.localizedDescription != null)
                {
                    descriptionText = achievements[a].step.localizedDescription.textData;
                }
                else
                {
                    descriptionText = achievements[a].step.description;
                }

                OnAchievementNotification?.Invoke(titleText, descriptionText, achievements[a].step.icon);
            }
        }

        SaveAchievements();
    }

    /// <summary>
    /// Only ever sets the flag and never clears it, so a caller that needs a false result must
    /// clear achievementRewardToCollect first.
    /// </summary>
    public void CheckIfRewardsToCollect()
    {
        for (int a = 0; a < achievements.Count; a++)
        {
            if (achievements[a].step.isCompleted && !achievements[a].step.rewardCollected)
            {
                achievementRewardToCollect = true;
            }
        }
    }

    /// <summary>
    /// Activates the uncompleted step of the given type with the smallest goalAmount. Example:
    /// goals of 10 (completed), 25 and 50 activate the 25 step. Ties keep the earliest in the list
    /// because the comparison is strict. 99999 marks that nothing was found, so no step changes
    /// then, and steps with a goal of 99999 or more are never chosen.
    /// </summary>
    public void FindNextAchievementOfType(GoalType targetType)
    {
        int smallestNr = 99999;
        int index = 0;

        for (int a = 0; a < achievements.Count; a++)
        {
            if (achievements[a].goalType == targetType && achievements[a].step.isCompleted == false)
            {
                if (smallestNr > achievements[a].step.goalAmount)
                {
                    smallestNr = achievements[a].step.goalAmount;
                    index = a;
                }
            }
        }

        if (smallestNr != 99999)
        {
            achievements[index].step.isActive = true;
        }

    }

    /// <summary>
    /// Restores every step to startingAmount with all flags cleared, then activates the first step
    /// of each goal type. The loop casts the indices 0 to count minus 1 to GoalType, which reaches
    /// every type when the enum values run consecutively from zero.
    /// </summary>
    public void ResetAchievements()
    {
        Debug.Log("<color=orange>Reset Achievements!</color>");

        for (int a = 0; a < achievements.Count; a++)
        {
            achievements[a].step.SetCurrentAmount(achievements[a].step.startingAmount);
            achievements[a].step.isCompleted = false;
            achievements[a].step.rewardCollected = false;
            achievements[a].step.isActive = false;
        }

        int enumLength = System.Enum.GetNames(typeof(GoalType)).Length;

        for (int a = 0; a < enumLength; a++)
        {
            GoalType type = (GoalType)a;
            FindNextAchievementOfType(type);
        }
    }

    private string GetJson()
    {
        string json;
        json = JsonUtility.ToJson(achievements);

        return json;
    }

    /// <summary>
    /// Restores progress and the three flags by list position, not by goal type, so reordering the
    /// asset list maps saved values onto different achievements. Entries past the shorter list are
    /// ignored, and the saved goal type, step index and title are not applied. Setting
    /// isAchievementDataLoaded enables SaveAchievements.
    /// </summary>
    private void LoadFromJson(string json)
    {
        Debug.Log("Load achievements from json");

        AchievementsDataJson loadedData = JsonUtility.FromJson<AchievementsDataJson>(json);

        for (int a = 0; a < achievements.Count && a < loadedData.achievements.Count; a++)
        {
            achievements[a].step.SetCurrentAmount(loadedData.achievements[a].step.GetCurrentAmount());
            achievements[a].step.isActive = loadedData.achievements[a].step.isActive;
            achievements[a].step.isCompleted = loadedData.achievements[a].step.isCompleted;
            achievements[a].step.rewardCollected = loadedData.achievements[a].step.rewardCollected;
        }

        isAchievementDataLoaded = true;
    }

    /// <summary>
    /// The key joins the current profile name with a fixed suffix, so each profile keeps its own
    /// progress. Without a key, the current asset values are written in the same format
    /// SaveAchievements uses.
    /// </summary>
    public void LoadAchievements()
    {
        if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "LocalAchievements"))
        {
            Debug.Log("Has key Local achievements");
            LoadFromJson(PlayerPrefs.GetString(BG_ProfileData.Instance.profileName + "LocalAchievements"));
        }
        else
        {
            Debug.Log("Doesnt have Local achievements, setting achievements values to default");
            AchievementsDataJson data = new AchievementsDataJson();
            data.achievements = new List<AchievementsDataWrapper>();

            for (int a = 0; a < achievements.Count; a++)
            {
                AchievementsDataWrapper wrapper = new AchievementsDataWrapper();
                wrapper.data = new AchievementData();
                wrapper.step = new AchievementStep();

                wrapper.data.goalData = achievements[a].goalType;
                wrapper.data.currentStepData = achievements[a].currentStep;

                wrapper.step.title = achievements[a].step.title;
                wrapper.step.SetCurrentAmount(achievements[a].step.GetCurrentAmount());
                wrapper.step.isActive = achievements[a].step.isActive;
                wrapper.step.isCompleted = achievements[a].step.isCompleted;
                wrapper.step.rewardCollected = achievements[a].step.rewardCollected;

                data.achievements.Add(wrapper);
            }

            string json;
            json = JsonUtility.ToJson(data);
            isAchievementDataLoaded = true;

            PlayerPrefs.SetString(BG_ProfileData.Instance.profileName + "LocalAchievements", json);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Returns early until a load has run, so progress made beforehand does not overwrite a
    /// profile's stored data. The snapshot holds what LoadFromJson reads back plus the goal type,
    /// step index and title, and PlayerPrefs.Save writes it to disk at once.
    /// </summary>
    public void SaveAchievements()
    {
        if (!isAchievementDataLoaded)
        {
            return;
        }

        AchievementsDataJson data = new AchievementsDataJson();
        data.achievements = new List<AchievementsDataWrapper>();

        for (int a = 0; a < achievements.Count; a++)
        {
            AchievementsDataWrapper wrapper = new AchievementsDataWrapper();
            wrapper.data = new AchievementData();
            wrapper.step = new AchievementStep();

            wrapper.data.goalData = achievements[a].goalType;
            wrapper.data.currentStepData = achievements[a].currentStep;

            wrapper.step.title = achievements[a].step.title;
            wrapper.step.SetCurrentAmount(achievements[a].step.GetCurrentAmount());
            wrapper.step.isActive = achievements[a].step.isActive;
            wrapper.step.isCompleted = achievements[a].step.isCompleted;
            wrapper.step.rewardCollected = achievements[a].step.rewardCollected;

            data.achievements.Add(wrapper);
        }

        string json;
        json = JsonUtility.ToJson(data);
        PlayerPrefs.SetString(BG_ProfileData.Instance.profileName + "LocalAchievements", json);
        PlayerPrefs.Save();
    }
}
