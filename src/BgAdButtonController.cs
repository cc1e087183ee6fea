/*
 * Shows or hides an ad button and resizes placeholder ad rectangles when level, reward-ad and shop
 * components raise their static events. Handlers are added in OnEnable and removed in OnDisable,
 * so they run only while this object is enabled. Start hides the button once if the player's
 * inventory says ads are removed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TorbeNex.AdsSystem.Editable;

public class BgAdButtonController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance, with no check for duplicates.
    /// </summary>
    public static BgAdButtonController instance;
    public GameObject button;
    public RectTransform dummyAd;
    public List<RectTransform> testAdd;

    private void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        LevelManager.OnAdButtonShow += AdButtonShow;
        LevelManager.OnSetAdPosition += ResizeDummyAd;
        BgRewardAdsController.OnAdButtonShow += AdButtonShow;
        BG_ShopHintDialog.OnAdButtonShow += AdButtonShow;
        BG_ShopTimeBanner.OnAdButtonShow += AdButtonShow;
        BG_ShopEnergyBanner.OnAdButtonShow += AdButtonShow;
        BgShopSkipDialog.OnAdButtonShow += AdButtonShow;
    }

    void Start()
    {
        // Start runs after OnEnable, so a later show event from any subscribed source can turn the
        // button back on.
        if (Economy.EconomyManager.instance.inventory.adsAreRemoved)
            AdButtonShow(false);
    }

    void OnDisable()
    {
        LevelManager.OnAdButtonShow -= AdButtonShow;
        LevelManager.OnSetAdPosition -= ResizeDummyAd;
        BgRewardAdsController.OnAdButtonShow -= AdButtonShow;
        BG_ShopHintDialog.OnAdButtonShow -= AdButtonShow;
        BG_ShopTimeBanner.OnAdButtonShow -= AdButtonShow;
        BG_ShopEnergyBanner.OnAdButtonShow -= AdButtonShow;
        BgShopSkipDialog.OnAdButtonShow -= AdButtonShow;
    }

    public void AdButtonShow(bool show)
    {
        button.SetActive(show);
    }

    public void ResizeDummyAd(int width, int height)
    {
        dummyAd.sizeDelta = new Vector2(width, height);

        // The same size goes to dummyAd and to every entry in testAdd. For example, (320, 50)
        // gives each one a sizeDelta of (320, 50).
        if (testAdd.Count > 0)
        {
            foreach(RectTransform r in testAdd)
                r.sizeDelta = new Vector2(width, height);
        }
    }
}
