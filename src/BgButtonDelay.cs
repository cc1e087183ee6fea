/*
 * Runs a click in two phases: every immediate event fires at once, then every delayed event fires
 * after delay seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BgButtonDelay : MonoBehaviour
{
    public float delay;

    public List<UnityEvent> immediateEvents;
    public List<UnityEvent> delayedEvents;

    public void ButtonClick()
    {
        StartCoroutine(ButtonClickEvents());
    }

    IEnumerator ButtonClickEvents()
    {
        for (int i = 0; i < immediateEvents.Count; i++)
        {
            immediateEvents[i].Invoke();
        }


        // Each click starts its own coroutine, so two quick clicks fire the delayed events twice.
        yield return new WaitForSeconds(delay);

        for (int i = 0; i < delayedEvents.Count; i++)
        {
            delayedEvents[i].Invoke();
        }
    } 
}
