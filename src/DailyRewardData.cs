/*
 * Serializable container for the flag saying whether daily rewards are unlocked.
 */
using UnityEngine;
[System.Serializable]
public class DailyRewardData
{
    public bool dailyRewardUnlocked;
}
