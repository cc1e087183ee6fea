/*
 * Requests rewarded videos for the hint, time and shop-coins placements, and raises onAdWatched
 * when the ads system reports a collected reward. Each request also arms a no-ads timer; the ads
 * system's no-ads event stops that timer and closes the no-ads dialog. Both subscriptions exist
 * only while the component is enabled.
 */
using TorbeNex.AdsSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BgPlayAd : MonoBehaviour
{
    public UnityEvent onAdWatched;
    public Coroutine adsCoroutine;

    private void OnEnable()
    {
        TorbeNex.AdsSystem.Editable.BG_AdMob_AdReward.OnRewardCollected += OnRewardCollected;
        TorbeNex.AdsSystem.Editable.BG_AdMob_Helper.OnNoAdsDialog += EndNoAdsCoroutine;
    }

    private void OnDisable()
    {
        TorbeNex.AdsSystem.Editable.BG_AdMob_AdReward.OnRewardCollected -= OnRewardCollected;
        TorbeNex.AdsSystem.Editable.BG_AdMob_Helper.OnNoAdsDialog -= EndNoAdsCoroutine;
    }

    public void PlayFreeHintVideo()
    {
        // The timer is stored before ADS_ShowAd, so a no-ads event raised during that call can
        // already stop it.
        adsCoroutine = StartCoroutine(NoAdsCoroutine());
        BG_AdMob_Manager.instance.ADS_ShowAd(TorbeNex.AdsSystem.Editable.Location.FreeHint, TorbeNex.AdsSystem.Core.BG_AdMob_AdUnitId.AdType.RewardedVideo);
    }
    
    
    public void PlayFreeTimeVideo()
    {
        adsCoroutine = StartCoroutine(NoAdsCoroutine());
        BG_AdMob_Manager.instance.ADS_ShowAd(TorbeNex.AdsSystem.Editable.Location.FreeTime, TorbeNex.AdsSystem.Core.BG_AdMob_AdUnitId.AdType.RewardedVideo);
    }

    public void PlayFreeCoinsVideo()
    {
        adsCoroutine = StartCoroutine(NoAdsCoroutine());
        BG_AdMob_Manager.instance.ADS_ShowAd(TorbeNex.AdsSystem.Editable.Location.ShopItemCoins, TorbeNex.AdsSystem.Core.BG_AdMob_AdUnitId.AdType.RewardedVideo);
        // Only the coins request starts the FREE_COINS cooldown here, at request time rather than
        // on the reward event.
        BgRewardAdsController.Instance.AdWatched(BgRewardAdsController.RewardAd.RewardAdType.FREE_COINS);
    }

    public void OnRewardCollected()
    {
        onAdWatched?.Invoke();
    }

    /// <summary>
    /// Started with each video request: opens the no-ads dialog after a half-second wait unless
    /// EndNoAdsCoroutine stops it first.
    /// </summary>
    IEnumerator NoAdsCoroutine()
    {
        yield return new WaitForSeconds(.5f);
        
        UIManager.instance.showDialog?.Invoke(DialogIDs.NoAdDialog);
    }

    void EndNoAdsCoroutine()
    {
        if (adsCoroutine != null)
        {
            StopCoroutine(adsCoroutine);
            // Cleared so that a repeated no-ads event skips the stop; the close call below still
            // runs.
            adsCoroutine = null;
        }
        UIManager.instance.closeDialog?.Invoke(DialogIDs.NoAdDialog);
    }
}
