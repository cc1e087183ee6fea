/*
 * In-level settings panel. While enabled it hooks OnCloseButtonClick onto the close, continue and
 * home buttons, loops the pause sound, shows the sound and music icons and raises OnStopHelpTimer.
 * Disabling it removes the hooks and raises OnStartHelpTimer, so the stop/start pair brackets the
 * time the panel is open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Economy;
using UnityEngine.Events;
public class SettingsDialog : MonoBehaviour
{
    public static SettingsDialog instance;
    public delegate void AdButtonShow(bool show);
    public static event AdButtonShow OnAdButtonShow;

    public delegate void StopHelpTimer();
    public static event StopHelpTimer OnStopHelpTimer;


    public delegate void StartHelpTimer();
    public static event StartHelpTimer OnStartHelpTimer;

    [Space]
    public Button closeButton;
    public Button continueButton;
    public Button homeButton;
    public UnityEvent onHomeButtonClick;

    [Space(15)]
    public GameObject soundOn, soundOff, musicOn, musicOff;

    void Awake()
    {
        instance = this;
        // Replaces whatever onHomeButtonClick held, so any listeners set on it in the Inspector
        // are dropped; only listeners added after Awake remain.
        onHomeButtonClick = new UnityEvent();
    }

    void OnEnable()
    {
        if(LevelManager.instance.singleLevel != BgLevelChoseMainHub.instance.mainHubLevel)
        {
        }


        // Listeners are added on each enable and removed in OnDisable, so each button calls
        // OnCloseButtonClick once per click however often the panel is reopened. They run
        // alongside any listeners set on the buttons in the Inspector.
        homeButton.onClick.AddListener(OnCloseButtonClick);
        closeButton.onClick.AddListener(OnCloseButtonClick);
        continueButton.onClick.AddListener(OnCloseButtonClick);

        if (SoundManager.instance)
        {
            SoundManager.instance.FadeInSound(SoundItem.pause_bubbles_loop, 1f, true, 1f);
        }

        // As on the main settings screen, the icons depend on whether the key exists, not on its
        // stored value.
        if (PlayerPrefs.HasKey("SoundOn"))
        {
            soundOn.SetActive(true);
            soundOff.SetActive(false);
        }
        else
        {
            soundOn.SetActive(false);
            soundOff.SetActive(true);
        }

        if (PlayerPrefs.HasKey("MusicOn"))
        {
            musicOn.SetActive(true);
            musicOff.SetActive(false);
        }
        else
        {
            musicOn.SetActive(false);
            musicOff.SetActive(true);
        }

        if(OnStopHelpTimer != null)
        {
            OnStopHelpTimer();
        }
    }

    void OnDisable()
    {
       if (LevelManager.instance.singleLevel != BgLevelChoseMainHub.instance.mainHubLevel)
        {
        }

        closeButton.onClick.RemoveListener(OnCloseButtonClick);
        continueButton.onClick.RemoveListener(OnCloseButtonClick);
        homeButton.onClick.RemoveListener(OnCloseButtonClick); 

        if (OnStartHelpTimer != null)
        {
            OnStartHelpTimer();
        }
    }

    public void ToggleSound()
    {
        SoundManager.instance.SetSound(!SoundManager.soundOn);
    }

    public void ToggleMusic()
    {
        SoundManager.instance.SetMusic(!SoundManager.musicOn);
    }


    public void FirebaseHomeButtonClick()
    {
        string levelNumber;

        levelNumber = "";

        string[] newLevel;

        newLevel = LevelManager.instance.singleLevel.levelName.Split('_');
        for (int i = 1; i < newLevel.Length; i++)
        {
            levelNumber = levelNumber + "_" + newLevel[i];
        }

         // Unlike the level-done events, this one is logged for every level, with the suffix built
         // from the level name's parts after the first '_'.
         FirebaseAnalyticsEvents.LogDependentEvent("sett_back_home_from_lv" + levelNumber, FirebaseAnalyticsEvents.LogType.RegularOnly, FirebaseAnalyticsEvents.Suffix._click);
    }

    void OnCloseButtonClick()
    {
        // Only sound: nothing here closes the panel.
        if (SoundManager.instance)
        {
            SoundManager.instance.FadeOutSound(SoundItem.pause_bubbles_loop, 0.5f);
            SoundManager.instance.PlaySound(SoundItem.pause_click_out);
        }
    }
}
