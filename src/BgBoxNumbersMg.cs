/*
 * Runs a code-entry puzzle. A row of horizontal digit displays is shifted up or down together, and
 * the digit of one chosen horizontal display is pushed into the next free vertical slot. Once
 * every vertical slot is filled, the slots are compared with the decimal digits of combination.
 * Each digit display is a container whose child at index N is shown for digit N. Pressed turns
 * input off and clears canClick before it calls a button handler. The handlers, the MoveToVertical
 * coroutine and WinCheck turn input back on, so only one action runs at a time.
 */
using MyBox;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgBoxNumbersMg : MiniGameInputController
{
    /// <summary>
    /// One digit display. Its value is the index of the single active child; -1, or any value
    /// outside the child range, leaves every child hidden.
    /// </summary>
    [System.Serializable]
    public struct Number
    {
        public Transform numberContainer;

        [HideInInspector]
        public int currentNumber;

        [HideInInspector]
        public int startNumber;

        /// <summary>
        /// Number is a struct, so calls made through horizontalNumber[i] or verticalNumber[i]
        /// change the array element itself.
        /// </summary>
        public void Add(int number)
        {
            currentNumber += number;
            SetNumber(currentNumber);
        }

        public void SetNumber(int number)
        {
            currentNumber = number;
            for (int i = 0; i < numberContainer.childCount; i++)
            {
                if (i == number)
                {
                    numberContainer.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    numberContainer.GetChild(i).gameObject.SetActive(false);

                }
            }
        }

        /// <summary>
        /// startNumber is read from the scene in Start, so this returns the display to its
        /// scene-defined digit.
        /// </summary>
        public void ResetNumber()
        {
            SetNumber(startNumber);
        }

    }

    [Space]
    public Number[] horizontalNumber;
    public Number[] verticalNumber;

    /// <summary>
    /// Index into horizontalNumber whose current digit MoveToVertical copies into the vertical
    /// slots.
    /// </summary>
    public int horizontalIdToMoveToVertical;
    public int combination;

    [Space]
    public int increaseAmount;
    public int decreaseAmount;

    [Header("Buttons")]
    public Transform increaseNumbers;
    public Transform decreaseNumbers;


    [Space]
    public Transform setVerticalNumber;
    public Transform reset;


    [Header("Events")]
    public BgEventSystem onClick;
    public BgEventSystem onMoveVertical;
    public BgEventSystem onMoveHorizontal;

    public BgEventSystem onFinish;
    public BgEventSystem onWrong;

    /// <summary>
    /// Count of filled vertical slots, which is also the index of the next slot to fill;
    /// ResetNumbers sets it back to 0.
    /// </summary>
    private int currentVerticalNumber = 0;
    public bool canPlay = true;

    public bool CanPlay
    {
        get
        {
            return canPlay;
        }

        set
        {
            canPlay = value;
        }
    }

    public float stepDuration = 0.3f;
    /// <summary>
    /// Cleared while an action runs. WinCheck leaves it false after a correct combination, so later
    /// presses are ignored.
    /// </summary>
    bool canClick;

    /// <summary>
    /// Reads each display's starting digit from its first active child, or -1 if none is active.
    /// The scene setup therefore defines both the initial state and what Reset restores.
    /// </summary>
    private void Start()
    {
        for (int i = 0; i < horizontalNumber.Length; i++)
        {
            horizontalNumber[i].currentNumber = -1;
            for (int j = 0; j < horizontalNumber[i].numberContainer.childCount; j++)
            {
                if (horizontalNumber[i].numberContainer.GetChild(j).gameObject.activeSelf)
                {
                    horizontalNumber[i].currentNumber = j;
                    break;
                }
            }
            horizontalNumber[i].startNumber = horizontalNumber[i].currentNumber;
        }

        for (int i = 0; i < verticalNumber.Length; i++)
        {
            verticalNumber[i].currentNumber = -1;
            for (int j = 0; j < verticalNumber[i].numberContainer.childCount; j++)
            {
                if (verticalNumber[i].numberContainer.GetChild(j).gameObject.activeSelf)
                {
                    verticalNumber[i].currentNumber = j;
                    break;
                }
            }
            verticalNumber[i].startNumber = verticalNumber[i].currentNumber;
        }

        canClick = true;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (canClick && canPlay)
        {
            // Input stays off until the chosen handler finishes; a press that hits none of the
            // four buttons restores it at once.
            InputManager.instance.DisableInputs();
            canClick = false;

            if (hitObject.transform == setVerticalNumber)
            {
                onClick.InvokeEvents();
                onMoveVertical.InvokeEvents();
                StartCoroutine(MoveToVertical());
            }
            else if (hitObject.transform == reset)
            {
                onClick.InvokeEvents();
                ResetNumbers();
            }
            else if (hitObject.transform == increaseNumbers)
            {
                onClick.InvokeEvents();
                onMoveHorizontal.InvokeEvents();
                IncreaseNumbers();
            }
            else if (hitObject.transform == decreaseNumbers)
            {
                onClick.InvokeEvents();
                onMoveHorizontal.InvokeEvents();
                DecreaseNumbers();
            }
            else
            {
                canClick = true;
                InputManager.instance.EnableInputs();
            }
        }
    }

    /// <summary>
    /// Animates the digit from the last vertical slot down to the next free one, one slot per
    /// stepDuration, clearing the slot behind it. With four slots, currentVerticalNumber 1 and
    /// digit 7: slot 3 shows 7, then slot 3 clears and slot 2 shows 7, then slot 2 clears and slot
    /// 1 shows 7, and the fill count becomes 2.
    /// </summary>
    IEnumerator MoveToVertical()
    {
        // When all slots are filled, or the selected digit is negative or not below
        // horizontalNumber.Length, only input is handed back.
        if (currentVerticalNumber < verticalNumber.Length && horizontalNumber[horizontalIdToMoveToVertical].currentNumber < horizontalNumber.Length && horizontalNumber[horizontalIdToMoveToVertical].currentNumber >= 0)
        {
            for (int i = verticalNumber.Length - 1; i >= currentVerticalNumber; i--)
            {
                if (i + 1 < verticalNumber.Length)
                {
                    verticalNumber[i + 1].SetNumber(-1);
                }

                verticalNumber[i].SetNumber(horizontalNumber[horizontalIdToMoveToVertical].currentNumber);
                yield return new WaitForSeconds(stepDuration);
            }

            currentVerticalNumber++;
            WinCheck();
        }
        else
        {
            canClick = true;
            InputManager.instance.EnableInputs();
        }
    }

    public void ResetNumbers()
    {
        for (int i = 0; i < horizontalNumber.Length; i++)
        {
            horizontalNumber[i].ResetNumber();
        }

        for (int i = 0; i < verticalNumber.Length; i++)
        {
            verticalNumber[i].ResetNumber();
        }

        currentVerticalNumber = 0;

        canClick = true;
        InputManager.instance.EnableInputs();
    }

    /// <summary>
    /// Shifts every horizontal digit by increaseAmount, but only if element 0 stays below
    /// horizontalNumber.Length after the shift.
    /// </summary>
    void IncreaseNumbers()
    {
        if (horizontalNumber[0].currentNumber + increaseAmount < horizontalNumber.Length)
        {
            for (int i = 0; i < horizontalNumber.Length; i++)
            {
                horizontalNumber[i].Add(increaseAmount);
            }
        }
        canClick = true;
        InputManager.instance.EnableInputs();
    }
    /// <summary>
    /// Shifts every horizontal digit down by decreaseAmount, but only if the last element stays at
    /// or above 0.
    /// </summary>
    void DecreaseNumbers()
    {
        if (horizontalNumber[horizontalNumber.Length - 1].currentNumber - decreaseAmount >= 0)
        {
            for (int i = 0; i < horizontalNumber.Length; i++)
            {
                horizontalNumber[i].Add(-decreaseAmount);
            }
        }
        canClick = true;
        InputManager.instance.EnableInputs();
    }

    /// <summary>
    /// Re-enables input first, then compares the code only once all vertical slots are filled.
    /// </summary>
    void WinCheck()
    {
        InputManager.instance.EnableInputs();
        if (currentVerticalNumber >= verticalNumber.Length)
        {
            int number = 0;
            for (int i = 0; i < verticalNumber.Length; i++)
            {
                // Slot i expects the i-th decimal digit of combination, counted from the most
                // significant end over a width equal to the slot count. With four slots and 3517:
                // slot 0 gets 3517/1000%10 = 3, slot 1 gets 35%10 = 5, slot 2 gets 1 and slot 3
                // gets 7. A combination with fewer digits than slots expects leading zeros.
                number = (combination / (int)Mathf.Pow(10, ((verticalNumber.Length - 1 - i)))) % 10;
                if (verticalNumber[i].currentNumber != number)
                {
                    // The filled slots stay as they are. MoveToVertical refuses further moves
                    // while all slots are filled, so only Reset clears them.
                    onWrong.InvokeEvents();
                    canClick = true;
                    return;
                }
            }

            onFinish.InvokeEvents();
            if(GetComponent<MinigameObject>())
                MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
        else
        {
            canClick = true;
        }
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }
    /// <summary>
    /// Ends the minigame through the controller only while it reports an active minigame;
    /// includeEvents decides whether onFinish fires as well.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
                onFinish.InvokeEvents();
            MinigameController.instance.Finish();
        }
    }
}
