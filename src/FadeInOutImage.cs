/*
 * Fades a group of UI Images together by stepping their alpha a fixed amount in every Update.
 * Unless fadeOnlySelected keeps the inspector list, images are collected from the first child's
 * hierarchy. FadeInImage and FadeOutImage set the start alpha and a flag, and Update follows that
 * flag until images[0] reaches fadeInMax or 0. With AnimatorFade set, Update also copies the
 * public alpha onto every image, so an animation can drive it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FadeInOutImage : MonoBehaviour
{
    private bool fadeIn, fadeOut;
    /// <summary>
    /// This is alpha per frame, so the duration depends on frame rate: at 0.03, reaching 1 takes 34
    /// frames.
    /// </summary>
    public float fadeSpeed = 0.03f;
    public List<Image> images = new List<Image>();
    public bool FadeInOnEnable, DisableAfterFadeOut, fadeOnlySelected, AnimatorFade;
    public float fadeInMax = 1f, alpha;

    void Start()
    {
        GetComponentsOnObject();
    }

    void GetComponentsOnObject()
    {
        if (!fadeOnlySelected)
        {
            images.Clear();
            // Requires the object to have at least one child, because GetChild(0) reads it.
            foreach (Image image in transform.GetChild(0).GetComponentsInChildren<Image>())
            {
                images.Add(image);
            }
        }
    }

    void OnEnable()
    {
        // OnEnable can run before Start, so an empty list is filled here first.
        if (images.Count == 0)
            GetComponentsOnObject();
        if (FadeInOnEnable)
            FadeInImage();
    }

    public void FadeInImage()
    {
        fadeOut = false;
        SetImageAlpha(0);
        fadeIn = true;
    }

    public void FadeOutImage()
    {
        fadeIn = false;
        SetImageAlpha(fadeInMax);
        fadeOut = true;
    }

    void Update()
    {
        if (fadeIn)
        {
            FadeImage(fadeSpeed);
            // Only the first image is checked. The others stay in step because SetImageAlpha gives
            // them all the same start alpha.
            if (images[0].color.a >= fadeInMax)
            {
                SetImageAlpha(fadeInMax);
                fadeIn = false;
            }
        }
        else if (fadeOut)
        {
            FadeImage(-fadeSpeed);
            if (images[0].color.a <= 0f)
            {
                if (DisableAfterFadeOut)
                    gameObject.SetActive(false);
                SetImageAlpha(0);
                fadeOut = false;
            }
        }

        // This runs after the fade step, so when both are active the animated alpha wins.
        if (AnimatorFade)
        {
            if(images.Count != 0)
            {
                for (int i = 0; i < images.Count; i++)
                {
                    Color imageColor = images[i].color;
                    imageColor.a = alpha;
                    images[i].color = imageColor;
                }
            }
        }
    }

    void FadeImage(float value)
    {
        if(images.Count != 0)
        {
            for (int i = 0; i < images.Count; i++)
            {
                Color imageColor = images[i].color;
                imageColor.a += value;
                images[i].color = imageColor;
            }
        }
    }

    public void SetImageAlpha(float value)
    {
        if(images.Count != 0)
        {
            for (int i = 0; i < images.Count; i++)
            {
                Color imageColor = images[i].color;
                imageColor.a = value;
                images[i].color = imageColor;
            }
        }
    }
}
