/*
 * Fades one Image between alpha 0 and maxAlpha/255 over secondsToFade using coroutines. Starting a
 * fade stops the previous one. lerpValue persists between fades, so a fade-out that interrupts a
 * fade-in starts from the point it reached instead of jumping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageFade : MonoBehaviour
{
    public float secondsToFade;
    /// <summary>
    /// maxAlpha uses a 0–255 scale and GetMaxAlpha converts it: 128 gives about 0.5.
    /// </summary>
    [Range(0,255)]
    public float maxAlpha;

    Coroutine tempCoroutine;
    Color tempColor;
    Image img;

    float lerpValue;

    private void Awake()
    {
        img = GetComponent<Image>();
    }

    public void FadeIn()
    {
        StopFadeCorotuine();
        tempCoroutine = StartCoroutine(FadeInCor());
    }

    public void FadeOut()
    {
        StopFadeCorotuine();
        tempCoroutine = StartCoroutine(FadeOutCor());
    }

    void StopFadeCorotuine()
    {
        if (tempCoroutine != null)
        {
            StopCoroutine(tempCoroutine);
        }
    }

    IEnumerator FadeInCor()
    {
        tempColor = img.color;
        while (lerpValue <= secondsToFade)
        {
            tempColor.a = Mathf.Lerp(0, GetMaxAlpha(), (lerpValue / secondsToFade));
            img.color = tempColor;
            lerpValue += Time.deltaTime;
            yield return null;
        }
        tempColor.a = GetMaxAlpha();
        img.color = tempColor;
    }

    IEnumerator FadeOutCor()
    {
        tempColor = img.color;
        // This runs lerpValue back down with the same curve, so the fade-out takes as long as the
        // progress the fade-in had made.
        while (lerpValue > 0)
        {
            tempColor.a = Mathf.Lerp(0, GetMaxAlpha(), (lerpValue / secondsToFade));
            img.color = tempColor;
            lerpValue -= Time.deltaTime;
            yield return null;
        }
        tempColor.a = 0;
        img.color = tempColor;
    }

    public void SetImageAlpha(float value)
    {
        tempColor = img.color;
        tempColor.a = value;
        img.color = tempColor;
    }

    float GetMaxAlpha()
    {
        return maxAlpha / 255;
    }
}
