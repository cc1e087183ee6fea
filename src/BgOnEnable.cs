/*
 * Fires the configured BgEventSystem every time the object is enabled, including its first
 * activation.
 */
using UnityEngine;

public class BgOnEnable : MonoBehaviour
{
    public BgEventSystem onEnableEvent;

    private void Start()
    {
    }

    private void OnEnable()
    {
        onEnableEvent.InvokeEvents();
    }

    private void Update()
    {
    }
}
