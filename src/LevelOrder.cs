/*
 * Builds one play order, finalLevels, from the demo or default level list (picked by
 * BgDayController.instance.isDemo) using each level's saved state. It spawns levels from that
 * order through levelManager and moves the frontier forward when a level is finished or skipped.
 * Two positions in finalLevels drive this: activeLevelIndex, the frontier, and startedLevelIndex,
 * the level being played; isActiveLevelPlaying records whether they match. GenerateLevels must run
 * before any spawn, since it creates finalLevels, so Start calls it and only then subscribes
 * LevelFinishedReaction to ReactionController's hint event. The object is the static instance and
 * survives scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;

using UnityEngine;
using Malee;
using System.Linq;

/// <summary>
/// Non-generic subclass of ReorderableArray&lt;SingleLevel&gt;, marked Serializable, so the level
/// lists below have a concrete serializable field type.
/// </summary>
[Serializable]
public class LevelsReordable : ReorderableArray<SingleLevel> { }
public class LevelOrder : MonoBehaviour
{
    public LevelManager levelManager;

    public static int lastPlayed;

    /// <summary>
    /// Set by LevelFinishedReaction, together with a saved per-profile flag, when a level finishes
    /// while activeLevelIndex is 16 in the demo or 88; nothing in this class resets it.
    /// </summary>
    public static bool allLevelsFinished = false;

    [Space(20)]
    public LevelsReordable defaultLevels;

    public LevelsReordable demoLevels;

    /// <summary>
    /// Play order rebuilt by GenerateLevels: completed and skipped levels, then the active one,
    /// then locked ones. activeLevelIndex, startedLevelIndex, SpawnLevelByIndex and
    /// LevelDoneDialog.levelIndex all use positions in this list, not in the source arrays. It
    /// holds the same SingleLevel objects as the source arrays, so state set through either is
    /// shared.
    /// </summary>
    public List<SingleLevel> finalLevels;

    public static LevelOrder instance;

    private bool foundActive = false;
    private bool foundLocked = false;

    /// <summary>
    /// Position of the frontier level in finalLevels. LevelFinishedReaction steps it by one for
    /// each finish of the frontier; from 101 it moves to 102 without activating anything, which is
    /// the value IsLastLevel tests.
    /// </summary>
    private int activeLevelIndex;
    private int lockedLevelIndex;
    /// <summary>
    /// Position in finalLevels of the level being played. LevelFinishedReaction marks this entry
    /// and RestartLevel respawns it.
    /// </summary>
    private int startedLevelIndex;

    /// <summary>
    /// Lets ActiveLevelStarted log the home-screen play event once per object lifetime.
    /// </summary>
    private bool ftuHomePlay = true;

    /// <summary>
    /// unlockAllLevels sets every loaded level to Completed in memory by assigning the field rather
    /// than calling LevelCompleted; loadFromScene reloads the level already assigned to
    /// levelManager; loadHubFirst spawns finalLevels[0] instead of the active level.
    /// </summary>
    [Header("Test Mode")]
    public bool unlockAllLevels;
    public bool loadFromScene;
    public bool loadHubFirst;

    /// <summary>
    /// True only when the started level is the frontier; a finish then also advances
    /// activeLevelIndex, while a replay only marks the replayed level.
    /// </summary>
    private bool isActiveLevelPlaying;

    public delegate void AdButtonShow(bool show);

    public LevelOrder()
    {
        instance = this;
    }

    private void Awake()
    {
        // Keeps this object across scene loads so finalLevels and the indices survive scene
        // changes.
        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        GenerateLevels();

        // Subscribed after GenerateLevels so finalLevels exists before any finish or skip reaction
        // indexes into it.
        ReactionController.instance.hint.AddListener(LevelFinishedReaction);
    }

    public int GetActiveLevelIndex()
    {
        return activeLevelIndex;
    }

    public void GenerateLevels()
    {
        // With no introShown key for this profile, the saved state (key profileName + "LevelState"
        // + levelWorld + levelName, e.g. "P1LevelStateW1Kitchen") and tutorial steps of every
        // level in the selected set are deleted, so LoadLevelState below reads no old progress.
        if (!PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "introShown"))
        {
            Debug.Log("First time player Level Order");
            if (BgDayController.instance.isDemo)
            {
                for (int i = 0; i < instance.demoLevels.Length; i++)
                {
                    PlayerPrefs.DeleteKey(BG_ProfileData.Instance.profileName + "LevelState" + instance.demoLevels[i].levelWorld.ToString() + instance.demoLevels[i].levelName);
                    PlayerPrefs.DeleteKey(BG_ProfileData.Instance.profileName + instance.demoLevels[i].levelName + "_TutorialSteps");
                }
            }
            else
            {
                for (int i = 0; i < instance.defaultLevels.Length; i++)
                {
                    PlayerPrefs.DeleteKey(BG_ProfileData.Instance.profileName + "LevelState" + instance.defaultLevels[i].levelWorld.ToString() + instance.defaultLevels[i].levelName);
                    PlayerPrefs.DeleteKey(BG_ProfileData.Instance.profileName + instance.defaultLevels[i].levelName + "_TutorialSteps");
                }
            }
        }

        finalLevels = new List<SingleLevel>();

        if (BgDayController.instance.isDemo)
        {
            for (int i = 0; i < demoLevels.Length; i++)
            {
                // State is loaded before any check below; unlockAllLevels then overrides it.
                demoLevels[i].LoadLevelState();

                if (unlockAllLevels)
                    demoLevels[i].levelState = SingleLevel.LevelState.Completed;
            }

            // The three passes give completed and skipped levels in source order, then only the
            // first Active level, then every Locked level in source order. Example: states
            // Completed, Locked, Active, Completed, Locked give finalLevels from source positions
            // 0, 3, 2, 1, 4 and activeLevelIndex 2.
            for (int i = 0; i < demoLevels.Length; i++)
            {
                if (demoLevels[i].levelState == SingleLevel.LevelState.Completed || demoLevels[i].levelState == SingleLevel.LevelState.Skipped)
                {
                    Debug.Log("Adding " + demoLevels[i].levelName + " to completed");
                    finalLevels.Add(demoLevels[i]);
                }
            }

            for (int i = 0; i < demoLevels.Length; i++)
            {
                if (demoLevels[i].levelState == SingleLevel.LevelState.Active)
                {
                    Debug.Log("Adding " + demoLevels[i].levelName + " to active");
                    finalLevels.Add(demoLevels[i]);
                    foundActive = true;
                    // Count - 1 is the position just added, which equals the number of completed
                    // and skipped levels before it.
                    activeLevelIndex = finalLevels.Count - 1;
                    break;
                }
            }

            for (int i = 0; i < demoLevels.Length; i++)
            {
                if (demoLevels[i].levelState == SingleLevel.LevelState.Locked)
                {
                    finalLevels.Add(demoLevels[i]);
                }
            }

            // lockedLevelIndex is first an index into the source array; it is looked up again in
            // finalLevels when no level is active.
            for (int i = 0; i < demoLevels.Length; i++)
            {
                if (demoLevels[i].levelState == SingleLevel.LevelState.Locked)
                {
                    foundLocked = true;
                    lockedLevelIndex = i;
                    break;
                }
            }
        }
        else
        {          
            for (int i = 0; i < defaultLevels.Length; i++)
            {
                defaultLevels[i].LoadLevelState();

                if (unlockAllLevels)
                    defaultLevels[i].levelState = SingleLevel.LevelState.Completed;
            }

            // Same ordering as the demo branch, built from defaultLevels.
            for (int i = 0; i < defaultLevels.Length; i++)
            {
                if (defaultLevels[i].levelState == SingleLevel.LevelState.Completed || defaultLevels[i].levelState == SingleLevel.LevelState.Skipped)
                {
                    Debug.Log("Adding " + defaultLevels[i].levelName + " to completed");
                    finalLevels.Add(defaultLevels[i]);
                }
            }

            for (int i = 0; i < defaultLevels.Length; i++)
            {
                if (defaultLevels[i].levelState == SingleLevel.LevelState.Active)
                {
                    Debug.Log("Adding " + defaultLevels[i].levelName + " to active");
                    finalLevels.Add(defaultLevels[i]);
                    foundActive = true;
                    activeLevelIndex = finalLevels.Count - 1;
                    break;
                }
            }

            for (int i = 0; i < defaultLevels.Length; i++)
            {
                if (defaultLevels[i].levelState == SingleLevel.LevelState.Locked)
                {
                    finalLevels.Add(defaultLevels[i]);
                }
            }

            for (int i = 0; i < defaultLevels.Length; i++)
            {
                if (defaultLevels[i].levelState == SingleLevel.LevelState.Locked)
                {
                    foundLocked = true;
                    lockedLevelIndex = i;
                    break;
                }
            }
        }

        // With no Active level saved, the first Locked entry of finalLevels becomes the frontier;
        // because locked levels come last, its position equals the number of completed and skipped
        // levels. Example: Completed, Completed, Locked, Locked makes position 2 active. If no
        // entry is Locked, FindIndex gives -1, neither branch runs and activeLevelIndex keeps its
        // prior value.
        if (!foundActive)
        {
            Debug.Log("No active level found");
            lockedLevelIndex = finalLevels.FindIndex(l => l.levelState == SingleLevel.LevelState.Locked);
            // Nothing completed yet: the first level is marked completed and the second becomes
            // the active one at position 1.
            if (finalLevels[0].levelState == SingleLevel.LevelState.Locked)
            {
                //first time player
                Debug.Log("First time player");
                activeLevelIndex = 1;
                finalLevels[0].LevelCompleted();
                finalLevels[1].SetLevelActive();
                foundActive = true;
            }
            else if (lockedLevelIndex > -1 && lockedLevelIndex < finalLevels.Count)
            {
                Debug.Log("Setting level : " + lockedLevelIndex + " as active");
                activeLevelIndex = lockedLevelIndex;
                finalLevels[lockedLevelIndex].SetLevelActive();
                foundActive = true;
            }
        }

        

        // loadFromScene takes precedence over loadHubFirst; with neither set, the active level is
        // spawned.
        if (!loadFromScene)
        {
            if (loadHubFirst)
            {
                SpawnMainHubLevel();
            }
            else 
            {
                SpawnActiveLevel();
            }
        }
        else
        {
            LoadLevelFromScene();
        }
    }

    void FirebaseLevelFinish()
    {
        
    }

    /// <summary>
    /// Handles only the "Finish level" and "Level Skipped" ids with Normal completion; any other
    /// reaction is ignored. Both paths show the LevelDone dialog for startedLevelIndex after 0.3
    /// seconds and record the outcome on that level before any advance.
    /// </summary>
    void LevelFinishedReaction(string reactionId, ReactionObject.CompletionType completionType)
    {
        if (reactionId == "Finish level" && completionType == ReactionObject.CompletionType.Normal)
        {
            Debug.Log("Level completed reaction");

            string finalLevelName = "";

            var fullLevelName = LevelManager.instance.singleLevel.levelName.Split('_');
            
            for (int i = 1; i < fullLevelName.Length; i++)
            {
                finalLevelName = finalLevelName + "_" + fullLevelName[i];
            }

            LevelDoneDialog.levelIndex = startedLevelIndex;
            UIManager.instance.ShowDialogWithDelay(DialogIDs.LevelDone, 0.3f);
            // The started level is marked, even when it is a replay; the order only
            // moves on when the active one was being played.
            finalLevels[startedLevelIndex].LevelCompleted();
            if (isActiveLevelPlaying)
            {
                Debug.Log("Level Order: " + activeLevelIndex);
                // In the demo at 16, and at 88, the all-finished flag is stored first. Then any
                // index other than 101 steps by one and activates the next entry, e.g. 5 becomes 6
                // and finalLevels[6] is set active, while 101 steps to 102 without activating
                // anything.
                if (BgDayController.instance.isDemo && activeLevelIndex == 16)
                {
                    Debug.Log("All levels regular finished");
                    allLevelsFinished = true;
                    PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName+"allLevelFinished_demo", true);
                    if (activeLevelIndex != 101)
                    {
                        activeLevelIndex++;
                        finalLevels[activeLevelIndex].SetLevelActive();
                    }
                    else if (activeLevelIndex == 101)
                    {
                        activeLevelIndex++;
                    }
                }
                else if (activeLevelIndex == 88)
                {
                    Debug.Log("All levels regular finished");
                    allLevelsFinished = true;
                    PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "allLevelFinished_standard", true);
                    if (activeLevelIndex != 101)
                    {
                        activeLevelIndex++;
                        finalLevels[activeLevelIndex].SetLevelActive();
                    }
                    else if (activeLevelIndex == 101)
                    {
                        activeLevelIndex++;
                    }
                }
                else if (activeLevelIndex != 101)
                {
                    activeLevelIndex++;
                    finalLevels[activeLevelIndex].SetLevelActive();
                }
                else if (activeLevelIndex == 101)
                {
                    activeLevelIndex++;
                }

                // When isCollectorsEdition is set, reaching 102 also saves the per-profile
                // CELevelsFinished flag.
                if (BgDayController.instance.isCollectorsEdition && activeLevelIndex == 102)
                {
                    PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "CELevelsFinished", true);
                }
            }
        }

        // Same flow as the finish branch, except the started level is recorded through
        // LevelSkipped; the frontier advances by the same rules.
        if (reactionId == "Level Skipped" && completionType == ReactionObject.CompletionType.Normal)
        {
            Debug.Log("Level skipped reaction");

            string finalLevelName = "";

            var fullLevelName = LevelManager.instance.singleLevel.levelName.Split('_');

            for (int i = 1; i < fullLevelName.Length; i++)
            {
                finalLevelName = finalLevelName + "_" + fullLevelName[i];
            }

            LevelDoneDialog.levelIndex = startedLevelIndex;
            UIManager.instance.ShowDialogWithDelay(DialogIDs.LevelDone, 0.3f);
            finalLevels[startedLevelIndex].LevelSkipped();
            if (isActiveLevelPlaying)
            {
                Debug.Log("Level Order: " + activeLevelIndex);
                if (BgDayController.instance.isDemo && activeLevelIndex == 16)
                {
                    Debug.Log("All levels regular finished");
                    allLevelsFinished = true;
                    PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "allLevelFinished_demo", true);
                    if (activeLevelIndex != 101)
                    {
                        activeLevelIndex++;
                        finalLevels[activeLevelIndex].SetLevelActive();
                    }
                    else if (activeLevelIndex == 101)
                    {
                        activeLevelIndex++;
                    }
                }
                else if (activeLevelIndex == 88)
                {
                    Debug.Log("All levels regular finished");
                    allLevelsFinished = true;
                    PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "allLevelFinished_standard", true);
                    if (activeLevelIndex != 101)
                    {
                        activeLevelIndex++;
                        finalLevels[activeLevelIndex].SetLevelActive();
                    }
                    else if (activeLevelIndex == 101)
                    {
                        activeLevelIndex++;
                    }
                }
                else if (activeLevelIndex != 101)
                {
                    activeLevelIndex++;
                    finalLevels[activeLevelIndex].SetLevelActive();
                }
                else if (activeLevelIndex == 101)
                {
                    activeLevelIndex++;
                }

                if (BgDayController.instance.isCollectorsEdition && activeLevelIndex == 102)
                {
                    PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "CELevelsFinished", true);
                }
            }
        }
    }

    /// <summary>
    /// Feeds the normal finish path, so the dialog, the completion mark and any advance happen as
    /// for a finish reaction.
    /// </summary>
    public void HouseCleaningFinishLevel()
    {
        LevelFinishedReaction("Finish level", ReactionObject.CompletionType.Normal);
    }

    /// <summary>
    /// Reloads whatever level is already assigned to levelManager, calling DestroyCurrent before
    /// LoadLevel; does nothing when none is assigned.
    /// </summary>
    private void LoadLevelFromScene()
    {
        if (levelManager.singleLevel != null)
        {
            levelManager.DestroyCurrent();
            CameraMoveController.instance.ReturnToDefault();
            levelManager.LoadLevel();
        }
    }

    /// <summary>
    /// True only once the frontier has stepped past 101 in LevelFinishedReaction.
    /// </summary>
    public bool IsLastLevel()
    {
        if(activeLevelIndex == 102)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Loads the frontier level without touching startedLevelIndex or isActiveLevelPlaying;
    /// ActiveLevelStarted sets those when play begins.
    /// </summary>
    public void SpawnActiveLevel()
    {
        if (levelManager.singleLevel != null)
        {
            levelManager.DestroyCurrent();
        }
        CameraMoveController.instance.ReturnToDefault();
        levelManager.singleLevel = finalLevels[activeLevelIndex];
        levelManager.LoadLevel();
    }

    public delegate void LevelStarted(int index);
    public static event LevelStarted OnLevelStarted;

    public static event AdButtonShow OnAdButtonShow;

    public void SpawnMainHubLevel()
    {
        UIManager.instance.UIState = State.MAIN_HUB;
        if (levelManager.singleLevel != null)
        {
            levelManager.DestroyCurrent();
        }
        CameraMoveController.instance.ReturnToDefault();
        
        // The hub is whichever level sits at position 0 of finalLevels.
        SingleLevel mainHubLevel = finalLevels[0];

        
        levelManager.singleLevel = mainHubLevel;
        levelManager.LoadLevel();
    }
    

    /// <summary>
    /// Marks the frontier as the level being played, so a later finish advances it.
    /// </summary>
    public void ActiveLevelStarted()
    {
        if (ftuHomePlay)
        {
            ftuHomePlay = false;
            FirebaseAnalyticsEvents.LogDependentEvent("home_screen_play_btn",FirebaseAnalyticsEvents.LogType.FtuOnly,FirebaseAnalyticsEvents.Suffix._click,false);
        }
        isActiveLevelPlaying = true;
        startedLevelIndex = activeLevelIndex;
    }

    /// <summary>
    /// Plays any position of finalLevels; only when it equals activeLevelIndex does a finish
    /// advance the frontier. Example: with activeLevelIndex 7, SpawnLevelByIndex(3) replays 3, and
    /// finishing it marks 3 without moving 7.
    /// </summary>
    public void SpawnLevelByIndex(int index)
    {
        if (index == activeLevelIndex)
        {
            isActiveLevelPlaying = true;
        }
        else
        {
            isActiveLevelPlaying = false;
        }
        startedLevelIndex = index;

        if (levelManager.singleLevel != null)
        {
            levelManager.DestroyCurrent();
        }
        CameraMoveController.instance.ReturnToDefault();
        levelManager.singleLevel = finalLevels[index];
        levelManager.LoadLevel();
    }

    /// <summary>
    /// Respawns startedLevelIndex, so a replay restarts as a replay and the frontier as the
    /// frontier.
    /// </summary>
    public void RestartLevel()
    {
        SpawnLevelByIndex(startedLevelIndex);
    }

    /// <summary>
    /// Points startedLevelIndex back at the frontier, already advanced by LevelFinishedReaction,
    /// then loads BgLevelChoseMainHub's hub level when that object and its hub exist, otherwise the
    /// frontier level.
    /// </summary>
    public void LevelCompletedDialogClosed()
    {
        if (levelManager.singleLevel != null)
        {
            levelManager.DestroyCurrent();
        }
        CameraMoveController.instance.ReturnToDefault();
        BlurRenderer.instance.HideBlur();
        startedLevelIndex = activeLevelIndex;
        if (BgLevelChoseMainHub.instance != null)
        {
            if (BgLevelChoseMainHub.instance.mainHubLevel != null)
                levelManager.singleLevel = BgLevelChoseMainHub.instance.mainHubLevel;
            else
            {
                levelManager.singleLevel = finalLevels[activeLevelIndex];
            }
        }
        else
        {
            levelManager.singleLevel = finalLevels[activeLevelIndex];
        }
        
        levelManager.LoadLevel();
    }

    /// <summary>
    /// Same teardown and index reset as LevelCompletedDialogClosed, but loads no level.
    /// </summary>
    public void LevelContinue()
    {
        if (levelManager.singleLevel != null)
        {
            levelManager.DestroyCurrent();
        }
        CameraMoveController.instance.ReturnToDefault();
        BlurRenderer.instance.HideBlur();
        startedLevelIndex = activeLevelIndex;
    }

    /// <summary>
    /// Finds current in defaultLevels by reference, whatever isDemo says, and returns the next
    /// entry, wrapping to the first; null when current is absent. Example: with 5 levels, the one
    /// at 4 gives the one at 0.
    /// </summary>
    public SingleLevel GetNextDefaultSingleLevel(SingleLevel current)
    {
        for (int i = 0; i < defaultLevels.Length; i++)
        {
            if (defaultLevels[i] == current)
            {
                int nextIndex;
                if (i + 1 >= defaultLevels.Length)
                    nextIndex = 0;
                else
                    nextIndex = i + 1;
                return defaultLevels[nextIndex];
            }
        }
        return null;
    }

    /// <summary>
    /// Mirror of GetNextDefaultSingleLevel: the entry at 0 gives the last one.
    /// </summary>
    public SingleLevel GetPreviousDefaultSingleLevel(SingleLevel current)
    {
        for (int i = 0; i < defaultLevels.Length; i++)
        {
            if (defaultLevels[i] == current)
            {
                int nextIndex;
                if (i - 1 < 0)
                    nextIndex = defaultLevels.Length-1;
                else
                    nextIndex = i - 1;
                return defaultLevels[nextIndex];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the count of Completed and Skipped levels in the selected set minus one, or -1 when
    /// there are none; since such levels head finalLevels, this is the position of the last of them
    /// there. Example: 3 completed gives 2.
    /// </summary>
    public int GetLastCompletedLevel()
    {
        int counter = -1;
        if (BgDayController.instance.isDemo)
        {
            for (int i = 0; i < demoLevels.Length; i++)
            {
                if (demoLevels[i].levelState == SingleLevel.LevelState.Completed || demoLevels[i].levelState == SingleLevel.LevelState.Skipped)
                {
                    counter++;
                }
            }
        }
        else
        {
            for (int i = 0; i < defaultLevels.Length; i++)
            {
                if (defaultLevels[i].levelState == SingleLevel.LevelState.Completed || defaultLevels[i].levelState == SingleLevel.LevelState.Skipped)
                {
                    counter++;
                }
            }
        }
        return counter;
    }

    /// <summary>
    /// Raises OnLevelStarted with currentLevel's position in the selected source array, found by
    /// reference; if it is absent the value is the array length.
    /// </summary>
    public void GetCurrentLevelIndex(SingleLevel currentLevel)
    {
        int counter = 0;

        if (BgDayController.instance.isDemo)
        {
            for (int i = 0; i < demoLevels.Length; i++)
            {
                if (demoLevels[i] == currentLevel)
                {
                    break;
                }

                counter++;
            }
        }
        else
        {
            for (int i = 0; i < defaultLevels.Length; i++)
            {
                if (defaultLevels[i] == currentLevel)
                {
                    break;
                }

                counter++;
            }
        }
        
        OnLevelStarted?.Invoke(counter);
    }

    /// <summary>
    /// Counts Completed and Skipped entries of defaultLevels only, whatever isDemo says.
    /// </summary>
    public int GetCurrentLevelIndex()
    {
        int counter = 0;
        for (int i = 0; i < defaultLevels.Length; i++)
        {
            if(defaultLevels[i].levelState == SingleLevel.LevelState.Completed || defaultLevels[i].levelState == SingleLevel.LevelState.Skipped)
            {
                counter++;
            }
        }
        return counter;
    }
}
