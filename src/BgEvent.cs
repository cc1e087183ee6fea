/*
 * A serializable delayed action that, after delayTime, can turn input on or off, fires its
 * reaction ids and then its UnityEvent. InvokeDelayed is a coroutine that the caller must start.
 * Invoke fires only the UnityEvent and skips the delay, the input change and the reactions.
 */
using MyBox;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
[System.Serializable]
public class BgEvent
{
    public enum InputState
    {
        /// <summary>
        /// Current leaves the input state unchanged.
        /// </summary>
        Current,
        Active,
        Inactive
    }

    public float delayTime;

    [Header("Input state")]
    public InputState inputState;

    [Header("Reaction ids to invoke - for sounds")]
    public string[] reactionId;

    [Header("Delayed events")]
    public UnityEvent eventToInvoke;

    public IEnumerator InvokeDelayed(GameObject objToCheck= null) 
    {
        Debug.LogWarning("BG : Invoking delayed event 1. " + delayTime);
        float elapsed = 0;
        while (elapsed < delayTime)
        {
            elapsed += Time.deltaTime;
            // If the given object becomes inactive during the wait, the whole event is dropped.
            // The check runs only inside the loop, so a delay of zero or less never makes it.
            if (objToCheck != null)
            {
                if (!objToCheck.activeInHierarchy)
                {
                    yield break;
                }
            }
                yield return null;
        }

        Debug.LogWarning("BG : Invoking delayed event 2.");

        if (inputState == InputState.Active)
        {
            InputManager.instance.EnableInputs();
        }
        else if(inputState == InputState.Inactive)
        {
            InputManager.instance.DisableInputs();
        }

        if (reactionId != null)
        {
            for (int i = 0; i < reactionId.Length; i++)
            {
                ReactionController.instance.InvokeReaction(reactionId[i], ReactionObject.CompletionType.Normal);
            }
        }

        eventToInvoke.Invoke();
    }

    public void Invoke()
    {
        eventToInvoke.Invoke();
    }
}
