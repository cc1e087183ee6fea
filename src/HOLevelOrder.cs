/*
 * Holds the per-level settings list and a static instance. CopyLevelsFromList rebuilds the list
 * from LevelOrder's demo or default levels and keeps the set HO types by position. The lookups
 * find the entry whose level matches LevelManager's current singleLevel. IsMgLevel tests that
 * level's name against a fixed set of markers.
 */
using System.Collections.Generic;
using UnityEngine;

public class HOLevelOrder : MonoBehaviour
{
    public static HOLevelOrder instance;

    public List<HOLevels> hoLevels;
    private List<HO_Type> typeList;

    private void Awake()
    {
        // The last Awake to run sets instance; there is no duplicate check.
        instance = this;
    }

    public void CopyLevelsFromList()
    {
        //we save the types
        typeList = new List<HO_Type>();
        // Types are saved by index, not by level, so new position i receives the type from old
        // position i.
        foreach (HOLevels ho in hoLevels)
        {
            typeList.Add(ho.hoType);
        }

        // Rebuilt entries keep numberOfRandomItems at 0; only level and, below, hoType are set.
        hoLevels = new List<HOLevels>();
        //then add all the levels from the order

        if (BgDayController.instance.isDemo)
        {
            // isDemo decides which LevelOrder array supplies the levels.
            for (int i = 0; i < LevelOrder.instance.demoLevels.Length; i++)
            {
                HOLevels newHoLevel = new HOLevels();
                newHoLevel.level = LevelOrder.instance.demoLevels[i];
                hoLevels.Add(newHoLevel);
            }
        }
        else
        {
            for (int i = 0; i < LevelOrder.instance.defaultLevels.Length; i++)
            {
                HOLevels newHoLevel = new HOLevels();
                newHoLevel.level = LevelOrder.instance.defaultLevels[i];
                hoLevels.Add(newHoLevel);
            }
        }

        //and apply the saved types
        if (typeList.Count > 0 && hoLevels.Count >= typeList.Count)
        {
            // Reached only when the new list is at least as long as the saved types; for example,
            // 5 saved types and 4 levels leaves every type at its default.
            for (int i = 0; i < typeList.Count; i++)
            {
                hoLevels[i].hoType = typeList[i];
            }
        }
    }

    public HO_Type GetLevelHoType()
    {
        // NONE is returned when no entry matches the current level.
        HO_Type ho = HO_Type.NONE;

        foreach (HOLevels hlvl in hoLevels)
        {
            // Compares level references; if a level appears twice, the first entry wins.
            if (hlvl.level == LevelManager.instance.singleLevel)
            {
                ho = hlvl.hoType;
                break;
            }
        }

        return ho;
    }

    public int GetLevelRandomItemsAmount()
    {
        // Returns 0 when the current level is not in the list.
        int ho = 0;

        foreach (HOLevels hlvl in hoLevels)
        {
            if (hlvl.level == LevelManager.instance.singleLevel)
            {
                ho = hlvl.numberOfRandomItems;
                break;
            }
        }

        return ho;
    }

    public bool IsMgLevel()
    {
        bool isMgLevel = false;
        // A substring match, so any name containing Mg_01 through Mg_07, such as "Mg_03_b",
        // counts, while Mg_08 does not.
        if (LevelManager.instance.singleLevel.name.Contains("Mg_01"))
        {
            isMgLevel = true;
        }
        if (LevelManager.instance.singleLevel.name.Contains("Mg_02"))
        {
            isMgLevel = true;
        }
        if (LevelManager.instance.singleLevel.name.Contains("Mg_03"))
        {
            isMgLevel = true;
        }
        if (LevelManager.instance.singleLevel.name.Contains("Mg_04"))
        {
            isMgLevel = true;
        }
        if (LevelManager.instance.singleLevel.name.Contains("Mg_05"))
        {
            isMgLevel = true;
        }
        if (LevelManager.instance.singleLevel.name.Contains("Mg_06"))
        {
            isMgLevel = true;
        }
        if (LevelManager.instance.singleLevel.name.Contains("Mg_07"))
        {
            isMgLevel = true;
        }

        return isMgLevel;
    }
}

/// <summary>
/// Serializable so the list can be edited in the inspector.
/// </summary>
[System.Serializable]
public class HOLevels
{
    public SingleLevel level;
    public HO_Type hoType;
    public int numberOfRandomItems;
}
