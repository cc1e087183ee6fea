// Group 23: code locks, dials and number puzzles.
using System.Collections.Generic;
using Interfaces.Interactable;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class CodeLockTests : GameTest
{
    private Keypad keypad;
    private readonly List<KeypadSlot> slots = new List<KeypadSlot>();
    private readonly List<InteractableObject> completed = new List<InteractableObject>();

    /// <summary>A keypad whose slots each roll through three digits, in a scene holding what a click needs.</summary>
    private void BuildKeypad(string code, int slotCount)
    {
        Host.BeginScene();
        new GameObject("Assets");
        Make<ReactionController>("ReactionController");
        Make<LevelManager>("LevelManager");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        keypad = Make<Keypad>("Keypad");
        keypad.code = code;
        for (int s = 0; s < slotCount; s++)
        {
            KeypadSlot slot = Make<KeypadSlot>("Slot" + s, keypad.transform);
            Transform digits = new GameObject("Digits").transform;
            digits.SetParent(slot.transform, false);
            for (int d = 0; d < 3; d++)
            {
                new GameObject("Digit" + d).transform.SetParent(digits, false);
            }
            slot.startPos = new GameObject("Start").transform;
            slot.startPos.SetParent(slot.transform, false);
            slot.startPos.localPosition = new Vector3(0, 1, 0);
            slot.endPos = new GameObject("End").transform;
            slot.endPos.SetParent(slot.transform, false);
            slots.Add(slot);
        }
        Host.EndScene();
        InteractableObjectEvents.instance.completeKeypad.AddListener(k => completed.Add(k));
        Host.Step();
    }

    private void Click(int slot, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            slots[slot].InteractableClicked();
            Host.Run(0.5f);
        }
    }

    [Fact]
    public void RollingTheSlotsToTheCodeCompletesTheKeypadOnTheLastClick()
    {
        BuildKeypad("12", 2);

        Click(0);
        Click(1);
        Assert.Empty(completed);

        Click(1);
        Assert.Equal(new[] { keypad }, completed);
        Assert.False(slots[0].isActive);
    }

    [Fact]
    public void AWrongCodeRaisesNothingAndTheDigitWrapsAround()
    {
        BuildKeypad("1B", 2);

        Click(0, 2);
        Click(1, 1);
        Assert.Equal(1, slots[1].currentIndex);
        Assert.Empty(completed);

        Click(0, 2);
        Assert.Equal(1, slots[0].currentIndex);
        Assert.Equal(new[] { keypad }, completed);
    }
}
