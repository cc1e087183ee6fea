/*
 * Outside the main hub level, enabling hides the gameplay banner ad and signals false to
 * OnAdButtonShow listeners; disabling shows the ad again and signals true.
 */
using TorbeNex.AdsSystem;
using TorbeNex.AdsSystem.Editable;
using UnityEngine;

public class BG_ShopTimeBanner : MonoBehaviour
{
	public delegate void AdButtonShow(bool show);
	public static event AdButtonShow OnAdButtonShow;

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
		if (LevelManager.instance.singleLevel != BgLevelChoseMainHub.instance.mainHubLevel)
		{
				BG_AdMob_Manager.instance.ADS_ShowAd(Location.Gameplay);
				OnAdButtonShow?.Invoke(true);
		}
	}
}
