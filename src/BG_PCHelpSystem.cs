/*
 * Runs the countdown for one hint or skip button. It subscribes to the listener's start, pause and
 * resume events and picks a duration from the profile's difficulty. It then counts currentTime
 * down in 0.1-second steps while filling an image, after which TimerFinished unlocks the button
 * and marks help ready. Listed level names either bypass or freeze the countdown, and on one level
 * a first-time hint is ready at once until TutorialHintButtonClicked stores a per-profile flag.
 * Disabling stops the coroutine and remembers whether it was running, so enabling resumes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Coffee.UIExtensions;
using UnityEngine;
using UnityEngine.UI;

public class BG_PCHelpSystem : MonoBehaviour
{
    public HelpType helpType;

    public Coroutine timerCoroutine;

    /// <summary>
    /// Set in OnDisable when a countdown was running; OnEnable consumes it to restart the
    /// countdown.
    /// </summary>
    private bool resumeOnEnable;

    public float timerDuration;

    /// <summary>
    /// Seconds left; counts down from timerDuration toward zero and drives the fill.
    /// </summary>
    public float currentTime;

    /// <summary>
    /// True once the countdown has finished or was bypassed; ResetTimer clears it, and
    /// TimerFinished plays effects only while it is still false.
    /// </summary>
    public bool helpReady;

    public GameObject fillImage;

    /// <summary>
    /// True until the profile-prefixed PlayerPrefs key exists; TutorialHintButtonClicked writes
    /// that key, and this class never removes it.
    /// </summary>
    public bool firstLevelHint;

    public UIParticle fullParticle;

    public Color inactiveColor;

    public Color whiteColor;

    private void OnEnable()
    {
        if (!PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "firstLevelHint"))
        {
            firstLevelHint = true;
        }
        else
        {
            firstLevelHint = false;
        }

        if (helpType == HelpType.SKIP)
        {
            gameObject.GetComponent<ButtonAction>().enabled = false;
        }

        BG_PCHelpEventListener.OnTimerStart += StartTimer;
        BG_PCHelpEventListener.OnTimerPause += StopTimer;
        BG_PCHelpEventListener.OnTimerResume += ResumeTimer;
        // Durations in seconds: hint 15/30/60 and skip 60/120/180 for easy/medium/hard; any other
        // help type keeps its inspector value.
        if (BG_ProfileData.Instance.difficulty == Difficulty.EASY)
        {
            if (helpType == HelpType.HINT)
            {
                timerDuration = 15f;
            }

            if (helpType == HelpType.SKIP)
            {
                timerDuration = 60f;
            }
        }
        else if (BG_ProfileData.Instance.difficulty == Difficulty.MEDIUM)
        {
            if (helpType == HelpType.HINT)
            {
                timerDuration = 30f;
            }

            if (helpType == HelpType.SKIP)
            {
                timerDuration = 120f;
            }
        }
        else if (BG_ProfileData.Instance.difficulty == Difficulty.HARD)
        {
            if (helpType == HelpType.HINT)
            {
                timerDuration = 60f;
            }

            if (helpType == HelpType.SKIP)
            {
                timerDuration = 180f;
            }
        }

        // Runs after the duration is chosen, so the resumed fill is measured against the current
        // profile's length.
        if (resumeOnEnable)
        {
            resumeOnEnable = false;
            ResumeTimer();
        }
    }

    private void OnDisable()
    {
        BG_PCHelpEventListener.OnTimerStart -= StartTimer;
        BG_PCHelpEventListener.OnTimerPause -= StopTimer;
        BG_PCHelpEventListener.OnTimerResume -= ResumeTimer;
        // Recorded before StopTimer can clear timerCoroutine; in the other order the flag would
        // never be set.
        resumeOnEnable = timerCoroutine != null;
        StopTimer();
    }

    private IEnumerator HelpTimerCoroutine()
    {
        // Holds the countdown still while the loading object is visible.
        if (LoadingPanel.instance.loadingObject.gameObject.activeInHierarchy)
        {
            yield return new WaitUntil(() => !LoadingPanel.instance.loadingObject.gameObject.activeInHierarchy);
        }

        if (helpType == HelpType.SKIP)
        {
            // On these listed levels the skip button is greyed out and disabled, and the coroutine
            // ends without calling TimerFinished.
            if (LevelManager.instance.singleLevel.name.Contains("Room_01_01") || LevelManager.instance.singleLevel.name.Contains("Room_02_01") || LevelManager.instance.singleLevel.name.Contains("Room_03_01") || LevelManager.instance.singleLevel.name.Contains("Room_04_01") || LevelManager.instance.singleLevel.name.Contains("Room_05_01") || LevelManager.instance.singleLevel.name.Contains("Room_06_01"))
            {
                GetComponent<Image>().color = inactiveColor;
                GetComponent<Button>().interactable = false;
                yield break;
            }

            GetComponent<Image>().color = whiteColor;
        }

        // Each pass waits 0.1 s and subtracts 0.1, so a 15 s duration takes about 150 passes; time
        // spent with the tutorial dialog open is not counted.
        while (currentTime > 0f)
        {
            if (UIManager.instance.IsCurrentlyOpenDialog(DialogIDs.TutorialDialog))
            {
                yield return new WaitUntil(() => !UIManager.instance.IsCurrentlyOpenDialog(DialogIDs.TutorialDialog));
            }

            yield return new WaitForSeconds(0.1f);
            currentTime -= 0.1f;
            SetImageFill();
        }

        TimerFinished();
    }

    public void StartTimer()
    {
        // On this level a first-time hint is ready immediately, with a full fill and no countdown.
        if (LevelManager.instance.singleLevel.name.Contains("Room_31_01") && helpType == HelpType.HINT && firstLevelHint)
        {
            StopTimer();
            currentTime = 0f;
            fillImage.GetComponent<Image>().fillAmount = 1f;
            helpReady = true;
            return;
        }

        // A skip button on these listed levels never starts counting, and its state is left
        // untouched.
        if (helpType == HelpType.SKIP && (LevelManager.instance.singleLevel.name.Contains("Room_31_01") || LevelManager.instance.singleLevel.name.Contains("Room_32_01") || LevelManager.instance.singleLevel.name.Contains("Room_2_1_CQ2") || LevelManager.instance.singleLevel.name.Contains("HO_01_01") || LevelManager.instance.singleLevel.name.Contains("Room_33_01_New") || LevelManager.instance.singleLevel.name.Contains("Room_3_1_CQ2")))
        {
            return;
        }

        // Restarts from the full duration and locks the button until TimerFinished unlocks it.
        currentTime = timerDuration;
        GetComponent<Button>().interactable = false;
        // If a countdown already exists, ResumeTimer replaces it with a fresh coroutine that reads
        // the new currentTime.
        if (timerCoroutine == null)
        {
            timerCoroutine = StartCoroutine(HelpTimerCoroutine());
        }
        else
        {
            ResumeTimer();
        }
    }

    public void ResumeTimer()
    {
        // Resume is refused for a first-time hint on either of two listed levels, for a skip
        // button on the skip-exempt level list, and for a hint on a level that HOLevelOrder
        // reports as mg. Otherwise a new countdown continues from the current currentTime.
        if (!LevelManager.instance.singleLevel.name.Contains("Room_01_01") || helpType != HelpType.HINT || !firstLevelHint)
        {
            if (!LevelManager.instance.singleLevel.name.Contains("Room_31_01") || helpType != HelpType.HINT || !firstLevelHint)
            {
                if ((helpType != HelpType.SKIP || (!LevelManager.instance.singleLevel.name.Contains("Room_31_01") && !LevelManager.instance.singleLevel.name.Contains("Room_32_01") && !LevelManager.instance.singleLevel.name.Contains("Room_2_1_CQ2") && !LevelManager.instance.singleLevel.name.Contains("HO_01_01") && !LevelManager.instance.singleLevel.name.Contains("Room_33_01_New") && !LevelManager.instance.singleLevel.name.Contains("Room_3_1_CQ2"))) && (!HOLevelOrder.instance.IsMgLevel() || helpType != HelpType.HINT))
                {
                    // Any running countdown is stopped first so only one works on currentTime.
                    if (timerCoroutine != null)
                    {
                        StopCoroutine(timerCoroutine);
                    }

                    timerCoroutine = StartCoroutine(HelpTimerCoroutine());
                }
            }
        }
    }

    /// <summary>
    /// Leaves currentTime as it is, so a later resume carries on from the same point; a first-time
    /// hint on the two listed levels is never stopped here.
    /// </summary>
    public void StopTimer()
    {
        if (!LevelManager.instance.singleLevel.name.Contains("Room_01_01") || helpType != HelpType.HINT || !firstLevelHint)
        {
            if (!LevelManager.instance.singleLevel.name.Contains("Room_31_01") || helpType != HelpType.HINT || !firstLevelHint)
            {
                if (timerCoroutine != null)
                {
                    StopCoroutine(timerCoroutine);
                    timerCoroutine = null;
                }
            }
        }
    }

    public void TimerFinished()
    {
        // On mg levels a hint never becomes ready: the method returns with the button still locked
        // and helpReady unchanged.
        if (HOLevelOrder.instance.IsMgLevel() && helpType == HelpType.HINT)
        {
            Debug.Log("is mg level");
            return;
        }

        // Particle and sound play only on the first finish since the last reset, and the sounds
        // are skipped while loading is visible.
        if (!helpReady)
        {
            fullParticle.Play();
            if (helpType == HelpType.HINT && !LoadingPanel.instance.loadingObject.activeInHierarchy)
            {
                SoundManager.instance.PlaySound(SoundItem.hint_ready);
            }

            if (helpType == HelpType.SKIP && !LoadingPanel.instance.loadingObject.activeInHierarchy)
            {
                SoundManager.instance.PlaySound(SoundItem.skip_ready);
            }
        }

        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
            timerCoroutine = null;
        }

        // Clears the first-time flag for this session only; the persisted key is written by
        // TutorialHintButtonClicked.
        if (LevelManager.instance.singleLevel.name.Contains("Room_31_01") && helpType == HelpType.HINT && firstLevelHint)
        {
            firstLevelHint = false;
        }

        helpReady = true;
        GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Refused for a first-time hint on the listed level, so it stays ready. Otherwise it empties
    /// the fill, clears helpReady and starts a new full countdown.
    /// </summary>
    public void ResetTimer()
    {
        if (!LevelManager.instance.singleLevel.name.Contains("Room_31_01") || helpType != HelpType.HINT || !firstLevelHint)
        {
            currentTime = timerDuration;
            fillImage.GetComponent<Image>().fillAmount = 0f;
            helpReady = false;
            StartTimer();
        }
    }

    private float FillPercent(float currentAmount, float goalAmount)
    {
        // Fraction elapsed: with currentTime 10 and goal 15 the fill is 1 - 10/15 ≈ 0.33, and with
        // nothing left it is 1.
        return 1f - currentAmount / goalAmount;
    }

    public void SetImageFill()
    {
        float fillAmount = FillPercent(currentTime, timerDuration);
        fillImage.GetComponent<Image>().fillAmount = fillAmount;
    }

    public void TutorialHintButtonClicked()
    {
        // Stores the flag under the profile-prefixed key, so OnEnable sets firstLevelHint to false
        // for this profile from then on.
        PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "firstLevelHint", value: true);
        firstLevelHint = false;
    }
}
