/*
 * Shows the rate-us dialog until OnRateUsClick sets the "Rated" preference to true. While enabled,
 * it also mirrors the refill controller's toggle event onto the main hub's rate-us button.
 */
using Firebase.Analytics;
using UnityEngine;

public class BGRateUsStarter : MonoBehaviour
{
    private void OnEnable()
    {
        BgRefillController.OnRateUsButtonToggle += SetHubRateUsButtonState;
    }

    private void OnDisable()
    {
        BgRefillController.OnRateUsButtonToggle -= SetHubRateUsButtonState;
    }

    public void ShowRateUsWindow()
    {
        Debug.Log("Show Rate us if not rated yet");
        // Only the first-time path, where no key is saved, checks for UIManager and pauses the
        // gameplay timer; a saved false just shows the dialog.
        if (!PlayerPrefs.HasKey("Rated"))
        {
            if(UIManager.instance)
            {
                UIManager.instance.showDialog.Invoke(DialogIDs.RateUsDialog);
                if (BG_GameplayTimer.instance)
                {
                    BG_GameplayTimer.instance.PauseTime();
                }
            }
        }
        else if (PlayerPrefsX.GetBool("Rated") == false)
        {
            UIManager.instance.showDialog.Invoke(DialogIDs.RateUsDialog);
        }
    }

    public void OnRateUsClick()
    {
        PlayerPrefsX.SetBool("Rated", true);
    }

    public void SetHubRateUsButtonState(bool state)
    {
        BgMainHubDialog.instance.rateUsButton.gameObject.SetActive(state);
    }
}
