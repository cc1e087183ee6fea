/*
 * Turns a black overlay on or off whenever any of three static toggle events fires. It subscribes
 * in OnEnable and unsubscribes in OnDisable, so a disabled controller gets no toggles.
 */
using UnityEngine;
using TorbeNex.AdsSystem.Editable;

public class BgBlackScreenController : MonoBehaviour
{
    public GameObject blackScreen;

    private void OnEnable()
    {
        BgBlackScreenEventSource.OnBlackScreenToggle += ToggleScreen;
        BgRewardAdsController.OnBlackScreenToggle += ToggleScreen;
        BG_AdMob_Helper.OnAdsBlackScreen += ToggleScreen;
    }

    private void OnDisable()
    {
        BgBlackScreenEventSource.OnBlackScreenToggle -= ToggleScreen;
        BgRewardAdsController.OnBlackScreenToggle -= ToggleScreen;
        BG_AdMob_Helper.OnAdsBlackScreen -= ToggleScreen;
    }

    public void ToggleScreen(bool toggle)
    {
        // Both branches skip a null blackScreen, so a missing reference makes every toggle do
        // nothing.
        if(toggle)
        {
            if(blackScreen != null)
                blackScreen.SetActive(true);
        }
        else
        {
            if (blackScreen != null)
                blackScreen.SetActive(false);
        }
    }
}
