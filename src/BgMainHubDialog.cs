/*
 * Drives the main hub screen. It decides which play controls are shown from saved per-profile
 * completion flags, keeps the energy counter, fill bar, recharge timer and play button in step
 * with the energy system, and mirrors offer and event flags as icons on the icons panel. Enabling
 * it subscribes to task activation and starts a coroutine that holds the hub disabled until the
 * tutorial object exists and any star tutorial is done; only then are events and the UI queue
 * checked. Disabling it clears the enabled flag and unsubscribes, and play clicks stop button
 * effects, fade music, log analytics and raise onPlayLevel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using DorbeRia;
using TMPro;
using Spine.Unity;
using Spine;
using DG.Tweening;

public class BgMainHubDialog : MonoBehaviour
{
    /// <summary>
    /// Set to the latest instance in Awake; other code reaches the hub through it.
    /// </summary>
    public static BgMainHubDialog instance;
    public delegate void HideMainHubIcons();
    public static event HideMainHubIcons OnHideMainHubIcons;
    public Button playButton;
    public Image playButtonShadow;
    public Button playButtonNoLevels;
    public GameObject playButtonNoEnergy;
    public Animator dialogAnimator;
    public Button taskNotificationButton;
    public TextMeshProUGUI taskName;
    public TextMeshProUGUI taskDescription;
    public Image taskImage;
    public Image upgradeIndicatorArrow;
    public Vector2 upgradeIndicatorArrowOffset;

    public BgTasks currentTask;

    /// <summary>
    /// Copy of the energy system's current energy, refreshed in UpdateEnergyAmmount.
    /// </summary>
    public int energyAmmount;
    public int maxEnergyAmmount;
    public Image energyFillImage;
    public TextMeshProUGUI ammountText;
    public GameObject energyTimeBar;
    public TextMeshProUGUI energyTimer;

    /// <summary>
    /// Local Y targets for the timer bar: x while energy is below max, y when energy is full.
    /// </summary>
    public Vector2 energyTimeBarMinMaxPos;
    [Space(15)]
    public UnityEvent onPlayLevel;

    public Button taskButton;
    public BgRateUsButton rateUsButton;
    public GameObject freeRefillButton;
    public GameObject noMistakesIcon;
    public GameObject specialOffer;
    public GameObject dailyOffer;
    public delegate void WaverToggle(int id, bool toggle);
    /// <summary>
    /// Raised from UpdateButtonsStatus with id 1 for the star purchase button and id 2 for the
    /// energy purchase button, together with whether that button should wave.
    /// </summary>
    public static event WaverToggle OnWaverToggle;
    /// <summary>
    /// Handle of the WaitForNextStep run started in OnEnable, kept so StopEventWindows can stop it
    /// before events and the UI queue are checked.
    /// </summary>
    public Coroutine nextStepCoroutine;
    /// <summary>
    /// Lets the first-time-user analytics event fire on the first play click of this instance only.
    /// </summary>
    private bool ftuPlayButton = true;

    /// <summary>
    /// These two flags make the timer bar tween only when energy crosses max. Their starting values
    /// mean the first drop below max moves the bar, but a first update at full energy does not.
    /// </summary>
    private bool doTweenDown = true;
    private bool doTweenUp = false;
    /// <summary>
    /// False until WaitForNextStep finishes, and reset on disable.
    /// </summary>
    [HideInInspector] public bool isMainHubEnabled;

    private void Awake()
    {
        instance = this;
        // The event is replaced here, so listeners set in the Inspector are not kept and listeners
        // must be added from code after Awake.
        onPlayLevel = new UnityEvent();

        taskNotificationButton.onClick.AddListener(() =>
        {
            TaskNotificationButtonClick();
        });

        playButton.onClick.AddListener(() =>
        {
            OnPlayClick();
        });
    }

    public bool AllLevelsFinishedStandard
    {
        get
        {
            // True only when the standard completion key exists and holds true, whatever edition
            // is running.
            return PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "allLevelFinished_standard") && PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "allLevelFinished_standard");
        }
    }

    public bool AllLevelsFinished
    {
        get
        {
            // The key is chosen by edition (demo, standard or collectors); a key that has never
            // been written yields false.
            if (BgDayController.instance.isDemo)
            {
                if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "allLevelFinished_demo"))
                    return PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "allLevelFinished_demo");
            }
            else
            {
                if (!BgDayController.instance.isCollectorsEdition)
                {
                    if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "allLevelFinished_standard"))
                        return PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "allLevelFinished_standard");
                }
                else if (BgDayController.instance.isCollectorsEdition)
                {
                    if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "CELevelsFinished"))
                        return PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "CELevelsFinished");
                }
            }

            return false;
        }
        set
        {
            // Writes only the running edition's key, the same one the getter reads.
            if (BgDayController.instance.isDemo)
                PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "allLevelFinished_demo", value);
            else
            {
                if (!BgDayController.instance.isCollectorsEdition)
                    PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "allLevelFinished_standard", value);
                else if (BgDayController.instance.isCollectorsEdition)
                    PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "CELevelsFinished", value);
            }
        }
    }

    private void OnEnable()
    {
        if (playButtonNoLevels != null)
        {
            bool disablePlayicon = true;
            // Completion of either the running edition or the standard game counts as all levels
            // finished.
            if (AllLevelsFinished || AllLevelsFinishedStandard)
            {
                Debug.Log("Main Hub All levels finished");
                disablePlayicon = true;
            }
            else
            {
                Debug.Log("Main Hub All levels NOT finished");
                disablePlayicon = false;
            }

            // Collectors Version
            if (AllLevelsFinishedStandard && BgDayController.instance.isCollectorsEdition)
            {
                // In the collectors edition a finished regular game clears the flag again, unless
                // the check below finds the collectors levels finished.
                if (PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "RegularGameFinish"))
                {
                    Debug.Log("Regular game finished");
                    disablePlayicon = false;
                }
            }

            // Show for CE
            if (!disablePlayicon)
            {
                if (PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "CELevelsFinished"))
                {
                    Debug.Log("CE levels finished");
                    disablePlayicon = true;
                }
            }

            // Example: in the standard edition with the standard key true, the flag ends true and
            // the no-levels button's parent is shown; with no keys set it ends false and that
            // parent is hidden.
            if (disablePlayicon)
            {
                Debug.Log("Disable play icon");
                playButtonNoLevels.transform.parent.gameObject.SetActive(disablePlayicon);
            }
            else
            {
                Debug.Log("Enable play icon");
                playButtonNoLevels.transform.parent.gameObject.SetActive(false);
            }

            // Check if demo
            if (PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "DemoFinish"))
            {
                if(BgDayController.instance.isDemo)
                {
                    taskButton.gameObject.SetActive(false);
                    playButtonNoLevels.gameObject.SetActive(false);
                    playButton.gameObject.SetActive(false);
                }
            }

            // Check if CE
            if (PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "CollectorsFinish"))
            {
                if (BgDayController.instance.isCollectorsEdition)
                {
                    taskButton.gameObject.SetActive(false);
                    playButtonNoLevels.gameObject.SetActive(false);
                    playButton.gameObject.SetActive(false);
                }
            }

            // Standard
            if (PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "StandardFinish"))
            {
                if (!BgDayController.instance.isCollectorsEdition && !BgDayController.instance.isDemo)
                {
                    taskButton.gameObject.SetActive(false);
                    playButtonNoLevels.gameObject.SetActive(false);
                    playButton.gameObject.SetActive(false);
                }
            }
        }

        // The first child of the notification button is hidden each time the hub is enabled.
        if (taskNotificationButton && taskNotificationButton.transform.GetChild(0))
            taskNotificationButton.transform.GetChild(0).gameObject.SetActive(false);

        Debug.Log("Task notification button set");
        if (BgDayController.instance != null)
            BgDayController.instance.activateTaskAction += UpdateTaskNotification;
        Debug.Log("Task icon subscribed");

        Debug.Log("Calling next step coroutine");
        nextStepCoroutine = StartCoroutine(WaitForNextStep());
    }

    IEnumerator LateShowIcon()
    {
        yield return new WaitForEndOfFrame();
        BGIconsPanel.Instance.ShowIcon(IconName.FREE_REFILL);
    }

    /// <summary>
    /// Holds isMainHubEnabled false until the tutorial object exists and, if the star tutorial was
    /// started, until step 6 is done; only then are the events and the UI queue checked.
    /// </summary>
    IEnumerator WaitForNextStep()
    {
        Debug.Log("Wait for next step coroutine");
        // The hub stays not enabled while this waits for the tutorial object.
        yield return new WaitUntil(() => BG_TutorialObject.instance != null);
        bool starUI = false;
        // The star tutorial (step 4) starts only if the step exists, is not done, and the player
        // holds at least one star.
        var starKey = BG_TutorialObject.instance.GetTutorialStep(4);
        if(starKey != null)
        {
            if (!starKey.isDone)
            {
                if (Economy.EconomyManager.instance)
                {
                    if (Economy.EconomyManager.instance.inventory.starsBalance > 0)
                    {
                        starUI = true;
                        BG_TutorialObject.instance.StartStarTutorial(4);
                    }
                }
            }
        }

        if(starUI)
        {
            var storyTutorial = BG_TutorialObject.instance.GetTutorialStep(6);
            // After starting it, the hub waits until tutorial step 6 is done before enabling
            // itself.
            yield return new WaitUntil(() => storyTutorial.isDone);
        }
        Debug.Log("Finished checking for tutorials");

        Debug.Log("Finished checking collectors edition");

        isMainHubEnabled = true;
        Debug.Log("Main Hub is enabled and ready");

        // Event checks and the UI queue run only after the flag is set, and are skipped if
        // StopEventWindows stops this coroutine first.
        BG_EventController.Instance.CheckForUnlockedEvents();
        BG_EventController.Instance.ShowEventDialogue();
        UIManager.instance.CheckQueue();
    }

    public void StopEventWindows()
    {
        StopCoroutine(nextStepCoroutine);
    }

    IEnumerator StartStarTutorialAnyway()
    {
        yield return new WaitForSeconds(1.0f);
        BG_TutorialObject.instance.StartStarTutorial(4);
    }

    IEnumerator RateUsButtonCoroutine()
    {
        yield return new WaitForSeconds(0.3f);
        rateUsButton.GetComponent<Animator>().SetTrigger("showButton");
    }

    IEnumerator FreeRefillButtonCoroutine()
    {
        yield return new WaitForSeconds(0.3f);
        freeRefillButton.GetComponent<Animator>().SetTrigger("showButton");
    }

    IEnumerator UpdateButtonsCoroutine()
    {
        yield return new WaitForSeconds(1.0f);
        UpdateButtonsStatus();
    }

    void Start()
    {
        // Start runs once, so these subscriptions are made a single time and are not removed in
        // this class. The two direct updates fill the UI before any change event arrives.
        BG_EventController.OnEnableLevelsInRowEvent += ShowLevelsInRowEventButton;
        BG_EventController.OnEnableSpecialOfferEvent += ShowSpecialOffer;
        BG_EventController.OnEnableDailyOfferEvent += ShowDailyOffer;
        BG_EnergySystem.Instance.OnEnergyChange += UpdateEnergyAmmount;
        BG_EnergySystem.Instance.OnRechargeTimeChange += UpdateEnergyTime;
        UpdateEnergyAmmount();
        UpdateEnergyTime();
    }

    public void ShowLevelsInRowEventButton(bool show)
    {
        if (show)
            BGIconsPanel.Instance.ShowIcon(IconName.FLAWLESS);
        else
            BGIconsPanel.Instance.HideIcon(IconName.FLAWLESS);
    }

    IEnumerator ShowLevelsInRowEventButtonCoroutine(bool show)
    {
        yield return new WaitForSeconds(0.3f);
        noMistakesIcon.GetComponent<Animator>().ResetTrigger("show_button");
        noMistakesIcon.GetComponent<Animator>().ResetTrigger("hideButton");
        if (show)
            noMistakesIcon.GetComponent<Animator>().SetTrigger("show_button");
        else
            noMistakesIcon.GetComponent<Animator>().SetTrigger("hideButton");
    }

    public void ShowSpecialOffer(bool show)
    {
        if(show)
            BGIconsPanel.Instance.ShowIcon(IconName.SPECIAL_OFFER);
        else
            BGIconsPanel.Instance.HideIcon(IconName.SPECIAL_OFFER);
    }

    IEnumerator ShowSpecialOfferCoroutine(bool show)
    {
        yield return new WaitForSeconds(0.3f);
        if (show)
            specialOffer.GetComponent<Animator>().SetTrigger("showButton");
        else
            specialOffer.GetComponent<Animator>().SetTrigger("hideButton");
    }

    public void ShowDailyOffer(bool show)
    {
        if (show)
            BGIconsPanel.Instance.ShowIcon(IconName.DAILY_OFFER);
        else
            BGIconsPanel.Instance.HideIcon(IconName.DAILY_OFFER);
    }

    IEnumerator ShowDailyOfferIconCoroutine(bool show)
    {
        yield return new WaitForSeconds(0.3f);
        if (show)
            dailyOffer.GetComponent<Animator>().SetTrigger("showButton");
        else
            dailyOffer.GetComponent<Animator>().SetTrigger("hideButton");
    }

    public void UpdateButtonsStatus()
    {
        // Star Purchase Button
        if (Economy.EconomyManager.instance.inventory.starsBalance >= BgDayController.instance.GetCurrentTask().taskPrice && BG_EnergySystem.Instance.currentEnergy < 20)
        {
            OnWaverToggle?.Invoke(1, true);
        }
        else
        {
            OnWaverToggle?.Invoke(1, false);
        }

        // Energy Purchase Button
        if (Economy.EconomyManager.instance.inventory.starsBalance < BgDayController.instance.GetCurrentTask().taskPrice && BG_EnergySystem.Instance.currentEnergy >= 20)
        {
            OnWaverToggle?.Invoke(2, true);
        }
        else
        {
            OnWaverToggle?.Invoke(2, false);
        }
    }

    public void StartPlayButtonEffect()
    {
        playButton.GetComponent<BgPlayButtonCheck>().CheckPlay();
    }

    private void OnDisable()
    {
        isMainHubEnabled = false;

        if(taskNotificationButton && taskNotificationButton.GetComponent<Animator>())
            taskNotificationButton.GetComponent<Animator>().Play("DefaultState");
        if (BgDayController.instance != null)
            BgDayController.instance.activateTaskAction -= UpdateTaskNotification;
    }

    public void UpdateEnergyTime()
    {
        // Below max, the countdown to the next energy point is shown; at max, the full
        // regeneration period is shown. Only minutes and seconds are formatted, so 95 seconds
        // shows as 01:35.
        if(BG_EnergySystem.Instance.currentEnergy < BG_EnergySystem.Instance.maxEnergy)
        {
            TimeSpan remainingTime = TimeSpan.FromSeconds(BG_EnergySystem.Instance.remainingTimeToCollectEnergy);
            energyTimer.text = string.Format("{0:D2}:{1:D2}", remainingTime.Minutes, remainingTime.Seconds);
        }
        else if(BG_EnergySystem.Instance.currentEnergy >= BG_EnergySystem.Instance.maxEnergy)
        {
            TimeSpan remainingTime = TimeSpan.FromSeconds(BG_EnergySystem.Instance.regenerateRate);
            energyTimer.text = string.Format("{0:D2}:{1:D2}", remainingTime.Minutes, remainingTime.Seconds);
        }
    }

    public void UpdateEnergyAmmount()
    {
        if (BG_EnergySystem.Instance.currentEnergy < BG_EnergySystem.Instance.maxEnergy)
        {
            // Tweens to the lower position only on the first update below max after having been
            // full; the reverse flag is armed for the next time energy fills.
            if (doTweenDown)
            {
                energyTimeBar.transform.DORestart(true);
                energyTimeBar.transform.DOLocalMoveY(energyTimeBarMinMaxPos.x, 1.0f);
                energyTimeBar.transform.DOPlay();

                doTweenDown = false;
            }

            doTweenUp = true;
        }
        else if(BG_EnergySystem.Instance.currentEnergy >= BG_EnergySystem.Instance.maxEnergy)
        {
            if (doTweenUp)
            {
                energyTimeBar.transform.DORestart(true);
                energyTimeBar.transform.DOLocalMoveY(energyTimeBarMinMaxPos.y, 1.0f);
                energyTimeBar.transform.DOPlay();

                doTweenUp = false;
            }

            doTweenDown = true;
        }


        energyAmmount = BG_EnergySystem.Instance.currentEnergy;
        ammountText.text = energyAmmount.ToString() + "/" + BG_EnergySystem.Instance.maxEnergy.ToString();

        // The float casts keep the ratio fractional: 45 of 100 gives 0.45, where integer division
        // would give 0.
        energyFillImage.fillAmount = (float)energyAmmount / (float)BG_EnergySystem.Instance.maxEnergy;

        // 20 energy is the play threshold here, matching the checks in UpdateButtonsStatus and
        // OutOfStarsButtonClick.
        if (energyAmmount < 20)
        {
            playButton.interactable = false;
            playButtonNoEnergy.SetActive(true);
        }
        else if(energyAmmount >= 20)
        {
            playButtonNoEnergy.SetActive(false);
            playButton.interactable = true;
        }
    }

    public void OnPlayClick()
    {
        if(CameraMoveController.instance)
        {
            CameraMoveController.instance.ZoomOutLearp();
        }

        if (SoundManager.instance)
        {
            SoundManager.instance.PlaySound(SoundItem.play_button_energy);
            SoundManager.instance.FadeOutSound(SoundItem.bg_cq_map_01, 1.5f);
            SoundManager.instance.FadeOutSound(SoundItem.ambience_countryside, 1.5f);
        }

        // The wave effect is stopped and disabled, and its scale is reset so the button is left at
        // normal size.
        if(playButton.GetComponent<BGWaver>())
        {
            playButton.GetComponent<BGWaver>().Stop();
            playButton.GetComponent<BGWaver>().enabled = false;
            playButton.transform.localScale = Vector3.one;
        }

        if(playButtonShadow != null && playButtonShadow.GetComponent<BGWaver>())
        {
            playButtonShadow.GetComponent<BGWaver>().Stop();
            playButtonShadow.GetComponent<BGWaver>().enabled = false;
            playButtonShadow.transform.localScale = Vector3.one;
        }

        // The regular click event is logged on every click, while the first-time-user variant
        // below is logged once per instance.
        FirebaseAnalyticsEvents.LogDependentEvent("play_next_lv_btn", FirebaseAnalyticsEvents.LogType.RegularOnly, FirebaseAnalyticsEvents.Suffix._click);

        if (ftuPlayButton)
        {
            ftuPlayButton = false;
            FirebaseAnalyticsEvents.LogDependentEvent("play_next_lv_btn", FirebaseAnalyticsEvents.LogType.FtuOnly, FirebaseAnalyticsEvents.Suffix._click);
        }

        // Listeners run last, after sound, effects and analytics are handled.
        onPlayLevel.Invoke();
    }

    IEnumerator LateClose()
    {
        yield return new WaitForSeconds(3.0f);
        taskNotificationButton.GetComponent<Animator>().SetTrigger("CloseDialog");
    }

    void TaskNotificationButtonClick()
    {
        taskNotificationButton.GetComponent<Animator>().SetTrigger("CloseDialog");
        
        // The tasks dialog is shown and the hub closed through the UI manager's delayed calls.
        UIManager.instance.ShowDialogWithDelay(DialogIDs.TasksDialog);
        UIManager.instance.CloseDialogWithDelay(DialogIDs.MainHub);
    }

    void UpdateTaskNotification()
    {
        Debug.Log("Update task notification");
        currentTask = BgDayController.instance.GetCurrentTask();
        if (currentTask != null)
        {
            // A task priced at 0 leaves the task UI unchanged, but the notification still closes
            // three seconds later.
            if(currentTask.taskPrice != 0)
                UpdateTaskUI();
        }
        StartCoroutine(LateClose());
    }

    void UpdateTaskUI()
    {
        if (taskName != null)
        {
            taskName.text = currentTask.taskName;
        }
        if (taskDescription != null)
        {
            taskDescription.text = currentTask.localizedText.textData;
        }
        if (taskImage != null && currentTask.taskSprite != null)
        {
            taskImage.sprite = currentTask.taskSprite;
        }
    }

    public void ResetAnimatorTriggers()
    {
        dialogAnimator.ResetTrigger("ShowDialog");
        dialogAnimator.ResetTrigger("CloseDialog");
    }

    public void FirebaseOnTaskButtonClick()
    {
        FirebaseAnalyticsEvents.LogDependentEvent("task_button", FirebaseAnalyticsEvents.LogType.RegularOnly, FirebaseAnalyticsEvents.Suffix._click);
    }

    public void FirebaseOnSettingsButtonClick()
    {
        FirebaseAnalyticsEvents.LogDependentEvent("settings_button", FirebaseAnalyticsEvents.LogType.RegularOnly, FirebaseAnalyticsEvents.Suffix._click);
    }

    public void OutOfStarsButtonClick()
    {
        // Opens the out-of-stars dialog only when stars fall short of the current task's price
        // while energy is at least 20, the same case that waves button 2.
        if (Economy.EconomyManager.instance.inventory.starsBalance < BgDayController.instance.GetCurrentTask().taskPrice && BG_EnergySystem.Instance.currentEnergy >= 20 && UIManager.instance)
            UIManager.instance.showDialog.Invoke(DialogIDs.OutOfStarsHubDialog);
    }
}
