// Stand-in for EasingFunction (C.J. Kimberlin's public MIT script), written for this project (not that script's
// code). The Ease members keep the script's order, since scene data stores them by index. Each curve goes from
// start at value 0 to end at value 1; the Out and InOut forms are mirrors of the In curve.
using System;

public static class EasingFunction
{
    public enum Ease
    {
        EaseInQuad, EaseOutQuad, EaseInOutQuad, EaseInCubic, EaseOutCubic, EaseInOutCubic,
        EaseInQuart, EaseOutQuart, EaseInOutQuart, EaseInQuint, EaseOutQuint, EaseInOutQuint,
        EaseInSine, EaseOutSine, EaseInOutSine, EaseInExpo, EaseOutExpo, EaseInOutExpo,
        EaseInCirc, EaseOutCirc, EaseInOutCirc, Linear, Spring, EaseInBounce, EaseOutBounce, EaseInOutBounce,
        EaseInBack, EaseOutBack, EaseInOutBack, EaseInElastic, EaseOutElastic, EaseInOutElastic
    }

    public delegate float Function(float s, float e, float v);

    /// <summary>The function named like the Ease member.</summary>
    public static Function GetEasingFunction(Ease easingFunction) =>
        (Function)Delegate.CreateDelegate(typeof(Function), typeof(EasingFunction).GetMethod(easingFunction.ToString()));

    /// <summary>
    /// Map does not clamp, so a value outside 0..1 extrapolates past start or end, while the
    /// script's Linear uses Mathf.Lerp, which clamps.
    /// </summary>
    public static float Linear(float start, float end, float value) => Map(start, end, value);
    /// <summary>
    /// This is a damped cosine (0 at value 0, 1 at value 1) that does not clamp value, unlike the
    /// script's Spring, which clamps value to 0..1 and uses another curve.
    /// </summary>
    public static float Spring(float start, float end, float value) => Map(start, end, 1f - (float)(Math.Cos(value * Math.PI * 4.5) * Math.Exp(-6.0 * value)));
    public static float EaseInQuad(float start, float end, float value) => Map(start, end, Quad(value));
    public static float EaseOutQuad(float start, float end, float value) => Map(start, end, Out(Quad, value));
    public static float EaseInOutQuad(float start, float end, float value) => Map(start, end, InOut(Quad, value));
    public static float EaseInCubic(float start, float end, float value) => Map(start, end, Cubic(value));
    public static float EaseOutCubic(float start, float end, float value) => Map(start, end, Out(Cubic, value));
    public static float EaseInOutCubic(float start, float end, float value) => Map(start, end, InOut(Cubic, value));
    public static float EaseInQuart(float start, float end, float value) => Map(start, end, Quart(value));
    public static float EaseOutQuart(float start, float end, float value) => Map(start, end, Out(Quart, value));
    public static float EaseInOutQuart(float start, float end, float value) => Map(start, end, InOut(Quart, value));
    public static float EaseInQuint(float start, float end, float value) => Map(start, end, Quint(value));
    public static float EaseOutQuint(float start, float end, float value) => Map(start, end, Out(Quint, value));
    public static float EaseInOutQuint(float start, float end, float value) => Map(start, end, InOut(Quint, value));
    public static float EaseInSine(float start, float end, float value) => Map(start, end, Sine(value));
    public static float EaseOutSine(float start, float end, float value) => Map(start, end, Out(Sine, value));
    public static float EaseInOutSine(float start, float end, float value) => Map(start, end, InOut(Sine, value));
    public static float EaseInExpo(float start, float end, float value) => Map(start, end, Expo(value));
    public static float EaseOutExpo(float start, float end, float value) => Map(start, end, Out(Expo, value));
    public static float EaseInOutExpo(float start, float end, float value) => Map(start, end, InOut(Expo, value));
    public static float EaseInCirc(float start, float end, float value) => Map(start, end, Circ(value));
    public static float EaseOutCirc(float start, float end, float value) => Map(start, end, Out(Circ, value));
    public static float EaseInOutCirc(float start, float end, float value) => Map(start, end, InOut(Circ, value));
    public static float EaseInBounce(float start, float end, float value) => Map(start, end, Bounce(value));
    public static float EaseOutBounce(float start, float end, float value) => Map(start, end, Out(Bounce, value));
    public static float EaseInOutBounce(float start, float end, float value) => Map(start, end, InOut(Bounce, value));
    public static float EaseInBack(float start, float end, float value) => Map(start, end, Back(value));
    public static float EaseOutBack(float start, float end, float value) => Map(start, end, Out(Back, value));
    public static float EaseInOutBack(float start, float end, float value) => Map(start, end, InOut(Back, value));
    public static float EaseInElastic(float start, float end, float value) => Map(start, end, Elastic(value));
    public static float EaseOutElastic(float start, float end, float value) => Map(start, end, Out(Elastic, value));
    public static float EaseInOutElastic(float start, float end, float value) => Map(start, end, InOut(Elastic, value));

    static float Map(float start, float end, float t) => start + (end - start) * t;
    static float Out(Func<float, float> curveIn, float t) => 1f - curveIn(1f - t);
    static float InOut(Func<float, float> curveIn, float t) => t < 0.5f ? curveIn(2f * t) / 2f : 1f - curveIn(2f - 2f * t) / 2f;

    // The In curves on 0..1.
    static float Quad(float t) => t * t;
    static float Cubic(float t) => t * t * t;
    static float Quart(float t) => t * t * t * t;
    static float Quint(float t) => t * t * t * t * t;
    static float Sine(float t) => 1f - (float)Math.Cos(t * Math.PI / 2.0);
    /// <summary>
    /// This gives exactly 0 at t = 0, while the script's EaseInExpo uses 2^(10(value - 1))
    /// throughout and starts at about a thousandth of the range.
    /// </summary>
    static float Expo(float t) => t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * t - 10.0);
    static float Circ(float t) => 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
    static float Back(float t) => t * t * (2.70158f * t - 1.70158f);
    static float Elastic(float t) => t <= 0f || t >= 1f ? t : -(float)(Math.Pow(2.0, 10.0 * t - 10.0) * Math.Sin((10.0 * t - 10.75) * 2.0 * Math.PI / 3.0));

    static float Bounce(float t) => 1f - BounceOut(1f - t);

    // Four falling arcs of the parabola 7.5625 * x^2, each shifted to land at 1.
    static float BounceOut(float x)
    {
        if (x < 1f / 2.75f)
        {
            return 7.5625f * x * x;
        }
        if (x < 2f / 2.75f)
        {
            x -= 1.5f / 2.75f;
            return 7.5625f * x * x + 0.75f;
        }
        if (x < 2.5f / 2.75f)
        {
            x -= 2.25f / 2.75f;
            return 7.5625f * x * x + 0.9375f;
        }
        x -= 2.625f / 2.75f;
        return 7.5625f * x * x + 0.984375f;
    }
}
