/*
 * Hides the icon on enable if ads are already removed, and while enabled listens for ad removal to
 * hide it when that happens later.
 */
using Economy;
using Economy.Inventory;
using UnityEngine;

public class BgDisableAdsIcon : MonoBehaviour
{
    public GameObject icon;

    private void OnEnable()
    {
        if (EconomyManager.instance.inventory.adsAreRemoved)
        {
            icon.SetActive(false);
        }

        UserInventory.OnAdsAreRemoved += DisableIcon;
    }

    public void OnDisable()
    {
        UserInventory.OnAdsAreRemoved -= DisableIcon;
    }

    public void DisableIcon()
    {
        icon.SetActive(false);
    }

}
