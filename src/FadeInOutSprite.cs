/*
 * Fades one SpriteRenderer in or out by a fixed alpha step per frame and can switch a
 * BoxCollider2D around the fade. FadeInSprite and FadeOutSprite set the start alpha and a flag,
 * and Update steps until the alpha reaches 1 or 0, then clears the flag.
 */
using UnityEngine;

public class FadeInOutSprite : MonoBehaviour
{
    private SpriteRenderer sr;
    private bool fadeIn, fadeOut;
    public float fadeSpeed = 0.03f;
    public bool FadeInOnEnable, DisableAfterFadeOut, ActivateColliderAfterFadeIn, DeactivateColliderAfterFadeOut;
    private BoxCollider2D collider;

    // Start is called before the first frame update
    void Start()
    {
        GetComponentsOnObject();
    }

    void GetComponentsOnObject()
    {
        sr = GetComponent<SpriteRenderer>();
        collider = GetComponent<BoxCollider2D>();
    }

    /// <summary>
    /// OnEnable can run before Start, so the components are fetched here if they are still missing.
    /// </summary>
    void OnEnable()
    {
        if (sr == null)
        {
            GetComponentsOnObject();
        }
        if (FadeInOnEnable)
            FadeInSprite();
    }

    public void FadeInSprite()
    {
        fadeOut = false;
        SetSpriteAlpha(0);
        // The collider is switched on when the fade-in starts, not when it finishes.
        if (ActivateColliderAfterFadeIn && collider != null)
            collider.enabled = true;
        fadeIn = true;
    }

    public void FadeOutSprite()
    {
        fadeIn = false;
        SetSpriteAlpha(1);
        fadeOut = true;
    }

    void Update()
    {
        if (fadeIn)
        {
            FadeSprite(fadeSpeed);
            // Requires a SpriteRenderer on the object. FadeSprite skips a missing renderer, but
            // this check reads sr.color directly.
            if (sr.color.a >= 1f)
            {
                fadeIn = false;
                return;
            }
        }
        else if (fadeOut)
        {
            FadeSprite(-fadeSpeed);
            if (sr.color.a <= 0f)
            {
                // At fade-out end, the object can be deactivated and the collider turned off; the
                // rest of this call still runs after SetActive(false).
                if (DisableAfterFadeOut)
                    gameObject.SetActive(false);
                if (DeactivateColliderAfterFadeOut && collider != null)
                    collider.enabled = false;
                fadeOut = false;
                return;
            }
        }
    }

    void FadeSprite(float value)
    {
        if (sr != null)
        {
            Color spriteColor = sr.color;
            spriteColor.a += value;
            sr.color = spriteColor;
        }
    }

    void SetSpriteAlpha(float value)
    {
        if (sr != null)
        {
            Color spriteColor = sr.color;
            spriteColor.a = value;
            sr.color = spriteColor;
        }
    }
}
