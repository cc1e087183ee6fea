using TorbeNex.AdsSystem;
using TorbeNex.AdsSystem.Editable;
using UnityEngine;

/// <summary>
/// Hides the gameplay banner and its ad button while open outside the main hub; on close it shows
/// them again there only when enableBannerAgain is set.
/// </summary>
public class BgShopSkipDialog : MonoBehaviour
{
    public delegate void AdButtonShow(bool show);
    public static event AdButtonShow OnAdButtonShow;

    public bool enableBannerAgain;


    private void OnEnable()
    {
        if (LevelManager.instance.singleLevel != BgLevelChoseMainHub.instance.mainHubLevel)
        {
            BG_AdMob_Manager.instance.ADS_HideBannerAd(Location.Gameplay);
            OnAdButtonShow?.Invoke(false);
        }
    }

    private void OnDisable()
    {
        if (LevelManager.instance.singleLevel != BgLevelChoseMainHub.instance.mainHubLevel && enableBannerAgain)
        {
            BG_AdMob_Manager.instance.ADS_ShowAd(Location.Gameplay);
            OnAdButtonShow?.Invoke(true);
        }
    }
}
