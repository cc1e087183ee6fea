/*
 * Runs the level countdown as a coroutine that lowers currentTime each frame, shows it as mm:ss
 * and opens the time-out dialog at zero unless the level already finished. Level load events start
 * it from a per-level value. Clicks on interactables pause it for the current tool's animation and
 * then resume it from the remaining time. Below timeNotification seconds it starts a looping red
 * pulse, a clock shake, a particle and a ticking sound, and these are removed when the time rises
 * again or the timer stops. Every start path first stops the running coroutine, so one countdown
 * runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Economy;

public class BG_GameplayTimer : MonoBehaviour
{
    public static BG_GameplayTimer instance;

    [Tooltip("time in seconds")] [Min(0)] public int timerStartingValue;
    public int timeAddAmmount;

    public delegate void AchievementIncrement(GoalType goalType, int amount);

    public static event AchievementIncrement OnAchievementIncrement;

    /// <summary>
    /// Starting seconds per level, indexed by LevelOrder's current level index, so the list needs
    /// an entry for every level.
    /// </summary>
    public List<int> timerStartingValues;

    /// <summary>
    /// Remaining seconds; StartTimerCo sets it from its duration argument, and each restart passes
    /// this value back in.
    /// </summary>
    public float currentTime;
    [HideInInspector] public bool startTimer;
    public TextMeshProUGUI timerText;
    public Transform clockGraphic;
    public GameObject uiParticle;

    public Animator timeButtonAnimator;

    private IEnumerator startTimerCo;

    [Header("Running Out Of Time Notification")]
    public int timeNotification;
    public float scaleToValue;
    public float scaleSpeed;
    Color defaultTextColor;

    /// <summary>
    /// True while the low-time warning may be started; the countdown loop sets it false once the
    /// warning is shown.
    /// </summary>
    bool doTween;
    private static event OnDoTweenChange onDoTweenChange;

    Tween timerTween;

    /// <summary>
    /// Set by OnLevelFinish so that TimeIsUp does nothing once the level is cleared.
    /// </summary>
    bool levelIsDone;

    private IEnumerator onInteractableClick;

    public bool testPause;

    private void Awake()
    {
        // Only a second component on another GameObject is removed, and only the component itself,
        // not its GameObject.
        if (instance != null && instance.gameObject != gameObject)
        {
            Destroy(this);
            return;
        }
        else
        {
            instance = this;
        }

        if (timerText != null)
        {
            defaultTextColor = timerText.color;
        }
    }

    void Start()
    {

    }

    /// <summary>
    /// Stops the countdown at once and cancels any earlier delayed restart, so rapid clicks restart
    /// it only once, after the last click.
    /// </summary>
    void OnInteractableClick()
    {
        PauseTime();

        if (onInteractableClick != null)
        {
            StopCoroutine(onInteractableClick);
        }

        onInteractableClick = LateOnInteractableClick();
        StartCoroutine(onInteractableClick);
    }

    /// <summary>
    /// Waits for the animation duration of the current tool's first cleaning tool object, or zero
    /// when there is no controller, tool, animation component or object. It then restarts the
    /// countdown from currentTime with no delay.
    /// </summary>
    IEnumerator LateOnInteractableClick()
    {
        float coolDownTime;

        if (BgInteractableController.instance)
        {
            if (BgInteractableController.instance.currentTool != CleaningTools.NONE)
            {
                if (BgInteractableController.instance.GetTool(BgInteractableController.instance.currentTool).GetComponent<BgOnClickObjectAnimation>())
                {
                    if (BgInteractableController.instance.GetTool(BgInteractableController.instance.currentTool).GetComponent<BgOnClickObjectAnimation>().cleaningToolObjects.Count > 0)
                    {
                        coolDownTime = BgInteractableController.instance.GetTool(BgInteractableController.instance.currentTool).GetComponent<BgOnClickObjectAnimation>().cleaningToolObjects[0].animationDuration;
                    }
                    else
                    {
                        coolDownTime = 0;
                    }
                }
                else
                {
                    coolDownTime = 0;
                }
            }
            else
            {
                coolDownTime = 0;
            }
        }
        else
        {
            coolDownTime = 0;
        }

        yield return new WaitForSeconds(coolDownTime);

        if (startTimerCo != null)
        {
            Debug.Log("Stop Timer : LateOnInteractibleClick()");
            StopCoroutine(startTimerCo);
        }

        startTimerCo = StartTimerCo(currentTime, 0);

        // A coroutine cannot start on an inactive object, so the countdown stays stopped until
        // another start path runs.
        if (gameObject.activeInHierarchy)
            StartCoroutine(startTimerCo);
    }

    /// <summary>
    /// If the countdown was running, enabling kills any leftover warning tween, whose kill callback
    /// resets the text, and then resumes. Otherwise the timer waits for the level load events, with
    /// StartTimer hooked to load finish.
    /// </summary>
    void OnEnable()
    {
        if (startTimer)
        {
            if (timerTween != null)
            {
                timerTween.Kill(true);
            }

            ResumeTime();
        }
        else
        {
            LevelManager.instance.onLevelLoad += LoadingFinish;
            LevelManager.instance.onLoadFinish += StartTimer;

            StopTimer();
        }

        if (BgInteractableCollection.instance)
        {
            BgInteractableCollection.instance.onLevelFinishAction += OnLevelFinish;
            BgInteractableCollection.instance.onInteractableClickAction += OnInteractableClick;
        }

        levelIsDone = false;

        onDoTweenChange += Test;
    }

    void OnDisable()
    {
        if (startTimer)
        {
            if (timerText != null)
            {
                if (timerTween != null)
                {
                    timerTween.Kill(true);
                }
            }
        }
        else
        {
            LevelManager.instance.onLevelLoad -= StartTimer;
            StopTimer();
        }

        if (SoundManager.instance)
        {
            SoundManager.instance.StopSound(SoundItem.time_runnung_out_notification_tick);
        }

        if (BgInteractableCollection.instance)
        {
            BgInteractableCollection.instance.onLevelFinishAction -= OnLevelFinish;
            BgInteractableCollection.instance.onInteractableClickAction -= OnInteractableClick;
        }

        if (LevelManager.instance)
        {
            LevelManager.instance.onLevelLoad -= LoadingFinish;
            LevelManager.instance.onLoadFinish -= StartTimer;
        }

        onDoTweenChange -= Test;

    }

    /// <summary>
    /// The bonus goal fires when more than 1 and less than 2 seconds remain, which the display
    /// shows as 00:01.
    /// </summary>
    void OnLevelFinish()
    {
        if (currentTime > 1 && currentTime < 2)
        {
            OnAchievementIncrement?.Invoke(GoalType.BEAT_LEVEL_LAST_SECOND, 1);
        }

        levelIsDone = true;
    }

    void Update()
    {
        // Add Time DEBUG
        if (Input.GetKeyDown(KeyCode.T))
        {
            AddTime();
        }
    }

    /// <summary>
    /// Clearing doTween makes the countdown loop treat the warning as shown. If the new time is
    /// above timeNotification, the loop runs its reset branch, which sets doTween back to true.
    /// </summary>
    public void AddTime()
    {
        currentTime += timeAddAmmount;

        doTween = false;
    }

    public void LoadingFinish()
    {
        Debug.Log("Loading Finish_1");
    }

    /// <summary>
    /// A fresh level always starts from its listed value after a 2 second delay, replacing any
    /// countdown in progress.
    /// </summary>
    public void StartTimer()
    {
        if (startTimerCo != null)
        {
            Debug.Log("Stop Timer : StartTimer()");
            StopCoroutine(startTimerCo);
        }

        Debug.Log("Current level index: " + LevelOrder.instance.GetCurrentLevelIndex());

        startTimerCo = StartTimerCo(timerStartingValues[LevelOrder.instance.GetCurrentLevelIndex()], 2f);

        if (gameObject.activeInHierarchy)
            StartCoroutine(startTimerCo);
    }

    /// <summary>
    /// Stopping the coroutine freezes currentTime and resets nothing else, so ResumeTime can
    /// continue from it.
    /// </summary>
    public void PauseTime()
    {
        Debug.Log("PauseTime");

        if (startTimerCo != null)
        {
            Debug.Log("Stop Timer : PauseTime()");
            StopCoroutine(startTimerCo);
        }
    }

    /// <summary>
    /// Restarts from the remaining time after 1 second and re-arms the warning through doTween.
    /// </summary>
    public void ResumeTime()
    {
        Debug.Log("ResumeTime");

        if (startTimerCo != null)
        {
            Debug.Log("Stop Timer : ResumeTime()");
            StopCoroutine(startTimerCo);
        }

        startTimerCo = StartTimerCo(currentTime, 1);

        if (gameObject.activeInHierarchy)
        {
            doTween = true;

            StartCoroutine(startTimerCo);
        }
    }

    /// <summary>
    /// Besides stopping the coroutine, clears startTimer and removes all warning effects and the
    /// tick sound, leaving the text at its normal size and color.
    /// </summary>
    public void StopTimer()
    {
        Debug.Log("Stop Level Timer");

        if (startTimerCo != null)
        {
            Debug.Log("Stop Timer : StopTimer()");
            StopCoroutine(startTimerCo);
        }

        startTimer = false;

        if (timerText != null)
        {
            if (timerTween != null)
            {
                timerTween.Kill(true);
            }

            timerText.transform.localScale = Vector3.one;
            timerText.color = defaultTextColor;
        }

        if (timerTween != null)
        {
            if (timerTween.IsPlaying())
            {
                timerTween.Kill(true);
            }
        }

        if (clockGraphic != null)
        {
            clockGraphic.DOKill(true);
        }

        if (uiParticle)
        {
            uiParticle.gameObject.SetActive(false);
        }

        if (SoundManager.instance)
        {
            SoundManager.instance.StopSound(SoundItem.time_runnung_out_notification_tick);
        }
    }

    /// <summary>
    /// Called on each step of the yoyo loop. The flag alternates, so the tick plays on every second
    /// step, once per full pulse, starting with the first step because the flag is set true when
    /// the tween is built.
    /// </summary>
    private void PlayTimeTikingSound()
    {
        if (canPlayTikSound)
        {
            canPlayTikSound = false;

            if (SoundManager.instance)
            {
                Debug.Log("Play Sound");
                SoundManager.instance.PlaySound(SoundItem.time_runnung_out_notification_tick, false, 1f);
            }
        }
        else
        {
            canPlayTikSound = true;
        }
    }

    /// <summary>
    /// Kill callback of the warning tween, so every kill of it also resets the text, clock,
    /// particle and sound.
    /// </summary>
    private void StopTimeTikingSound()
    {
        if (SoundManager.instance)
        {
            SoundManager.instance.StopSound(SoundItem.time_runnung_out_notification_tick);
        }

        timerText.transform.localScale = Vector3.one;
        timerText.color = defaultTextColor;

        if (clockGraphic != null)
        {
            clockGraphic.DOKill(true);
        }

        if (uiParticle)
        {
            uiParticle.gameObject.SetActive(false);
        }
    }

    private bool canPlayTikSound = false;

    /// <summary>
    /// Sets currentTime to duration and shows it before waiting, so the display is correct during
    /// the delay. Each frame subtracts Time.deltaTime and clamps at zero, so the loop ends exactly
    /// at 0 and then calls TimeIsUp.
    /// </summary>
    IEnumerator StartTimerCo(float duration, float delay)
    {
        currentTime = duration;
        DisplayTime(currentTime);

        yield return new WaitUntil(() => startTimer = true);

        yield return new WaitForSeconds(delay);

        while (currentTime > 0)
        {
            currentTime -= Time.deltaTime;
            currentTime = Mathf.Clamp(currentTime, 0, Mathf.Infinity);
            DisplayTime(currentTime);

            // Starts the warning once per crossing: doTween goes false, so later frames under the
            // threshold skip this block.
            if (currentTime <= timeNotification && doTween == true)
            {
                doTween = false;

                if (timerText != null)
                {
                    // An endless yoyo sequence that tweens the color to red and the scale to
                    // scaleToValue over scaleSpeed seconds, then back again.
                    timerTween = DOTween.Sequence().
                        SetEase(Ease.InOutSine).
                        SetLoops(-1, LoopType.Yoyo).
                        Join(timerText.DOColor(Color.red, scaleSpeed)).
                        Join(timerText.transform.DOScale(scaleToValue, scaleSpeed));

                    canPlayTikSound = true;

                    timerTween.OnStepComplete(() =>
                    {
                        PlayTimeTikingSound();
                    }
                    );

                    timerTween.OnKill(() =>
                    {
                        StopTimeTikingSound();
                    });

                }

                if (clockGraphic != null)
                {
                    clockGraphic.DOShakePosition(0.5f, 5f, 20, 90, false, true).SetLoops(-1);
                }

                if (uiParticle)
                {
                    uiParticle.gameObject.SetActive(true);
                }
            }
            else if (currentTime > timeNotification && doTween == false)
            {
                // Time was raised above the threshold while the warning ran, so this removes all
                // its effects and re-arms it.
                doTween = true;

                if (timerText != null)
                {
                    timerTween.SetLoops(0);
                    timerTween.Kill(true);

                    timerText.transform.localScale = Vector3.one;
                    timerText.color = defaultTextColor;
                }

                if (clockGraphic != null)
                {
                    clockGraphic.DOKill(true);
                }

                if (uiParticle)
                {
                    uiParticle.gameObject.SetActive(false);
                }

                if (SoundManager.instance)
                {
                    SoundManager.instance.StopSound(SoundItem.time_runnung_out_notification_tick);
                }
            }

            yield return new WaitForEndOfFrame();
        }

        // Re-arms the warning for the next countdown before the end effects are removed.
        doTween = true;

        if (timerText != null)
        {
            timerTween.SetLoops(0);
            timerTween.Kill(true);
        }

        if (clockGraphic != null)
        {
            clockGraphic.DOKill(true);
        }


        TimeIsUp();
    }

    void Test(bool state)
    {
        Debug.Log("Promena stanja tweena,state: " + state);
    }

    private delegate void OnDoTweenChange(bool state);

    /// <summary>
    /// Example: 125.7 seconds gives 2 minutes and 5 seconds, shown as 02:05. Minutes are capped at
    /// 60, so any time of an hour or more shows 60 minutes.
    /// </summary>
    void DisplayTime(float timeToDisplay)
    {
        float min = Mathf.Clamp(Mathf.FloorToInt(timeToDisplay / 60), 0, 60);
        float sec = Mathf.Clamp(Mathf.FloorToInt(timeToDisplay % 60), 0, 60);

        string displayString;

        displayString = string.Format("{0:00}:{1:00}", min, sec);

        if (timerText != null)
            timerText.text = displayString;

    }

    /// <summary>
    /// Opens the time-out dialog and closes the gameplay menu, unless the level finished first.
    /// </summary>
    public void TimeIsUp()
    {
        if (levelIsDone)
        {
            return;
        }

        if (SoundManager.instance)
        {
            SoundManager.instance.StopSound(SoundItem.time_runnung_out_notification_tick);
        }

        UIManager.instance.showDialog.Invoke(DialogIDs.TimeOutDialog);
        UIManager.instance.closeDialog.Invoke(DialogIDs.GamePlayMenu);
    }

    /// <summary>
    /// Plays the time button animation only when the inventory has a positive time balance.
    /// </summary>
    public void UseTimeEffect()
    {
        if (EconomyManager.instance.inventory.timeBalance > 0)
        {
            timeButtonAnimator.SetTrigger("play");
        }
    }

    /// <summary>
    /// Leaving the app stops the countdown; returning resumes it, if it was running with time left,
    /// from the remaining time with a 1 second delay.
    /// </summary>
    private bool resumeAfterAppPause;

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // The OR keeps the flag if a second pause arrives before a resume, because StopTimer
            // clears startTimer and recomputing alone would lose it.
            resumeAfterAppPause = resumeAfterAppPause || (startTimer && currentTime > 0);
            StopTimer();
        }
        else
        {
            if (resumeAfterAppPause)
            {
                resumeAfterAppPause = false;
                ResumeTime();
            }
        }
    }

}
