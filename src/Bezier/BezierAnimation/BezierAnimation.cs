/*
 * Callback signature for the end of an animation, and the loop modes an animation can use.
 */
using UnityEngine;
using DG.Tweening;

namespace Bezier.BezierAnimation
{
    public delegate void OnAnimationEndAction();
    
    public enum LoopMode
    {
        Default,
        LoopAnimation,
        Discrete,
        LoopSegment
    }
}
