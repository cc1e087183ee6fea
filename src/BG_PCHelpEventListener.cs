/*
 * Relays help-timer start, pause and resume requests from the level manager, the tutorial dialog
 * and the settings dialog into its own static events, which help buttons subscribe to. Each
 * request is forwarded by a coroutine that first waits until GameplayScreen.instance exists. A
 * request raised before the gameplay screen is up is therefore delayed rather than dropped.
 * Handlers are attached only while this component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BG_PCHelpEventListener : MonoBehaviour
{
    public static BG_PCHelpEventListener Instance;

    public delegate void TimerStart();

    public delegate void TimerPause();

    public delegate void TimerResume();

    public static event TimerStart OnTimerStart;

    public static event TimerResume OnTimerResume;

    public static event TimerPause OnTimerPause;

    private void Awake()
    {
        // Assigned unconditionally, so a later instance replaces an earlier one.
        Instance = this;
    }

    private void OnEnable()
    {
        LevelManager.OnStartHelpTimer += StartTimer;
        BG_TutorialDialog.OnStopHelpTimer += PauseTimer;
        BG_TutorialDialog.OnStartHelpTimer += ResumeTimer;
        SettingsDialog.OnStopHelpTimer += PauseTimer;
        SettingsDialog.OnStartHelpTimer += ResumeTimer;
    }

    /// <summary>
    /// Mirrors OnEnable handler for handler, so none stays attached to the sources while this
    /// object is disabled.
    /// </summary>
    private void OnDisable()
    {
        LevelManager.OnStartHelpTimer -= StartTimer;
        BG_TutorialDialog.OnStopHelpTimer -= PauseTimer;
        BG_TutorialDialog.OnStartHelpTimer -= ResumeTimer;
        SettingsDialog.OnStopHelpTimer -= PauseTimer;
        SettingsDialog.OnStartHelpTimer -= ResumeTimer;
    }

    public void StartTimer()
    {
        StartCoroutine(StartTimerCoroutine());
    }

    private IEnumerator StartTimerCoroutine()
    {
        yield return new WaitUntil(() => GameplayScreen.instance != null);
        // The null-conditional call makes the relay a no-op when no help button is subscribed.
        BG_PCHelpEventListener.OnTimerStart?.Invoke();
    }

    public void ResumeTimer()
    {
        StartCoroutine(ResumeTimerCoroutine());
    }

    private IEnumerator ResumeTimerCoroutine()
    {
        yield return new WaitUntil(() => GameplayScreen.instance != null);
        BG_PCHelpEventListener.OnTimerResume?.Invoke();
    }

    public void PauseTimer()
    {
        StartCoroutine(PauseTimerCoroutine());
    }

    private IEnumerator PauseTimerCoroutine()
    {
        yield return new WaitUntil(() => GameplayScreen.instance != null);
        BG_PCHelpEventListener.OnTimerPause?.Invoke();
    }
}
