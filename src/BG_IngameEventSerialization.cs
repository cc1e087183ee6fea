/*
 * Serializable save record for an ingame event: remaining duration, its state flags, and one
 * serialized record per stage in stages.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BG_IngameEventSerialization
{
    public long remainingDuration;
    public bool isActive;
    public bool started;
    public bool introDone;
    public bool outroDone;
    public bool isFailed;
    public bool isCompleted;
    public bool canBeExtended;
    public bool isPurchased;

    public List<BG_IngameEventStageSerialization> stages;
}
