/*
 * Plays a tool's Spine cleaning animation at a target, driven by a CleaningToolObject picked by
 * toolID that sets which BgAnimationOrder animations play, their speeds and repeats, the tool's
 * movement and an optional particle spine. PlayAnimation stores the target, tool and disable flag
 * in fields and sets the start animation on track 0. LerpToolToPosition then places the tool,
 * waits out the start animation, optionally glides and scales the tool in, and queues the cleaning
 * loops and the finish animation. HandleAnimationEnd runs from a Complete callback; it resets
 * position and alpha, then either chains to another BgOnClickObjectAnimation or marks the
 * interactable done. Each call overwrites the stored fields, so overlapping calls share them.
 */
using MyBox;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgOnClickObjectAnimation : MonoBehaviour
{
    [System.Serializable]
    public class CleaningToolObject
    {
        [Tooltip("Like webster for high and low positioned webs")]
        public Vector3 targetingOffset;

        /// <summary>
        /// Number of times the cleaning animation is queued after the move; 0 queues none.
        /// </summary>
        [MinAttribute(0), Space(10)]
        public int cleaningAnimationRepeat;

        /// <summary>
        /// These indices address both the BgAnimationOrder name list and the skeleton data's
        /// Animations list, which is read for durations, so the two lists must be in the same
        /// order.
        /// </summary>
        [Space(15)]
        public int startAnimationIndex;
        /// <summary>
        /// A speed of 0 has a meaning: in the interactable overload, a start speed of 0 skips the
        /// start animation, and a finish speed of 0 skips the finish animation and the end handler
        /// attached to it.
        /// </summary>
        [Range(0, 10)]
        public float startAnimationSpeed;

        [Space(5)]
        public int cleaningAnimationIndex;
        [Range(0, 10)]
        public float cleaningAnimationSpeed;

        [Space(5)]
        public int finishAnimationIndex;
        [Range(0, 10)]
        public float finishAnimationSpeed;

        [Space(15)]
        public float animationDuration;

        [Space(10)]
        public bool haveParticle;

        /// <summary>
        /// Seconds to wait, counted from when the cleaning animations are queued, before the
        /// particle spine starts.
        /// </summary>
        [ConditionalField("haveParticle", false, true)]
        public float particleDelay;

        /// <summary>
        /// Total number of plays of the particle's first animation. PlayParticleSpine queues repeat
        /// minus one plays, then one more that carries the completion handler, so 3 gives 3 plays
        /// and 0 or 1 gives one play.
        /// </summary>
        [ConditionalField("haveParticle", false, true)]
        public int particleAnimationRepeat;

        [ConditionalField("haveParticle", false, true)]
        public GameObject particleSpine;

        [ConditionalField("haveParticle", false, true)]
        public Vector3 particleSpineOffset;

        [Space(10)]
        public bool moveFromCenterToPosition;

        [ConditionalField("moveFromCenterToPosition", false, true)]
        public Vector3 startPosition;

        /// <summary>
        /// Set at run time by LerpToolToPosition to the target's position plus targetingOffset; the
        /// particle spine is placed relative to it.
        /// </summary>
        [HideInInspector]
        public Vector3 endPosition;

        [ConditionalField("moveFromCenterToPosition", false, true)]
        public Vector3 startScale;

        [ConditionalField("moveFromCenterToPosition", false, true)]
        public Vector3 endScale;

        /// <summary>
        /// Seconds the glide takes. A value of 0 or less skips the loop and leaves the tool at
        /// startPosition and startScale.
        /// </summary>
        [ConditionalField("moveFromCenterToPosition", false, true)]
        public float travelTime;

        /// <summary>
        /// Key that GetCleanigTool matches against; a lookup with -1 picks the first entry whatever
        /// that entry's own ID is.
        /// </summary>
        public int toolID = -1;

        [Space(10)]
        public bool onFinishPlayAnotherAnimation;

        [ConditionalField("onFinishPlayAnotherAnimation", false, true)]
        public BgOnClickObjectAnimation spineOnClickObject;

        /// <summary>
        /// Tool ID handed to the chained object, which is also told to deactivate itself when it
        /// finishes.
        /// </summary>
        [ConditionalField("onFinishPlayAnotherAnimation", false, true)]
        public int nextToolID;
    }

    public List<CleaningToolObject> cleaningToolObjects;

    [Header("......Testing & Settup......")]
    public GameObject testingObject;

    public bool isWeb;
    public bool isUp;

    /// <summary>
    /// Per-call state that the completion handlers read later, because they receive only a
    /// TrackEntry.
    /// </summary>
    private BgInteractableObject currentInteractableObject;
    private int currentToolID;
    private Transform currentTargetingObject;
    private bool disableOnFinish;

    public EventData spineEventdata;

    /// <summary>
    /// Test hook: Space plays on testingObject with tool 0 only when both isWeb and isUp are set,
    /// and with tool -1 (the first entry) otherwise.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space) && testingObject != null)
        {
            if (isWeb)
            {
                if (isUp)
                {
                    PlayAnimation(testingObject.transform, 0);
                }
                else
                {
                    PlayAnimation(testingObject.transform, -1);
                }
            }
            else
            {
                PlayAnimation(testingObject.transform, -1);
            }
        }
    }

    /// <summary>
    /// Plays without an interactable, leaving currentInteractableObject unchanged. Input is
    /// disabled for the summed durations of the skeleton animations from startAnimationIndex up to
    /// but not including finishAnimationIndex, with no TimeScale applied; indices 1 and 4 add up
    /// animations 1, 2 and 3.
    /// </summary>
    public void PlayAnimation(Transform targetObj, int toolID = -1, bool disable = false)
    {
        currentToolID = toolID;
        currentTargetingObject = targetObj;
        disableOnFinish = disable;

        // With no tools configured nothing is played, but the fields above have already been
        // overwritten.
        if (!cleaningToolObjects.IsNullOrEmpty())
        {
            List<string> animationsToPlay = GetComponent<BgAnimationOrder>().GetAnimationNames();

            SkeletonAnimation animationSpine = GetComponent<SkeletonAnimation>();

            // An unknown toolID makes List.Find return null, so toolID has to match an entry or be
            // -1.
            int trackID = GetCleanigTool(toolID).startAnimationIndex;
            int cleaningTrackID = GetCleanigTool(toolID).finishAnimationIndex;

            var duration = 0f;
            for (int i = trackID; i < cleaningTrackID; i++)
            {
                duration += animationSpine.Skeleton.Data.Animations.Items[i].Duration;
            }
            InputManager.instance.DisableInputsForDuration(duration);

            TrackEntry animationState = animationSpine.AnimationState.SetAnimation(0, animationsToPlay[trackID], false);
            animationState.TimeScale = GetCleanigTool(toolID).startAnimationSpeed;

            // Animations strictly between the start and cleaning indices are queued as lead-ins at
            // cleaning speed. Start 0 and cleaning 3 queue animations 1 and 2; adjacent indices
            // queue none.
            if (GetCleanigTool(toolID).cleaningAnimationIndex > GetCleanigTool(toolID).startAnimationIndex + 1)
            {
                for (int i = GetCleanigTool(toolID).startAnimationIndex + 1; i < GetCleanigTool(toolID).cleaningAnimationIndex; i++)
                {
                    TrackEntry cleaningAnimationState = animationSpine.AnimationState.AddAnimation(0, animationsToPlay[i], false, 0);
                    cleaningAnimationState.TimeScale = GetCleanigTool(toolID).cleaningAnimationSpeed;
                }
            }

            // The coroutine queues the cleaning and finish animations behind the entries queued
            // here.
            StartCoroutine(LerpToolToPosition(animationsToPlay, animationSpine, trackID, targetObj, toolID));

            // FadeInSpine is called only when a BgSpineAlphaControl is attached;
            // HandleAnimationEnd sets the alpha back to 0.
            if (GetComponent<BgSpineAlphaControl>())
            {
                GetComponent<BgSpineAlphaControl>().FadeInSpine();
            }
        }
    }

    private CleaningToolObject GetCleanigTool(int toolID)
    {
        if (toolID == -1)
        {
            return cleaningToolObjects[0];
        }
        else
        {
            return cleaningToolObjects.Find(x => x.toolID == toolID);
        }
    }

    /// <summary>
    /// Keeps the interactable so HandleAnimationEnd can mark it done or pass it to a chained
    /// object. Unlike the other overload, this one disables no input and queues no lead-in
    /// animations.
    /// </summary>
    public void PlayAnimation(Transform targetObj, BgInteractableObject interObject, int toolID = -1, bool disable = false)
    {
        currentInteractableObject = interObject;
        currentToolID = toolID;
        currentTargetingObject = targetObj;

        disableOnFinish = disable;

        if (!cleaningToolObjects.IsNullOrEmpty())
        {
            List<string> animationsToPlay = GetComponent<BgAnimationOrder>().GetAnimationNames();

            SkeletonAnimation animationSpine = GetComponent<SkeletonAnimation>();

            int trackID = GetCleanigTool(toolID).startAnimationIndex;

            var animations = animationSpine.Skeleton.Data.Animations;
            var duration = 0f;
            foreach (var animation in animations)
            {
                duration += animation.Duration;
            }

            // A start speed of 0 skips the start animation, yet LerpToolToPosition still waits for
            // that animation's duration.
            if (GetCleanigTool(toolID).startAnimationSpeed != 0)
            {
                TrackEntry animationState = animationSpine.AnimationState.SetAnimation(0, animationsToPlay[GetCleanigTool(toolID).startAnimationIndex], false);
                animationState.TimeScale = GetCleanigTool(toolID).startAnimationSpeed;

                // With neither a cleaning speed nor a finish speed, nothing else attaches
                // HandleAnimationEnd, so the start animation's Complete event carries it instead.
                if (GetCleanigTool(toolID).cleaningAnimationSpeed == 0 && GetCleanigTool(toolID).finishAnimationSpeed == 0)
                {
                    animationState.Complete += HandleAnimationEnd;
                }
            }

            StartCoroutine(LerpToolToPosition(animationsToPlay, animationSpine, trackID, targetObj, toolID));

            if (GetComponent<BgSpineAlphaControl>())
            {
                GetComponent<BgSpineAlphaControl>().FadeInSpine();
            }
        }
    }

    /// <summary>
    /// Puts the tool either at startPosition and startScale, to glide in later, or straight at the
    /// target plus its offset. It then waits the start animation's unscaled length before moving
    /// the tool and queueing the remaining animations.
    /// </summary>
    private IEnumerator LerpToolToPosition(List<string> animationsToPlay, SkeletonAnimation skeletonAnimation, int trackID, Transform targetObj, int toolID = -1)
    {
        if (GetCleanigTool(toolID).moveFromCenterToPosition)
        {
            transform.position = GetCleanigTool(toolID).startPosition;
            transform.localScale = GetCleanigTool(toolID).startScale;
            // endPosition is fixed here, so a target that moves during the wait or the glide is
            // not followed.
            GetCleanigTool(toolID).endPosition = GetTargetPosition(targetObj, toolID);
        }
        else
        {
            transform.position = GetTargetPosition(targetObj, toolID);
            GetCleanigTool(toolID).endPosition = GetTargetPosition(targetObj, toolID);
        }
        yield return new WaitForSeconds(skeletonAnimation.Skeleton.Data.Animations.Items[trackID].Duration);

        if (GetCleanigTool(toolID).moveFromCenterToPosition)
        {
            float time = 0.0f;
            while (time < GetCleanigTool(toolID).travelTime)
            {
                time += Time.deltaTime;

                // Vector3.Lerp clamps t to 1, so the tool ends exactly on endPosition and
                // endScale. With travelTime 0.5 and frames of 0.2 s, t runs 0.4, 0.8, then 1.2,
                // which is clamped to 1.
                transform.position = Vector3.Lerp(GetCleanigTool(toolID).startPosition, GetCleanigTool(toolID).endPosition, time / GetCleanigTool(toolID).travelTime);
                transform.localScale = Vector3.Lerp(GetCleanigTool(toolID).startScale, GetCleanigTool(toolID).endScale, time / GetCleanigTool(toolID).travelTime);

                yield return new WaitForEndOfFrame();
            }
        }

        // Cleaning loops are appended to track 0 with no delay, behind whatever is already queued
        // there.
        for (int i = 0; i < GetCleanigTool(toolID).cleaningAnimationRepeat; i++)
        {
            TrackEntry animationState = skeletonAnimation.AnimationState.AddAnimation(0, animationsToPlay[GetCleanigTool(toolID).cleaningAnimationIndex], false, 0);
            animationState.TimeScale = GetCleanigTool(toolID).cleaningAnimationSpeed;
        }

        if (GetCleanigTool(toolID).haveParticle)
        {
            StartCoroutine(PlayParticleSpine(GetCleanigTool(toolID).particleDelay, toolID));
        }

        if (GetCleanigTool(toolID).finishAnimationSpeed != 0)
        {
            TrackEntry animationState = skeletonAnimation.AnimationState.AddAnimation(0, animationsToPlay[GetCleanigTool(toolID).finishAnimationIndex], false, 0);
            animationState.TimeScale = GetCleanigTool(toolID).finishAnimationSpeed;
            animationState.Complete += HandleAnimationEnd;
        }
    }

    /// <summary>
    /// Reads the tool through currentToolID, so a newer PlayAnimation call made in between changes
    /// whose settings apply. GetComponentInChildren also searches this object itself.
    /// </summary>
    private void HandleAnimationEnd(TrackEntry entry)
    {
        transform.position = GetComponentInChildren<BgAnimationOrder>().GetStartPosition();

        if (GetComponent<BgSpineAlphaControl>())
        {
            GetComponent<BgSpineAlphaControl>().SetAlphaValue(0f);
        }

        // Chaining activates the other object and passes it the same target and interactable with
        // disable set. The chained object then hides itself when it finishes, and
        // InteractableObjectDone is left to the last object in the chain.
        if (GetCleanigTool(currentToolID).onFinishPlayAnotherAnimation)
        {
            GetCleanigTool(currentToolID).spineOnClickObject.gameObject.SetActive(true);
            GetCleanigTool(currentToolID).spineOnClickObject.PlayAnimation(currentTargetingObject, currentInteractableObject, GetCleanigTool(currentToolID).nextToolID, true);
        }
        else if (currentInteractableObject != null)
        {
            currentInteractableObject.InteractableObjectDone();
        }

        // Deactivating the object also stops every coroutine running on it, including a pending
        // PlayParticleSpine.
        if (disableOnFinish)
        {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// After the delay, activates and fades in the particle spine, sets its time scale to the
    /// cleaning speed, queues its first animation and moves it to endPosition plus
    /// particleSpineOffset. The second block queues one more play of the same animation with
    /// HandleParticleAnimationEnd attached, so that handler runs after the last play.
    /// </summary>
    private IEnumerator PlayParticleSpine(float delayTime, int toolID)
    {
        yield return new WaitForSeconds(delayTime);
        if (GetCleanigTool(toolID).haveParticle && GetCleanigTool(toolID).particleSpine != null)
        {
            GetCleanigTool(toolID).particleSpine.SetActive(true);
            if (GetCleanigTool(toolID).particleSpine.GetComponent<BgSpineAlphaControl>())
            {
                GetCleanigTool(toolID).particleSpine.GetComponent<BgSpineAlphaControl>().FadeInSpine();
            }
            List<string> animationsToPlay = GetCleanigTool(toolID).particleSpine.GetComponent<BgAnimationOrder>().GetAnimationNames();

            SkeletonAnimation animationSpine = GetCleanigTool(toolID).particleSpine.GetComponent<SkeletonAnimation>();
            // This sets the whole skeleton's timeScale, not a single track entry's, so every
            // queued particle play runs at cleaning speed.
            animationSpine.timeScale = GetCleanigTool(toolID).cleaningAnimationSpeed;

            if (GetCleanigTool(toolID).particleAnimationRepeat > 1)
            {
                for (int i = 0; i < GetCleanigTool(toolID).particleAnimationRepeat - 1; i++)
                {
                    animationSpine.AnimationState.AddAnimation(0, animationsToPlay[0], false, 0);
                }
            }

            GetCleanigTool(toolID).particleSpine.transform.position = GetCleanigTool(toolID).endPosition + GetCleanigTool(toolID).particleSpineOffset;
        }

        if (GetCleanigTool(toolID).haveParticle && GetCleanigTool(toolID).particleSpine != null)
        {
            List<string> animationsToPlay = GetCleanigTool(toolID).particleSpine.GetComponent<BgAnimationOrder>().GetAnimationNames();
            TrackEntry animationState = GetCleanigTool(toolID).particleSpine.GetComponent<SkeletonAnimation>().AnimationState.AddAnimation(0, animationsToPlay[0], false, 0);

            animationState.Complete += HandleParticleAnimationEnd;
        }
    }

    /// <summary>
    /// Uses currentToolID, not the toolID this particle was started with.
    /// </summary>
    private void HandleParticleAnimationEnd(TrackEntry trackEntry)
    {
        GetCleanigTool(currentToolID).particleSpine.gameObject.SetActive(false);
    }

    private Vector3 GetTargetPosition(Transform targetObj, int toolID)
    {
        return targetObj.position + GetCleanigTool(toolID).targetingOffset;
    }
}
