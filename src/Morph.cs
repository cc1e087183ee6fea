/*
 * Makes a sprite object switch between two looks in a loop that starts on every enable and stops
 * on disable. In images mode it fades this object's SpriteRenderer out, swaps between image and
 * morphImage, fades back in and holds for morphDuration; the collider is off while morphImage is
 * showing. In objects mode it cross-fades this object with morphingObject and keeps the collider
 * on only for the visible one. Both loops are chains of coroutines that start each other, so the
 * StopAllCoroutines call in OnDisable is what ends them.
 */
using System.Collections;
using System.Collections.Generic;
using MyBox;
using UnityEngine;

public class Morph : MonoBehaviour
{

    [Header("Morph")]
    public MorphType morphType;
    public enum MorphType { images, objects }

    [ConditionalField("morphType", false, MorphType.images)]
    public Sprite image;
    [ConditionalField("morphType", false, MorphType.images)]
    public Sprite morphImage;
    /// <summary>
    /// Reset to this object in Init on every enable; the object-mode fades read it.
    /// </summary>
    [HideInInspector]
    public GameObject mainObject;
    [ConditionalField("morphType", false, MorphType.objects)]
    public GameObject morphingObject;
    /// <summary>
    /// Makes only the first object-mode wait after enabling last a random 1 to 5 seconds. WaitMorph
    /// then clears the flag, so later enables wait morphDuration.
    /// </summary>
    public bool startAtRandom;

    public BgEvent onClickEvent;

    bool started = false;

    [Header("Animation settings")]
    public float morphDuration = 5f;
    public float morphFadeDuration = 0.5f;

    /// <summary>
    /// Which of mainObject or morphingObject is shown in objects mode; the fades enable or disable
    /// the collider on whichever object it points to.
    /// </summary>
    GameObject current;

    /// <summary>
    /// Besides stopping the loops, this leaves this object's renderers opaque white and
    /// morphingObject's fully transparent, and in objects mode it re-enables this object's
    /// collider, so the next enable starts from the main look.
    /// </summary>
    private void OnDisable()
    {
        StopAllCoroutines();
        if (morphType == MorphType.objects && GetComponent<Collider2D>() != null)
        {
            GetComponent<Collider2D>().enabled = true;
        }
        foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>())
        {
            sr.color = new Color(1f, 1f, 1f, 1f);
        }

