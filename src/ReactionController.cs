/*
 * Keeps one statically reachable instance that wires up reaction objects and spaces out hint
 * refreshes. FindInInteractables initialises listeners on every ReactionObject under each level
 * holder, inactive ones included. InvokeReaction raises the hint event and, unless the completion
 * is BeforeHint, schedules HintManager.TasksChanged after the longest delay any ReactionObject
 * reports for that reaction, plus one second.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Interfaces.Interactable;
using System;
using UnityEngine.UI;
using DG.Tweening;

[ExecuteInEditMode]
public class ReactionController : MonoBehaviour
{
    public static ReactionController instance;

    public ReactionEvent hint;
    public KeypadCurrentEvent keypadCurrentEvent;

    void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    public void FindInInteractables()
    {
        // Any exception ends the walk without being reported, so holders after the point of
        // failure are not visited.
        try
        {
            foreach (AddressablesHolder addressableHolder in LevelManager.instance.holders)
            {
                ReactionObject[] reactionObjects = addressableHolder.transform.GetComponentsInChildren<ReactionObject>(true);
                if (reactionObjects != null && reactionObjects.Length > 0)
                {
                    foreach(ReactionObject obj in reactionObjects)
                    {
                        obj.InitializeListeners();
                    }
                }
            }
        }
        catch (System.Exception)
        {
        }
    }

    #region HINTS

    /// <summary>
    /// Realtime deadline of the pending hint refresh; because it starts at 0, the first request
    /// always schedules one.
    /// </summary>
    float nextHintTime = 0f;   

    public void InvokeReaction(string reactionId, ReactionObject.CompletionType completionType = ReactionObject.CompletionType.Normal)
    {
        if (completionType != ReactionObject.CompletionType.BeforeHint)
        {
            CalculateAndInvokeTaskChanged(reactionId);
        }

        if (reactionId != "")
        {
            hint.Invoke(reactionId, completionType);
        }
    }

    private void CalculateAndInvokeTaskChanged(string reactionId)
    {
        float currentMax = 0;
        foreach (var addressableHolder in LevelManager.instance.holders)
        {
            var reactionsObjects = addressableHolder.transform.GetComponentsInChildren<ReactionObject>(true);

            foreach (ReactionObject obj in reactionsObjects)
            {
                float calc = obj.CalculateDelay(reactionId);
                if (calc > currentMax)
                {
                    currentMax = calc;
                }
            }
        }

        currentMax += 1;

        // A refresh is rescheduled only when the new deadline is later: a largest delay of 2.5 at
        // time 10 sets 13.5, and a request at 11 with largest delay 0 gives 12 and leaves it.
        if (Time.realtimeSinceStartup + currentMax > nextHintTime)
        {
            nextHintTime = Time.realtimeSinceStartup + currentMax;
            CancelInvoke("ScheduleHint");
            Invoke("ScheduleHint", currentMax);
        }
    }
    #endregion

    private void ScheduleHint()
    {
        HintManager.instance.TasksChanged();
    }

    /// <summary>
    /// Concrete UnityEvent subclasses, so Unity can serialise these events in the inspector.
    /// </summary>
    [System.Serializable]
    public class ReactionEvent : UnityEvent<string, ReactionObject.CompletionType>
    {

    }

    [System.Serializable]
    public class KeypadCurrentEvent : UnityEvent<string, List<KeypadSlot>>
    {

    }
}
