// Stand-in for DOTween's core (DG.Tweening: DOTween, Tween, Tweener, Sequence, Ease, LoopType, TweenCallback and the
// settings/control extensions the game calls), written for this project; it is not DOTween's code.
// Tweens autoplay and advance on the stand-in clock: UnityStandIn.Host.AfterUpdate, by Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityStandIn;

namespace DG.Tweening.Core
{
    /// <summary>Base class of every tween (only here so the namespace exists).</summary>
    public abstract class ABSSequentiable
    {
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Plugin options type (only here so the namespace exists).</summary>
    public struct VectorOptions
    {
    }
}

namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear,
        InOutSine,
        OutQuad
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public delegate void TweenCallback();

    /// <summary>
    /// A timed animation. Its time runs from 0 to duration once per loop (loops -1 = infinite); a Yoyo loop of odd
    /// index plays backwards. OnStepComplete fires at the end of each loop; a finite tween kills itself at its end.
    /// </summary>
    public abstract class Tween : DG.Tweening.Core.ABSSequentiable
    {
        internal object target;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onStepComplete;
        internal TweenCallback onKill;
        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal bool nested;
        internal float elapsed;

        /// <summary>Captures the start values (once, when the tween first renders).</summary>
        internal abstract void Startup();

        /// <summary>Shows loop k at progress p (0..1, before direction and ease).</summary>
        internal abstract void Render(int k, float p);

        internal float FullDuration => duration * Math.Max(loops, 1);

        void EnsureStarted()
        {
            if (!started)
            {
                started = true;
                Startup();
            }
        }

        /// <summary>Puts the tween at time t from its start (over all loops).</summary>
        internal void Goto(float t)
        {
            EnsureStarted();
            if (duration <= 0f)
            {
                Render(Math.Max(loops, 1) - 1, 1f);
                return;
            }
            int k = (int)Math.Floor(t / duration);
            if (loops > 0 && k >= loops)
            {
                Render(loops - 1, 1f);
            }
            else
            {
                Render(k, t / duration - k);
            }
        }

        /// <summary>Progress p of loop k after direction (yoyo) and ease.</summary>
        internal float Eased(int k, float p)
        {
            if (loopType == LoopType.Yoyo && (k & 1) == 1)
            {
                p = 1f - p;
            }
            return EaseValue(ease, p);
        }

