/*
 * Controls the cutscene overlay. While it is enabled it marks a cutscene as playing and blocks
 * gameplay, and it unblocks gameplay on disable. Skipping disables the button to stop repeat
 * presses, raises onSkipCutscene, then tells the timeline controller to skip.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BgCutsceneDialog : MonoBehaviour
{
    public static BgCutsceneDialog instance;
    
    public Button skipCutsceneButton;
    public UnityEvent onSkipCutscene;

    private void Awake()
    {
        instance = this;
        // A new event is created here, so any inspector listeners are dropped; listeners must be
        // added from code after Awake.
        onSkipCutscene = new UnityEvent();
    }

    private void OnEnable()
    {
        BgDayController.instance.isCutscenePlaying = true;
        if (skipCutsceneButton != null)
        {
            skipCutsceneButton.interactable = true;
        }
        if (UIManager.instance)
        {
            UIManager.instance.BlockGameplay();
        }
    }

    private void OnDisable()
    {
        if (UIManager.instance)
        {
            UIManager.instance.UnblockGameplay();
        }
    }

    public void SkipCutscene()
    {
        // Without a timeline controller, pressing skip does nothing and the button stays usable.
        if (BgTimelineController.instance)
        {
            if (skipCutsceneButton != null)
            {
                skipCutsceneButton.interactable = false;
            }

            onSkipCutscene.Invoke();
            BgTimelineController.instance.SkipCutscene();
        }
    }
}
