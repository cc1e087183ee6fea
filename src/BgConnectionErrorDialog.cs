/*
 * Shows the connection-error dialog. On enable it logs an open event, blocks gameplay, and
 * switches to a quit-only layout with a darkened blocker when the game started without internet.
 * Retry reloads remote content and closes the dialog only when the device reports a network and
 * the ping checker reports a connection. Back either closes the dialog or quits the app. OnDisable
 * restores the back-button layout and a transparent blocker, so each opening starts from the
 * default state.
 */
using SELDELOR.AddressableSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BgConnectionErrorDialog : MonoBehaviour
{
    public TextMeshProUGUI backButtonText;

    public GameObject back;
    public GameObject quit;
    public Image blocker;

    void OnEnable()
    {
        FirebaseAnalyticsEvents.LogDependentEvent("connection_error_open", FirebaseAnalyticsEvents.LogType.RegularOnly, FirebaseAnalyticsEvents.Suffix._imp);

        if (UIManager.instance)
        {
            UIManager.instance.BlockGameplay();
        }
        
        // The default layout set by ResetWindow stays unless this is a no-internet game start.
        if (UIManager.instance.noInternetGameStart)
        {
            SetGameStartWindow();
        }
    }

    public void RetryButtonAction()
    {
        // Both checks must pass, so a reported network with a failed ping leaves the dialog open.
        if (Application.internetReachability != NetworkReachability.NotReachable && BgPingChecker.instance.isConnected)
        {
            if (AddressablesDownloader.Instance)
            {
                // Download resumes at the chunk after the last finished one, e.g. last chunk 3
                // loads chunk 4.
                AddressablesDownloader.Instance.LoadServerData(AddressablesDownloader.Instance.lastChunkDownloaded + 1);

                FirebaseAnalyticsEvents.LogDependentEvent("connection_error_close", FirebaseAnalyticsEvents.LogType.RegularOnly, FirebaseAnalyticsEvents.Suffix._click);

                if (UIManager.instance)
                {
                    UIManager.instance.UnblockGameplay();
                }

                UIManager.instance.closeDialog.Invoke(DialogIDs.NoInternetDialog);
            }
        }
        
        // The game-start flag is cleared on any reachable network, even if the retry above did not
        // close the dialog, so later openings get the normal back layout.
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ||
            Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            if (UIManager.instance.noInternetGameStart)
            {
                UIManager.instance.noInternetGameStart = false;
            }
        }
    }

    public void OnDisable()
    {
        ResetWindow();
    }

    public void BackButtonAction()
    {
        if (LevelManager.instance.singleLevel == BgLevelChoseMainHub.instance.mainHubLevel)
        {
            // Quitting happens only on the main hub level, with no network, at a no-internet
            // start; every other case just closes the dialog.
            if (Application.internetReachability == NetworkReachability.NotReachable && UIManager.instance.noInternetGameStart)
            {
                Debug.Log("No internet at game start");
                Application.Quit();
            }
            else
            {
                UIManager.instance.closeDialog.Invoke(DialogIDs.NoInternetDialog);
            }
        }
        else
        {
            UIManager.instance.closeDialog.Invoke(DialogIDs.NoInternetDialog);
        }
    }

    public void SetGameStartWindow()
    {
        back.SetActive(false);
        quit.SetActive(true);

        Color tempColor = blocker.color;
        // An alpha of 0.8 darkens the screen behind the quit layout; ResetWindow sets it back to
        // 0.
        tempColor.a = 0.8f;
        blocker.color = tempColor;

    }

    public void ResetWindow()
    {
        back.SetActive(true);
        quit.SetActive(false);
        
        Color tempColor = blocker.color;
        tempColor.a = 0f;
        blocker.color = tempColor;
    }
}
