/*
 * Keeps the hint and skip graphics in helpButtons in step with the inventory balances and the
 * mini-game state. It refreshes on enable and on every inventory refresh until the dialog is
 * disabled. Each refresh first sets the tutorial hint and skip buttons' interactability and the
 * close panel's visibility from BgTutorialDialog's help step. It then picks Active, Missing or
 * Disabled for the hint and for the skip, and each setter shows the graphic that matches.
 */
using System;
using System.Collections.Generic;
using Economy;
using Economy.Inventory;
using UnityEngine;
using UnityEngine.UI;

public class HelpDialog : MonoBehaviour
{
    /// <summary>
    /// Missing is chosen when a balance is zero or below; Disabled is chosen for the hint while a
    /// mini game comes next.
    /// </summary>
    public enum ButtonState
    {
        Active,
        Missing,
        Disabled
    }
    
    /// <summary>
    /// Expected order: 0 hint active, 1 hint disabled, 2 hint missing, 3 skip active, 4 skip
    /// missing; at least five entries are needed.
    /// </summary>
    public List<GameObject> helpButtons;
    public UserInventory inventory;
    public Button hintButtonTutorial;
    public Button skipButtonTutorial;
    public Button closePanel;
    
    void OnEnable()
    {
        // Refreshing before subscribing shows the current balances as soon as the dialog opens.
        RefreshHelpDialog();
        EconomyManager.refreshInventory.AddListener(RefreshHelpDialog);
    }

    void OnDisable()
    {
        EconomyManager.refreshInventory.RemoveListener(RefreshHelpDialog);
    }


    void UpdateFakeGraphic()
    {
        if (BgTutorialDialog.instance)
        {
            // Step -1 disables both tutorial buttons and keeps the close panel shown.
            if (BgTutorialDialog.instance.tutorialHelpStep == -1)
            {
                if (hintButtonTutorial != null)
                {
                    hintButtonTutorial.interactable = false;
                }

                if (skipButtonTutorial != null)
                {
                    skipButtonTutorial.interactable = false;
                }

                if (closePanel != null)
                {
                    closePanel.gameObject.SetActive(true);
                }
            }
            else if (BgTutorialDialog.instance.tutorialHelpStep == 1)
            {
                // Step 1 enables only the hint button and hides the close panel.
                if (hintButtonTutorial != null)
                {
                    hintButtonTutorial.interactable = true;
                }

                if (skipButtonTutorial != null)
                {
                    skipButtonTutorial.interactable = false;
                }

                if (closePanel != null)
                {
                    closePanel.gameObject.SetActive(false);
                }
            }
            else
            {
                // Any other step, and the case with no tutorial dialog, enables both buttons and
                // shows the close panel.
                if (hintButtonTutorial != null)
                {
                    hintButtonTutorial.interactable = true;
                }

                if (skipButtonTutorial != null)
                {
                    skipButtonTutorial.interactable = true;
                }

                if (closePanel != null)
                {
                    closePanel.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            if (hintButtonTutorial != null)
            {
                hintButtonTutorial.interactable = true;
            }

            if (skipButtonTutorial != null)
            {
                skipButtonTutorial.interactable = true;
            }

            if (closePanel != null)
            {
                closePanel.gameObject.SetActive(true);
            }
        }
    }

    void RefreshHelpDialog()
    {
        UpdateFakeGraphic();
        bool isMiniGame = MinigameController.instance.IsMiniGameActive();
        bool isInMiniGameScene = MinigameController.instance.IsInScene();
        bool moveToNext = HintManager.instance.IsMiniGameNext();
        // The hint is disabled only when all three hold: the mini-game scene is loaded, a mini
        // game is active, and HintManager reports a mini game next. The skip graphic follows the
        // skip balance in both branches.
        if (isInMiniGameScene && isMiniGame && moveToNext)
        {
            SetHintButton(ButtonState.Disabled, inventory.hintsBalance);
            if (inventory.skipsBalance > 0)
            {
                SetSkipButton(ButtonState.Active, inventory.skipsBalance);
            }
            else
            {
                SetSkipButton(ButtonState.Missing, inventory.skipsBalance);
            }
        }
        else
        {
            //Hint button gets state that is reported from the inventory
            if (inventory.hintsBalance > 0)
            {
                // Outside that case the hint follows its balance; for example, hintsBalance 0
                // shows the graphic at index 2.
                SetHintButton(ButtonState.Active, inventory.hintsBalance);
            }
            else
            {
                SetHintButton(ButtonState.Missing, inventory.hintsBalance);
            }

            if (inventory.skipsBalance > 0)
            {
                SetSkipButton(ButtonState.Active, inventory.skipsBalance);
            }
            else
            {
                SetSkipButton(ButtonState.Missing, inventory.skipsBalance);
            }
        }
    }

    void SetHintButton(ButtonState state, int balance)
    {
        switch (state)
        {
            case ButtonState.Active:
                // Exactly one of the three hint graphics is shown for each state.
                helpButtons[0].SetActive(true);
                helpButtons[1].SetActive(false);
                helpButtons[2].SetActive(false);
                break;
            case ButtonState.Missing:
                helpButtons[0].SetActive(false);
                helpButtons[1].SetActive(false);
                helpButtons[2].SetActive(true);
                break;
            case ButtonState.Disabled:
                helpButtons[0].SetActive(false);
                helpButtons[1].SetActive(true);
                helpButtons[2].SetActive(false);
                break;
            default:
                // A value outside the enum throws instead of leaving the previous graphics in
                // place.
                throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }
    }

    void SetSkipButton(ButtonState state, int balance)
    {
        switch (state)
        {
            case ButtonState.Active:
                helpButtons[3].SetActive(true);
                helpButtons[4].SetActive(false);
                break;
            case ButtonState.Missing:
                helpButtons[3].SetActive(false);
                helpButtons[4].SetActive(true);
                break;
            case ButtonState.Disabled:
                // Disabled hides both skip graphics.
                helpButtons[3].SetActive(false);
                helpButtons[4].SetActive(false);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }
    }
}
