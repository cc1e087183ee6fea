/*
 * Writes analytics events with Debug.Log, as a regular name, as a numbered first-time-user step
 * (ftu_step_N_name), or both, as LogType selects. Step numbers are stored per name plus suffix in
 * a static dictionary, so a repeated step reuses its number. A saved step seen again suppresses
 * step output until a new saved step arrives, unless canRepeatEvents is set. The first-open flag
 * lives in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class FirebaseAnalyticsEvents : MonoBehaviour
{

    public enum LogType
    {
        RegularOnly, Regular_Or_Ftu, FtuOnly
    }
    public enum Prefix
    {
        none, ftu_,
    }
    public enum Suffix
    {
        none, _imp, _click
    }
    [SerializeField]
    private bool canRepeatEvents;

    static bool isLoggingPaused;
    internal static bool CanInvokeEvents { get; set; } = true;
    internal static bool FirstTimeExperience { get; set; } = true;

    static int step = 1;
    static int lastStep = 1;
    static readonly Dictionary<string, int> stepIndex = new Dictionary<string, int>();

    private static FirebaseAnalyticsEvents Instance { get; set; }

    /// <summary>
    /// A missing key or a stored 0 means first open. The setter writes 0 for true and 1 for false.
    /// </summary>
    private static bool IsGameFirstTimeOpened
    {
        get
        {
            if (!PlayerPrefs.HasKey("isFirstTimeOpened"))
                return true;
            return PlayerPrefs.GetInt("isFirstTimeOpened") == 0;
        }
        set
        {
            if (value)
                PlayerPrefs.SetInt("isFirstTimeOpened", 0);
            else
                PlayerPrefs.SetInt("isFirstTimeOpened", 1);
        }
    }

    void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        // Only a launch with no stored key counts as first open. Every other launch, and quitting,
        // store false.
        if (!PlayerPrefs.HasKey("isFirstTimeOpened"))
            IsGameFirstTimeOpened = true;
        else
            IsGameFirstTimeOpened = false;
    }

    void OnApplicationQuit()
    {
        IsGameFirstTimeOpened = false;
    }


    internal static void LogIndependentEvent(string eventName, LogType logType = LogType.RegularOnly, Suffix suf = Suffix.none, bool saveStep = false)
    {
        LogEvent(eventName, logType, suf, saveStep);
    }

    /// <summary>
    /// Drops the event when CanInvokeEvents is false or the name is empty; LogIndependentEvent
    /// skips both checks.
    /// </summary>
    internal static void LogDependentEvent(string eventName, LogType logType = LogType.RegularOnly, Suffix suf = Suffix.none, bool saveStep = false)
    {
        if (!CanInvokeEvents) return;

        if (eventName.Length == 0)
            return;

        LogEvent(eventName, logType, suf, saveStep);
    }

    static void LogEvent(string eventName, LogType logType, Suffix suf, bool saveStep)
    {
        string suffix = (suf == Suffix.none) ? "" : suf.ToString();
        try
        {
            if (logType != LogType.RegularOnly)
            {
                if (FirstTimeExperience && IsGameFirstTimeOpened)
                {
                    // Example starting with lastStep 1: saved "a" takes step 1 and logs
                    // ftu_step_1_a. Unsaved "b" then takes step 2. Saved "a" seen again reuses 1
                    // and pauses step output.
                    if (!stepIndex.TryGetValue(eventName + suffix, out int i))
                    {
                        i = -1;
                    }
                    if (i == -1 && saveStep)
                    {
                        step = lastStep;
                        isLoggingPaused = false;
                        stepIndex.Add(eventName + suffix, step);
                    }
                    else if (i >= 0)
                    {
                        step = i;
                        if (saveStep)
                        {
                            isLoggingPaused = true;
                        }
                    }
                    // lastStep always stays one past the highest step used, so new saved steps
                    // never reuse a number.
                    if (lastStep <= step)
                    {
                        lastStep = step + 1;
                    }
                    string stepEvent = "ftu_step_" + step++ + "_" + eventName + suffix;
                    // Needs Instance set by Awake; otherwise the exception is caught and logged as
                    // an error below.
                    if (Instance.canRepeatEvents || !isLoggingPaused)
                    {
                        Debug.Log("Firebase: " + stepEvent + "\n" + stepEvent.Length);
                    }
                }
            }

            if (logType != LogType.FtuOnly)

            {
                Debug.Log("Firebase: " + eventName + suffix + "\n" + (eventName + suffix).Length);
            }
        }
        catch (Exception exception)
        {
            Debug.LogError("Firebase event: " + eventName + suffix + "\n" + exception);
        }
    }
}
