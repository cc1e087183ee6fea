/*
 * Shared enums for chapters, cleaning sizes, tools and cog types, plus a serializable struct
 * linking an upgrade name to a day and task.
 */
using UnityEngine;

public enum Chapter { Default, War, Horror, Fantasy}
public enum CleaningSize { DUST, CHUNK }

public enum CleaningTools { 
    NONE,
    BRUSH,
    VACUUM,
    PAINT,
    AIRFRESHNER, 
    WEBSTER,
    CLOTH_AND_SPRAY,
    FIX,
    TROWEL,
    BUGSPRAY,
    LEAFBLOWER
}

public enum CogType
{
    BIG_GREY, SMALL_GREY, BIG_BROWN, SMALL_BROWN
}

[System.Serializable]
public struct BgUpgradeAfterTask
{
    public int dayID;
    public int taskID;
    public string upgradeName;
}
