#if UNITY_EDITOR
using Addressables.Editor;
#endif
using Interfaces.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SingleLevel", menuName = "Tasks/SingleLevel", order = 2)]

/// <summary>
/// SingleLevel is used to define level in our game. Level has taksCollections and prefabs.
/// </summary>
public class SingleLevel : ScriptableObject
{
    #region Level Settings
    [Header("Level Settings")]
    [Tooltip("Vazno da bude unique")]
    public string levelName;
    public int levelIndex;
    public Worlds levelWorld;
    #endregion

    #region Interactables info
    [Header("Interactables")]
    public List<string> interactablesNames;
    public List<string> zoomZoneNames;
    public List<string> reactionIds;
    #endregion

    #region Tasks and TaskCollections
    [Header("Level Flow")]
    public TaskCollection[] taskCollection;

    [Space(20)]
    [TextArea(4, 30)]
    public string levelDescription;

    public enum Worlds
    {
        /// <summary>
        /// Values serialize by position, so inserting a member mid-list shifts the saved world of
        /// every asset after it; new members are appended at the end.
        /// </summary>
        Room00, Room01, Room02, Room03, Room04, Room05, Room06, Room07, Room08, Room09, Room10,
        Room11, Room12, Room13, Room14, Room15, Room16, Room17, Room18, Room19, Room20, Room21, Room22, Room23, Room24, Room25,
        Room26, Room27, Room28, Room29, Room30, Room31, Room32, Room33, Room34, Room35, Room36, Room37, Room38, Room39, Room40, Room41, Room42, Room43, Room44, Room45,
        Minigame01, Minigame02, Minigame03, Minigame04, Minigame05, Minigame06, Minigame07,
        HO01, HO02, HO03, HO04, HO05, HO06, HO07,HO08,HO05_New,Room33_New,
        Room_2_1_CQ2,
        Room_3_1_CQ2,
        Room_4_1_CQ2,
        Room_8_1_CQ2,
        Room_13_1_CQ2,
        Room_14_1_CQ2,
        Room_16_1_CQ2,
        Room_15_1_CQ2,
        Room_19_1_CQ2,
        Room_20_1_CQ2,
        Room_21_1_CQ2,
        Room_26_1_CQ2,
        Room_27_1_CQ2,
        Room_30_1_CQ2,
        Room_1_2_CQ2,
        Room_5_2_CQ2,
        Room_7_2_CQ2,
        Room_9_2_CQ2,
        Room_11_2_CQ2,
        Room_12_2_CQ2,
        Room_22_2_CQ2,
        Room_23_2_CQ2,
        Room_24_2_CQ2,
        Room_33_2_CQ2,
        Room_3_NEW,
        Room_12_NEW,
    };

    /// <summary>
    /// Helper function used for debuging.
    /// </summary>
    public void SetAllNotCompleted()
    {
        foreach (var t in taskCollection)
        {
            if (t == null)
                continue;
            t.isFinished = false;

            foreach (var singleTask in t.tasks)
            {
                singleTask.isCompleted = false;
                foreach(var task in singleTask.conditions)
                {
                    task.completed = false;
                }
            }
        }
    }
    #endregion

    #region Save/Load Tasks

    #region Other
    /// <summary>
    /// Used for aked PlayerPrefs Saving. Calls TaskCollectionSave/Load
    /// </summary>
    public void SaveData()
    {
        // Each collection saves under levelName plus its index, e.g. "Room_05" with index 2 gives
        // "Room_052"; reordering the array moves progress to another collection.
        for (int i = 0; i < taskCollection.Length; i++)
            taskCollection[i].SaveData(levelName + i.ToString());
    }

    /// <summary>
    /// Used for aked PlayerPrefs Loading. Calls TaskCollectionSave/Load
    /// </summary>
    public void LoadData()
    {
        // Uses the same key scheme as SaveData, so collection order must match the order used when
        // saving.
        for (int i = 0; i < taskCollection.Length; i++)
            taskCollection[i].LoadData(levelName + i.ToString());
    }
    #endregion

    #region Prefabs Saving etc.
    public void SavePrefabs()
    {
    }

    public void UnpackPrefabs()
    {
        // Folder lookup uses the world enum name and level name, so renaming either points these
        // editor helpers at a different folder.
#if UNITY_EDITOR
        CustomAddressablesController.UnpackPrefabs(levelWorld.ToString(), levelName);
#endif
    }

    public void DeletePrefabs()
    {
#if UNITY_EDITOR
        CustomAddressablesController.DeletePrefabsFromScene(levelWorld.ToString(), levelName);
#endif
    }

    public void LoadPrefabs()
    {
#if UNITY_EDITOR
        CustomAddressablesController.LoadPrefabsToScene(levelWorld.ToString(), levelName);
#endif
    }

    /// <summary>
    /// https://docs.unity3d.com/ScriptReference/EditorUtility.FocusProjectWindow.html
    /// Just for easier access developers.
    /// </summary>
    public void FocusOnFolder()
    {
#if UNITY_EDITOR
        CustomAddressablesController.FocusOnFolder(levelWorld.ToString(), levelName);
#endif
    }

    public void DeletePrefabsFromAssets()
    {
#if UNITY_EDITOR
        CustomAddressablesController.DeletePrefabsFromAssets(levelWorld.ToString(), levelName);
#endif
    }
    #endregion

    #region Level state i.e. active, skipped etc.
    public enum LevelState
    {
        Locked, Active, Skipped, Completed
    }

    public LevelState levelState;

    public void LevelCompleted()
    {
        levelState = LevelState.Completed;
        SaveLevelState();
    }

    public void LevelSkipped()
    {
        // Only an active level can be skipped; a locked or completed level keeps its state and
        // nothing is written.
        if (levelState == LevelState.Active)
        {
            levelState = LevelState.Skipped;
            SaveLevelState();
        }
    }

    public void SetLevelActive()
    {
        levelState = LevelState.Active;
        SaveLevelState();
    }

    /// <summary>
    /// helper function to save level states
    /// </summary>
    private void SaveLevelState()
    {
        // Key is profile + "LevelState" + world + level name, so each profile keeps separate
        // progress and levelName must be unique within a world.
        PlayerPrefs.SetString(BG_ProfileData.Instance.profileName + "LevelState" + levelWorld.ToString() + levelName, levelState.ToString());
    }

    /// <summary>
    /// helper function to load level state
    /// </summary>
    public void LoadLevelState()
    {
        if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "LevelState" + levelWorld.ToString() + levelName))
        {
            string savedState = PlayerPrefs.GetString(BG_ProfileData.Instance.profileName + "LevelState" + levelWorld.ToString() + levelName);
            // Enum.Parse throws if the stored text is no longer a LevelState name, so renaming a
            // member breaks loading of existing saves.
            levelState = (LevelState)Enum.Parse(typeof(LevelState), savedState);

            // Room_00_00 is forced to Completed whatever was saved.
            if (levelName.Equals("Room_00_00"))
            {
                levelState = LevelState.Completed;
            }
        }
        else if (levelName.Equals("Room_00_00"))
        {
            Debug.Log("Room_00 has no key");
            levelState = LevelState.Completed;
            PlayerPrefs.SetString(BG_ProfileData.Instance.profileName + "LevelState" + levelWorld.ToString() + levelName, levelState.ToString());
        }
    }
    #endregion
    #endregion
}
