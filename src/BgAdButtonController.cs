using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TorbeNex.AdsSystem.Editable;

public class BgAdButtonController : MonoBehaviour
{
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
    }

    void Start()
    {
        // This runs in Start rather than Awake, so the economy singleton can set itself up first.
        if (Economy.EconomyManager.instance.inventory.adsAreRemoved)
            AdButtonShow(false);
    }

    void OnDisable()
    {
    }

    public void AdButtonShow(bool show)
    {
    }

    public void ResizeDummyAd(int width, int height)
    {
        dummyAd.sizeDelta = new Vector2(width, height);

        // Each extra placeholder in the list is given the same size as the dummy ad, so all of
        // them keep matching one banner size.
        if (testAdd.Count > 0)
        {
            foreach(RectTransform r in testAdd)
                r.sizeDelta = new Vector2(width, height);
        }
    }
}
