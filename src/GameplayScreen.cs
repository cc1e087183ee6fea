/*
 * Drives the in-level HUD. On enable it subscribes to inventory refreshes and the settings button,
 * shows or hides the HO inventory, progress bar, help button and mini-game instructions by level
 * type, and sets up the help and skip buttons by room name. UpdateProgressBar animates the fill
 * image and a particle strip toward the collected-over-total ratio through a coroutine.
 * MiniGameOpen and MiniGameClose toggle a flag that UpdateButtons reads to keep the help button
 * non-interactable while a mini game is open. The static skipOnEnable lets other code request
 * mini-game mode for the next enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Economy;
using Economy.Inventory;

public class GameplayScreen : MonoBehaviour
{
    public GameObject helpButton;
    public GameObject helpButtonFree;
    public GameObject skipLevelButton;
    public GameObject skipLevelButtonFree;

    //AD skip button
    public GameObject skipMiniGameButton;
    public GameObject skipMiniGameVideoButton;
    public GameObject skipMiniGameMissingButton;
    public GameObject mgInstructionsButton;
     public GameObject hoInventory;
     
    [Space(15)] [ReadOnly] public float fillProgress;
    public float duration = 1f;
    [ReadOnly] public bool isCorutineRunning;
    public GameObject progressBarHolder;
    [ReadOnly] public float time;
    public RectTransform gameplayArea;
    public Camera UICamera;
    public Image fillImage;

    /// <summary>
    /// One-shot guard, so the progress bar's position offset is applied only on the first
    /// UpdateButtons call.
    /// </summary>
    private bool setProgress = true;
    /// <summary>
    /// Set by MiniGameOpen and cleared by MiniGameClose or OnDisable; UpdateButtons reads it to
    /// keep the help button non-interactable.
    /// </summary>
    private bool miniGameOpen;
    public Image particleProgress;

    public static GameplayScreen instance;
    /// <summary>
    /// Static request flag: when it is set, the next OnEnable enters mini-game mode once and then
    /// clears it.
    /// </summary>
    public static bool skipOnEnable;
    public Button exitZoomZoneButton;
    public Button settingsButton;
    public CanvasGroup menuHelpCanvasGroup;
    public UserInventory inventoryObject;

    [Header("-------Jordan------")] 
    public GameObject timeButton;
    public GameObject timeButtonFree;
    public GameObject timeBar;
    public GameObject bannerCloseButton;
    void Awake()
    {
        // A second instance on another GameObject destroys only this component, leaving the first
        // instance in place.
        if (instance != null && instance.gameObject != gameObject)
        {
            Debug.Log("Tried to make a copy of gameplay screen");
            Destroy(this);
            return;
        }

        instance = this;
    }
    void OnEnable()
    {
        // Handled before UpdateButtons, so miniGameOpen is already true when the help button's
        // interactability is set.
        if (skipOnEnable)
        {
            skipOnEnable = false;
            MiniGameOpen();
        }
        
        EconomyManager.refreshInventory.AddListener(UpdateButtons);
        settingsButton.onClick.AddListener(SettingsButtonClick);
        UpdateButtons();
        // The HO inventory is shown only on levels whose HO type is not NONE.
        if (HOLevelOrder.instance.GetLevelHoType() == HO_Type.NONE)
        {
            Debug.Log("Not a HO level");
            hoInventory.SetActive(false);
        }
        else
        {
            hoInventory.SetActive(true);
        }

        // Mini-game levels replace the progress bar and help button with the instructions button.
        if (HOLevelOrder.instance.IsMgLevel())
        {
            progressBarHolder.SetActive(false);
            helpButton.SetActive(false);
            mgInstructionsButton.SetActive(true);
        }
        else
        {
            progressBarHolder.SetActive(true);
            helpButton.SetActive(true);
            mgInstructionsButton.SetActive(false);
        }
    }


	void OnDisable()
	{
        EconomyManager.refreshInventory.RemoveListener(UpdateButtons);
        settingsButton.onClick.RemoveListener(SettingsButtonClick);
        // A level left with its mini game still open must not keep help disabled on the next one.
        miniGameOpen = false;
    }

    void SettingsButtonClick()
	{
        if (SoundManager.instance)
            SoundManager.instance.PlaySound(SoundItem.pause_click_in);
	}

    void UpdateButtons()
    {
        Debug.Log("Update buttons");
        // Moves the bar holder by half the middle panel's offsets: x by half of offsetMin.x and y
        // by half of offsetMax.x. For example, 40 and -20 subtract (20, -10).
        if (fillImage != null && setProgress)
        {
            setProgress = false;

            fillImage.transform.parent.parent.GetComponent<RectTransform>().anchoredPosition -= new Vector2(UIManager.instance.middlePanel.offsetMin.x/2, UIManager.instance.middlePanel.offsetMax.x/2);
        }

        // Everything below is skipped when no LevelManager exists.
        if (LevelManager.instance)
        {
            // Level names are matched by substring, and the first matching branch decides whether
            // each button's first child is shown.
            if (LevelManager.instance.singleLevel.name.Contains("Room_01_01"))
            {
                Debug.Log("Room 01 01");
                helpButton.SetActive(true);
                skipLevelButton.SetActive(true);
                skipLevelButton.GetComponent<Button>().interactable = false;
                // The skip button is tinted with the inactive color from its BG_PCHelpSystem.
                Image tmpRef = skipLevelButton.GetComponent<Image>();
                var tmpSkipBtn = skipLevelButton.GetComponent<BG_PCHelpSystem>();
                tmpRef.color = tmpSkipBtn.inactiveColor;
                helpButton.GetComponent<Button>().interactable = true;
                helpButton.transform.GetChild(0).gameObject.SetActive(false);
                skipLevelButton.GetComponent<Button>().interactable = true;
                skipLevelButton.transform.GetChild(0).gameObject.SetActive(false);
            }
            else if (LevelManager.instance.singleLevel.name.Contains("Room_02_01") ||
                     LevelManager.instance.singleLevel.name.Contains("Room_03_01") ||
                     LevelManager.instance.singleLevel.name.Contains("Room_04_01") ||
                     LevelManager.instance.singleLevel.name.Contains("Room_05_01"))
            {
                Debug.Log("Room 03-05 01");
                helpButton.SetActive(true);
                skipLevelButton.SetActive(true);
                helpButton.GetComponent<Button>().interactable = true;
                helpButton.transform.GetChild(0).gameObject.SetActive(true);
                skipLevelButton.GetComponent<Button>().interactable = true;
                skipLevelButton.transform.GetChild(0).gameObject.SetActive(false);
            }
            else if (LevelManager.instance.singleLevel.name.Contains("Room_06_01"))
            {
                Debug.Log("Room 06 01");
                helpButton.SetActive(true);
                skipLevelButton.SetActive(true);
                helpButton.GetComponent<Button>().interactable = true;
                helpButton.transform.GetChild(0).gameObject.SetActive(true);
                skipLevelButton.GetComponent<Button>().interactable = true;
                skipLevelButton.transform.GetChild(0).gameObject.SetActive(false);
            }
            else if (LevelManager.instance.singleLevel.name.Contains("Room_07_01"))
            {
                helpButton.SetActive(true);
                skipLevelButton.SetActive(true);
                helpButton.GetComponent<Button>().interactable = true;
                helpButton.transform.GetChild(0).gameObject.SetActive(true);
                skipLevelButton.GetComponent<Button>().interactable = true;
                skipLevelButton.transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                Debug.Log("Update buttons else");
                // On the remaining levels, help is hidden for mini-game levels, and both buttons'
                // first children are shown.
                helpButton.SetActive(!HOLevelOrder.instance.IsMgLevel());
                skipLevelButton.SetActive(true);
                helpButton.GetComponent<Button>().interactable = true;
                helpButton.transform.GetChild(0).gameObject.SetActive(true);
                skipLevelButton.GetComponent<Button>().interactable = true;
                skipLevelButton.transform.GetChild(0).gameObject.SetActive(true);
            }
            
            
            Debug.Log("isnt mg level");
            // UpdateButtons runs on every inventory refresh, so clearing the listeners first keeps
            // a single skip handler bound.
            skipLevelButton.GetComponent<Button>().onClick.RemoveAllListeners();
            skipLevelButton.GetComponent<Button>().onClick.AddListener(HintManager.instance.SkipButtonGameplayClick);
            skipLevelButton.GetComponent<ButtonAction>().enabled = true;
            // Replaces the interactable value set in the branches above whenever a mini game is
            // open.
            helpButton.GetComponent<Button>().interactable = !miniGameOpen;
            helpButton.transform.GetChild(1).GetComponent<Image>().enabled = true;
        }
    }

    public void UpdateProgressBar()
    {
        if (BgInteractableCollection.instance != null)
        {
            // The target fill is collected over total from CurrentProgress; for example, (3, 12)
            // gives 0.25.
            fillProgress = BgInteractableCollection.instance.CurrentProgress().x /
                         BgInteractableCollection.instance.CurrentProgress().y;
            time = 0;
            // Restarting from time 0 plays the full duration again toward the new target.
            StartCoroutine("FillProgressBar");
        }
    }

    public void ResetProgressBar()
    {
        fillProgress = 0;
        time = 0;
        fillImage.fillAmount = 0;
        particleProgress.transform.localScale = new Vector3(0, 1, 1);
        // Also clears the controller's last selected interactable action.
        BgInteractableController.instance.lastSelectedAction = InteractableAction.NONE;
    }

    IEnumerator FillProgressBar()
    {
        isCorutineRunning = true;
        particleProgress.gameObject.SetActive(true);

        while (time < duration)
        {
            time += Time.deltaTime;
            // Lerps from the current fill, which changes every frame, so the bar eases in.
            // Mathf.Lerp clamps t to 1, so the last frame lands on the target. For example, with
            // duration 1, going from 0 to 0.5, a first frame of 0.1 s gives 0.05.
            float currentFill = Mathf.Lerp(fillImage.fillAmount, fillProgress, time / duration);
            fillImage.fillAmount = currentFill;
            // The particle strip's x scale follows the fill, and the strip is hidden once the fill
            // reaches 0.99.
            particleProgress.transform.localScale = new Vector3(currentFill, particleProgress.transform.localScale.y,
                particleProgress.transform.localScale.z);
            if (currentFill >= 0.99f && particleProgress.gameObject.activeInHierarchy)
            {
                particleProgress.gameObject.SetActive(false);
            }

            yield return null;
        }

        particleProgress.gameObject.SetActive(false);
        isCorutineRunning = false;
    }

    public void SetZoomZoneExitButtonInteractableState(bool state)
    {
    }

    public void PositionZoomZoneExitButton(Transform setPosition) 
    {
    }
#region AD_Skip_Button
    public void MiniGameOpen()
    {
        Debug.Log("mini game open");
        miniGameOpen = true;
        helpButton.GetComponent<Button>().interactable = false;
        // The missing-skip button appears only when no skips remain.
        if (inventoryObject.skipsBalance <= 0)
        {
            skipMiniGameMissingButton.SetActive(true);
        }
    }

    public void WatchVideoForMiniSkip()
    {
    }

    public void VideoWatchedForSkip()
    {
        HintManager.instance.SkipMiniGameClicked();
    }

    /// <summary>
    /// Reverses MiniGameOpen and hides the missing-skip button whatever the balance.
    /// </summary>
    public void MiniGameClose()
    {
        Debug.Log("Mini game close");
        miniGameOpen = false;
        helpButton.GetComponent<Button>().interactable = true;
        skipMiniGameMissingButton.SetActive(false);
    }
    #endregion
}
