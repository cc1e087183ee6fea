/*
 * Drives the dialog in which the player previews and confirms one choice for a BgUpgradeable. A
 * BgUpgradeable assigns itself to currentUpgradeable and calls SetButtonGraphics, which fills the
 * button sprites and replays the stored selection. PressSelectButton then shows the picked choice
 * and hides the others. Selections are 1-based indexes into upgradeChoices and choiceButtons, and
 * 0 means the old version. ConfirmUpgrade stores the pick in PlayerPrefs and raises the static
 * events, while CancelUpgrade and ResetUpgradable put back originalSelection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BgUpgradeDialog : MonoBehaviour
{
    public static BgUpgradeDialog instance;

    public Button cancel;
    public Button confirm;

    public List<ChoiceButton> choiceButtons;

    [ReadOnly]
    public BgUpgradeable currentUpgradeable;
    [ReadOnly]
    public int originalSelection;
    [ReadOnly]
    public int currentSelection;

    /// <summary>
    /// Set on every enable and cleared after the first analytics event, so one start event is
    /// logged per opening.
    /// </summary>
    bool doFirebase;

    void Awake()
    {
        instance = this;
    }

    private void OnEnable()
	{
		// Shows tutorial 7 only when the per-profile flag is missing or false. The flag is set
		// first, so the tutorial appears once per profile.
		if (!PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "firstUpgrade"))
		{
			PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "firstUpgrade", true);
			if (BG_TutorialObject.instance)
			{
				BG_TutorialObject.instance.ActivateTutorial(7);
			}
		}
		else
		{
			if (!PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "firstUpgrade"))
			{
				PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "firstUpgrade", true);
				if (BG_TutorialObject.instance)
				{
					BG_TutorialObject.instance.ActivateTutorial(7);
				}
			}
		}
        doFirebase = true;
	}

    public void SetButtonGraphics()
    {
        // Assumes choiceButtons has at least as many entries as the upgradeable has choices.
        for(int i = 0; i < currentUpgradeable.upgradeChoices.Count; i++)
        {
            choiceButtons[i].choiceButtonImage.sprite = currentUpgradeable.upgradeChoices[i].upgradeSprite;
        }

        ResetUIButtonsSelection();

        originalSelection = currentUpgradeable.currentSelection;
        // A stored selection of n previews upgradeChoices[n-1] through PressSelectButton, which
        // also plays the button sound and shows confirm. A selection of 0 leaves the old version
        // as it is.
        if(originalSelection != 0)
        {
            PressSelectButton(originalSelection);
        }
        else
        {
            currentSelection = originalSelection;
        }

        if (currentUpgradeable != null && doFirebase)
        {
            doFirebase = false;
            // The event name uses the object name up to its first underscore; for example,
            // bench_02 gives start_upgrade_bench.
            FirebaseAnalyticsEvents.LogDependentEvent("start_upgrade_" + currentUpgradeable.gameObject.name.Split('_')[0], FirebaseAnalyticsEvents.LogType.RegularOnly, FirebaseAnalyticsEvents.Suffix.none);
        }
    }

    public void ResetUpgradable()
    {
        // Acts only while the upgrade dialog is the last one opened and the preview differs from
        // the stored choice. BgUpgradeable calls it before the dialog switches to another object.
        if (UIManager.instance != null && UIManager.instance.lastOpenedDialog == DialogIDs.UpgradeDialogue
            && currentSelection != originalSelection)
        {
            foreach (UpgradeChoice upgrade in currentUpgradeable.upgradeChoices)
            {
                upgrade.upgradeObject.SetActive(false);
            }
            currentUpgradeable.oldVersion.SetActive(false);
            currentSelection = originalSelection;
            ResetUIButtonsSelection();
            if (currentSelection != 0)
            {
                // The restored button is marked by a 1.15 scale instead of its glow, which
                // ResetUIButtonsSelection has just turned off.
                choiceButtons[currentSelection - 1].choiceButton.transform.localScale = new Vector3(1.15f, 1.15f, 1f);
                currentUpgradeable.upgradeChoices[currentSelection - 1].upgradeObject.SetActive(true);

            }
            else
            {
                currentUpgradeable.oldVersion.SetActive(true);
            }
            currentUpgradeable.ActivateGlow(false);
        }
    }

    public void ConfirmUpgrade()
    {
        // Marks the object active and turns on all of its 2D colliders so that it can be pressed
        // again.
        currentUpgradeable.isActive = true;

        for(int i=0;i<currentUpgradeable.gameObject.GetComponents<Collider2D>().Length; i++)
        {
            currentUpgradeable.gameObject.GetComponents<Collider2D>()[i].enabled = true;
        }

        BgUpgradesCollection.instance.ResetMaterial();

        currentUpgradeable.currentSelection = currentSelection;

        // The key is the profile name plus the object name, the same key BgUpgradeable.OnEnable
        // reads to restore this choice.
        PlayerPrefs.SetInt(BG_ProfileData.Instance.profileName + currentUpgradeable.name, currentSelection);

        UIManager.instance.UnblockGameplay();


        if (currentUpgradeable.gameObject.name.Contains("bench"))
        {
            if (BG_TutorialObject.instance)
            {
                BG_TutorialObject.instance.ActivateTutorial(8);
            }
        }


        // For every confirmed upgrade, listeners receive one DECOR_CHANGE step and a done flag.
        OnAchievementIncrement?.Invoke(GoalType.DECOR_CHANGE, 1);
        OnUpgradeDone?.Invoke(true);
    }

    public void CancelUpgrade()
    {
        BgUpgradesCollection.instance.ResetMaterial();

        if (currentSelection != originalSelection)
        {
            foreach (UpgradeChoice upgrade in currentUpgradeable.upgradeChoices)
            {
                upgrade.upgradeObject.SetActive(false);
            }
            currentUpgradeable.oldVersion.SetActive(false);
            currentSelection = originalSelection;
            ResetUIButtonsSelection();
            if (currentSelection != 0)
            {
                choiceButtons[currentSelection - 1].choiceButton.transform.localScale = new Vector3(1.15f, 1.15f, 1f);
                currentUpgradeable.upgradeChoices[currentSelection - 1].upgradeObject.SetActive(true);
            }
            else
            {
                currentUpgradeable.oldVersion.SetActive(true);
            }
            currentUpgradeable.ActivateGlow(false);
        }

        // Written even when nothing changed, so after a cancel the upgradeable's selection equals
        // originalSelection.
        currentUpgradeable.currentSelection = originalSelection;
    }

    public void ResetUIButtonsSelection()
    {
        foreach (ChoiceButton choice in choiceButtons)
        {
            choice.choiceButtonGlow.SetActive(false);
        }
    }

    public void PressSelectButton(int id)
    {
        SoundManager.instance.PlaySound(SoundItem.ButtonRegular);

        if (currentUpgradeable != null)
        {
            foreach (UpgradeChoice upgrade in currentUpgradeable.upgradeChoices)
            {
                upgrade.upgradeObject.SetActive(false);
            }
            currentUpgradeable.oldVersion.SetActive(false);
            currentSelection = id;
            ResetUIButtonsSelection();
            // id must be between 1 and the number of choices; the button and the choice share the
            // index id - 1.
            choiceButtons[id - 1].choiceButtonGlow.SetActive(true);
            currentUpgradeable.upgradeChoices[id - 1].upgradeObject.SetActive(true);
            currentUpgradeable.ActivateGlow(true);
        }

        if (!confirm.gameObject.activeInHierarchy)
        {
            // Confirm is hidden when the dialog opens from a cutscene, and picking any choice
            // brings it back.
            confirm.gameObject.SetActive(true);
        }
    }

    //events
    public delegate void AchievementIncrement(GoalType goalType, int amount);
    public static event AchievementIncrement OnAchievementIncrement;

    public delegate void UpgradeDone(bool isDone);
    public static event UpgradeDone OnUpgradeDone;
}
[System.Serializable]
public class ChoiceButton
{
    public Button choiceButton;
    public GameObject choiceButtonGlow;
    public Image choiceButtonImage;
}
