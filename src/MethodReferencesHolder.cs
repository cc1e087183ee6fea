/*
 * Wraps a tool's start and end events. A double touch ends the tool, but only if StartTool has run
 * since the last end.
 */
using UnityEngine;
using UnityEngine.Events;

public class MethodReferencesHolder : MonoBehaviour
{
    [SerializeField] public UnityEvent toolStart;
    [SerializeField] public UnityEvent toolEnd;

    bool toolActive = false;

    /// <summary>
    /// The subscription follows the enable state, so a disabled holder ignores double touches.
    /// </summary>
    private void OnEnable()
    {
        MobileController.OnDoubleTouch += EndTool;
    }

    private void OnDisable()
    {
        MobileController.OnDoubleTouch -= EndTool;
    }

    public void StartTool()
    {
        toolStart.Invoke();
        toolActive = true;
    }

    public void EndTool()
    {
        if(!toolActive)
        {
            return;
        }
        toolEnd.Invoke();
        toolActive = false;
    }
}
