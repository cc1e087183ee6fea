/*
 * Serializable set of BgEvent entries with sequencing and active-object settings. Both
 * InvokeEvents overloads pass this instance to the BgEventController singleton, which performs the
 * invocation.
 */
using MyBox;
using UnityEngine;
[System.Serializable]
public class BgEventSystem
{
    [Tooltip("Event will wait for one before to start")]
    public bool isSequence;

    [Tooltip("Events will be invoked only while given object is active!")]
    public bool invokeWhileObjectIsActive;
    [ConditionalField("invokeWhileObjectIsActive")]
    public GameObject obj;
    public BgEvent[] events;

    public void InvokeEvents() 
    {
        BgEventController.Instance.InvokeEvents(this);
    }

    public void InvokeEvents(int index)
    {
        BgEventController.Instance.InvokeEvents(this, index);
    }
}
