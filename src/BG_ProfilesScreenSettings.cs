/*
 * Shows or hides the settings holder after a delay in seconds, scaling it to full size or to zero
 * over 0.3 seconds. Each call starts its own coroutine, and nothing cancels one that is still
 * waiting.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class BG_ProfilesScreenSettings : MonoBehaviour
{
    public GameObject holder;

    public void ShowSettings(float delay)
    {
        StartCoroutine(ShowSettingsCoroutine(delay));
    }

    IEnumerator ShowSettingsCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        DOTween.Sequence().Append(holder.transform.DOScale(new Vector3(1, 1, 1), .3f));
    }

    public void HideSettings(float delay)
    {
        StartCoroutine(HideSettingsCoroutine(delay));
    }

    IEnumerator HideSettingsCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        DOTween.Sequence().Append(holder.transform.DOScale(new Vector3(0, 0, 0), .3f));
    }
}
