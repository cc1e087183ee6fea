/*
 * A piece of scenery that can be swapped between several choices. On enable it restores a saved
 * choice from PlayerPrefs, then records its default material and registers with
 * BgUpgradesCollection. A long press (UpgradeDirect) or a cutscene (UpgradeFromCutscene) opens
 * BgUpgradeDialog and hands it this object. ActivateGlow then highlights all choices with
 * selectionMaterial.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BgUpgradeable : MonoBehaviour
{
    /// <summary>
    /// Gates UpgradeDirect and the press-and-hold in BgUpgradesCollection; it is set when a choice
    /// is restored and when one is confirmed.
    /// </summary>
    public bool isActive;
    public int currentSelection;

    [ReadOnly]
    public Material defaultMaterial;
    public Material selectionMaterial;

    public GameObject oldVersion;

    [Space(10f)]
    public List<UpgradeChoice> upgradeChoices;

    private void OnEnable()
    {
        // Runs only once a choice has been saved for this object under the profile name plus the
        // object name.
        if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + name))
        {
            foreach(UpgradeChoice u in upgradeChoices)
            {
                if (u.upgradeObject.GetComponent<SpriteRenderer>())
                {
                    Color tempColor = u.upgradeObject.GetComponent<SpriteRenderer>().color;
                    // Every choice is reset to full alpha before it is hidden, so the one shown
                    // below is visible even if its alpha had been set to 0.
                    u.upgradeObject.GetComponent<SpriteRenderer>().color = new Color(tempColor.r, tempColor.g, tempColor.b, 1);
                }
                else if (u.upgradeObject.GetComponentInChildren<SpriteRenderer>())
                {
                    Color tempColor = u.upgradeObject.GetComponentInChildren<SpriteRenderer>().color;
                    u.upgradeObject.GetComponentInChildren<SpriteRenderer>().color = new Color(tempColor.r, tempColor.g, tempColor.b, 1);
                }
                u.upgradeObject.SetActive(false);
            }

            // The saved value is 1-based: 2 shows upgradeChoices[1], and currentSelection keeps
            // the 1-based value.
            upgradeChoices[PlayerPrefs.GetInt(BG_ProfileData.Instance.profileName + name) - 1].upgradeObject.SetActive(true);
            currentSelection = PlayerPrefs.GetInt(BG_ProfileData.Instance.profileName + name);

            for (int i = 0; i < GetComponents<Collider2D>().Length; i++)
            {
                GetComponents<Collider2D>()[i].enabled = true;
            }

            isActive = true;
        }
        StartCoroutine(AddToCollection());
    }

    public void UpgradeDirect(bool isDialogActive)
    {
        if (!isActive)
            return;

        // With the dialog already open, the previous target is restored before this object takes
        // over. Otherwise the dialog is opened and the main hub is closed first.
        if (isDialogActive)
        {
            CallForUpgrade(true);
        }
        else
        {
            UIManager.instance.showDialog.Invoke(DialogIDs.UpgradeDialogue);
            UIManager.instance.closeDialog.Invoke(DialogIDs.MainHub);
            if (BgUpgradeDialog.instance != null)
                BgUpgradeDialog.instance.cancel.gameObject.SetActive(true);

            CallForUpgrade(false);
        }        
    }

    public void UpgradeFromCutscene()
    {
        BgMainHubDialog.instance.taskNotificationButton.GetComponent<Animator>().SetTrigger("CloseDialog");
        StartCoroutine(LateUpgradeFromCutscene());
    }

    IEnumerator LateUpgradeFromCutscene()
    {
        // The dialog appears after 1 second, while input is disabled for 2 seconds.
        UIManager.instance.ShowDialogWithDelay(DialogIDs.UpgradeDialogue, 1f);
        InputManager.instance.DisableInputsForDuration(2f);

        yield return new WaitUntil(() => BgUpgradeDialog.instance != null);

        BgUpgradeDialog.instance.currentUpgradeable = this;


        // Saves choice 1 right away, so on the next enable this object is restored as active with
        // its first choice.
        PlayerPrefs.SetInt(BG_ProfileData.Instance.profileName + BgUpgradeDialog.instance.currentUpgradeable.name, 1);
        BgUpgradeDialog.instance.SetButtonGraphics();

        if (BgUpgradeDialog.instance.cancel != null)
        {
            // Both buttons are hidden so the player must pick a choice. PressSelectButton shows
            // confirm again, but cancel stays hidden.
            BgUpgradeDialog.instance.cancel.gameObject.SetActive(false);
            BgUpgradeDialog.instance.confirm.gameObject.SetActive(false);
        }

        ActivateGlow(true);

        UIManager.instance.BlockGameplay();

    }

    IEnumerator AddToCollection()
    {
        if (GetComponentInChildren<SpriteRenderer>())
        {
            // Taken from the first child renderer before the wait; ActivateGlow and ResetMaterial
            // put this material back.
            defaultMaterial = GetComponentInChildren<SpriteRenderer>().material;
        }
        // Waiting until the end of the frame gives BgUpgradesCollection the chance to set its
        // instance. The Contains check keeps a re-enable from adding the object twice.
        yield return new WaitForEndOfFrame();

        if (BgUpgradesCollection.instance != null)
        {
            if (!BgUpgradesCollection.instance.upgreadables.Contains(this))
            {
                BgUpgradesCollection.instance.upgreadables.Add(this);
            }
        }
    }

    public void ActivateGlow(bool state)
    {
        // Every registered upgradeable goes back to its default material first, so only this
        // object's choices glow.
        if(BgUpgradesCollection.instance != null)
            BgUpgradesCollection.instance.ResetMaterial();
        
        if (state)
        {
            foreach (UpgradeChoice upgrade in upgradeChoices)
            {
                foreach (SpriteRenderer spr in upgrade.upgradeObject.transform.GetComponentsInChildren<SpriteRenderer>())
                {
                    spr.material = selectionMaterial;
                }
            }
        }
        else
        {
            foreach (UpgradeChoice upgrade in upgradeChoices)
            {
                foreach (SpriteRenderer spr in upgrade.upgradeObject.transform.GetComponentsInChildren<SpriteRenderer>())
                {
                    // Skipped when no child renderer existed at enable, so the renderers keep
                    // whatever material they have.
                    if (defaultMaterial != null)
                    {
                        spr.material = defaultMaterial;
                    }
                }
            }
        }
    }

    void CallForUpgrade(bool state)
    {
        StartCoroutine(LateCallForUpgrade(state));
    }

    IEnumerator LateCallForUpgrade(bool state)
    {
        yield return new WaitUntil(() => BgUpgradeDialog.instance != null);

        if (BgUpgradeDialog.instance != null)
        {
            if (state)
            {
                BgUpgradeDialog.instance.ResetUpgradable();
            }
            BgUpgradeDialog.instance.currentUpgradeable = gameObject.GetComponent<BgUpgradeable>();
            BgUpgradeDialog.instance.SetButtonGraphics();
        }
        ActivateGlow(true);
    }
}

[System.Serializable]
public class UpgradeChoice
{
    public GameObject upgradeObject;
    public Sprite upgradeSprite;
    public bool isUnlocked;
}
