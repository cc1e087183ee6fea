/*
 * Tweens this transform's local z rotation, position or scale linearly over duration seconds, each
 * in its own coroutine. SetRotation snaps the z angle and sets locked, which stops a running
 * rotation on its next frame; Rotate clears it and blocks input for the tween.
 */
using UnityEngine;
using System.Collections;
public class BgTransition : MonoBehaviour
{
    public float duration = 0.5f;

    bool locked = false;
    public void SetDuration(float time)
	{
		duration = time;
	}
    public void SetRotation(float z)
    {
        var euler = transform.localEulerAngles;
        transform.localEulerAngles = new Vector3(euler.x, euler.y, z);
        locked = true;
    }
    public void Rotate(float angle)
    {
        InputManager.instance.DisableInputsForDuration(duration);
        locked = false;
        StartCoroutine(RotateCor(angle));
    }

    IEnumerator RotateCor(float angle)
    {
        float time = 0;
        var start = transform.localEulerAngles;
        // The target adds angle to the z read at start, so 90 from z 350 lerps to 440 rather than
        // wrapping to 80.
        var target = new Vector3(start.x, start.y, start.z + angle);

        while (time < duration && !locked)
        {
            time += Time.deltaTime;
            // time can pass duration on the last frame; Vector3.Lerp clamps the factor, so the
            // tween ends on target.
            transform.localEulerAngles = Vector3.Lerp(start, target, time / duration);
            yield return null;
        }
    }

    public void Move(Vector3 target)
    {
        StartCoroutine(MoveCor(target));
    }
    IEnumerator MoveCor(Vector3 target)
    {
        float time = 0;
        var start = transform.localPosition;

        while (time < duration)
        {
            time += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(start, target, time / duration);
            yield return null;
        }
    }
    public void Scale(Vector3 target)
    {
        StartCoroutine(ScaleCor(target));
    }
    IEnumerator ScaleCor(Vector3 target)
    {
        float time = 0;
        var start = transform.localScale;

        while (time < duration)
        {
            time += Time.deltaTime;
            transform.localScale = Vector3.Lerp(start, target, time / duration);
            yield return null;
        }
    }
}
