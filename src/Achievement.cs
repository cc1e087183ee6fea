/*
 * Defines an achievement as an asset made from the editor's create menu. Each one pairs a goal
 * type with a single step: display text with optional localized versions, an icon, a goal,
 * progress, a reward, and the active, completed and reward-collected flags.
 */
using UnityEngine;
using Economy.Rewards;

[System.Serializable]
[CreateAssetMenu(fileName = "achievement", menuName = "Fable Forge/Achievement")]
public class Achievement : ScriptableObject
{
    public GoalType goalType;

    public int currentStep;

    public AchievementStep step;
}

[System.Serializable]
public class AchievementStep
{
    public string title;

    public ScriptableText localizedTitle;

    public string description;

    public ScriptableText localizedDescription;

    public Sprite icon;

    public int goalAmount;

    /// <summary>
    /// Progress is private but still serialized, and it changes only through the three methods
    /// below.
    /// </summary>
    [SerializeField]
    private int currentAmount;

    public int startingAmount;

    public RewardableItem reward;

    public bool isActive;
    public bool isCompleted;
    public bool rewardCollected;

    public float percentage;

    public string steamAchievementName;

    public void SetCurrentAmount(int amount)
    {
        currentAmount = amount;
    }

    public void IncrementCurrentAmount(int increment)
    {
        currentAmount += increment;
    }

    public int GetCurrentAmount()
    {
        return currentAmount;
    }
}
