using Economy.Rewards;
using UnityEngine;

/// <summary>
/// Base SO for all BG ingame event stage data
/// </summary>
[CreateAssetMenu(fileName = "Event Stage", menuName = "TorbeNex/Event Stage")]
public class BG_IngameEventStage : ScriptableObject
{
    public bool isCompleted;
    public bool rewardCollected;
    /// <summary>
    /// Progress toward target, for example current 3 of target 10.
    /// </summary>
    public int current;
    public int target;
    public RewardableItem stageReward;
}
