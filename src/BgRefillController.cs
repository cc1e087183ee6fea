/*
 * Holds the free and rate-us energy refill flags in one shared instance and writes each change to
 * PlayerPrefs as 1 or 0. Activating or using the rate-us refill also raises OnRateUsButtonToggle,
 * so listeners show or hide the rate-us button.
 */
using UnityEngine;

public class BgRefillController : MonoBehaviour
{
    public static BgRefillController Instance;

    public bool freeEnergyRefillAvailable;
    public bool freeEnergyRefillUsed;

    public bool rateUsEnergyRefill;
    public bool rateUsEnergyRefillAvailable;
    
    private void Awake()
    {
        // A copy on another GameObject removes only this component; a copy on the same GameObject
        // replaces the stored Instance.
        if (Instance != null && Instance.gameObject != this.gameObject)
            Destroy(this);
        else
            Instance = this;
    }

    public void FreeRefillUsed()
    {
        freeEnergyRefillAvailable = false;
        freeEnergyRefillUsed = true;
        PlayerPrefs.SetInt("freeEnergyRefillAvailable", freeEnergyRefillAvailable ? 1 : 0);
        // The used flag is stored under "freeEnergyRefill", not under its field name.
        PlayerPrefs.SetInt("freeEnergyRefill", freeEnergyRefillUsed ? 1 : 0);
    }

    public void RateUsRefillUsed()
    {
        rateUsEnergyRefillAvailable = false;
        rateUsEnergyRefill = true;
        OnRateUsButtonToggle?.Invoke(false);
        PlayerPrefs.SetInt("rateUsEnergyRefillAvailable", rateUsEnergyRefillAvailable ? 1 : 0);
        PlayerPrefs.SetInt("rateUsEnergyRefill", rateUsEnergyRefill ? 1 : 0);
    }

    public void ActivateFreeRefill()
    {
        Debug.Log("Free refill energy available");
        freeEnergyRefillAvailable = true;
        PlayerPrefs.SetInt("freeEnergyRefillAvailable", freeEnergyRefillAvailable ? 1 : 0);
    }

    public void ActivateRateUsRefill()
    {
        rateUsEnergyRefillAvailable = true;
        OnRateUsButtonToggle?.Invoke(true);
        PlayerPrefs.SetInt("rateUsEnergyRefillAvailable", rateUsEnergyRefillAvailable ? 1 : 0);
    }

    public delegate void RateUsToggle(bool toggle);
    /// <summary>
    /// Static, so subscribers need no reference to the instance.
    /// </summary>
    public static event RateUsToggle OnRateUsButtonToggle;
}
