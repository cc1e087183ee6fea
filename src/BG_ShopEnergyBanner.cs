/*
 * While this banner is enabled outside the main hub level, the gameplay banner ad is hidden and
 * OnAdButtonShow listeners get false. Disabling shows the ad and sends true. Both steps are
 * skipped while the level-done dialog is active.
 */
using TorbeNex.AdsSystem;
using TorbeNex.AdsSystem.Editable;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class BG_ShopEnergyBanner : MonoBehaviour
{
	public delegate void AdButtonShow(bool show);
	public static event AdButtonShow OnAdButtonShow;
	private void OnEnable()
	{
		if (LevelManager.instance.singleLevel != BgLevelChoseMainHub.instance.mainHubLevel)
		{
			if (!LevelDoneDialog.instance.isActiveAndEnabled)
			{
				BG_AdMob_Manager.instance.ADS_HideBannerAd(Location.Gameplay);
				OnAdButtonShow?.Invoke(false);
			}
		}
	}

	private void OnDisable()
	{
		if (LevelManager.instance.singleLevel != BgLevelChoseMainHub.instance.mainHubLevel)
		{
			if (!LevelDoneDialog.instance.isActiveAndEnabled)
			{
				BG_AdMob_Manager.instance.ADS_ShowAd(Location.Gameplay);
				OnAdButtonShow?.Invoke(true);
			}
		}
	}
}
