/*
 * Serializable save record for one event stage's progress and reward state.
 */
using System;

[Serializable]
public class BG_IngameEventStageSerialization
{
    public bool isCompleted;
    public bool rewardCollected;
    public int current;
    public int target;
}
