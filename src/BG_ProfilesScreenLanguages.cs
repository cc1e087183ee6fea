/*
 * Shows or hides a language panel after a delay in seconds, scaling its holder over 0.3 seconds
 * with DOTween and toggling the list inside it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BG_ProfilesScreenLanguages : MonoBehaviour
{
    public GameObject holder;
    public RectTransform listHolder;

    public void ShowLanguages(float delay)
    {
        StartCoroutine(ShowLanguagesCoroutine(delay));   
    }

    IEnumerator ShowLanguagesCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The tween only starts here; the list below is activated and placed at once, without
        // waiting for the scale to finish.
        DOTween.Sequence().Append(holder.transform.DOScale(new Vector3(1, 1, 1), .3f));

        listHolder.gameObject.SetActive(true);
        // Resets the list to an x offset of 350 on every show.
        Vector2 pos = new Vector2(350, 0);
        listHolder.anchoredPosition = pos;
    }

    public void HideLanguages(float delay)
    {
        StartCoroutine(HideLanguagesCoroutine(delay));
    }

    IEnumerator HideLanguagesCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        listHolder.gameObject.SetActive(false);
        // X and Z go to zero while Y tweens to one, so the holder folds sideways; the list was
        // already hidden above.
        DOTween.Sequence().Append(holder.transform.DOScale(new Vector3(0, 1, 0), .3f));

    }


}
