/*
 * Fades a CanvasGroup in and out after set delays and sets a caption. Each fade is a coroutine
 * that moves alpha toward its target each frame by elapsed time over duration. FadeIn records its
 * duration, and the fade-out waits that long on top of its own delay; for example, a fade-in
 * duration of 2 and a fade-out delay of 0.5 make the fade-out start 2.5 seconds after FadeOut is
 * called. The parameterless overloads use the inspector values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgCutsceneTransitionController : MonoBehaviour
{
    public static BgCutsceneTransitionController instance;
    [Space(10)]
    public string onScreenText = "";
    public float fadeInDelay;
    public float fadeInDuration;

    [Space(10)] 
    public float fadeOutDelay;
    public float fadeOutDuration;

    

    CanvasGroup canvasGroup;
    public TMPro.TextMeshProUGUI screenText;

    [ReadOnly] public float fadeInDurationTemp;
    [ReadOnly] public float fadeOutDurationTemp;

    private void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        // The CanvasGroup is looked up only on enable. Without one, the fades still wait and run
        // but change nothing.
        if (GetComponent<CanvasGroup>())
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
    }

    public void FadeIn()
    {
        fadeInDurationTemp = fadeInDuration;
        SetScreenText();
        
        StartCoroutine(LateFadeIn(fadeInDelay, fadeInDuration));
    }
    
    public void FadeIn(float delay, float duration, string text)
    {
        fadeInDurationTemp = duration;
        SetScreenText(text);
        
        StartCoroutine(LateFadeIn(delay, duration));
    }

    IEnumerator LateFadeIn(float delay, float duration)
    {
        yield return new WaitForSeconds(delay);
        
        float elapsed = 0f;
        
        // The loop ends only after elapsed passes duration, and Lerp clamps the fraction, so alpha
        // ends at exactly 1.
        while (elapsed <= duration)
        {
            elapsed += Time.deltaTime;
            if (canvasGroup != null)
            {
                canvasGroup.alpha = Mathf.Lerp(0f, 1f, elapsed / duration);
            }
            yield return new WaitForEndOfFrame();
        }
    }

    public void FadeOut()
    {
        fadeOutDurationTemp = fadeOutDuration;
        StartCoroutine(LateFadeOut(fadeOutDelay, fadeOutDuration));
    }

    public void FadeOut(float delay, float duration)
    {
        fadeOutDurationTemp = duration;
        StartCoroutine(LateFadeOut(delay, duration));
    }

    IEnumerator LateFadeOut(float delay, float duration)
    {
        // This always waits for the last fade-in duration, including when called through the
        // overload, and that value is 0 until a FadeIn has run.
        yield return new WaitForSeconds(fadeInDurationTemp + delay);
        
        float elapsed = 0f;
        
        while (elapsed <= duration)
        {
            elapsed += Time.deltaTime;
            if (canvasGroup != null)
            {
                canvasGroup.alpha = Mathf.Lerp(1f, 0f, elapsed / duration);
            }
            yield return new WaitForEndOfFrame();
        }
    }

    public void SetScreenText()
    {
        // This shows the inspector text; the overload below sets text passed by the caller.
        screenText.text = onScreenText;
    }

    public void SetScreenText(string text)
    {
        screenText.text = text;
    }
}
