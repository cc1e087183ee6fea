/*
 * Fades a UI Text and its optional Outline together by a fixed alpha step per frame. FadeInText
 * and FadeOutText reset both alphas to 0 or 1 and set a flag, and Update steps until the text
 * alpha reaches the end value. The outline starts from the same value as the text, whatever alpha
 * it was given in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeInOutText : MonoBehaviour
{
    private Text objectsText;
    private Outline outline;
    private bool fadeIn, fadeOut;
    public float fadeSpeed = 0.03f;
    public bool FadeInOnEnable, DisableAfterFadeOut;

    // Start is called before the first frame update
    void Start()
    {
        GetComponentsOnObject();
    }

    void GetComponentsOnObject()
    {
        objectsText = GetComponent<Text>();
        // The Outline is optional; both outline helpers skip it when it is null.
        if (GetComponent<Outline>() != null)
        {
            outline = GetComponent<Outline>();
        }
    }

    void OnEnable()
    {
        // OnEnable can run before Start, so the components are fetched here if they are still
        // missing.
        if (objectsText == null)
        {
            GetComponentsOnObject();
        }
        if (FadeInOnEnable)
            FadeInText();
    }

    public void FadeInText()
    {
        fadeOut = false;
        SetTextColor(0);
        SetOutLineColor(0);
        fadeIn = true;
    }

    public void FadeOutText()
    {
        fadeIn = false;
        SetTextColor(1);
        SetOutLineColor(1);
        fadeOut = true;
    }

    void Update()
    {
        if (fadeIn)
        {
            FadeText(fadeSpeed);
            FadeOutline(fadeSpeed);
            // Only the text alpha ends the fade. The outline moves by the same steps from the same
            // start, so both reach the end together.
            if (objectsText.color.a >= 1f)
            {
                fadeIn = false;
                return;
            }
        }
        else if (fadeOut)
        {
            FadeText(-fadeSpeed);
            FadeOutline(-fadeSpeed);
            if (objectsText.color.a <= 0f)
            {
                // Deactivation happens only at the end of a fade-out, and only when
                // DisableAfterFadeOut is set.
                if (DisableAfterFadeOut)
                    gameObject.SetActive(false);
                fadeOut = false;
                return;
            }
        }
    }

    void FadeText(float value)
    {
        if (objectsText != null)
        {
            Color imageColor = objectsText.color;
            imageColor.a += value;
            objectsText.color = imageColor;
        }
    }

    void FadeOutline(float value)
    {
        if (outline != null)
        {
            Color imageColor = outline.effectColor;
            imageColor.a += value;
            outline.effectColor = imageColor;
        }
    }

    void SetTextColor(float value)
    {
        if (objectsText != null)
        {
            Color imageColor = objectsText.color;
            imageColor.a = value;
            objectsText.color = imageColor;
        }
    }

    void SetOutLineColor(float value)
    {
        if (outline != null)
        {
            Color imageColor = outline.effectColor;
            imageColor.a = value;
            outline.effectColor = imageColor;
        }
    }
}
