/*
 * Outside the main hub level, enabling hides the gameplay banner ad and sends false to
 * OnAdButtonShow listeners, and disabling shows it and sends true. Unlike the energy banner, the
 * level-done dialog is not checked.
 */
using TorbeNex.AdsSystem;
using TorbeNex.AdsSystem.Editable;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class BG_ShopHintDialog : MonoBehaviour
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
