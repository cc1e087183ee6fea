using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// Scene singleton that plays cutscenes on the global director, binds their tracks and runs
/// black-screen fades around them. The last instance to run Awake is the one kept in instance.
/// </summary>
public class BgTimelineController : MonoBehaviour
{
    public static BgTimelineController instance;
    public PlayableDirector globalPlayableDirector;
    public GameObject characters;
    public List<CharacterTimeline> characterDirectors;
    public List<BgTimelineAssetRecordList> bindingList;

    [ReadOnly]
    public bool timelineIsRunning;
    [ReadOnly]
    public bool cutsceneSkip;
    Coroutine skipCutsceneCoroutine;
    public int skipSpeed = 2;

    private PlayableAsset tempPlayableAsset;
    private BgTasks tempTask;
    private BgDialogue tempDialogue;

    private void Awake()
    {
        instance = this;
        bindingList = new List<BgTimelineAssetRecordList>();

        // Collects record lists two levels deep. A child with children adds only its children, and
        // a childless child adds itself. An entry is null where GetComponent finds nothing, and
        // BindTimelineTracks skips those.
        if (gameObject.transform.childCount > 0)
        {
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                if (gameObject.transform.GetChild(i).transform.childCount > 0)
                {
                    for (int j = 0; j < gameObject.transform.GetChild(i).transform.childCount; j++)
                    {
                        bindingList.Add(gameObject.transform.GetChild(i).GetChild(j).GetComponent<BgTimelineAssetRecordList>());
                        
                    }
                }
                else
                {
                    bindingList.Add(gameObject.transform.GetChild(i).GetComponent<BgTimelineAssetRecordList>());
                }
            }
        }
    }

    private void OnEnable()
    {
        // Two handlers share the stopped event, and SaveCutsceneProgress resolves to the
        // PlayableDirector overload here. OnDisable must remove exactly this set, or handlers stay
        // attached while disabled and are added twice on the next enable.
        globalPlayableDirector.stopped += OnPlayableDirectorStopped;
        globalPlayableDirector.played += OnPlayableDirectorPlayed;
        globalPlayableDirector.stopped += SaveCutsceneProgress;
    }

    private void OnDisable()
    {
        globalPlayableDirector.stopped -= OnPlayableDirectorStopped;
        globalPlayableDirector.played -= OnPlayableDirectorPlayed;
        globalPlayableDirector.stopped -= SaveCutsceneProgress;
    }

    public void ResetCameraOnLoad()
    {
        CameraMoveController.instance.ReturnToDefault();
    }

    private void OnPlayableDirectorStopped(PlayableDirector aDirector)
    {
        timelineIsRunning = false;
    }

    private void OnPlayableDirectorPlayed(PlayableDirector aDirector)
    {
        timelineIsRunning = true;
    }

    /// <summary>
    /// Records are matched by asset name, not by reference, and only the first match is bound. pa
    /// must be non-null whenever a record holds an asset.
    /// </summary>
    public void BindTimelineTracks(PlayableAsset pa)
    {
        if (bindingList.Count > 0)
        {
            foreach (var item in bindingList)
            {
                if (item != null)
                {
                    if(item.playableAsset != null)
                    {
                        if(item.playableAsset.name == pa.name)
                        {
                            item.BindTimelineTracks();
                            break;
                        }
                    }
                }
            }
        }
    }

    public void ShowCutsceneDialog()
    {
        if(UIManager.instance != null)
            UIManager.instance.showDialog.Invoke(DialogIDs.CutsceneDialog);
    }

    #region CharacterDirectors
    public PlayableDirector  GetCharacterDirector(BgDayController.Characters character)
    {
        PlayableDirector tempDir = null;
        foreach (var item in characterDirectors)
        {
            if(item.character == character)
            {
                tempDir = item.playableDirector;
                break;
            }
        }

        return tempDir;
    }
    #endregion

    #region Cutscene Transition Controller
    public void PlayCutscene(PlayableAsset pa, float fadeInDuration, float fadeOutDuration, string screenText, float fadeInDelay, float fadeOutDelay, bool startCutscene)
    {
        StartCoroutine(BlackScreenPlay(pa, fadeInDuration, fadeOutDuration, screenText, fadeInDelay, fadeOutDelay, startCutscene));
    }

    /// <summary>
    /// Fades in, starts the asset paused behind the black screen, fades out, then resumes. With no
    /// transition controller both waits are skipped and the asset plays at once.
    /// </summary>
    IEnumerator BlackScreenPlay(PlayableAsset pa, float fadeInDuration, float fadeOutDuration, string screenText, float fadeInDelay, float fadeOutDelay, bool startCutscene)
    {
        if (LevelManager.IsLoading)
        {
            Debug.Log("Trying to play timeline while loading addressables");
        }

        // A cutscene requested during loading waits here until loading ends, before any fade
        // starts.
        yield return new WaitWhile(() => LevelManager.IsLoading);

        if (BgCutsceneTransitionController.instance != null)
        {
            BgCutsceneTransitionController.instance.FadeIn(fadeInDelay, fadeInDuration, screenText);
            // The wait uses the controller's fadeInDurationTemp, not the fadeInDuration argument.
            yield return new WaitForSeconds(BgCutsceneTransitionController.instance.fadeInDurationTemp);
        }

        // Play assigns the asset before its tracks are bound. Pause then holds it while the screen
        // fades out, so it does not run unseen behind the black screen.
        globalPlayableDirector.Play(pa);
        BindTimelineTracks(pa);
        globalPlayableDirector.Pause();

        if (BgCutsceneTransitionController.instance != null)
        {
            BgCutsceneTransitionController.instance.FadeOut(fadeOutDelay, fadeOutDuration);
            // Only the controller's fadeOutDelay is awaited, so the timeline resumes as the
            // fade-out begins, not after it ends.
            yield return new WaitForSeconds(BgCutsceneTransitionController.instance.fadeOutDelay);
        }


        globalPlayableDirector.Resume();

        // Only this overload makes the cutscene dialog optional. The other overloads always show
        // it.
        if (startCutscene)
        {
            ShowCutsceneDialog();
        }
    }


    public void PlayCutscene(PlayableAsset pa, float fadeInDuration, float fadeOutDuration, float fadeInDelay, float fadeOutDelay)
    {
        StartCoroutine(BlackScreenPlay(pa, fadeInDuration, fadeOutDuration, fadeInDelay, fadeOutDelay));
    }

    IEnumerator BlackScreenPlay(PlayableAsset pa, float fadeInDuration, float fadeOutDuration, float fadeInDelay, float fadeOutDelay)
    {
        if (BgCutsceneTransitionController.instance != null)
        {
            BgCutsceneTransitionController.instance.FadeIn(fadeInDelay, fadeInDuration, BgCutsceneTransitionController.instance.onScreenText);
            yield return new WaitForSeconds(BgCutsceneTransitionController.instance.fadeInDurationTemp);
        }

        globalPlayableDirector.Play(pa);
        BindTimelineTracks(pa);
        globalPlayableDirector.Pause();

        if (BgCutsceneTransitionController.instance != null)
        {
            BgCutsceneTransitionController.instance.FadeOut(fadeOutDelay, fadeOutDuration);
            yield return new WaitForSeconds(BgCutsceneTransitionController.instance.fadeOutDelay);
        }

        globalPlayableDirector.Resume();
        ShowCutsceneDialog();
    }


    public void PlayCutscene(PlayableAsset pa, string screenText)
    {
        StartCoroutine(BlackScreenPlay(pa, screenText));
    }

    IEnumerator BlackScreenPlay(PlayableAsset pa, string screenText)
    {
        if(BgCutsceneTransitionController.instance != null)
        {
            BgCutsceneTransitionController.instance.FadeIn(BgCutsceneTransitionController.instance.fadeInDelay, BgCutsceneTransitionController.instance.fadeInDuration, screenText);
            yield return new WaitForSeconds(BgCutsceneTransitionController.instance.fadeInDurationTemp);
        }

        globalPlayableDirector.Play(pa);
        BindTimelineTracks(pa);
        globalPlayableDirector.Pause();

        if (BgCutsceneTransitionController.instance != null)
        {
            BgCutsceneTransitionController.instance.FadeOut(BgCutsceneTransitionController.instance.fadeOutDelay, BgCutsceneTransitionController.instance.fadeOutDuration);
            yield return new WaitForSeconds(BgCutsceneTransitionController.instance.fadeOutDelay);
        }

        globalPlayableDirector.Resume();
        ShowCutsceneDialog();
    }

    public void PlayCutscene(PlayableAsset pa)
    {
        StartCoroutine(BlackScreenPlay(pa));
    }

    IEnumerator BlackScreenPlay(PlayableAsset pa)
    {
        if (BgCutsceneTransitionController.instance != null)
        {
            BgCutsceneTransitionController.instance.FadeIn(BgCutsceneTransitionController.instance.fadeInDelay, BgCutsceneTransitionController.instance.fadeInDuration, BgCutsceneTransitionController.instance.onScreenText);
            yield return new WaitForSeconds(BgCutsceneTransitionController.instance.fadeInDurationTemp);
        }

        globalPlayableDirector.Play(pa);
        BindTimelineTracks(pa);
        globalPlayableDirector.Pause();

        if (BgCutsceneTransitionController.instance != null)
        {
            BgCutsceneTransitionController.instance.FadeOut(BgCutsceneTransitionController.instance.fadeOutDelay, BgCutsceneTransitionController.instance.fadeOutDuration);
            yield return new WaitForSeconds(BgCutsceneTransitionController.instance.fadeOutDelay);
        }

        globalPlayableDirector.Resume();
        ShowCutsceneDialog();
    }

    /// <summary>
    /// Text used by PlayTransition. It stays set until SetTransitionText changes it.
    /// </summary>
    string tempTransitionText = "";
    public void PlayBlackScreenTransition()
    {
        StartCoroutine(LatePlayBlackScreenTransition());
    }

    public void SetTransitionText(string transitionText)
    {
        tempTransitionText = transitionText;
    }

    /// <summary>
    /// Fades in with no delay. It neither waits nor fades back out, so FinishTransition has to
    /// follow.
    /// </summary>
    public void PlayTransition(float duration)
    {
        if (BgCutsceneTransitionController.instance != null)
        {
            BgCutsceneTransitionController.instance.FadeIn(0, duration, tempTransitionText);
        }
    }

    public void FinishTransition(float duration)
    {
        if (BgCutsceneTransitionController.instance != null)
        {
            BgCutsceneTransitionController.instance.FadeOut(0, duration);
        }
    }

    public void PlayBlackScreenTransition(float delay, float duration, string transitionText, float fadeOutDelay, float fadeOutDuration)
    {
        StartCoroutine(LatePlayBlackScreenTransition(delay, duration, transitionText, fadeOutDelay, fadeOutDuration));
    }

    IEnumerator LatePlayBlackScreenTransition()
    {
        if (BgCutsceneTransitionController.instance != null)
        {
            BgCutsceneTransitionController.instance.FadeIn(BgCutsceneTransitionController.instance.fadeInDelay, BgCutsceneTransitionController.instance.fadeInDuration, BgCutsceneTransitionController.instance.onScreenText);
            yield return new WaitForSeconds(BgCutsceneTransitionController.instance.fadeInDurationTemp);
        }

        if (BgCutsceneTransitionController.instance != null)
        {
            BgCutsceneTransitionController.instance.FadeOut(BgCutsceneTransitionController.instance.fadeOutDelay, BgCutsceneTransitionController.instance.fadeOutDuration);
            yield return new WaitForSeconds(BgCutsceneTransitionController.instance.fadeOutDelay);
        }
    }

    IEnumerator LatePlayBlackScreenTransition(float delay, float duration, string transitionText, float fadeOutDelay, float fadeOutDuration)
    {
        if (BgCutsceneTransitionController.instance != null)
        {
            BgCutsceneTransitionController.instance.FadeIn(delay, duration, transitionText);
            yield return new WaitForSeconds(BgCutsceneTransitionController.instance.fadeInDurationTemp);
        }

        if (BgCutsceneTransitionController.instance != null)
        {
            BgCutsceneTransitionController.instance.FadeOut(fadeOutDelay, fadeOutDuration);
            yield return new WaitForSeconds(BgCutsceneTransitionController.instance.fadeOutDelay);
        }
    }
    #endregion

    /// <summary>
    /// Starts the asset at once, with no fade and no pause. It does nothing when no director is
    /// assigned.
    /// </summary>
    public void PlayCutsceneAsset(PlayableAsset pa)
    {
        if(globalPlayableDirector != null)
        {
            globalPlayableDirector.Play(pa);
            BindTimelineTracks(pa);
        }
    }

    public void StartDialogueDialog()
    {
        if(UIManager.instance != null)
            UIManager.instance.showDialog.Invoke(DialogIDs.CharacterDialoguesDialog);
    }

    /// <summary>
    /// Progress is saved first, and FinishTask is called last, after every read of the current
    /// task.
    /// </summary>
    public void FinishCutscene()
    {
        SaveCutsceneProgress();

        if(BgDayController.instance.GetCurrentTask().cutscene.GetCurrentDialogue() != null)
        {
            foreach (var item in BgDayController.instance.GetCurrentTask().cutscene.GetCurrentDialogue().onFinishAnimations)
            {
                if(item.characterAnimation != null)
                {
                    // Each character in onFinishAnimations needs an entry in characterDirectors
                    // whose director carries a BgFadeOutTrack. A missing entry returns null and
                    // throws here.
                    GetCharacterDirector(item.character).Play(item.characterAnimation);
                    BindTimelineTracks(item.characterAnimation);
                    GetCharacterDirector(item.character).extrapolationMode = item.warpMode;
                    GetCharacterDirector(item.character).GetComponent<BgFadeOutTrack>().FadeInTimeLine(0.3f);
                }
            }
        }
        
        // Both dialog changes use the same 0.5 s delay, so the hub replaces the cutscene dialog in
        // one step.
        UIManager.instance.CloseDialogWithDelay(DialogIDs.CutsceneDialog, 0.5f);
        UIManager.instance.ShowDialogWithDelay(DialogIDs.MainHub, 0.5f);
        Debug.Log("Current task id: " + BgDayController.instance.GetCurrentTask().taskID);

        if (BgDayController.instance.GetCurrentDay().dayID == 5 && BgDayController.instance.GetCurrentTask().taskID == 1)
        {
            BG_TutorialObject.instance.ActivateTutorial(1);
        }
        BgDayController.instance.FinishTask("Timeline controller FinishCutscene");
    }

    public void StartCutsceneDialog()
    {
        if(UIManager.instance != null)
            UIManager.instance.showDialog.Invoke(DialogIDs.CutsceneDialog);
    }

    public void FinishDialogueDialog()
    {
        if(UIManager.instance != null)
            UIManager.instance.closeDialog.Invoke(DialogIDs.CharacterDialoguesDialog);
    }

    public void LoadIdleAnimation()
    {
        if(BgDayController.instance && (BgDayController.instance.GetCurrentTask() != null))
        {
            if(BgDayController.instance.GetCurrentTask().cutscene.idleAsset != null)
            {
                PlayCutsceneAsset(BgDayController.instance.GetCurrentTask().cutscene.idleAsset);
            }
        }
    }

    /// <summary>
    /// Fast-forwards the cutscene and skips its dialogue. The current asset is stored so
    /// LateSkipAdditionalCutscene can detect when the director moves to another one.
    /// </summary>
    public void SkipCutscene()
    {
        tempTask = BgDayController.instance.GetCurrentTask();
        tempPlayableAsset = globalPlayableDirector.playableAsset;

        if (timelineIsRunning)
        {
            // The root playable exists only while a graph is built, hence the running check. With
            // skipSpeed 2, a 10 s cutscene takes 5 s.
            globalPlayableDirector.playableGraph.GetRootPlayable(0).SetSpeed(skipSpeed);
        }

        if (tempTask.cutscene.GetCurrentDialogue())
        {
            tempDialogue = tempTask.cutscene.GetCurrentDialogue();
            cutsceneSkip = true;

            if (BgCharacterDialogueDialog.instance && BgCharacterDialogueDialog.instance.gameObject.activeInHierarchy)
            {
                BgCharacterDialogueDialog.instance.SkipedDialogueAction();

            }
        }

        // A newly played asset gets a new graph and normal speed, so each additional cutscene is
        // sped up as it starts.
        if (tempTask.cutscene.additinalCutscene.Count > 0)
        {
            skipCutsceneCoroutine = StartCoroutine(LateSkipAdditionalCutscene());
        }
    }

    /// <summary>
    /// Waits for the director to switch assets and speeds up the new one if it is an additional
    /// cutscene. It restarts itself while any additional cutscene is not done, so one that never
    /// plays leaves it waiting. skipCutsceneCoroutine keeps only the latest handle.
    /// </summary>
    IEnumerator LateSkipAdditionalCutscene()
    {
        yield return new WaitUntil(() => tempPlayableAsset != globalPlayableDirector.playableAsset);
        tempPlayableAsset = globalPlayableDirector.playableAsset;

        if (tempTask.cutscene.additinalCutscene.Count > 0)
        {
            foreach (var item in tempTask.cutscene.additinalCutscene)
            {
                if(item.cutscene == tempPlayableAsset)
                {
                    if (timelineIsRunning)
                    {
                        globalPlayableDirector.playableGraph.GetRootPlayable(0).SetSpeed(skipSpeed);
                    }

                    if (item.cutsceneDialogue)
                    {
                        tempDialogue = item.cutsceneDialogue;
                        cutsceneSkip = true;

                        if (BgCharacterDialogueDialog.instance.gameObject.activeInHierarchy)
                        {
                            BgCharacterDialogueDialog.instance.SkipedDialogueAction();

                        }
                    }

                    break;
                }
            }

            foreach (var item in tempTask.cutscene.additinalCutscene)
            {
                if (!item.isDone)
                {
                    skipCutsceneCoroutine = StartCoroutine(LateSkipAdditionalCutscene());
                    break;
                }
            }
        }
    }

    public void FinishTask()
    {
        SaveCutsceneProgress();
        BgDayController.instance.FinishTask("Timeline controller FinishTask");
        UIManager.instance.closeDialog.Invoke(DialogIDs.CutsceneDialog);
        UIManager.instance.showDialog.Invoke(DialogIDs.MainHub);
    }

    IEnumerator LateSkipSaveUpdate(PlayableAsset pa) 
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitWhile(()=> timelineIsRunning);
        BG_Cutscene_ProgressSave.instance.AddAssetToList(pa);
    }

    /// <summary>
    /// Saves only when the task's cutscene has no dialogue. The overload below runs on every
    /// director stop and saves unconditionally.
    /// </summary>
    void SaveCutsceneProgress()
    {
        if(BgDayController.instance.GetCurrentTask().cutscene.dialogue == null)
        {
            BG_Cutscene_ProgressSave.instance.AddAssetToList();
        }
    }

    void SaveCutsceneProgress(PlayableDirector playableDirector)
    {
        BG_Cutscene_ProgressSave.instance.AddAssetToList();
    }
}

[System.Serializable]
public class CharacterTimeline
{
    public BgDayController.Characters character;
    public PlayableDirector playableDirector;
}
