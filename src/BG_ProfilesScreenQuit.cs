/*
 * Shows and hides the quit confirmation and quits the application. Hiding waits 0.3 seconds before
 * shrinking the window. The main buttons' quit button is asked to reappear after 0.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class BG_ProfilesScreenQuit : MonoBehaviour
{
    public GameObject quitScreen;
    public GameObject mainButtons;

    public void ShowQuitScreen()
    {
        DOTween.Sequence().Append(quitScreen.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), .3f));
    }

    public void HideQuitScreen()
    {
        StartCoroutine(HideQuitScreenCoroutine());
        // Runs at once, beside the coroutine, so the quit button starts growing at 0.2 seconds,
        // before the window starts shrinking at 0.3.
        mainButtons.GetComponent<BG_ProfilesScreenMainButtons>().ShowQuitButton(0.2f);
    }

    IEnumerator HideQuitScreenCoroutine()
    {
        yield return new WaitForSeconds(0.3f);
        DOTween.Sequence().Append(quitScreen.GetComponent<RectTransform>().DOScale(new Vector3(0, 0, 0), .3f));
    }

    public void QuitGame()
    {
        Application.Quit();
    }

}
