/*
 * Runs a combination-dial puzzle in which increase and decrease buttons step each dial's value
 * through 0 to maxNumber - 1 with wrap-around. The digit shown is the sprite copied from the child
 * at that index of a graphics container. After every change, CheckCombination redraws that dial,
 * mirrors it on the mini panel if one is set, and compares all values with correctCombination. A
 * full match disables the buttons' colliders, fires completedEvents and reports the end to the
 * MinigameController. Start runs the check once per dial, so the starting values are drawn and an
 * already-correct setup wins at once.
 */
using UnityEngine;
using System.Collections.Generic;
using MyBox;

public class BgNumbersDisplay : MiniGameInputController
{
    [System.Serializable]
    public struct InputButtons
    {
        public GameObject increaseButton;
        public GameObject decreaseButton;
        public GameObject numberSpriteObject;
        /// <summary>
        /// Index of the child sprite shown; the step methods keep it within 0 to maxNumber - 1.
        /// </summary>
        public int value;
    }

    public bool useCustomNumbersGraphics = false;
    [Tooltip("Number container")][ConditionalField("useCustomNumbersGraphics", false, false)] public GameObject numbersGraphics;
    [Tooltip("List of number containers")][ConditionalField("useCustomNumbersGraphics")] public GameObject[] customNumbersGraphics;
    public InputButtons[] numberButton;
    /// <summary>
    /// Compared index by index with numberButton, so it needs at least as many entries as there are
    /// dials.
    /// </summary>
    public int[] correctCombination;
    public BgEventSystem completedEvents;
    public BgEventSystem onClick;

    [Header("Mini panel settings")]
    public GameObject numbersMiniPanel;
    public bool useCustomNumbersGraphicsMini = false;
    [ConditionalField("useCustomNumbersGraphicsMini", false, false)] public GameObject numbersGraphicsMiniPanel;
    [ConditionalField("useCustomNumbersGraphicsMini", false, true)] public GameObject[] customNumbersGraphicsMiniPanel;
    /// <summary>
    /// Awake reads this from numbersGraphics even when custom graphics are on, so that container
    /// must be set and each custom container needs at least as many children.
    /// </summary>
    [HideInInspector] public int maxNumber;
    bool canClick = true;

    void Awake()
    {
        maxNumber = numbersGraphics.transform.childCount;
    }

    void Start()
    {
        for (int i = 0; i < numberButton.Length; i++)
            CheckCombination(i);
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (canClick && hitObject)
        {
            GameObject g = hitObject.transform.gameObject;
            for (int i = 0; i < numberButton.Length; i++)
            {
                if (numberButton[i].increaseButton == g)
                {
                    canClick = true;
                    onClick.InvokeEvents();
                    IncreaseNumber(i);
                    return;
                }
                else if (numberButton[i].decreaseButton == g)
                {
                    canClick = true;
                    onClick.InvokeEvents();
                    DecreaseNumber(i);
                    return;
                }
            }
        }
    }

    void SetNumber(int ID)
    {
        // Default graphics share one container for all dials, while custom graphics pick a
        // container by dial index.
        if (!useCustomNumbersGraphics)
            numberButton[ID].numberSpriteObject.GetComponent<SpriteRenderer>().sprite = numbersGraphics.transform.GetChild(numberButton[ID].value).GetComponent<SpriteRenderer>().sprite;
        else
            numberButton[ID].numberSpriteObject.GetComponent<SpriteRenderer>().sprite = customNumbersGraphics[ID].transform.GetChild(numberButton[ID].value).GetComponent<SpriteRenderer>().sprite;

        if (numbersMiniPanel != null)
        {
            // Dial ID is mirrored on the mini panel's child with the same index.
            if (!useCustomNumbersGraphicsMini)
                numbersMiniPanel.transform.GetChild(ID).GetComponent<SpriteRenderer>().sprite = numbersGraphicsMiniPanel.transform.GetChild(numberButton[ID].value).GetComponent<SpriteRenderer>().sprite;
            else
                numbersMiniPanel.transform.GetChild(ID).GetComponent<SpriteRenderer>().sprite = customNumbersGraphicsMiniPanel[ID].transform.GetChild(numberButton[ID].value).GetComponent<SpriteRenderer>().sprite;
        }
    }

    void CheckCombination(int ID)
    {
        SetNumber(ID);

        int correctNumbers = 0;
        for (int i = 0; i < numberButton.Length; i++)
            if (numberButton[i].value == correctCombination[i])
                correctNumbers++;

        if (correctNumbers == numberButton.Length)
            Win();
        else
            canClick = true;
    }

    /// <summary>
    /// With the colliders off, the buttons can no longer be hit after a win; unset buttons are
    /// skipped.
    /// </summary>
    void DisableIncreaseAndDecrease()
    {
        for (int i = 0; i < numberButton.Length; i++)
        {
            if (numberButton[i].increaseButton != null)
                numberButton[i].increaseButton.GetComponent<Collider2D>().enabled = false;
            if (numberButton[i].decreaseButton != null)
                numberButton[i].decreaseButton.GetComponent<Collider2D>().enabled = false;
        }
    }

    void Win()
    {
        DisableIncreaseAndDecrease();
        completedEvents.InvokeEvents();
        if (GetComponent<MinigameObject>() != null)
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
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
                completedEvents.InvokeEvents();
            MinigameController.instance.Finish();
        }
    }

    void DecreaseNumber(int index)
    {
        // Wraps downward: with maxNumber 10, value 0 becomes 10 and then 9.
        if (numberButton[index].value == 0)
            numberButton[index].value = maxNumber;
        numberButton[index].value -= 1;
        CheckCombination(index);
    }

    void IncreaseNumber(int index)
    {
        // Wraps upward: with maxNumber 10, value 9 becomes -1 and then 0.
        if (numberButton[index].value == maxNumber - 1)
            numberButton[index].value = -1;
        numberButton[index].value += 1;
        CheckCombination(index);
    }
}
