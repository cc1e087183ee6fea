/*
 * Loads every SingleLevel asset from the Resources "Levels" folder on Awake and keeps them in a
 * list sorted by levelIndex. It also answers which level is currently in the Active state. Awake
 * sets the static instance and fills the list, so the lookups must only run after it. Both lookups
 * scan the sorted list and stop at the first Active entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class BGLevelsManager : MonoBehaviour
 {
    public static BGLevelsManager instance;
    List<Object> defaultLevelObjects;
    public List<SingleLevel> defaultLevels;
    private void Awake()
    {
        instance = this;
        PopulateLevelsList();
    }
    void PopulateLevelsList()
     {
        defaultLevels = new List<SingleLevel>();
        defaultLevelObjects = new List<Object>();
        defaultLevelObjects.AddRange(Resources.LoadAll("Levels", typeof(SingleLevel)));
         for (int i = 0; i < defaultLevelObjects.Count; i++)
         {
             defaultLevels.Add((SingleLevel)defaultLevelObjects[i]);
         }
        // Sorting makes list positions follow levelIndex rather than load order; e.g. assets with
        // indexes 3, 1, 2 end up in the order 1, 2, 3.
        defaultLevels.Sort((x, y) => x.levelIndex.CompareTo(y.levelIndex));
     }

    public int GetActiveLevelIndex()
    {
        // Returns -1 when no level is Active, including on an empty list; the result is a list
        // position, not the level's levelIndex.
        int index = -1;
        for (int i = 0; i < defaultLevels.Count; i++)
        {
            if(defaultLevels[i].levelState == SingleLevel.LevelState.Active)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    public SingleLevel GetActiveLevel()
    {
        SingleLevel activeLevel = null;
        for (int i = 0; i < defaultLevels.Count; i++)
        {
            if(defaultLevels[i].levelState == SingleLevel.LevelState.Active)
            {
                activeLevel = defaultLevels[i];
                break;
            }
        }
        return activeLevel;
    }
 }
