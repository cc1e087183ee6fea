/*
 * Runs a keypad password puzzle in which each key press writes the key's index into the next
 * display slot, and a slot shows one digit child at a time. The targets are the decimal digits of
 * combination plus any additionalCombinations, all kept in one list. Each matching entry is
 * removed from that list, and only an empty list finishes the minigame. With fillAllNumbers the
 * check runs once every slot is filled; otherwise separate confirm and clear inputs drive it.
 * Input goes off through InputManager while a press is handled, and canClick blocks overlapping
 * presses.
 */
using UnityEngine;
using System;
using System.Collections;
using MyBox;

public class BgNumbersPassword : MiniGameInputController
{
    [Serializable]
    public struct Numbers
    {
        public Transform numberContainer;
        public BgEventSystem onReset;
        public BgEventSystem onCorrect;
        /// <summary>
        /// Filled in Start, but WinCheck reads the target digits through GetCorrectNumber instead.
        /// </summary>
        [ReadOnly] public int correctNumber;
        [ReadOnly] public int currentNumber;
        /// <summary>
        /// Index of the digit child active at Start, which ClearAll and both restart coroutines
        /// restore; -1 means every child is hidden.
        /// </summary>
        [HideInInspector] public int startNumberId;
    }

    [ConditionalField("fillAllNumbers", false, false)] public Transform confirmInput;
    [ConditionalField("fillAllNumbers", false, false)] public Transform clearInput;
    [Space] public Transform[] button;
    public Numbers[] numbers;
    public int combination;
    public System.Collections.Generic.List<int> additionalCombinations;
    [Space] public bool fillAllNumbers = true;
    public float restartDelay = 1;
    bool canClick = true;
    public bool canPlay = true;
    public bool CanPlay
    {
        get => canPlay;
        set => canPlay = value;
    }

    [Header("Events")]
    public BgEventSystem onClick;
    public BgEventSystem onRestart;
    public BgEventSystem onFinish;
    public BgEventSystem onClear;
    public BgEventSystem onConfirm;

    int numberDisplayPosition = 0;
    void Start()
    {
        // Puts combination at index 0 of the list WinCheck searches, which makes it just one
        // target among the rest.
        if (additionalCombinations == null)
            additionalCombinations = new System.Collections.Generic.List<int>();
        if (additionalCombinations.Count == 0)
            additionalCombinations.Add(combination);
        else
            additionalCombinations.Insert(0, combination);
        string word = combination.ToString();

        for (int i = 0; i < numbers.Length; i++)
        {
            numbers[i].currentNumber = -1;
            for (int j = 0; j < numbers[i].numberContainer.childCount; j++)
            {
                if (numbers[i].numberContainer.GetChild(j).gameObject.activeSelf)
                {
                    numbers[i].currentNumber = j;
                    break;
                }
            }
            numbers[i].startNumberId = numbers[i].currentNumber;
            // Digits are read from the left: for 472 the word length is 3, so slot 1 gets (472 /
            // 10) % 10 = 7, and slots past the last digit get -1.
            if (fillAllNumbers && word.Length > i)
                numbers[i].correctNumber = (combination / (int)Mathf.Pow(10, (word.Length - 1) - i)) % 10;
            else
            {
                if (word.Length > i)
                    numbers[i].correctNumber = (combination / (int)Mathf.Pow(10, (word.Length - 1) - i)) % 10;
                else
                    numbers[i].correctNumber = -1;
            }
        }
    }

    int GetButtonId(Transform btn)
    {
        for (int i = 0; i < button.Length; i++)
            if (button[i] == btn)
                return i;
        return -1;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (canPlay && canClick && hitObject)
        {
            canClick = false;
            // Input stays off until this press path, ClearAll or a restart coroutine turns it back
            // on.
            InputManager.instance.DisableInputs();
            if (!fillAllNumbers)
            {
                if (confirmInput == hitObject.transform)
                {
                    // If onConfirm is unset, the generic onClick plays instead; clearing falls
                    // back the same way.
                    if (onConfirm != null)
                        onConfirm.InvokeEvents();
                    else
                        onClick.InvokeEvents();

                    WinCheck();
                    return;
                }
                else if (clearInput == hitObject.transform)
                {
                    if (onClear != null)
                        onClear.InvokeEvents();
                    else
                        onClick.InvokeEvents();

                    ClearAll();
                    return;
                }
            }

            // In confirm mode, key presses after the last slot is filled are ignored until the
            // player confirms or clears.
            if (!fillAllNumbers && numberDisplayPosition >= numbers.Length)
            {
                canClick = true;
                InputManager.instance.EnableInputs();
                return;
            }

            int btnID = GetButtonId(hitObject.transform);
            if (btnID == -1)
            {
                canClick = true;
                InputManager.instance.EnableInputs();
                return;
            }

            onClick.InvokeEvents();
            SetNumber(numberDisplayPosition, btnID);
            // The slot advances only on a press that matched a key, and the written digit is that
            // key's index in button.
            numberDisplayPosition++;
            if (fillAllNumbers)
                WinCheck();
            else
            {
                canClick = true;
                InputManager.instance.EnableInputs();
            }
        }
    }

