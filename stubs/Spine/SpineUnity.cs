// Stand-in for spine-unity (Spine.Unity: SkeletonDataAsset, SkeletonAnimation with the game's custom members,
// SkeletonGraphic, SkeletonExtensions, the inspector attributes), written for this project; it is not Spine's code.
// Skeletons advance on the stand-in clock: on Host.AfterUpdate every active and enabled one moves its AnimationState
// by Time.deltaTime (times SkeletonAnimation.timeScale).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

namespace Spine.Unity
{
    /// <summary>Holds the SkeletonData; clones of a component share it through this asset reference.</summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        [NonSerialized] SkeletonData skeletonData;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            return skeletonData ?? (skeletonData = new SkeletonData());
        }
    }

    /// <summary>
    /// A skeleton in the world. Its Skeleton and AnimationState are built (at Awake or on first use) from
    /// skeletonDataAsset, which is created empty when none is set: the scene fills Skeleton.Data.
    /// </summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "";
        public SpriteMaskInteraction maskInteraction;
        public float timeScale = 1f;
        public bool loop;
        public bool playOnAwake;

        [NonSerialized] public Skeleton skeleton;
        [NonSerialized] AnimationState state;

        [NonSerialized] float fadeSpeed;
        [NonSerialized] int fadeDirection;
        [NonSerialized] float fadeOutTimer = -1f;
        [NonSerialized] bool disableAfterFadeOut;

        public Skeleton Skeleton
        {
            get
            {
                Initialize();
                return skeleton;
            }
        }

        public AnimationState AnimationState
        {
            get
            {
                Initialize();
                return state;
            }
        }

        void Awake()
        {
            Initialize();
        }

        void Initialize()
        {
            // A clone made by Instantiate starts with its original's skeleton (every stand-in field is copied).
            if (skeleton == null || skeleton.owner != this)
            {
                skeleton = SpineClock.Build(this, ref skeletonDataAsset, out state);
            }
        }

        /// <summary>
        /// The game's custom player: plays animationName on track 0 (loop, from frame startFromFrame at 30 fps) with
        /// the given skin (if not empty), mask interaction and time scale. fadeIn starts the alpha at 0 and raises it
        /// by fadeSpeed each frame up to 1; fadeOutAfter &gt; 0 starts lowering it by fadeSpeed each frame that many
        /// seconds later, and at 0 the GameObject is deactivated if disableAfterFadeOut.
        /// </summary>
        public void PlayCustomSpineAnimation(bool fadeIn, float fadeSpeed, float fadeOutAfter, float startFromFrame,
            bool disableAfterFadeOut, bool loop, bool playOnAwake, string animationName, string skinName,
            SpriteMaskInteraction maskInteraction, float timeScale)
        {
            this.loop = loop;
            this.playOnAwake = playOnAwake;
            this.maskInteraction = maskInteraction;
            this.timeScale = timeScale;
            if (!string.IsNullOrEmpty(skinName))
            {
                initialSkinName = skinName;
            }
            TrackEntry entry = AnimationState.SetAnimation(0, animationName, loop);
            entry.TrackTime = startFromFrame / 30f;
            this.fadeSpeed = fadeSpeed;
            this.disableAfterFadeOut = disableAfterFadeOut;
            fadeOutTimer = fadeOutAfter > 0f ? fadeOutAfter : -1f;
            fadeDirection = 0;
            if (fadeIn)
            {
                skeleton.A = 0f;
                fadeDirection = 1;
            }
        }

        /// <summary>The game's custom helper: the named animation's duration in seconds (throws if there is none).</summary>
        public float AnimationLenght(string animationName)
        {
            Animation a = Skeleton.Data.FindAnimation(animationName);
            if (a == null)
            {
                throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            }
            return a.Duration;
        }

        internal void Tick(float dt)
        {
            state.Update(dt * timeScale);
            if (fadeOutTimer >= 0f)
            {
                fadeOutTimer -= dt;
                if (fadeOutTimer <= 0f)
                {
                    fadeOutTimer = -1f;
                    fadeDirection = -1;
                }
            }
            if (fadeDirection == 0)
            {
                return;
            }
            skeleton.A = fadeSpeed > 0f ? Mathf.Clamp01(skeleton.A + fadeDirection * fadeSpeed) : (fadeDirection > 0 ? 1f : 0f);
            if (fadeDirection > 0 && skeleton.A >= 1f)
            {
                fadeDirection = 0;
            }
            else if (fadeDirection < 0 && skeleton.A <= 0f)
            {
                fadeDirection = 0;
                if (disableAfterFadeOut)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>A skeleton on a Canvas; built on first use of Skeleton or AnimationState, like SkeletonAnimation.</summary>
    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;

        [NonSerialized] Skeleton skeleton;
        [NonSerialized] AnimationState state;

        public Skeleton Skeleton
        {
            get
            {
                Initialize();
                return skeleton;
            }
        }

        public AnimationState AnimationState
        {
            get
            {
                Initialize();
                return state;
            }
        }

        void Initialize()
        {
            // A clone made by Instantiate starts with its original's skeleton (every stand-in field is copied).
            if (skeleton == null || skeleton.owner != this)
            {
                skeleton = SpineClock.Build(this, ref skeletonDataAsset, out state);
            }
        }

        internal void Tick(float dt) => state.Update(dt);
    }

    public static class SkeletonExtensions
    {
        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.R = color.r;
            skeleton.G = color.g;
            skeleton.B = color.b;
            skeleton.A = color.a;
        }

        public static Color GetColor(this Skeleton skeleton)
        {
            return new Color(skeleton.R, skeleton.G, skeleton.B, skeleton.A);
        }
    }

    /// <summary>Inspector picker for an animation name.</summary>
    public class SpineAnimation : PropertyAttribute
    {
    }

    /// <summary>Inspector picker for a skin name.</summary>
    public class SpineSkin : PropertyAttribute
    {
        public SpineSkin(string startsWith, string dataField, bool includeNone, bool fallbackToTextField, bool defaultAsEmptyString)
        {
        }
    }

    /// <summary>Inspector picker for an event name.</summary>
    public class SpineEvent : PropertyAttribute
    {
    }

    /// <summary>The built skeletons; each frame (Host.AfterUpdate) the active and enabled ones advance.</summary>
    internal static class SpineClock
    {
        static readonly List<Behaviour> s_Skeletons = new List<Behaviour>();

        static SpineClock()
        {
            Host.AfterUpdate += Tick;
            Host.Resetting += () => s_Skeletons.Clear();
        }

        internal static Skeleton Build(Behaviour owner, ref SkeletonDataAsset asset, out AnimationState state)
        {
            if (asset == null)
            {
                asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            }
            SkeletonData data = asset.GetSkeletonData(true);
            state = new AnimationState(data);
            s_Skeletons.Add(owner);
            return new Skeleton(data) { owner = owner };
        }

        static void Tick()
        {
            s_Skeletons.RemoveAll(b => b == null);
            foreach (Behaviour b in s_Skeletons.ToArray())
            {
                if (!b.isActiveAndEnabled)
                {
                    continue;
                }
                try
                {
                    (b as SkeletonAnimation)?.Tick(Time.deltaTime);
                    (b as SkeletonGraphic)?.Tick(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}

namespace Spine.Unity.Examples
{
    /// <summary>Only here so the namespace exists (the game has a using of it).</summary>
    public static class ExamplesPlaceholder
    {
    }
}
