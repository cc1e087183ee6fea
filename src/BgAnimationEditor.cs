/*
 * Provides inspector-callable hooks that set Animator bools, play the legacy Animation component,
 * and raise a list of UnityEvents together with a BgEventSystem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BgAnimationEditor : MonoBehaviour
{
    [Header("Events")]
    public List<UnityEvent> events;
    public BgEventSystem eventSystem;

    /// <summary>
    /// Both bool setters do nothing when the object has no Animator.
    /// </summary>
    public void SetAnimatorBoolTrue(string name)
    {
        var anim = GetComponent<Animator>();
        if (anim == null) return;
        anim.SetBool(name, true);
    }

    public void SetAnimatorBoolFalse(string name)
    {
        var anim = GetComponent<Animator>();
        if (anim == null) return;
        anim.SetBool(name, false);
    }

    /// <summary>
    /// The event system is called before the range check, so an index past the list still reaches
    /// it; the index must not be negative.
    /// </summary>
    public void InvokeEvent(int eventIndex)
    {
        eventSystem.InvokeEvents(eventIndex);
        if (eventIndex >= events.Count)
            return;
        
        events[eventIndex].Invoke();
    }

    public void InvokeAll()
    {
        for (int i = 0; i < events.Count; i++)
        {
            events[i].Invoke();
        }
        eventSystem.InvokeEvents();
    }

    public void TriggerAll()
    {
        InvokeAll();
    }

    public void PlayAnimation()
    {
        var anim = GetComponent<Animation>();
        if (anim)
        {
            anim.Play();
        }
    }
}
