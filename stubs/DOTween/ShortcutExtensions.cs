// Stand-in for DOTween's shortcut extensions (Transform, RectTransform, TMP_Text, and the target-based
// DOKill/DOPlay/DORestart), written for this project; it is not DOTween's code.
// A shortcut's target is the component it was called on; its start value is read when the tween first plays.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = default;
            return TweenManager.To(target, duration, () => start = target.localScale,
                u => target.localScale = Vector3.LerpUnclamped(start, endValue, u));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return TweenManager.To(target, duration, () => start = target.localPosition.y, u =>
            {
                Vector3 p = target.localPosition;
                p.y = Snap(start + (endValue - start) * u, snapping);
                target.localPosition = p;
            });
        }

        /// <summary>
        /// Shakes localPosition around where it was when the shake started: vibrato direction changes over the
        /// duration, strength shrinking to 0 if fadeOut; it ends back at the start position. randomness is ignored.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = default;
            return TweenManager.To(target, duration, () => start = target.localPosition, u =>
            {
                Vector3 p = start;
                if (u < 1f)
                {
                    float angle = (int)(u * Mathf.Max(vibrato, 1)) * 2.39996f;
                    float size = strength * (fadeOut ? 1f - u : 1f);
                    p += new Vector3(Mathf.Cos(angle) * size, Mathf.Sin(angle) * size, 0f);
                }
                target.localPosition = new Vector3(Snap(p.x, snapping), Snap(p.y, snapping), Snap(p.z, snapping));
            }).SetEase(Ease.Linear);
        }

        /// <summary>Kills the tweens whose target is this component (complete = send them to their end first).</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.ForTarget(target, t => t.DoKill(complete));
        }

        public static int DOPlay(this Component target)
        {
            return TweenManager.ForTarget(target, t => t.playing = true);
        }

        /// <summary>Sends the tweens whose target is this component back to their start and plays them again.</summary>
        public static int DORestart(this Component target, bool includeDelay = true)
        {
            return TweenManager.ForTarget(target, t =>
            {
                t.elapsed = 0f;
                if (t.started)
                {
                    t.Goto(0f);
                }
                t.playing = true;
            });
        }

        internal static float Snap(float value, bool snapping) => snapping ? Mathf.Round(value) : value;
    }

    /// <summary>DOTween's UI module (RectTransform).</summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return TweenManager.To(target, duration, () => start = target.anchoredPosition.x, u =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = ShortcutExtensions.Snap(start + (endValue - start) * u, snapping);
                target.anchoredPosition = p;
            });
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return TweenManager.To(target, duration, () => start = target.anchoredPosition.y, u =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = ShortcutExtensions.Snap(start + (endValue - start) * u, snapping);
                target.anchoredPosition = p;
            });
        }
    }

    /// <summary>DOTween Pro's TextMeshPro shortcuts.</summary>
    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOColor(this TMPro.TMP_Text target, Color endValue, float duration)
        {
            Color start = default;
            return TweenManager.To(target, duration, () => start = target.color,
                u => target.color = start + (endValue - start) * u);
        }
    }
}