        internal static float EaseValue(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * p) - 1f);
                default: return 1f - (1f - p) * (1f - p); // OutQuad, DOTween's default
            }
        }

        // Times within Epsilon of a loop end count as reaching it (float frame times add up slightly short).
        internal const float Epsilon = 1e-5f;

        int StepsDone(float t) => loops > 0 ? Math.Min((int)((t + Epsilon) / duration), loops) : (int)((t + Epsilon) / duration);

        /// <summary>One frame of a root tween.</summary>
        internal void Update(float dt)
        {
            float before = elapsed;
            elapsed += dt;
            bool finished = loops > 0 && elapsed + Epsilon >= FullDuration;
            Goto(finished ? FullDuration : elapsed);
            int steps = duration > 0f ? StepsDone(elapsed) - StepsDone(before) : (loops > 0 ? 1 : 0);
            for (int i = 0; i < steps && active; i++)
            {
                TweenManager.Fire(onStepComplete);
            }
            if (active && finished)
            {
                DoKill(false);
            }
        }

        /// <summary>Kills the tween; complete first sends it to its end (the end of the current loop if infinite).</summary>
        internal void DoKill(bool complete)
        {
            if (!active)
            {
                return;
            }
            if (complete)
            {
                EnsureStarted();
                Render(loops > 0 ? loops - 1 : (duration > 0f ? (int)(elapsed / duration) : 0), 1f);
            }
            Deactivate();
            TweenManager.Fire(onKill);
        }

        internal virtual void Deactivate()
        {
            active = false;
            playing = false;
        }
    }

    /// <summary>A tween of one value, made by the shortcut extensions.</summary>
    public class Tweener : Tween
    {
        readonly Action startup;
        readonly Action<float> setter;

        internal Tweener(object target, float duration, Action startup, Action<float> setter)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.setter = setter;
        }

        internal override void Startup()
        {
            if (!(target is UnityEngine.Object o) || o != null)
            {
                startup();
            }
        }

        /// <summary>Calls the setter with the eased progress (0 = start value, 1 = end value).</summary>
        internal override void Render(int k, float p)
        {
            if (target is UnityEngine.Object o && o == null)
            {
                return;
            }
            setter(Eased(k, p) + (loopType == LoopType.Incremental ? k : 0));
        }
    }

    /// <summary>Plays appended tweens one after another and joined ones alongside the previous one.</summary>
    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> children = new List<Tween>();
        internal readonly List<float> starts = new List<float>();
        float lastStart;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void Add(Tween t, bool join)
        {
            if (t == null || !t.active || t.nested || t == this)
            {
                return;
            }
            TweenManager.s_Tweens.Remove(t);
            t.nested = true;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            lastStart = join ? lastStart : duration;
            children.Add(t);
            starts.Add(lastStart);
            duration = Math.Max(duration, lastStart + t.FullDuration);
        }

        internal override void Startup()
        {
        }

        internal override void Render(int k, float p)
        {
            float pos = Mathf.Clamp01(Eased(k, p)) * duration;
            // Children not reached yet go back to their start first (latest first), then the reached ones play
            // forward in order, so the child that holds pos writes last.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                if (children[i].started && pos < starts[i])
                {
                    children[i].Goto(0f);
                }
            }
            for (int i = 0; i < children.Count; i++)
            {
                if (pos >= starts[i])
                {
                    children[i].Goto(Math.Min(pos - starts[i], children[i].FullDuration));
                }
            }
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (Tween t in children)
            {
                t.Deactivate();
            }
        }
    }

    public static class DOTween
    {
        /// <summary>A new empty sequence that plays as soon as tweens are appended.</summary>
        public static Sequence Sequence()
        {
            return TweenManager.Add(new DG.Tweening.Sequence());
        }
    }

    /// <summary>The running root tweens; advanced on Host.AfterUpdate, cleared on Host.Resetting.</summary>
    internal static class TweenManager
    {
        internal static readonly List<Tween> s_Tweens = new List<Tween>();

        static TweenManager()
        {
            Host.AfterUpdate += Update;
            Host.Resetting += () => s_Tweens.Clear();
        }

        internal static T Add<T>(T t) where T : Tween
        {
            s_Tweens.Add(t);
            return t;
        }

        internal static Tweener To(object target, float duration, Action startup, Action<float> setter)
        {
            return Add(new Tweener(target, duration, startup, setter));
        }

        internal static void Fire(TweenCallback callback)
        {
            try
            {
                callback?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Runs action on the live root tweens whose target is target; returns how many.</summary>
        internal static int ForTarget(object target, Action<Tween> action)
        {
            int n = 0;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.active && ReferenceEquals(t.target, target))
                {
                    action(t);
                    n++;
                }
            }
            return n;
        }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (!t.active || !t.playing)
                {
                    continue;
                }
                if (t.target is UnityEngine.Object o && o == null)
                {
                    t.Deactivate();
                    continue;
                }
                try
                {
                    t.Update(dt);
                }
                catch (Exception e)
                {
                    t.Deactivate();
                    Debug.LogException(e);
                }
            }
            s_Tweens.RemoveAll(t => !t.active);
        }
    }

    /// <summary>Settings and sequence building; all tolerate a null or killed tween.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active)
            {
                t.ease = ease == Ease.Unset ? Ease.OutQuad : ease;
            }
            return t;
        }

        /// <summary>As in DOTween, no effect once the tween has started playing.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && t.active && !t.started)
            {
                t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && t.active && !t.started)
            {
                t.loopType = loopType;
            }
            return t.SetLoops(loops);
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
            {
                t.onStepComplete = action;
            }
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
            {
                t.onKill = action;
            }
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.active)
            {
                s.Add(t, false);
            }
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null && s.active)
            {
                s.Add(t, true);
            }
            return s;
        }
    }

    /// <summary>Control of a tween; all tolerate a null or killed tween.</summary>
    public static class TweenExtensions
    {
        /// <summary>complete = true sends the tween to its end first; OnKill fires either way.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            t?.DoKill(complete);
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.playing;
        }
    }
}
