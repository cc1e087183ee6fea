/*
 * Drives simple procedural animations on this GameObject: a reaction id selects entries from the
 * inspector list, and each entry can fade a sprite's alpha and move, scale or rotate the transform
 * by an offset over a set duration, shaped by an easing curve. StartAnimation captures the
 * starting values and raises one flag per channel. Update then advances a single shared clock and
 * writes each flagged channel until the duration is reached. All entries share these state fields,
 * so starting one replaces whatever is running. A finished entry can chain to another by index,
 * and timed UnityEvents fire from coroutines counted from the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CustomAnimationObject : MonoBehaviour
{
    public List<AnimationType> animations;
    bool isAnimating = false;
    bool isFading = false;
    bool isTranslating = false;
    bool isScaling = false;
    bool isRotating = false;
    
    /// <summary>
    /// Copy of the sprite's colour taken at start, so fading rewrites only alpha and keeps the RGB
    /// it had then.
    /// </summary>
    Color fadeColor;

    /// <summary>
    /// Seconds elapsed in the current entry; StartAnimation resets it to 0 and Update adds
    /// Time.deltaTime each pass.
    /// </summary>
    float currentAnimationTime;

    AnimationType currentAnimation;

    Vector3 startingTranslatePosition;
    Vector3 startingScaleValue;
    Vector3 startingRotationValue;

    /// <summary>
    /// Tells the next Update pass to activate the GameObject once, after the first pose has been
    /// written.
    /// </summary>
    bool checkEnabled = false;

    /// <summary>
    /// Set while StartAnimation runs its own Update call, so the key shortcut in Update cannot
    /// start another entry from inside it.
    /// </summary>
    bool isStartingAnimation = false;

    // Start is called before the first frame update
    void Start()
    {
    }


    public void PlayCustomAnimation(string reaction)
    {
        if (animations == null || animations.Count == 0)
        {
            Debug.Log("invalid animation");
            return;
        }
        // Every entry whose reactionId matches is started in list order; because they share state,
        // the last match becomes currentAnimation.
        for (int i = 0; i < animations.Count; i++)
        {
            if (animations[i].reactionId == reaction)
            {
                StartAnimation(animations[i]);
            }
        }
    }

    /// <summary>
    /// Turns elapsed time into eased progress by passing currentTime/endTime to a curve that runs
    /// from 0 to 1; 0.25 s into a 1 s entry gives the curve's value at 0.25.
    /// </summary>
    float CalculateEasing(float currentTime, float endTime, EasingFunction.Ease type)
    {
        return EasingFunction.GetEasingFunction(type).Invoke(0,1,currentTime/endTime);
    }

    void StartAnimation(AnimationType anim)
    {
        currentAnimation = anim;
        // Update uses spriteRenderer whenever fading is on, so any entry with a fade type needs a
        // renderer assigned.
        if (anim.spriteRenderer != null)
        {
            fadeColor = anim.spriteRenderer.color;
        }
        currentAnimationTime = 0;
        // Only the fade flag is set or cleared here; the other flags are only switched on, and
        // Update clears all of them when an entry ends.
        if(anim.fadeType != AnimationType.FadeType.None)
        {
            isFading = true;
        }
        else
        {
            isFading = false;
        }
        if(anim.translateType != AnimationType.TranslateType.None)
        {
            startingTranslatePosition = transform.position;
            isTranslating = true;
        }
        if(anim.scaleType != AnimationType.ScaleType.None)
        {
            startingScaleValue = transform.localScale;
            isScaling = true;
        }
        if(anim.rotationType != AnimationType.RotationType.None)
        {
            startingRotationValue = transform.localRotation.eulerAngles;
            isRotating = true;
        }
        isAnimating = true;
        checkEnabled = true;
        // The old guard value is restored afterwards, so a chain started inside the immediate
        // Update leaves the guard up for the outer call.
        bool wasStartingAnimation = isStartingAnimation;
        isStartingAnimation = true;
        // Unity does not call Update on an inactive object, so this direct call writes the first
        // pose and, through checkEnabled, activates the object; it also advances the clock by one
        // Time.deltaTime.
        Update();
        isStartingAnimation = wasStartingAnimation;
        // Events are scheduled only after that call has activated the object, because coroutines
        // cannot start on an inactive GameObject; each delay counts from this moment.
        if(currentAnimation.enableEvents && currentAnimation.listOfEventsInTime != null && currentAnimation.listOfEventsInTime.Count > 0)
        {
            for(int i=0;i< currentAnimation.listOfEventsInTime.Count;i++)
            {
                StartCoroutine(WaitAndTriggerEvent(currentAnimation.listOfEventsInTime[i].delay, currentAnimation.listOfEventsInTime[i].eventToFire));
            }
        }
    }

    private IEnumerator WaitAndTriggerEvent(float time, UnityEvent eventToTrigger)
    {
        yield return new WaitForSeconds(time);
        eventToTrigger.Invoke();
    }

    void Update()
    {
        // Keyboard shortcut that starts the first entry, so it needs a non-empty list.
        if (!isStartingAnimation && Input.GetKeyUp(KeyCode.A))
        {
            StartAnimation(animations[0]);
        }
        if (isAnimating)
        {
            if (isFading)
            {
                float value = 0;
                float t = CalculateEasing(currentAnimationTime, currentAnimation.timeLength, currentAnimation.typeOfFade);
                // FadeIn runs from minMaxOpacity.x to .y, and any other type runs back from .y to
                // .x; with the default (0, 1) and t = 0.5 the alpha is 0.5.
                if (currentAnimation.fadeType == AnimationType.FadeType.FadeIn)
                {
                    value = Mathf.Lerp(currentAnimation.minMaxOpacity.x, currentAnimation.minMaxOpacity.y, t);
                }
                else
                {
                    value = Mathf.Lerp(currentAnimation.minMaxOpacity.y, currentAnimation.minMaxOpacity.x, t);
                }
                fadeColor.a = value;
                currentAnimation.spriteRenderer.color = fadeColor;
            }

            if (isTranslating)
            {
                Vector3 value = Vector3.zero;
                float t = CalculateEasing(currentAnimationTime, currentAnimation.timeLength, currentAnimation.typeOfTranslate);
                // In-moves begin displaced by the offset and end at the captured position, and
                // Out-moves do the reverse; with start (1, 0, 0), offset (0, 2, 0) and t = 0, an
                // In-move puts the object at (1, 2, 0).
                if (currentAnimation.translateType == AnimationType.TranslateType.TranslateIn)
                {
                    value = Vector3.Lerp(startingTranslatePosition + currentAnimation.translateOffset, startingTranslatePosition, t);
                }
                else
                {
                    value = Vector3.Lerp(startingTranslatePosition, startingTranslatePosition + currentAnimation.translateOffset, t);
                }
                transform.position = value;
            }

            if (isScaling)
            {
                Vector3 value = Vector3.zero;
                float t = CalculateEasing(currentAnimationTime, currentAnimation.timeLength, currentAnimation.typeOfScale);
                if (currentAnimation.scaleType == AnimationType.ScaleType.ScaleIn)
                {
                    // The offset is added to the scale, not multiplied: a start of (1, 1, 1) with
                    // an offset of (-1, -1, -1) makes a ScaleIn grow from zero.
                    value = Vector3.Lerp(startingScaleValue + currentAnimation.offsetScale, startingScaleValue, t);
                }
                else
                {
                    value = Vector3.Lerp(startingScaleValue, startingScaleValue + currentAnimation.offsetScale, t);
                }
                transform.localScale = value;
            }

            if (isRotating)
            {
                Vector3 value = Vector3.zero;
                float t = CalculateEasing(currentAnimationTime, currentAnimation.timeLength, currentAnimation.typeOfRotation);
                if (currentAnimation.rotationType == AnimationType.RotationType.RotateIn)
                {
                    // Angles are lerped per component without wrapping, so an offset of 270 on a
                    // start of 0 gives 135 at t = 0.5 in an Out rotation.
                    value = Vector3.Lerp(startingRotationValue + currentAnimation.offsetRotation, startingRotationValue, t);
                }
                else
                {
                    value = Vector3.Lerp(startingRotationValue, startingRotationValue + currentAnimation.offsetRotation, t);
                }
                transform.localRotation = Quaternion.Euler(value);
            }

            if (checkEnabled)
            {
                checkEnabled = false;
                gameObject.SetActive(true);
            }

            // The clock advances after the channels are written and is checked at once; a 1 s
            // entry at 60 fps runs about 60 passes.
            currentAnimationTime += Time.deltaTime;
            if (currentAnimationTime >= currentAnimation.timeLength)
            {
                isFading = false;
                isTranslating = false;
                isScaling = false;
                isRotating = false;
                isAnimating = false;
                if (currentAnimation.playAnimationAfter)
                {
                    // Chaining goes through StartAnimation, so the next entry captures the
                    // transform where this one left it; animationAfterIndex must be a valid index
                    // into animations.
                    StartAnimation(animations[currentAnimation.animationAfterIndex]);
                }
            }
        }
    }

    [System.Serializable]
    public class AnimationType
    {
        public string reactionId;

        [Header("Basic")]
        public float timeLength = 1;

        //---------For Fade---------
        [Header("Fade")]
        public FadeType fadeType;

        public SpriteRenderer spriteRenderer;

        public EasingFunction.Ease typeOfFade = EasingFunction.Ease.EaseInCubic;

        /// <summary>
        /// x is the low and y the high opacity; the fade direction decides which end the fade
        /// starts from.
        /// </summary>
        public Vector2 minMaxOpacity = new Vector2(0, 1);  
        
        
        //--------For Translate -------
        [Header("Translate")]
        public TranslateType translateType;

        public EasingFunction.Ease typeOfTranslate = EasingFunction.Ease.EaseInCubic;
        public Vector3 translateOffset;

        //--------For Scale -------
        [Header("Scale")]
        public ScaleType scaleType;

        public EasingFunction.Ease typeOfScale = EasingFunction.Ease.EaseInCubic;
        public Vector3 offsetScale;

        //--------For Rotation -------
        [Header("Rotation")]
        public RotationType rotationType;

        public EasingFunction.Ease typeOfRotation = EasingFunction.Ease.EaseInCubic;
        public Vector3 offsetRotation;

        //--------For Events ----------
        [Header("Events")]
        public bool playAnimationAfter;
        public int animationAfterIndex;

        public bool enableEvents;
        public List<AnimationEventInTime> listOfEventsInTime;

        public enum FadeType
        {
            None,
            FadeIn,
            FadeOut
        }

        public enum TranslateType
        {
            None,
            TranslateIn,
            TranslateOut
        }

        public enum ScaleType
        {
            None,
            ScaleIn,
            ScaleOut
        }
        public enum RotationType
        {
            None,
            RotateIn,
            RotateOut
        }
    }

    [System.Serializable]
    public class AnimationEventInTime
    {
        /// <summary>
        /// Seconds after StartAnimation at which eventToFire is invoked, counted in scaled game
        /// time.
        /// </summary>
        public float delay;
        public UnityEvent eventToFire;
    }
}
