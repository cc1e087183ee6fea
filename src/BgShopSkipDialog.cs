using UnityEngine;

/// <summary>
/// Declares a banner button event and flag; its enable and disable hooks do nothing.
/// </summary>
public class BgShopSkipDialog : MonoBehaviour
{
    public delegate void AdButtonShow(bool show);
    public static event AdButtonShow OnAdButtonShow;

    public bool enableBannerAgain;


    private void OnEnable()
    {

    }

    private void OnDisable()
    {
        
    }
}
