/*
 * Shows an interstitial ad when the back button is pressed while this dialog is enabled, and logs
 * a home-button click event named after the current level.
 */
using System;
using DG.Tweening;
using Firebase.Analytics;
using TorbeNex.AdsSystem;
using TorbeNex.AdsSystem.Core;
using TorbeNex.AdsSystem.Editable;
using UnityEngine;
using UnityEngine.UI;

public class ExitLevelDialog : MonoBehaviour
{
    
    public Button backButton;

    /// <summary>
    /// The listener is added in OnEnable and removed in OnDisable, so each enabled period has
    /// exactly one listener.
    /// </summary>
    void OnEnable()
    {
        if (backButton != null)
        {
            backButton.onClick.AddListener(PlayInterstitialVideo);
        }
    }

    void OnDisable()
    {
        if (backButton != null)
            backButton.onClick.RemoveListener(PlayInterstitialVideo);
    }

    public void FirebaseBackButtonClick()
    {
        String nameWithoutBackslashes = "";
        String[] levelNameSplit = (LevelManager.instance.singleLevel.levelName.Split('_'));
        // Drops the first underscore-separated part and keeps the rest with leading underscores:
        // "X_03_02" gives "_03_02", which becomes the event base "lv_03_02_home_btn".
        for (int i = 1; i < levelNameSplit.Length; i++)
        {
            nameWithoutBackslashes += "_" + levelNameSplit[i];
        }

        FirebaseAnalyticsEvents.LogDependentEvent("lv"+ nameWithoutBackslashes + "_home_btn", FirebaseAnalyticsEvents.LogType.RegularOnly, FirebaseAnalyticsEvents.Suffix._click, false);
        string levelPausedParams = "{\"level_number\":\"" + (LevelOrder.instance.GetCurrentLevelIndex() - 1).ToString() + "\", \"result\":\"leave\"}";
    }

    public void PlayInterstitialVideo()
    {
        BG_AdMob_Manager.instance.ADS_ShowAd(Location.LevelComplete, BG_AdMob_AdUnitId.AdType.Interstitial);
    }
}