    void SetNumber(int numberDisplayPosition, int number)
    {
        numbers[numberDisplayPosition].currentNumber = number;
        for (int i = 0; i < numbers[numberDisplayPosition].numberContainer.childCount; i++)
        {
            if (i != number)
                numbers[numberDisplayPosition].numberContainer.GetChild(i).gameObject.SetActive(false);
            else
                numbers[numberDisplayPosition].numberContainer.GetChild(i).gameObject.SetActive(true);
        }
    }

    void ClearAll()
    {
        for (int i = 0; i < numbers.Length; i++)
            SetNumber(i, numbers[i].startNumberId);

        canClick = true;
        numberDisplayPosition = 0;
        InputManager.instance.EnableInputs();
    }

    void WinCheck()
    {
        // In confirm mode an incomplete entry is checked as it is, with unfilled slots still
        // holding their start digit.
        if (fillAllNumbers && numberDisplayPosition < numbers.Length)
        {
            InputManager.instance.EnableInputs();
            canClick = true;
            return;
        }
        bool correct = true;
        for (int i = 0; i < additionalCombinations.Count; i++)
        {
            correct = true;
            for (int j = 0; j < numbers.Length; j++)
            {
                // A slot past a combination's last digit expects -1, which only a slot with no
                // active start child satisfies.
                if (numbers[j].currentNumber != GetCorrectNumber(i, j))
                {
                    correct = false;
                    break;
                }
            }
            if (correct)
            {
                // Removes the first entry with this value; the break stops the search because
                // later indices have shifted.
                additionalCombinations.Remove(additionalCombinations[i]);

                StartCoroutine(nameof(CorrectRestartNumbers));

                break;
            }
        }

        // A miss plays onReset for each filled slot and a hit plays onCorrect; both wait
        // restartDelay before restoring the start digits.
        if (!correct)
            StartCoroutine(RestartNumbers());
        else
        {
            // Input returns at once, but canClick stays false until the coroutine's delay has
            // passed.
            InputManager.instance.EnableInputs();
            if (additionalCombinations.Count == 0)
            {
                onFinish.InvokeEvents();
                // Clearing canPlay makes Pressed ignore every later press.
                canPlay = false;
                if (GetComponent<MinigameObject>())
                    MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
            }
        }
    }

    int GetCorrectNumber(int additionalId, int numberId)
    {
        int combination = additionalCombinations[additionalId];
        string word = combination.ToString();
        if (word.Length <= numberId)
            return -1;
        // For 3905 and numberId 2, the divisor is 10^(4 - 1 - 2) = 10, so 390 % 10 gives 0.
        return (combination / (int)Mathf.Pow(10, (word.Length - 1) - numberId)) % 10;
    }

    IEnumerator RestartNumbers()
    {
        // Input comes back immediately, while canClick keeps presses out until the delay ends and
        // the slots are reset.
        InputManager.instance.EnableInputs();
        for (int i = 0; i < numberDisplayPosition; i++)
            numbers[i].onReset.InvokeEvents();
        onRestart.InvokeEvents();

        yield return new WaitForSeconds(restartDelay);
        numberDisplayPosition = 0;

        for (int i = 0; i < numbers.Length; i++)
            SetNumber(i, numbers[i].startNumberId);

        canClick = true;
    }

    IEnumerator CorrectRestartNumbers()
    {
        InputManager.instance.EnableInputs();
        for (int i = 0; i < numberDisplayPosition; i++)
            numbers[i].onCorrect.InvokeEvents();

        yield return new WaitForSeconds(restartDelay);
        numberDisplayPosition = 0;

        for (int i = 0; i < numbers.Length; i++)
            SetNumber(i, numbers[i].startNumberId);

        canClick = true;
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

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
