/*
 * Drives a reward wheel whose rotation is played by an Animator. Spinning raises the animator
 * speed toward maxSpeed and stopping lowers it to zero, and the wheel's resting angle then selects
 * the rewardable item that is granted. StartSpinning and StopSpinning only set flags; Update
 * changes the speed and calls StopTheWheelCompletely once it reaches zero. A PlayerPrefs flag
 * drives a repeating hint over the stop button until the player spins or stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Economy;
using Economy.Rewards;
using UnityEngine;

public class SpinTheWheelDialog : MonoBehaviour
{
    public float minAutoStopTime = 8f;
    public float maxAutoStopTime = 10f;

    [Header("Rewards")]
    public List<RewardableItem> rewardableItems;
    public List<SpinTheWheelReward> spinTheWheelRewards;

    [Header("Speed Control")]
    public float maxSpeed = 10f;
    public float wheelAcceleration = 200f;
    public float wheelDeceleration = 200f;

    public GameObject stopButtonDummy;
    [Header("Wheel")]
    public List<GameObject> controlButtons;

    public Animator wheelAnimator;
    public RectTransform wheelPivot;

    [Header("Auto Stop")]
    public bool hasAutoStop;

    private bool wheelIsSpinning;
    private bool decelerateWheel;

    public bool isPinInTheBottom;

    private void Start()
    {
        wheelAnimator.speed = 0;

        // Wheel slots and rewardable items pair by index, so rewardableItems needs at least as
        // many entries.
        for (int i = 0; i < spinTheWheelRewards.Count; i++)
        {
            spinTheWheelRewards[i].SetReward(rewardableItems[i]);
        }
    }

    private void OnEnable()
    {
        // Clears the flag; the hint below repeats every 3 seconds, first after 3 seconds, until
        // StartSpinning, StopSpinning or OnDisable sets it to 1.
        PlayerPrefs.SetInt("spinWheel", 0);


        InvokeRepeating("SpinTheWheelHint", 3, 3);
    }

    private void OnDisable()
    {
        PlayerPrefs.SetInt("spinWheel", 1);
    }

    private void SpinTheWheelHint()
    {
        if (PlayerPrefs.GetInt("spinWheel") != 1)
        {
            HintHandController.instance.ShowPointerClickOnPosition(stopButtonDummy, false);
            HintHandController.instance.spriteMask.SetActive(false);
        }
        else
        {
            CancelInvoke("SpinTheWheelHint");
        }
    }

    public void StartSpinning()
    {
        PlayerPrefs.SetInt("spinWheel", 1);
        // This runs before the spinning check, so the button shows after 0.3 s even on a repeated
        // call.
        StartCoroutine(ButtonState(controlButtons[1], true, 0.3f));

        if (wheelIsSpinning)
        {
            return;
        }

        decelerateWheel = false;
        wheelIsSpinning = true;
        if(hasAutoStop)
            Invoke("AutoStop", UnityEngine.Random.Range(minAutoStopTime, maxAutoStopTime));
    }

    private IEnumerator ButtonState(GameObject button, bool state, float delay)
    {
        if (state)
        {
            // Waits and toggles only when the button's active state differs from the requested
            // one.
            if (!button.activeInHierarchy)
            {
                yield return new WaitForSeconds(delay);
                button.SetActive(true);
            }
        }
        else if (button.activeInHierarchy)
        {
            yield return new WaitForSeconds(delay);
            button.SetActive(false);
        }
    }

    private void AutoStop()
    {
        if (wheelIsSpinning && !decelerateWheel)
            StopSpinning();
    }

    public void StopSpinning()
    {
        PlayerPrefs.SetInt("spinWheel", 1);
        StartCoroutine(ButtonState(controlButtons[1], false, 0.3f));
        decelerateWheel = true;
        if(hasAutoStop)
            CancelInvoke("AutoStop");
    }

    public void SpinAgain()
    {
        VideoWatchedForSpinAgain();
    }

    public void VideoWatchedForSpinAgain()
    {
        StartSpinning();
    }

    private void Update()
    {
        if (wheelIsSpinning)
        {
            if (decelerateWheel)
            {
                wheelAnimator.speed -= wheelDeceleration * Time.deltaTime;
                // Speed falls by wheelDeceleration per second; with the default 200 and a speed of
                // 10, it reaches zero in about 0.05 s.
                if (wheelAnimator.speed <= 0)
                {
                    StopTheWheelCompletely();
                }
            }
            else if (wheelAnimator.speed < maxSpeed)
            {
                // Speed can overshoot maxSpeed by up to one frame's step, since the check comes
                // before the increase.
                wheelAnimator.speed += wheelAcceleration * Time.deltaTime;
            }
        }
    }

    private void StopTheWheelCompletely()
    {
        wheelIsSpinning = false;
        wheelAnimator.speed = 0;
        int reward = GetRewardField();
        // The field index from GetRewardField picks the item, so item order must follow the
        // wheel's fields.
        EconomyManager.instance.RewardItem(rewardableItems[reward]);

        StartCoroutine(ButtonState(controlButtons[3], true, 0.3f));
    }

    private int GetRewardField()
    {
        // The cast to int truncates the angle, which Unity reports in the range 0 to 360.
        int currentWheelEulerAngle = (int) (wheelPivot).localEulerAngles.z;

        if (isPinInTheBottom)
        {
            currentWheelEulerAngle += 180;
        }

        currentWheelEulerAngle %= 360;

        // Eight 45-degree fields: with z = 100 and the pin at the bottom, 280 / 45 gives field 6.
        int currentField = currentWheelEulerAngle / 45;
        Debug.Log("current field: " + currentField);


        return currentField;
    }
}
