/*
 * Coroutine extension that moves a transform's local position linearly to a target over unscaled
 * time, one step per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class ExtensionMethods
{
    public static IEnumerator TweenLocal(this Transform transform, Vector3 endPosition, float duration)
    {
        Vector3 startPosition = transform.localPosition;
        float time;
        for(time = 0; time < duration; time += Time.unscaledDeltaTime)
        {
            transform.localPosition = Vector3.Lerp(startPosition, endPosition, time / duration);
            yield return new WaitForEndOfFrame();
        }

        // The loop stops before the fraction reaches one, so this snaps exactly onto the target.
        transform.localPosition = endPosition;
    }
}
