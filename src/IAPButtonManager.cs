/*
 * Wires a shop button to IAPManager.BuyProduct and lets IAPManager report results back through
 * OnPurchase and toggle the button via SetInteractable.
 */
using MyBox;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing.Extension;
using UnityEngine.UI;

public class IAPButtonManager : MonoBehaviour
{
    public bool skipNotification = false;

    public delegate void OnPurchaseDe(bool successfull);
    public event OnPurchaseDe OnPurchase;

    /// <summary>
    /// Called by IAPManager with the purchase result; it does nothing when no listener is attached.
    /// </summary>
    internal void InvokeOnPurchase(bool success)
    {
        if (OnPurchase != null)
            OnPurchase(success);
    }

    public enum BuyType
    {
        IAP,
        Coins,
        VideoReward
    }

    public enum SpecialIAP
    {
        None,
        Gold_Chest,
        Golden_Offer
    }

    public BuyType buyType;
    /// <summary>
    /// Shown in the inspector only for IAP buttons, and BuyProduct sends 0 (None) for any other buy
    /// type.
    /// </summary>
    [ConditionalField(nameof(buyType), false, BuyType.IAP)]
    public SpecialIAP specialIAP = SpecialIAP.None;

    public string productId;

    [Space]
    public UnityEvent onSetInteractable;
    public UnityEvent onSetNoninteractable;
    private Button button;
    // Start is called before the first frame update
    void Start()
    {
        if (button == null)
            button = GetComponent<Button>();

        // The lambda reads productId at click time, so a later change to the field changes what is
        // bought.
        button.onClick.AddListener(() => BuyProduct(productId));
    }

    internal void SetInteractable(bool interactable = true)
    {
        if (button == null)
            button = GetComponent<Button>();

        // Returning early when the state is unchanged keeps the two events from firing repeatedly.
        if (button.interactable == interactable)
            return;

        button.interactable = interactable;

        if (interactable) onSetInteractable.Invoke();
        else onSetNoninteractable.Invoke();
    }

    void BuyProduct(string productId)
    {
        IAPManager.Instance.BuyProduct(buyType, productId, buyType == BuyType.IAP ? specialIAP : 0, skipNotification, this);
    }
}
