/*
 * Runs the home screen's start-up flow each time the object is enabled. On a profile whose intro
 * is not done, it waits for the intro controller to appear and then become inactive, with an
 * analytics handler hooked meanwhile, and then starts the active level. If the day controller has
 * no current day, it hides the play button and marks the demo, standard or collector's edition as
 * done. Half a second later it closes the main menu and either opens the main hub, when that
 * edition's finish flag is set, or plays the after-intro cutscene. Start puts the coin balance
 * into the localized label.
 */
using Economy;
using Economy.Items;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BgPlayButtonText : MonoBehaviour
{
    public Button playButton;

    public GameObject coinsAmmount;
    public GameObject playHintDummy;

    private void Awake()
    {
    }

    private void Start()
    {
        UpdateCoinsAmmountLocalisation();
    }

    private void OnEnable()
    {
        StartCoroutine(OnEnableCoroutine());
    }

    private IEnumerator OnEnableCoroutine()
    {
        // PlayerPrefs keys are prefixed with the profile name, so each profile keeps its own intro
        // and finish flags.
        if (!PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "introDone"))
        {
            Debug.Log("Gonna wait for intro controller");
            // The handler cannot be subscribed until the controller exists, so this waits for its
            // instance first.
            yield return new WaitUntil(() => BgIntroController.instance != null);
            Debug.Log("Intro controller is not null");
            BgIntroController.instance.onIntroFinishAction += PlayFirebaseEvent;
            // The intro counts as over once the controller's object is inactive in the hierarchy,
            // whether it was deactivated itself or through a parent.
            yield return new WaitUntil(() => !BgIntroController.instance.gameObject.activeInHierarchy);
            Debug.Log("Intro Controller is not active in hierarchy");
        }

        LevelOrder.instance.ActiveLevelStarted();

        if (BgDayController.instance.GetCurrentDay() == null)
        {
            if (playButton != null)
            {
                playButton.gameObject.SetActive(false);
            }

            // Editions are checked in order: demo, then standard (not collector's), then
            // collector's, which also needs both the CELevelsFinished and BethStory_07 flags.
            if (BgDayController.instance.isDemo)
            {
                Debug.Log("Is demo done");
                BgDayController.instance.isDemoDone = true;
            }
            else if (!BgDayController.instance.isCollectorsEdition)
            {
                Debug.Log("Is standard edition done");
                BgDayController.instance.isStandardEditionDone = true;
            }
            else if (PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "CELevelsFinished") &&
                     PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "BethStory_07"))
            {
                Debug.Log("Is collectors edition done");
                BgDayController.instance.isCEDone = true;
            }
        }

        // Runs as a separate coroutine so the dialog switch happens 0.5 s after this point.
        StartCoroutine(CloseDialogCoroutine());
    }

    /// <summary>
    /// Removes the PlayFirebaseEvent handler that OnEnableCoroutine adds while waiting for the
    /// intro; removing a handler that was never added is harmless.
    /// </summary>
    private void OnDisable()
    {
        if (BgIntroController.instance)
        {
            BgIntroController.instance.onIntroFinishAction -= PlayFirebaseEvent;
        }
    }

    private void PlayFirebaseEvent()
    {
        // The home-screen event is logged only when introDone exists and firstTimeHomeScreen does
        // not; setting that flag stops it from being logged again for this profile.
        if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "introDone") && !PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "firstTimeHomeScreen"))
        {
            FirebaseAnalyticsEvents.LogDependentEvent("home_screen", FirebaseAnalyticsEvents.LogType.FtuOnly, FirebaseAnalyticsEvents.Suffix._imp, false);
            PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "firstTimeHomeScreen", true);
        }
    }

    public void UpdateCoinsAmmountLocalisation()
    {
        if (coinsAmmount != null)
        {
            if (coinsAmmount.GetComponent<LocalizeMe>())
            {
                // Slot 0 of the label's localized text receives the current coin balance; nothing
                // happens when the object has no LocalizeMe.
                coinsAmmount.GetComponent<LocalizeMe>().SetReplaceText(0, EconomyManager.instance.GetBalance(PurchasableItem.ItemType.Coins));
            }
        }
    }

    private IEnumerator CloseDialogCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        // The null-conditional invoke skips the call when no dialog handler is subscribed.
        UIManager.instance.closeDialog?.Invoke(DialogIDs.MainMenu);

        // Each edition has its own finish flag: RegularGameFinish for collector's, DemoFinish and
        // StandardFinish for the others. When that flag is set the main hub opens and the cutscene
        // is skipped; otherwise control goes on to PlayAfterIntroCutscene.
        if (BgDayController.instance.isCollectorsEdition)
        {
            if (PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "RegularGameFinish"))
            {
                UIManager.instance.showDialog?.Invoke(DialogIDs.MainHub);
                yield break;
            }
        }
        else if (BgDayController.instance.isDemo)
        {
            if (PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "DemoFinish"))
            {
                UIManager.instance.showDialog?.Invoke(DialogIDs.MainHub);
                yield break;
            }
        }
        else if (!BgDayController.instance.isCollectorsEdition && !BgDayController.instance.isDemo)
        {
            if (PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "StandardFinish"))
            {
                UIManager.instance.showDialog?.Invoke(DialogIDs.MainHub);
                yield break;
            }
        }
        else
        {
            yield return new WaitUntil(() => { return BgDayController.instance.GetCurrentTask() != null; });
        }
        BgDayController.instance.PlayAfterIntroCutscene(0f);
    }
}
