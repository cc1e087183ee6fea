/*
 * Broadcasts an object name to inspector-wired listeners through a static instance, which is set
 * in Awake.
 */
using UnityEngine;
using UnityEngine.Events;

public class ToogleGameObjectsController : MonoBehaviour
{
    public static ToogleGameObjectsController instance;
    
    public MyToggleEvent toggleEvent;

    void Awake()
    {
        instance = this;
    }

    public void ToggleGameObject(string objName) {
        toggleEvent.Invoke(objName);
    }
    
    /// <summary>
    /// The event is a concrete subclass so that a string-taking UnityEvent can be serialized and
    /// shown in the Inspector.
    /// </summary>
    [System.Serializable]
    public class MyToggleEvent : UnityEvent<string> {}
}
