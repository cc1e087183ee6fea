/*
 * Shows the balance of one inventory item type in a TextMeshPro label, wrapped in prefix and
 * sufix, and keeps it in step with the economy manager's refreshInventory event. OnEnable reads
 * the balance and subscribes at once, or, if the manager is not there yet, calls SetListener 0.1
 * seconds later to do both; OnDisable unsubscribes. Unless trackInstant is set, each change only
 * records the new target, and Update walks the shown number toward it in shrinking steps. With
 * changeGraphic, a balance of zero or less can blank the text, give the parent Image the plus
 * sprite and show controledObject, and a positive balance undoes that.
 */
using DorbeRia;
using Economy;
using Economy.Items;
using MyBox;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TrackInventoryBalance : MonoBehaviour
{
    public bool trackInstant;

    float timeOfLastRefresh = 0;
    public float refreshTime = 0.01f;

    public string prefix;
    public string sufix;
    public PurchasableItem.ItemType itemType;

    /// <summary>
    /// -1 means nothing has been shown yet, so BalanceChanged writes the first value directly
    /// instead of animating up to it from -1.
    /// </summary>
    private int balance = -1;
    private bool animateBalance = false;

    private int newBalance = -1;

    public bool changeGraphic = false;

    [ConditionalField("changeGraphic", false)]
    public bool controlObjectActivity = false;
    [ConditionalField("controlObjectActivity", false)]
    public GameObject controledObject;

    [ConditionalField("changeGraphic", false)]
    public bool useForHelpMenu = false;

    private void OnEnable()
    {
        if (EconomyManager.instance == null)
        {
            // Invoke looks the method up by its name, so this string has to match SetListener
            // exactly.
            Invoke("SetListener", 0.1f);
            return;
        }

        newBalance = EconomyManager.instance.GetBalance(itemType);
        balance = newBalance;
        SetText(balance.ToString());
        // Only subscribed while enabled, because OnDisable removes the same listener, so a hidden
        // label takes no refreshes.
        EconomyManager.refreshInventory.AddListener(BalanceChanged);

        BalanceChangeGraphic();
    }

    void SetListener()
    {
        BalanceChanged();
        EconomyManager.refreshInventory.AddListener(BalanceChanged);
    }


    private void OnDisable()
    {
        EconomyManager.refreshInventory.RemoveListener(BalanceChanged);
    }

    private void BalanceChanged()
    {
        newBalance = EconomyManager.instance.GetBalance(itemType);

        if (trackInstant || balance == -1)
        {
            balance = newBalance;
            SetText(balance.ToString());
        }
        else
        {
            // The target is stored in newBalance and Update does the counting, so several
            // refreshes in a row just move the target.
            animateBalance = true;
        }
        if (changeGraphic)
        {
            if(newBalance <= 0)
            {
                // Without useForHelpMenu, a balance of zero or less leaves the text and graphics
                // as they already were.
                if(!useForHelpMenu)
                    return;

                SetText("");
                if(transform.parent.GetComponent<Image>() && UIManager.instance.buttonPlus != null)
                    transform.parent.GetComponent<Image>().sprite = UIManager.instance.buttonPlus;

                if(controlObjectActivity && controledObject != null)
                {
                    controledObject.gameObject.SetActive(true);
                }

            }
            else
            {
                // This writes balance rather than newBalance, so during an animation the label
                // shows the current step until Update catches up.
                SetText(balance.ToString());
                if (useForHelpMenu && transform.parent.GetComponent<Image>() && UIManager.instance.buttonBaseSprite != null)
                    transform.parent.GetComponent<Image>().sprite = UIManager.instance.buttonBaseSprite;

                if (controlObjectActivity && controledObject != null)
                {
                    controledObject.gameObject.SetActive(false);
                }

            }
        }
    }

    /// <summary>
    /// Applies the same graphic rules as the end of BalanceChanged, once, to the value OnEnable has
    /// just read.
    /// </summary>
    private void BalanceChangeGraphic()
    {
        if (changeGraphic)
        {
            if (newBalance <= 0)
            {
                if (!useForHelpMenu)
                    return;

                SetText("");
                if (transform.parent.GetComponent<Image>() && UIManager.instance.buttonPlus != null)
                    transform.parent.GetComponent<Image>().sprite = UIManager.instance.buttonPlus;

                if (controlObjectActivity && controledObject != null)
                {
                    controledObject.gameObject.SetActive(true);
                }

            }
            else
            {
                SetText(balance.ToString());
                if (useForHelpMenu && transform.parent.GetComponent<Image>() && UIManager.instance.buttonBaseSprite != null)
                    transform.parent.GetComponent<Image>().sprite = UIManager.instance.buttonBaseSprite;

                if (controlObjectActivity && controledObject != null)
                {
                    controledObject.gameObject.SetActive(false);
                }
            }
        }
    }

    private void Update()
    {
        if (animateBalance && !trackInstant)
        {
            if (balance == newBalance)
            {
                animateBalance = false;
            }
            else if (balance < (int)newBalance)
            {
                // Allows at most one step per frame. With the default refreshTime of 0.01, that is
                // every frame at any rate under 100 frames per second.
                if (Time.time - timeOfLastRefresh > refreshTime)
                {
                    timeOfLastRefresh = Time.time;

                    // Each step is smaller than the gap that selects it, so the count never
                    // overshoots. For example, going from 0 to 620 takes six steps of 100 to reach
                    // 600, two steps of 5 to reach 610, then ten steps of 1.
                    if ((int)newBalance - balance > 5000)
                    {
                        balance += 1000;
                    }
                    else if ((int)newBalance - balance > 500)
                    {
                        balance += 100;
                    }
                    else if ((int)newBalance - balance > 100)
                    {
                        balance += 10;
                    }
                    else if ((int)newBalance - balance > 10)
                    {
                        balance += 5;
                    }
                    else
                    {
                        balance += 1;
                    }
                }
            }
            else if (balance > (int)newBalance)
            {
                if (Time.time - timeOfLastRefresh > refreshTime)
                {
                    timeOfLastRefresh = Time.time;

                    

                    if (balance - (int)newBalance > 5000)
                    {
                        balance -= 1000;
                    }
                    else if (balance - (int)newBalance > 500)
                    {
                        balance -= 100;
                    }
                    else if (balance - (int)newBalance > 100)
                    {
                        balance -= 10;
                    }
                    else if (balance - (int)newBalance > 10)
                    {
                        balance -= 5;
                    }
                    else
                    {
                        balance -= 1;
                    }
                }
            }

            if (changeGraphic)
            {
                // This tests the animated balance, so the sprite and controledObject switch when
                // the shown number crosses zero, not when the target does.
                if (balance <= 0)
                {
                    if (!useForHelpMenu)
                    {
                        // Unlike BalanceChanged, this path still writes the falling number when
                        // useForHelpMenu is off.
                        SetText(balance.ToString());
                        return;
                    }

                    SetText("");
                    if (transform.parent.GetComponent<Image>() && UIManager.instance.buttonPlus != null)
                        transform.parent.GetComponent<Image>().sprite = UIManager.instance.buttonPlus;

                    if (controlObjectActivity && controledObject != null)
                    {
                        controledObject.gameObject.SetActive(true);
                    }

                }
                else
                {
                    SetText(balance.ToString());
                    if (useForHelpMenu && transform.parent.GetComponent<Image>() && UIManager.instance.buttonBaseSprite != null)
                        transform.parent.GetComponent<Image>().sprite = UIManager.instance.buttonBaseSprite;

                    if (controlObjectActivity && controledObject != null)
                    {
                        controledObject.gameObject.SetActive(false);
                    }

                }
            }
            else
            {
                SetText(balance.ToString());
            }
        }
    }

    void SetText(string text)
    {
        // The TextMeshProUGUI is looked up on every call, and it must sit on this same GameObject.
        GetComponent<TextMeshProUGUI>().text = prefix + text + sufix;
    }
}
