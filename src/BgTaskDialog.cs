/*
 * Shows the current day's task, a progress bar over that day's tasks, the energy level and a start
 * button that spends stars. OnEnable works out progress from the day's task list, sometimes
 * starting one task's worth lower so FillProgressBar can animate the latest completion. It then
 * fills the done, real and fake task panels and, for a few hard-coded day and task IDs, raises or
 * trims the star balance to match the task price. SpendStar deducts the price and raises
 * OnAchievementIncrement. OnTaskActivation then moves newTask into oldTask, sets doSwapAnimation,
 * closes the dialog and plays the cutscene, so the next opening runs the swap animation.
 * Coroutines wait on timers, or on the start button becoming active, before touching the UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using TorbeNex.AdsSystem;
using Economy;
using DorbeRia;

public class BgTaskDialog : MonoBehaviour
{
	public static BgTaskDialog instance;
	public delegate void AchievementIncrement(GoalType type, int amount);
    /// <summary>
    /// Raised by SpendStar with GoalType.STARS_SPENT and the price of the task just paid for.
    /// </summary>
    public static event AchievementIncrement OnAchievementIncrement;

    public GameObject taskList;
    public CanvasGroup taskRealCanvasGroup;
    public CanvasGroup taskDoneCanvasGroup;
    /// <summary>
    /// Shown together with the done panel while the real panel is hidden during the swap; it holds
    /// the new task's data.
    /// </summary>
    public CanvasGroup taskFakeCanvasGroup;
    public Animator taskAnimator;
    [Space(10)]
    public Image taskImage;
    public TextMeshProUGUI taskName;
    public TextMeshProUGUI starAmmount;
    [Space(10)]
    public Image taskImageFake;
    public TextMeshProUGUI taskNameFake;
    public TextMeshProUGUI starAmmountFake;
    [Space(10)]
    public Image taskImageDone;
    public TextMeshProUGUI taskNameDone;
    public TextMeshProUGUI starAmmountDone;
    [Space(10)]
    public TextMeshProUGUI dayNumber;
    public Button taskStart;

    [Space(10)]
    public BgTasks oldTask;
    public BgTasks newTask;

    [Space(10)]
    public bool doSwapAnimation;

    public Image fillImage;

    [Space(10)]
    public Image particleProgress;

    public Image energyFillImage;
    public TextMeshProUGUI energyText;

    public GameObject outOfStarsButton;
    public TextMeshProUGUI outOfStartText;
    public Animator outOfStarAnimator;

    /// <summary>
    /// Reset to true on every enable and cleared by SpendStar, so each opening allows one spend
    /// attempt.
    /// </summary>
    bool canSpendStar;

    [Space(10)]
    public GameObject midGiftBox;
    public GameObject midGiftBoxOpen;

    [Space(10)]
    public List<GiftTriger> giftTriggersAt;

    [Space(10)]
    public TextMeshProUGUI coinsPackagePreview;
    public TextMeshProUGUI hintPackagePreview;
    public TextMeshProUGUI energyPackagePreview;

    private void Awake()
    {
        instance = this;
    }

	private void OnEnable()
    {
        // A task counts toward the total when it is not after the intro cutscene or when it has a
        // price; it counts as finished only when done and not after the intro cutscene. For
        // example, one free after-intro task plus two normal tasks with one done gives 1 / 2 =
        // 0.5.
        float finishedTasks = 0;
        float tasksAmmount = 0;
        foreach (BgTasks task in BgDayController.instance.GetCurrentDay().tasks)
        {
            if (!task.isAfterIntroCutscene || task.taskPrice > 0)
            {
                tasksAmmount++;
            }

            if (task.isDone && !task.isAfterIntroCutscene)
            {
                finishedTasks++;
            }
        }

        // Float division: if no task counts, 0 / 0 yields NaN.
        float fillProgress = finishedTasks / tasksAmmount;

        // The per-profile playTaskAnimation flag starts the bar one task's worth lower; with 3 of
        // 4 done it starts at 0.5 and FillProgressBar animates it to 0.75. The flag is then
        // cleared, so the animation plays once.
        if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "playTaskAnimation"))
        {
            if (PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "playTaskAnimation"))
            {
                fillImage.fillAmount = fillProgress - ((1f / tasksAmmount));
                // A start value of exactly 0 skips the animation here.
                if (fillImage.fillAmount != 0)
                {
                    StartCoroutine(FillProgressBar());
                }
                PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "playTaskAnimation", false);
            }
            else
            {
                fillImage.fillAmount = fillProgress;
            }
        }
        else
        {
            fillImage.fillAmount = fillProgress;
        }

        canSpendStar = true;
        newTask = BgDayController.instance.GetCurrentTask();

        // The casts keep the division from truncating; 3 of 5 energy gives 0.6.
        energyFillImage.fillAmount = (float)BG_EnergySystem.Instance.currentEnergy / (float)BG_EnergySystem.Instance.maxEnergy;
        energyText.text = BG_EnergySystem.Instance.currentEnergy.ToString() + "/" + BG_EnergySystem.Instance.maxEnergy.ToString();

        if(oldTask != null)
        {
            // The done panel falls back to taskDescription when the task has no localized text.
            taskImageDone.sprite = oldTask.taskSprite;

            if(oldTask.localizedText != null)
            {
                taskNameDone.text = oldTask.localizedText.textData;
            }
            else
            {
                taskNameDone.text = oldTask.taskDescription;
            }

            starAmmountDone.text = oldTask.taskPrice.ToString();
        }

        if(newTask != null)
        {
            // The real and fake panels both receive the new task; the fake one is what stays
            // visible during the swap.
            taskImage.sprite = newTask.taskSprite;

            taskName.text = newTask.localizedText.textData;

            starAmmount.text = newTask.taskPrice.ToString();

            taskImageFake.sprite = newTask.taskSprite;

            taskNameFake.text = newTask.localizedText.textData;

            starAmmountFake.text = newTask.taskPrice.ToString();

            //Try to re-adjust the Starts if stars are already rewarded somehow:
            if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "allLevelFinished_standard"))
            {
                // For days 5 to 8 of a profile that has finished all standard levels, the balance
                // is pulled toward exactly the task price.
                if (BgDayController.instance.GetCurrentDay().dayID == 5
                    || BgDayController.instance.GetCurrentDay().dayID == 6
                    || BgDayController.instance.GetCurrentDay().dayID == 7
                    || BgDayController.instance.GetCurrentDay().dayID == 8)
                {
                    //if we have more:
                    if (Economy.EconomyManager.instance.inventory.starsBalance - newTask.taskPrice > 0)
                    {
                        // A surplus is trimmed only at day 8, task 14: a balance of 7 for a price
                        // of 5 spends 2, so paying for the task leaves 0.
                        if (BgDayController.instance.GetCurrentDay().dayID == 8 && BgDayController.instance.GetCurrentTask().taskID == 14)
                        {
                            Debug.Log("Will have " + (Economy.EconomyManager.instance.inventory.starsBalance - newTask.taskPrice).ToString() + " extra stars, set stars to 0");
                            Economy.EconomyManager.instance.inventory.TryToSpendStars(Economy.EconomyManager.instance.inventory.starsBalance - newTask.taskPrice);
                        }
                    }

                    //if we have less:
                    if (Economy.EconomyManager.instance.inventory.starsBalance - newTask.taskPrice < 0)
                    {
                        Debug.Log("Will have " + (Economy.EconomyManager.instance.inventory.starsBalance - newTask.taskPrice).ToString() + " less stars, add needed stars");
                        // A shortfall is topped up on any of these days: a balance of 3 for a
                        // price of 5 adds |3 - 5| = 2.
                        Economy.EconomyManager.instance.inventory.AddStars(Mathf.Abs(Economy.EconomyManager.instance.inventory.starsBalance - newTask.taskPrice));
                    }
                }
            }

            //Try to re-adjust the Starts if stars are already rewarded somehow:
            if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "CELevelsFinished"))
            {

                //if we have more:
                if (Economy.EconomyManager.instance.inventory.starsBalance - newTask.taskPrice > 0)
                {
                    // Profiles with CELevelsFinished get the same treatment on any day, with the
                    // surplus trimmed only at day 9, task 4.
                    if (BgDayController.instance.GetCurrentDay().dayID == 9 && BgDayController.instance.GetCurrentTask().taskID == 4)
                    {
                        Debug.Log("Will have " + (Economy.EconomyManager.instance.inventory.starsBalance - newTask.taskPrice).ToString() + " extra stars, set stars to 0");
                        Economy.EconomyManager.instance.inventory.TryToSpendStars(Economy.EconomyManager.instance.inventory.starsBalance - newTask.taskPrice);
                    }
                }

                //if we have less:
                if (Economy.EconomyManager.instance.inventory.starsBalance - newTask.taskPrice < 0)
                {
                    Debug.Log("Will have " + (Economy.EconomyManager.instance.inventory.starsBalance - newTask.taskPrice).ToString() + " less stars, add needed stars");
                    Economy.EconomyManager.instance.inventory.AddStars(Mathf.Abs(Economy.EconomyManager.instance.inventory.starsBalance - newTask.taskPrice));
                }
            }

            // Demo profiles only have a shortfall topped up and are never trimmed.
            if(BgDayController.instance.isDemo)
            {
                if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "allLevelFinished_demo"))
                {
                    //if we have less:
                    if (Economy.EconomyManager.instance.inventory.starsBalance - newTask.taskPrice < 0)
                    {
                        Debug.Log("Will have " + (Economy.EconomyManager.instance.inventory.starsBalance - newTask.taskPrice).ToString() + " less stars, add needed stars");
                        Economy.EconomyManager.instance.inventory.AddStars(Mathf.Abs(Economy.EconomyManager.instance.inventory.starsBalance - newTask.taskPrice));
                    }
                }
            }
        }

        if(dayNumber != null && !dayNumber.text.Equals(BgDayController.instance.GetCurrentDay().dayID.ToString()))
        {
            // The displayed day is dayID minus 4, so dayID 5 shows "1".
            int day = BgDayController.instance.GetCurrentDay().dayID - 4;
            dayNumber.text = day.ToString();
            // Within a day's first tasks (taskID 2 or lower), if the first task is free the bar
            // and the saved fillProgress are reset to 0.
            if(BgDayController.instance.GetCurrentTask().taskID <= 2)
            {
                if (BgDayController.instance.GetCurrentDay().tasks[0].taskPrice == 0)
                {
                    fillImage.fillAmount = 0;
                    PlayerPrefs.SetFloat(BG_ProfileData.Instance.profileName + "fillProgress", 0);
                }
            }
        }

        // Both run as coroutines, so their work happens after OnEnable returns.
        PlaySwapAnimation();
        StartCoroutine(LateDoItButtonUpdate());

        UpdateGiftPackPreview(BgDayController.instance.GetCurrentDay().dayID);
    }

    private void UpdateGiftPackPreview(int dayID)
    {
     
    }

    IEnumerator LateGiftPackGraphicChange()
    {
        yield return new WaitForSeconds(1);

        if (midGiftBox != null)
            midGiftBox.SetActive(false);

        if (midGiftBoxOpen != null)
            midGiftBoxOpen.SetActive(true);
    }

    void GiftPackageState(bool state)
    {

    }

    /// <summary>
    /// Counts differently from OnEnable and FillProgressBar: a priced after-intro task is left out
    /// of the total here. The ratio is stored per profile under "fillProgress".
    /// </summary>
    void SaveFillProgress()
    {
        float finishedTasks = 0;
        float tasksAmmount = 0;
        foreach (BgTasks task in BgDayController.instance.GetCurrentDay().tasks)
        {
            if (!task.isAfterIntroCutscene)
            {
                tasksAmmount++;
            }

            if (task.isDone && !task.isAfterIntroCutscene)
            {
                finishedTasks++;
            }
        }

        float fillProgress = finishedTasks / tasksAmmount;

        PlayerPrefs.SetFloat(BG_ProfileData.Instance.profileName + "fillProgress", fillProgress);
    }

    private void OnDisable()
    {
        // Returns the out-of-stars animator to its default state so the next opening starts from
        // it.
        outOfStarAnimator.Play("Default_Out_Of_Stars");
    }

    IEnumerator LateDoItButtonUpdate()
    {
        // Waits until the start button is active in the hierarchy, then compares the balance with
        // the price parsed back from the starAmmount text.
        yield return new WaitUntil(() => taskStart.gameObject.activeInHierarchy == true);

        if(Economy.EconomyManager.instance.inventory.starsBalance >= int.Parse(starAmmount.text))
        {
            outOfStarsButton.SetActive(false);
        }
        else
        {
            outOfStarsButton.SetActive(true);
            outOfStartText.text = starAmmount.text;
        }

        // These two day and task pairs, the same ones whose surplus OnEnable trims, always hide
        // the out-of-stars button whatever the balance.
        if(BgDayController.instance.GetCurrentDay().dayID == 8 && BgDayController.instance.GetCurrentTask().taskID == 14)
        {
            outOfStarsButton.SetActive(false);
        }

        if (BgDayController.instance.GetCurrentDay().dayID == 9 && BgDayController.instance.GetCurrentTask().taskID == 4)
        {
            outOfStarsButton.SetActive(false);
        }
    }

    public void PlaySwapAnimation()
    {
        StartCoroutine(LatePlaySwapAnimation());
    }

    public void SpendStar()
    {
        if(canSpendStar)
        {
            // Inputs are blocked for 3 seconds and the flag is cleared before the balance check,
            // so a failed check still uses up this opening's attempt.
            InputManager.instance.DisableInputsForDuration(3f);
            canSpendStar = false;
            if (Economy.EconomyManager.instance.inventory.starsBalance >= int.Parse(starAmmount.text))
            {
                // The amount spent comes from newTask.taskPrice, while the check above parsed the
                // displayed text that OnEnable set from that same price.
                EconomyManager.instance.SpendStar(newTask.taskPrice);
                OnAchievementIncrement?.Invoke(GoalType.STARS_SPENT, newTask.taskPrice);

                if (SoundManager.instance)
                {
                    SoundManager.instance.PlaySound(SoundItem.task_start_button);
                }

                // Runs the start button's BgDelayEvent only when the button has one.
                if (taskStart.GetComponent<BgDelayEvent>())
                {
                    taskStart.GetComponent<BgDelayEvent>().InvokeEvent();
                }
            }
        }
    }

    IEnumerator LatePlaySwapAnimation()
    {
        // For any task other than ID 0, the animator is disabled while the done and fake panels
        // replace the real one; it is re-enabled after the wait below.
        if(oldTask.taskID != 0)
        {
            taskAnimator.enabled = false;
            taskRealCanvasGroup.gameObject.SetActive(false);
            taskDoneCanvasGroup.gameObject.SetActive(true);
            taskFakeCanvasGroup.gameObject.SetActive(true);
        }

        if (doSwapAnimation)
        {
            // The 1.5 second block covers the 0.5 second wait plus the swap; without a swap,
            // inputs are blocked for 1 second.
            InputManager.instance.DisableInputsForDuration(1.5f);
            yield return new WaitForSeconds(0.5f);
        }
        else
        {
            InputManager.instance.DisableInputsForDuration(1f);
        }

        if (!taskAnimator.enabled)
        {
            taskAnimator.enabled = true;
        }

        if (doSwapAnimation)
        {
            doSwapAnimation = false;
            outOfStartText.text = starAmmount.text;
            // Fires the "show" trigger on the task list's own Animator.
            taskList.GetComponent<Animator>().SetTrigger("show");

            if (SoundManager.instance)
            {
                SoundManager.instance.PlaySound(SoundItem.dialogue_popup);
            }

            if (newTask != null)
            {
                taskImage.sprite = newTask.taskSprite;

                taskName.text = newTask.localizedText.textData;

                starAmmount.text = newTask.taskPrice.ToString();
            }

            // The bar fills only after the swap has been triggered.
            StartCoroutine(FillProgressBar());
        }
    }

    public void OnTaskActivation()
    {
        StartCoroutine(LateOnTaskActivation());
    }

    IEnumerator LateOnTaskActivation()
    {
        // oldTask and the swap flag are set before the dialog closes, so the next opening shows
        // this task as done and animates to the next one. Then come a 0.5 second wait, the close,
        // 0.3 seconds more, the cutscene and hiding the blur.
        oldTask = newTask;
        doSwapAnimation = true;
        yield return new WaitForSeconds(0.5f);
        UIManager.instance.closeDialog.Invoke(DialogIDs.TasksDialog);
        yield return new WaitForSeconds(0.3f);
        BgDayController.instance.onCutscenePlay.Invoke();
        BgDayController.instance.PlayCutscene(0f);
        //hide blur here
        BlurRenderer.instance.HideBlur();
    }

    IEnumerator FillProgressBar()
    {
        float time = 0;
        float duration = 0.5f;

        float finishedTasks = 0;
        float tasksAmmount = 0;

        // After 0.3 seconds the bar eases toward the target over 0.5 seconds. Each frame lerps
        // from the bar's current value, and the last frame's time / duration reaches at least 1,
        // so it ends exactly on the target.
        yield return new WaitForSeconds(0.3f);

        // Without a day controller or a current day, nothing is animated or saved and the particle
        // stays hidden.
        if(BgDayController.instance && BgDayController.instance.GetCurrentDay() != null)
        {
            foreach (BgTasks task in BgDayController.instance.GetCurrentDay().tasks)
            {
                if (!task.isAfterIntroCutscene || task.taskPrice > 0)
                {
                    tasksAmmount++;
                }

                if (task.isDone && !task.isAfterIntroCutscene)
                {
                    finishedTasks++;
                }
            }

            float fillProgress = finishedTasks / tasksAmmount;

            particleProgress.gameObject.SetActive(true);

            while (time < duration)
            {
                time += Time.deltaTime;
                float val = Mathf.Lerp(fillImage.fillAmount, fillProgress, time / duration);
                fillImage.fillAmount = val;
                // The particle strip's x scale follows the fill value, so it stretches along with
                // the bar.
                particleProgress.transform.localScale = new Vector3(val, particleProgress.transform.localScale.y, particleProgress.transform.localScale.z);
                yield return null;
            }

            // The value saved uses SaveFillProgress's own count, not the target animated above.
            SaveFillProgress();

            particleProgress.gameObject.SetActive(false);
        }
    }
}

/// <summary>
/// Serializable so Unity can store it in BgTaskDialog.giftTriggersAt.
/// </summary>
[System.Serializable]
public class GiftTriger
{
    public bool isGiven;
    public int dayID;
    public int taskID;
    public string taskDescription;
}
