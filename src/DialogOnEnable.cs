/*
 * Invokes the assigned onEnableEvent each time this object is enabled.
 */
using UnityEngine;

public class DialogOnEnable : MonoBehaviour
{
    public BgEvent onEnableEvent;

    void OnEnable()
    {
        onEnableEvent.Invoke();
    }
}
