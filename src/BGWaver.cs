using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Looping wave on its own transform: the scale goes toward scale and back once per period, the
/// alpha of a SpriteRenderer, Image or CanvasGroup fades out and back in once per period, and the
/// object turns by addAngle degrees per period. Stop freezes it where it is; callers reset the
/// scale themselves.
/// </summary>
public class BGWaver : MonoBehaviour
{
    public bool playOnStart = true;
    public float period = 1f;

    [Header("Scale")]
    public bool useScaleProp;
    /// <summary>
    /// Multiplies the scale the object had when Play was called, e.g. 1.1 pulses to 110%.
    /// </summary>
    public Vector2 scale = new Vector2(1f, 1f);
    public bool scaleX;
    public bool scaleY;

    [Header("Alpha")]
    public bool alpha;

    [Header("Rotation")]
    public float addAngle;

    bool isPlaying;
    float elapsed;
    Vector3 startScale;
    float startAlpha = 1f;
    SpriteRenderer spriteRenderer;
    Image image;
    CanvasGroup canvasGroup;

    void Start()
    {
        if (playOnStart)
        {
            Play();
        }
    }

    /// <summary>
    /// Starts the wave from the current scale and alpha; does nothing while already playing.
    /// </summary>
    public void Play()
    {
        if (isPlaying)
        {
            return;
        }

        isPlaying = true;
        elapsed = 0f;
        startScale = transform.localScale;

        spriteRenderer = GetComponent<SpriteRenderer>();
        image = GetComponent<Image>();
        canvasGroup = GetComponent<CanvasGroup>();
        if (spriteRenderer != null)
        {
            startAlpha = spriteRenderer.color.a;
        }
        else if (image != null)
        {
            startAlpha = image.color.a;
        }
        else if (canvasGroup != null)
        {
            startAlpha = canvasGroup.alpha;
        }
    }

    public void Stop()
    {
        isPlaying = false;
    }

    void Update()
    {
        if (!isPlaying || period <= 0f)
        {
            return;
        }

        elapsed = (elapsed + Time.deltaTime) % period;
        // 0 at the start of a period, 1 at its middle and 0 again at its end.
        float wave = (1f - Mathf.Cos(elapsed / period * 2f * Mathf.PI)) * 0.5f;

        if (useScaleProp)
        {
            Vector3 newScale = startScale;
            if (scaleX)
            {
                newScale.x = startScale.x * Mathf.Lerp(1f, scale.x, wave);
            }
            if (scaleY)
            {
                newScale.y = startScale.y * Mathf.Lerp(1f, scale.y, wave);
            }
            transform.localScale = newScale;
        }

        if (alpha)
        {
            SetAlpha(startAlpha * (1f - wave));
        }

        if (addAngle != 0f)
        {
            transform.Rotate(0f, 0f, addAngle * Time.deltaTime / period);
        }
    }

    void SetAlpha(float a)
    {
        if (spriteRenderer != null)
        {
            Color c = spriteRenderer.color;
            c.a = a;
            spriteRenderer.color = c;
        }
        else if (image != null)
        {
            Color c = image.color;
            c.a = a;
            image.color = c;
        }
        else if (canvasGroup != null)
        {
            canvasGroup.alpha = a;
        }
    }
}
