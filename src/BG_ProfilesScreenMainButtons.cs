/*
 * Animates the main profile-screen buttons with 0.3-second DOTween scales. Play and quit have
 * delayed show methods run as coroutines and immediate hide methods. The settings button follows
 * the quit button both ways, but only while showSettings is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BG_ProfilesScreenMainButtons : MonoBehaviour
{
    public GameObject playButton;
    public GameObject quitButton;
    public GameObject settingsButton;

    /// <summary>
    /// Read at both show and hide time, so changing it between the two calls can leave the settings
    /// button shown or never shown.
    /// </summary>
    public bool showSettings;

    public void ShowButton(float delay)
    {
        StartCoroutine(ShowButtonCoroutine(delay));
    }

    IEnumerator ShowButtonCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        DOTween.Sequence().Append(playButton.transform.DOScale(new Vector3(1, 1, 1), .3f));
    }


    public void ShowQuitButton(float delay)
    {
        StartCoroutine(ShowQuitButtonCoroutine(delay));
    }

    IEnumerator ShowQuitButtonCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Quit grows to 1.1 in X and Y, slightly above the rest size used for the other buttons.
        DOTween.Sequence().Append(quitButton.transform.DOScale(new Vector3(1.1f, 1.1f, 1), .3f));

        if (showSettings)
        {
            DOTween.Sequence().Append(settingsButton.transform.DOScale(new Vector3(1, 1, 1), .3f));
        }

    }


    public void HideButton()
    {
        DOTween.Sequence().Append(playButton.transform.DOScale(new Vector3(0, 0, 0), .3f));
    }

    public void HideQuitButton()
    {
        DOTween.Sequence().Append(quitButton.transform.DOScale(new Vector3(0, 0, 0), .3f));

        if (showSettings)
        {
            DOTween.Sequence().Append(settingsButton.transform.DOScale(new Vector3(0, 0, 0), .3f));
        }

    }
}
