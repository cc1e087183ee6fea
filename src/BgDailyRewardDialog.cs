/*
 * Spins a reward wheel. A coroutine rotates wheelHolder by angle degrees each frame while spinning
 * is true. The button handlers and the coroutine share the flags spinning, speedUp and slowDown,
 * and the stop button switches the coroutine from speeding up to slowing down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BgDailyRewardDialog : MonoBehaviour
{
    public List<int> prize;

    public AnimationCurve speedUpCurve;
    public AnimationCurve slowDownCurve;

    [Range(0, 10)]
    [Space(10)]
    public float accelerationTime = 1f;
    [ReadOnly]
    public float angle = 0.1f;

    [Space]
    public Transform wheelHolder;

    public Button spinButton;
    public Button stopSpinningButton;

    bool spinning = false;
    bool speedUp = false;
    bool slowDown = false;

    private void OnEnable()
    {
        spinButton.onClick.AddListener(StartSpinning);
        stopSpinningButton.onClick.AddListener(StopSpining);
        // Coroutines end when the GameObject is deactivated, so this resumes a spin that was
        // interrupted that way, with its time counters back at zero.
        if (spinning)
            StartCoroutine("Spining");
    }

    private void OnDisable()
    {
        spinButton.onClick.RemoveListener(StartSpinning);
        stopSpinningButton.onClick.RemoveListener(StopSpining);
    }

    void Start()
    {
        spinning = false;

        // AddKey returns -1 when a key already exists at accelerationTime, and then the curve is
        // left as it is. Otherwise the key that is now second from the end is removed.
        if (speedUpCurve.AddKey(accelerationTime, 1f) >= 0)
            speedUpCurve.RemoveKey(speedUpCurve.length - 2);
        speedUpCurve.SmoothTangents(0, 0f);

        if (slowDownCurve.AddKey(accelerationTime, 1f) >= 0)
            slowDownCurve.RemoveKey(slowDownCurve.length - 2);
        slowDownCurve.SmoothTangents(0, 0f);
        slowDownCurve.SmoothTangents(slowDownCurve.length - 1, 0f);

        spinButton.interactable = true;
        stopSpinningButton.interactable = false;
    }

    void StartSpinning()
    {
        spinning = true;
        slowDown = false;
        speedUp = true;
        spinButton.interactable = false;
        stopSpinningButton.interactable = true;

        StartCoroutine("Spining");
    }

    void StopSpining()
    {
        speedUp = false;
        slowDown = true;
        stopSpinningButton.interactable = false;
    }

    IEnumerator Spining()
    {
        float timeSU = 0f;
        float timeSD = 0f;

        while (spinning)
        {
            wheelHolder.eulerAngles += new Vector3(0f, 0f, angle);

            if (speedUp)
            {
                timeSD = 0f;

                // While the curve value stays below accelerationTime, time advances and angle
                // becomes 15 times the curve value; a value of 0.5 gives 7.5 degrees per frame.
                // Once the value is reached, angle stays fixed and the wheel keeps turning.
                if(speedUpCurve.Evaluate(timeSU) < accelerationTime)
                {
                    timeSU += Time.deltaTime;
                    angle =  15f * speedUpCurve.Evaluate(timeSU);
                }
                
            }
            else if (slowDown)
            {
                timeSU = 0f;

                if(slowDownCurve.Evaluate(timeSD) < 1f)
                {
                    Debug.Log("1: " + slowDownCurve.Evaluate(timeSD).ToString());
                    Debug.Log("2: " + accelerationTime.ToString());
                    timeSD += Time.deltaTime;
                    // Each frame multiplies angle by one minus the curve value, so a value of 0.2
                    // cuts 10 degrees to 8. When angle falls inside ±0.1, the wheel stops, all
                    // flags clear and the spin button is enabled again.
                    angle *= 1f - slowDownCurve.Evaluate(timeSD);
                    
                    if(angle > -0.1f && angle < 0.1f)
                    {
                        angle = 0f;
                        speedUp = false;
                        slowDown = false;
                        spinning = false;
                        spinButton.interactable = true;
                    }
                }
                
            }

            yield return new WaitForEndOfFrame();
        }
    }
}
