/*
 * Moves a scrollbar by Step using a coroutine that interpolates from the current value to the
 * target. Increment lowers the value and Decrement raises it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BgScrollViewControl : MonoBehaviour
{
    public Scrollbar Target;
    public float Step = 0.1f;

    public void Increment()
    {
        StartCoroutine(SmoothScrolling(Target.value, Target.value - Step, 1f));
    }

    IEnumerator SmoothScrolling(float minValue, float maxValue, float totalTime)
    {
        float time = 0.0f;
        float value = 0.0f;
        // The duration is the distance times 1, so a Step of 0.1 gives a totalTime of 0.1.
        totalTime = Mathf.Abs(maxValue - minValue) * totalTime;

        while (time <= totalTime)
        {
            value = (time / totalTime);

            Target.value = Mathf.Lerp(minValue, maxValue, value);
            time += (totalTime) * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    public void Decrement()
    {
        StartCoroutine(SmoothScrolling(Target.value, Target.value + Step, 1f));
    }
}
