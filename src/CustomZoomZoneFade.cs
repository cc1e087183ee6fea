/*
 * Base for components that fade between alpha 0 and 1 over fadeSpeed seconds. FadeIn and FadeOut
 * start coroutines that write the protected alpha every frame and call SetAlpha, which subclasses
 * override to apply it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class CustomZoomZoneFade : MonoBehaviour
{
    protected float alpha;
    private float fadeSpeed = 0.2f;

    public void FadeIn()
    {
        StartCoroutine( "FadeInCor");
    }
    public void FadeOut()
    {
        StartCoroutine("FadeOutCor");
    }

    public virtual void SetAlpha()
    {

    }

    IEnumerator FadeInCor()
    {
        float lerpValue = 0;
        while (lerpValue <= fadeSpeed)
        {
            alpha = Mathf.Lerp(0f, 1f, (lerpValue / fadeSpeed));
            SetAlpha();
            lerpValue += Time.deltaTime;
            yield return null;
        }
        // The loop exits with the last lerp below the target, so the end value is written
        // explicitly.
        alpha = 1f;
        SetAlpha();
    }

    IEnumerator FadeOutCor()
    {
        float lerpValue = 0;

        while (lerpValue <= fadeSpeed)
        {
            alpha = Mathf.Lerp(1f, 0f, (lerpValue / fadeSpeed));
            SetAlpha();
            lerpValue += Time.deltaTime;
            yield return null;
        }
        alpha = 0f;
        SetAlpha();
    }
}
