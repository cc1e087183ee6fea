/*
 * Gives other code a parameterless method that fires its BgEventSystem's events.
 */
using UnityEngine;

public class BgDelayEvent : MonoBehaviour
{

    public BgEventSystem bgEvent;


    public void InvokeEvent() 
    {
        bgEvent.InvokeEvents();
    }
}
