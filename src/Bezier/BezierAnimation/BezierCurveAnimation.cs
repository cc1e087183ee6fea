using UnityEngine;

namespace Bezier.BezierAnimation
{
    /// <summary>
    /// Base of the Bezier path animations: Play starts the path from its first segment and
    /// onAnimationEndEvent is raised once the last segment is done.
    /// </summary>
    public abstract class BezierCurveAnimation : MonoBehaviour
    {
        public event OnAnimationEndAction onAnimationEndEvent;

        public abstract void Play();

        protected void RaiseAnimationEnd()
        {
            onAnimationEndEvent?.Invoke();
        }
    }
}
