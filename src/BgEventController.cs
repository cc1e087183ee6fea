/*
 * Runs BgEvent lists as coroutines on one scene object that is created on demand, so callers that
 * are not MonoBehaviours can still schedule delayed events. Instance builds that host on first
 * use, or again after it has been destroyed, and parents it under the object named Assets. The
 * array overload and the non-sequence system overload start every event's InvokeDelayed at once,
 * so their delays run in parallel. A sequence system instead waits out each delay in turn inside
 * one coroutine, so the delays add up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgEventController : MonoBehaviour
{
    private static BgEventController instance;

    public static BgEventController Instance
    {
        get
        {
            // A destroyed host compares equal to null under Unity's overloaded ==, so a new host
            // is built after its scene is unloaded.
            if (instance == null || instance.gameObject == null)
            {
                instance = CreateEventController();
            }

            return instance;
        }
    }

    private static BgEventController CreateEventController()
    {
        GameObject assetsGO = GameObject.Find("Assets");

        GameObject eventControllerGO = new GameObject("Event_Controller");
        // This needs an active object named Assets in the scene; GameObject.Find returns null
        // otherwise.
        eventControllerGO.transform.parent = assetsGO.transform;

        return eventControllerGO.AddComponent<BgEventController>();
    }

    public void InvokeEvents(BgEvent[] eventSys)
    {
        for (int i = 0; i < eventSys.Length; i++)
        {
            StartCoroutine(eventSys[i].InvokeDelayed());
        }
    }

    public void InvokeEvents(BgEventSystem eventSys)
    {
        if (!eventSys.isSequence)
        {
            for (int i = 0; i < eventSys.events.Length; i++)
            {
                StartCoroutine(eventSys.events[i].InvokeDelayed(eventSys.invokeWhileObjectIsActive ? eventSys.obj : null));
            }
        }
        else
        {
            StartCoroutine(SequenceEventsCo(eventSys));
        }
    }

    public void InvokeEvents(BgEventSystem eventSys, int index)
    {
        // An index at or past the end of events is ignored.
        if (eventSys.events.Length <= index)
        {
            return;
        }

        StartCoroutine(eventSys.events[index].InvokeDelayed(eventSys.invokeWhileObjectIsActive ? eventSys.obj : null));
    }

    private IEnumerator SequenceEventsCo(BgEventSystem eSys)
    {
        for (int i = 0; i < eSys.events.Length; i++)
        {
            var elapsed = 0.0f;
            // Delays run back to back: with delays of 1 and 2 seconds, the second event fires
            // about 3 seconds after the sequence starts.
            while (elapsed < eSys.events[i].delayTime)
            {
                elapsed += Time.deltaTime;

                // If the watched object goes inactive during a wait, the rest of the sequence is
                // dropped, including the event being waited on. A null obj never stops the
                // sequence.
                if (eSys.obj != null && !eSys.obj.activeInHierarchy)
                {
                    yield break;
                }

                yield return null;
            }

            // Input is toggled just before the event itself is invoked. Any other input state
            // leaves input unchanged.
            if (eSys.events[i].inputState == BgEvent.InputState.Active)
            {
                InputManager.instance.EnableInputs();
            }
            else if (eSys.events[i].inputState == BgEvent.InputState.Inactive)
            {
                InputManager.instance.DisableInputs();
            }

            eSys.events[i].eventToInvoke.Invoke();
        }
    }
}
