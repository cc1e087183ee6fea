/*
 * Builds a code lock from the KeypadSlot components among its direct children, in child order, and
 * gives each slot a correct index taken from the matching character of code. Check returns as soon
 * as any slot is wrong. When every slot is right, it deactivates all of them and raises the
 * completeKeypad event with this keypad. ShowHint leaves only the first wrong slot active and
 * moves the hint hand to it; while the hint is on, each Check call repeats this until no slot is
 * wrong.
 */
using System.Collections.Generic;
using Interfaces.Interactable;
using UnityEngine;

public class Keypad : InteractableObject
{
    [ReadOnly] public string code;

    private List<KeypadSlot> slots = new List<KeypadSlot>();
    private bool hintActive = false;

    private void Start()
    {
        //add all slots on init
        slots = new List<KeypadSlot>();
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).GetComponent<KeypadSlot>())
                slots.Add(transform.GetChild(i).GetComponent<KeypadSlot>());
        }
        //set correct index from code string for slots
        for (int i = 0; i < slots.Count; i++)
        {
            // Slot i reads character i of code, so code needs at least one character per slot.
            slots[i].SetCorrectIndex(GetIntFromString(i));
        }
    }

    private int GetIntFromString(int index)
    {
        char[] temp = this.code.ToCharArray();
        try {
            // A digit gives its own value, e.g. '7' gives 7; a letter gives its alphabet position
            // from zero with case ignored, e.g. 'c' gives 2; any other character rethrows the
            // parse error.
            return int.Parse(temp[index].ToString());
        }
        catch (System.Exception)
        {
            for (char i = 'A'; i <= 'Z'; i++)
            {
                if (temp[index].ToString().ToUpper().Equals(i.ToString()))
                    return (i - 'A');
            }
            throw;
        }
    }

    /// <summary>
    /// Check all the slots for correct code
    /// </summary>
    public void Check()
    {
        //hint activated
        if (hintActive)
            ShowHint();

        for (int i = 0; i < slots.Count; i++)
        {
            if (!slots[i].getCorrect())
                return;
        }
        //if all slots are correct
        Debug.Log("<color=green>Code is correct</color>");

        //stop slots from responding
        for (int i = 0; i < slots.Count; i++)
        {
            slots[i].isActive = false;
        }

        CompleteKeypad();
    }

    public void ShowHint()
    {
        // A result of -1 means every slot is correct, which ends the hint below.
        int firstWrong = getFirstWrong();
        for (int i = 0; i < slots.Count; i++)
        {
            if (i == firstWrong)
                slots[i].isActive = true;
            else
                slots[i].isActive = false;
        }

        if (firstWrong == -1)
        {
            Debug.Log("<color=blue>Keypad hint done!</color>");
            //disable hand
            HintHandController.instance.StopAllCoroutines();
            //end hint
            hintActive = false;
            return;
        }

        if (!hintActive)
            hintActive = true;
        Debug.Log("Show pointer on slot = " + slots[firstWrong].name, slots[firstWrong].gameObject);
        //show hand
        HintHandController.instance.StopAllCoroutines();
        // The hand targets the slot's first child, so each slot needs at least one child.
        HintHandController.instance.StartCoroutine(HintHandController.instance.HandCollectedAnimation(slots[firstWrong].transform.GetChild(0).transform.position));
    }

    private int getFirstWrong()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            if (!slots[i].getCorrect())
                return i;
        }
        return -1;
    }

    public void CompleteKeypad()
    {
        InteractableObjectEvents.instance.completeKeypad.Invoke(this);
    }
}