        if (morphingObject != null)
        {
            foreach (SpriteRenderer sr in morphingObject.GetComponentsInChildren<SpriteRenderer>())
            {
                sr.color = new Color(1f, 1f, 1f, 0f);
            }
        }
    }

    private void OnEnable()
    {
        Init();
    }

    private void Init()
    {
        current = gameObject;
        mainObject = gameObject;
        // Objects mode without a morphingObject only logs and starts nothing, so the object keeps
        // its current look.
        if (morphingObject == null && morphType == MorphType.objects)
        {
            Debug.Log("SELDELOR;Please assign valid morphing object");
            return;
        }
        if (morphType == MorphType.images)
        {
            MorphEffectImages();
        }
        else {
            MorphEffect();
        }
    }

    #region Image based morph

    public void MorphEffectImages()
    {
        Debug.Log("Start morphing" + gameObject.name);
        StartCoroutine(FadeOutImages());
    }

    /// <summary>
    /// Mirror of FadeOutImages; the two hand control back and forth.
    /// </summary>
    IEnumerator FadeInImages()
    {
        GameObject item = gameObject;
        if (item != null)
        {
            SpriteRenderer img = item.GetComponent<SpriteRenderer>();
            yield return StartCoroutine(FadeColorOut(img, morphFadeDuration));
            if (img.sprite == image)
            {
                SetInteractable(false);
                img.sprite = morphImage;
            }
            else
            {
                SetInteractable(true);
                img.sprite = image;
            }
            StartCoroutine(FadeColorIn(img, morphFadeDuration));
            // A realtime wait, so the hold ignores Time.timeScale, while the fades, which are
            // stepped by Time.deltaTime, follow it.
            yield return new WaitForSecondsRealtime(morphDuration);
            StartCoroutine(FadeOutImages());
        }
        else
        {
            Debug.Log("Item object is null");
            yield return null;
        }
      

    }

    /// <summary>
    /// One cycle: fade alpha to 0 over morphFadeDuration, swap the sprite, start the fade-in
    /// without waiting for it, then hold morphDuration and hand over to FadeInImages. With the
    /// defaults 0.5 and 5, the sprite changes every 5.5 s.
    /// </summary>
    IEnumerator FadeOutImages()
    {

        var item = this;
        if (item != null)
        {
            SpriteRenderer img = item.GetComponent<SpriteRenderer>();
            yield return StartCoroutine(FadeColorOut(img, morphFadeDuration));
            if (img != null && img.sprite == image)
            {
                SetInteractable(false);
                img.sprite = morphImage;
            }
            else if (img != null)
            {
                SetInteractable(true);
                img.sprite = image;
            }
            StartCoroutine(FadeColorIn(img, morphFadeDuration));
            yield return new WaitForSecondsRealtime(morphDuration);
            StartCoroutine(FadeInImages());
        }
        else
        {
            yield return null;
            Debug.Log("Item object is null");
        }
    }

    /// <summary>
    /// Each frame lerps from the current colour toward the target alpha with t = elapsed/time, so
    /// the fade eases out and reaches the target once elapsed reaches time (Color.Lerp clamps t).
    /// With time 0 the loop never runs and alpha is left as it is. The cyan default only remains
    /// when img is null, and in that case the loop is skipped.
    /// </summary>
    IEnumerator FadeColorIn(SpriteRenderer img, float time)
    {
        float current_time = 0f;
        Color col = Color.cyan;

        if (img != null)
        {
            col = new Color(img.color.r, img.color.g, img.color.b, 1);
        }

        while (current_time < time && img != null)
        {
            current_time += Time.deltaTime;
            img.color = Color.Lerp(img.color, col, current_time / time);
            yield return null;
        }
    }

    /// <summary>
    /// Uses the same stepping as FadeColorIn, but toward alpha 0.
    /// </summary>
    IEnumerator FadeColorOut(SpriteRenderer img, float time)
    {

        float current_time = 0f;
        Color col = Color.cyan;

        if (img != null)
        {
            col = new Color(img.color.r, img.color.g, img.color.b, 0);
        }
        while (current_time < time && img != null)
        {
            current_time += Time.deltaTime;
            img.color = Color.Lerp(img.color, col, current_time / time);
            yield return null;
        }

    }

    /// <summary>
    /// Expects a Collider2D on this object. Turning it off also stops OnMouseDown, which Unity only
    /// sends through a collider.
    /// </summary>
    public void SetInteractable(bool interactable)
    {
        GetComponent<Collider2D>().enabled = interactable;
    }

    #endregion

    #region Object based morph

    public void MorphEffect()
    {
        // Hides the first SpriteRenderer under morphingObject (its own, if it has one) and
        // disables its collider, so only the main object is visible at the start.
        morphingObject.GetComponentsInChildren<SpriteRenderer>()[0].color = new Color(1f, 1f, 1f, 0f);

        if (morphingObject.GetComponent<Collider2D>() != null)
        {
            morphingObject.GetComponent<Collider2D>().enabled = false;
        }
        StartCoroutine(WaitMorph());
    }

    /// <summary>
    /// The fade loop starts only after this first wait: a random 1 to 5 s when startAtRandom is
    /// set, otherwise morphDuration.
    /// </summary>
    IEnumerator WaitMorph()
    {
        float r = UnityEngine.Random.Range(1f, 5f);
        if (startAtRandom)
        {
            Debug.Log("Random start: " + r.ToString());
            startAtRandom = false;
            yield return new WaitForSecondsRealtime(r);
        }
        else
        {
            yield return new WaitForSecondsRealtime(morphDuration);
        }
        StartCoroutine(Fade());
    }

    /// <summary>
    /// Each call swaps current: the first SpriteRenderer of the shown object fades out while the
    /// other object's fades in, both over half of morphFadeDuration. It then holds for the larger
    /// of morphDuration and morphFadeDuration/2 in scaled time, and calls itself again while
    /// morphingObject is active. With the defaults, the fades take 0.25 s and each look holds for 5
    /// s.
    /// </summary>
    IEnumerator Fade()
    {

        if (mainObject == null || morphingObject == null)
        {
            yield return -1;
        }
        SpriteRenderer img = null;

        if (mainObject != null && current == mainObject)
        {
            img = mainObject.GetComponentsInChildren<SpriteRenderer>()[0];
            // StartCoroutine runs FadeColorOutObj up to its first yield before current is
            // reassigned, so it disables the collider of the object that is being hidden.
            StartCoroutine(FadeColorOutObj(img, morphFadeDuration / 2));
            img = morphingObject.GetComponentsInChildren<SpriteRenderer>()[0];
            current = morphingObject;
        }
        else if (morphingObject != null && mainObject != null && current == morphingObject)
        {
            img = morphingObject.GetComponentsInChildren<SpriteRenderer>()[0];
            StartCoroutine(FadeColorOutObj(img, morphFadeDuration / 2));
            img = mainObject.GetComponentsInChildren<SpriteRenderer>()[0];
            current = mainObject;
        }

        // By the time this fade ends, current names the incoming object, so that object's collider
        // is the one re-enabled.
        StartCoroutine(FadeColorInObj(img, morphFadeDuration / 2));

        if (morphDuration > morphFadeDuration / 2)
        {
            yield return new WaitForSeconds(morphDuration);
        }
        else
        {
            yield return new WaitForSeconds(morphFadeDuration / 2);
        }

        if (morphingObject.activeSelf == true)
        {
            StartCoroutine(Fade());
        }
    }


    /// <summary>
    /// Starts from fully transparent white and lerps linearly to opaque. For each direct child, the
    /// first SpriteRenderer in that child's subtree is faded toward the same opaque white.
    /// </summary>
    IEnumerator FadeColorInObj(SpriteRenderer img, float time)
    {
        if (img != null)
        {

            img.color = new Color(1f, 1f, 1f, 0f);
            float current_time = 0f;
            Color col = new Color(img.color.r, img.color.g, img.color.b, 1);
            Color start_col = new Color(img.color.r, img.color.g, img.color.b, 0);
            while (current_time < time && img != null)
            {
                current_time += Time.deltaTime;
                img.color = Color.Lerp(start_col, col, current_time / time);
                for (int i = 0; i < img.transform.childCount; i++)
                {
                    var childRenderer = img.transform.GetChild(i).GetComponentInChildren<SpriteRenderer>();
                    if (childRenderer != null)
                    {
                        Color start_color = new Color(childRenderer.color.r, childRenderer.color.g, childRenderer.color.b, 0);
                        childRenderer.color = Color.Lerp(start_color, col, current_time / time);
                    }
                }
                yield return null;
            }
            if (current.GetComponent<Collider2D>() != null)
                current.GetComponent<Collider2D>().enabled = true;
        }
    }

    /// <summary>
    /// A linear fade from opaque to transparent for the renderer and for the first renderer under
    /// each direct child. The collider of current is turned off first, so the fading object cannot
    /// be clicked.
    /// </summary>
    IEnumerator FadeColorOutObj(SpriteRenderer img, float time)
    {
        if (img != null)
        {
            if (current.GetComponent<Collider2D>() != null)
                current.GetComponent<Collider2D>().enabled = false;
            float current_time = 0f;
            Color col = new Color(img.color.r, img.color.g, img.color.b, 0);
            Color start_col = new Color(img.color.r, img.color.g, img.color.b, 1);
            while (current_time < time && img != null)
            {
                current_time += Time.deltaTime;
                img.color = Color.Lerp(start_col, col, current_time / time);
                for (int i = 0; i < img.transform.childCount; i++)
                {
                    var childRenderer = img.transform.GetChild(i).GetComponentInChildren<SpriteRenderer>();
                    if (childRenderer != null)
                    {
                        Color newcolor = new Color(childRenderer.color.r, childRenderer.color.g, childRenderer.color.b, 1);
                        childRenderer.color = Color.Lerp(newcolor, col, current_time / time);
                    }
                }
                yield return null;
            }
        }
    }

    #endregion

    /// <summary>
    /// Unity calls this only when the object's collider is enabled, so clicks are ignored while the
    /// object is hidden.
    /// </summary>
    private void OnMouseDown()
    {
        if(onClickEvent != null)
        {
            StartCoroutine(onClickEvent.InvokeDelayed());
        }
    }

    /// <summary>
    /// Acts only in objects mode, removing both objects; in images mode it does nothing. The inner
    /// calls with one argument resolve to UnityEngine.Object.Destroy, not to this method.
    /// </summary>
    public void Destroy()
    {
        if (morphType == MorphType.objects)
        {
            Destroy(morphingObject);
            Destroy(this.gameObject);
        }
        
    }

    /// <summary>
    /// Removes only morphingObject and leaves this object in place; images mode ignores the call.
    /// </summary>
    public void DestroyMorph()
    {
        if (morphType == MorphType.objects)
        {
            Destroy(morphingObject);
        }
    }
}
