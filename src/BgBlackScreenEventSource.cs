/*
 * Lets a UI element or inspector event raise the static black-screen toggle. The invoke is skipped
 * when nothing has subscribed.
 */
using UnityEngine;

public class BgBlackScreenEventSource : MonoBehaviour
{
    public delegate void BlackScreenToggle(bool toggle);
    public static event BlackScreenToggle OnBlackScreenToggle;

    public void ToggleBlackScreen(bool toggle)
    {
        OnBlackScreenToggle?.Invoke(toggle);
    }
}
