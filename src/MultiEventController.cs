/*
 * Exposes one serialized string UnityEvent through a static instance, so any caller can send a
 * name to the listeners set in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class MultiEventController : MonoBehaviour
{
    [Serializable]
    public class MyMultiEvent : UnityEvent<string> { }

    public static MultiEventController instance;

    public MyMultiEvent multiEvent;

    private void Awake()
    {
        instance = this;
    }

    public void InvokeMultiEvent(string objName)
    {
        multiEvent.Invoke(objName);
    }
}
