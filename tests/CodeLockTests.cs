// Code locks, dials and number puzzles.
using System.Collections.Generic;
using Interfaces.Interactable;
using TMPro;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// xUnit tests for code locks, dials and number puzzles. Each builds its minigame in a scene, taps
/// its collider buttons or drags through Host with a wait after each input, then checks shown
/// digits and the wrong, finished, clicks and completed values its events update.
/// </summary>
public class CodeLockTests : MinigameTest
{
    /// <summary>
    /// Set by BuildKeypad; slots holds the slot components in creation order, so slots[0] is the
    /// first slot.
    /// </summary>
    private Keypad keypad;
    private readonly List<KeypadSlot> slots = new List<KeypadSlot>();
    /// <summary>
    /// IDs raised through ReactionController's hint event, in order, for the endless dial test.
    /// </summary>
    private readonly List<string> reactions = new List<string>();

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
        // Each slot gets a Digits child with three digit children to roll through, a start point
        // at local (0, 1, 0) and an end point at its origin.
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
        // The completion listener is attached once the scene has ended and records each keypad
        // that reports completion.
        InteractableObjectEvents.instance.completeKeypad.AddListener(k => completed.Add(k));
        Host.Step();
    }

    /// <summary>
    /// Each click is followed by half a second so a slot's roll plays out before the next click.
    /// </summary>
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
        // With code 12, one click on slot 0 and two on slot 1 bring indices 1 and 2. The keypad
        // completes on the last of these, and slot 0 is switched off.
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

        // Slot 1 clicked once stands at index 1. Slot 0's three digits wrap, so four clicks in all
        // take it through 1, 2, 0, 1 and leave index 1.
        Click(0, 2);
        Click(1, 1);
        Assert.Equal(1, slots[1].currentIndex);
        Assert.Empty(completed);

        Click(0, 2);
        Assert.Equal(1, slots[0].currentIndex);
        Assert.Equal(new[] { keypad }, completed);
    }

    /// <summary>A button with a collider at (x, y).</summary>
    private static Transform Button(string name, float x, float y = 0)
    {
        Transform t = new GameObject(name).transform;
        t.position = new Vector3(x, y, 0);
        // A BoxCollider2D is added; the digit display test later reads its enabled flag to see a
        // button locked after solving.
        t.gameObject.AddComponent<BoxCollider2D>();
        return t;
    }

    /// <summary>A digit container: count children, only child `active` shown (-1: none), each with a sprite.</summary>
    private static Transform Digits(int count, int active)
    {
        Transform container = new GameObject("Digits").transform;
        for (int i = 0; i < count; i++)
        {
            GameObject d = new GameObject("D" + i);
            d.transform.SetParent(container, false);
            // Each digit has its own sprite from a 4x4 texture with the pivot at the bottom-left
            // corner, so Assert.Same can tell which digit's sprite was copied.
            d.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            d.SetActive(i == active);
        }
        return container;
    }

    /// <summary>
    /// Returns the index of the first active child, or -1 when none is active.
    /// </summary>
    private static int Shown(Transform container)
    {
        for (int i = 0; i < container.childCount; i++)
        {
            if (container.GetChild(i).gameObject.activeSelf)
            {
                return i;
            }
        }
        return -1;
    }

    private static void Tap(Transform button, float wait = 0.5f)
    {
        // Clicks the button's object, then waits (half a second by default) for the reaction to
        // play out.
        Host.ClickObject(button.gameObject);
        Host.Run(wait);
    }

    /// <summary>A two-slot pad with buttons 0-2 for code 12 (and the further codes), plus confirm and clear buttons.</summary>
    private BgNumbersPassword BuildPad(bool fillAllNumbers, params int[] moreCodes)
    {
        Host.BeginScene();
        BuildInput();
        BgNumbersPassword pad = Make<BgNumbersPassword>("Pad");
        pad.fillAllNumbers = fillAllNumbers;
        // Buttons B0 to B2 sit along y 0 at x 0, 1 and 2 for the digits 0 to 2; confirm and clear
        // sit one unit below.
        pad.button = new[] { Button("B0", 0), Button("B1", 1), Button("B2", 2) };
        pad.confirmInput = Button("Confirm", 0, -1);
        pad.clearInput = Button("Clear", 1, -1);
        pad.numbers = new BgNumbersPassword.Numbers[2];
        for (int i = 0; i < 2; i++)
        {
            // Both slots start with three digits and none shown, which Shown reads as -1.
            pad.numbers[i] = new BgNumbersPassword.Numbers { numberContainer = Digits(3, -1), onReset = None(), onCorrect = None() };
        }
        // The main code is 12 and moreCodes adds further codes; restart and finish count into
        // wrong and finished.
        pad.combination = 12;
        pad.additionalCombinations = new List<int>(moreCodes);
        pad.onRestart = On(() => wrong++);
        pad.onFinish = On(() => finished++);
        Host.EndScene();
        Host.Step();
        return pad;
    }

    [Fact]
    public void APasswordPadFinishesOnlyOnceEveryCombinationIsEnteredAndAWrongCodeResetsTheSlots()
    {
        BgNumbersPassword pad = BuildPad(true, 21);

        // With fillAllNumbers on, the second digit checks the entry at once: 22 is neither 12 nor
        // 21, so wrong goes up while slot 0 still shows 2.
        Tap(pad.button[2], 0.1f);
        Tap(pad.button[2], 0.1f);
        Assert.Equal(2, Shown(pad.numbers[0].numberContainer));
        Assert.Equal(1, wrong);
        // Taps during the restart delay are ignored; then the slots go back to their start (none shown).
        Tap(pad.button[0], 0.1f);
        Assert.Equal(2, Shown(pad.numbers[0].numberContainer));
        Host.Run(1f);
        Assert.Equal(-1, Shown(pad.numbers[0].numberContainer));

        // 12 is accepted, yet finish waits and canPlay stays true because 21 is still to come.
        // After 2 then 1, every combination is done, so finish fires once and play stops.
        Tap(pad.button[1]);
        Tap(pad.button[2], 1.2f);
        Assert.Equal(0, finished);
        Assert.True(pad.canPlay);
        Tap(pad.button[2]);
        Tap(pad.button[1], 1.2f);
        Assert.Equal(1, finished);
        Assert.False(pad.canPlay);
    }

    [Fact]
    public void InConfirmModeTapsPastTheLastSlotAreIgnoredClearEmptiesAndConfirmChecks()
    {
        BgNumbersPassword pad = BuildPad(false);

        // In confirm mode the third tap finds no slot left: slot 1 keeps showing 2 and the 0 is
        // dropped.
        Tap(pad.button[1]);
        Tap(pad.button[2]);
        Tap(pad.button[0]);
        Assert.Equal(2, Shown(pad.numbers[1].numberContainer));
        // Clear empties the entry, so slot 0 shows nothing.
        Tap(pad.clearInput);
        Assert.Equal(-1, Shown(pad.numbers[0].numberContainer));

        Tap(pad.button[1]);
        // Confirming a lone 1 counts as wrong; after the 1.2-second wait, a full 1 then 2 confirms
        // as the code.
        Tap(pad.confirmInput, 1.2f);
        Assert.Equal(1, wrong);
        Tap(pad.button[1]);
        Tap(pad.button[2]);
        Tap(pad.confirmInput, 1.2f);
        Assert.Equal(1, finished);
        Assert.False(pad.canPlay);
    }

    [Fact]
    public void UpAndDownDigitsWrapAndTheMatchingCombinationSolvesAndLocksTheButtons()
    {
        Host.BeginScene();
        BuildInput();
        BgNumbersDisplay display = Make<BgNumbersDisplay>("Display");
        // The shared digit graphics hold three digits with digit 0 shown; each input's sprite
        // object takes the sprite of the digit matching its value.
        display.numbersGraphics = Digits(3, 0).gameObject;
        display.numberButton = new BgNumbersDisplay.InputButtons[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject digit = new GameObject("Digit" + i);
            digit.AddComponent<SpriteRenderer>();
            // Up buttons sit at y 1 and down buttons at y -1, over x 0 and 1, one pair per digit.
            display.numberButton[i] = new BgNumbersDisplay.InputButtons { increaseButton = Button("Up" + i, i, 1).gameObject, decreaseButton = Button("Down" + i, i, -1).gameObject, numberSpriteObject = digit };
        }
        display.correctCombination = new[] { 2, 1 };
        display.completedEvents = On(() => finished++);
        Host.EndScene();
        Host.Step();

        // Turning digit 0 down from 0 wraps to 2, the last of three digits, and its sprite becomes
        // child 2's sprite.
        Tap(display.numberButton[0].decreaseButton.transform);
        Assert.Equal(2, display.numberButton[0].value);
        Assert.Same(display.numbersGraphics.transform.GetChild(2).GetComponent<SpriteRenderer>().sprite, display.numberButton[0].numberSpriteObject.GetComponent<SpriteRenderer>().sprite);
        // Digit 1 going up from 0 to 1 makes 2, 1, the correct combination: the completed event
        // fires and the up button's collider is switched off.
        Tap(display.numberButton[1].increaseButton.transform);
        Assert.Equal(1, finished);
        Assert.False(display.numberButton[1].increaseButton.GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void AnEndlessDialFiresEachCombinationsReactionOnReachingItAndItsExitOnLeavingIt()
    {
        Host.BeginScene();
        BuildInput();
        Make<ReactionController>("ReactionController");
        Make<LevelManager>("LevelManager");
        BgEndlessNumberCombination dial = Make<BgEndlessNumberCombination>("Dial");
        dial.number = new BgEndlessNumberCombination.Number[2];
        for (int i = 0; i < 2; i++)
        {
            dial.number[i] = new BgEndlessNumberCombination.Number { increase = Button("Up" + i, i, 1).GetComponent<Collider2D>(), decrease = Button("Down" + i, i, -1).GetComponent<Collider2D>(), numberObject = new GameObject("N").AddComponent<SpriteRenderer>(), numberContainer = Digits(3, 0) };
        }
        // One combination, 20, raises Open on arrival and Close on leaving; the hint listener puts
        // the ids into reactions.
        dial.combination = new[] { new BgEndlessNumberCombination.NumberCombination { combination = "20", onCombination = "Open", onCombinationExit = "Close" } };
        Host.EndScene();
        ReactionController.instance.hint.AddListener((id, type) => reactions.Add(id));
        Host.Step();

        // Dial 0 down from 0 wraps to 2, giving 20 and Open. Dial 1 up to 1 gives 21 and Close,
        // and back down gives 20 and Open again.
        Tap(dial.number[0].decrease.transform);
        Assert.Equal(new[] { "Open" }, reactions);
        Tap(dial.number[1].increase.transform);
        Tap(dial.number[1].decrease.transform);
        Assert.Equal(new[] { "Open", "Close", "Open" }, reactions);
    }

    [Fact]
    public void DialsFinishOnceEverySolutionWasDialledTurningUpOrDown()
    {
        Host.BeginScene();
        BuildInput();
        BGDialsMultySolution dials = Make<BGDialsMultySolution>("Dials");
        dials.numberOfSteps = 2;
        dials.combination = new[] { 0, 0 };
        // Solution 2 counts into clicks through its own event, solution 10 has none, and the
        // global event counts into finished.
        dials.solutions = new List<Solution> { new Solution { solution = 2, localFinishEvent = On(() => clicks++) }, new Solution { solution = 10, localFinishEvent = None() } };
        dials.globalFinishEvent = On(() => finished++);
        Host.EndScene();
        Host.Step();

        // The Inspector buttons: turning down to 0-2 matches 2; a solution counts once; up wraps 2 to 0.
        dials.DecreseSelected(1);
        Host.Run(0.1f);
        Assert.Equal(1, clicks);
        // Three steps up run 2, 0, 1, 2, returning to a solution already counted, so clicks stays
        // at 1 and nothing finishes.
        dials.IncreseSelected(1);
        dials.IncreseSelected(1);
        dials.IncreseSelected(1);
        Host.Run(0.1f);
        Assert.Equal(1, clicks);
        Assert.Equal(0, finished);
        // After ResetSelected, one step up on dial 0 reaches the second solution, 10; with both
        // solutions dialled, the global event fires.
        dials.ResetSelected();
        dials.IncreseSelected(0);
        Host.Run(0.1f);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void ShiftedDigitsDroppedIntoTheSlotsSolveAndAWrongCodeWaitsForReset()
    {
        Host.BeginScene();
        BuildInput();
        BgBoxNumbersMg box = Make<BgBoxNumbersMg>("Box");
        box.horizontalNumber = new BgBoxNumbersMg.Number[3];
        for (int i = 0; i < 3; i++)
        {
            // The three horizontal digits show 0, 1 and 2; index 1, the middle one, is the digit
            // dropped into the vertical slots.
            box.horizontalNumber[i] = new BgBoxNumbersMg.Number { numberContainer = Digits(3, i) };
        }
        box.verticalNumber = new[] { new BgBoxNumbersMg.Number { numberContainer = Digits(3, -1) }, new BgBoxNumbersMg.Number { numberContainer = Digits(3, -1) } };
        box.horizontalIdToMoveToVertical = 1;
        box.combination = 21;
        box.increaseAmount = box.decreaseAmount = 1;
        box.increaseNumbers = Button("Up", 0);
        box.decreaseNumbers = Button("Down", 1);
        box.setVerticalNumber = Button("Drop", 2);
        box.reset = Button("Reset", 3);
        box.onWrong = On(() => wrong++);
        box.onFinish = On(() => finished++);
        Host.EndScene();
        Host.Step();

        // Dropping the middle digit twice fills both slots with 1. 11 is not 21, so wrong counts
        // once and the slots keep their digits until Reset.
        Tap(box.setVerticalNumber, 1f);
        Tap(box.setVerticalNumber, 1f);
        Assert.Equal(1, wrong);
        Assert.Equal(1, Shown(box.verticalNumber[0].numberContainer));
        Tap(box.reset);
        Assert.Equal(-1, Shown(box.verticalNumber[0].numberContainer));

        // Up shifts the middle digit from 1 to 2 by increaseAmount. Dropping it, shifting back
        // down to 1 and dropping again fills 2 then 1, which solves 21.
        Tap(box.increaseNumbers);
        Assert.Equal(2, Shown(box.horizontalNumber[1].numberContainer));
        Tap(box.setVerticalNumber, 1f);
        Tap(box.decreaseNumbers);
        Tap(box.setVerticalNumber, 1f);
        Assert.Equal(2, Shown(box.verticalNumber[0].numberContainer));
        Assert.Equal(1, Shown(box.verticalNumber[1].numberContainer));
        Assert.Equal(1, finished);
    }

    [Fact]
    public void TheSubmittedSymbolsMustSpellTheCodeAndAWrongCodeStartsAgain()
    {
        Host.BeginScene();
        BuildInput();
        BgTapRotateSubmit dial = Make<BgTapRotateSubmit>("Dial");
        dial.canPlay = true;
        dial.rotateObject = Button("Rotate", 0).gameObject;
        dial.submitButton = Button("Submit", 2);
        dial.rotationMoveTime = 0.2f;
        // Symbols A, B and C sit at 0, 90 and 180 degrees, each tap on the dial steps to the next,
        // and the code to enter is BA.
        dial.symbolsAndRotation = new[] { new BgTapRotateSubmit.SymbolsAndRotation { symbol = 'A' }, new BgTapRotateSubmit.SymbolsAndRotation { symbol = 'B', symbolRotationPos = 90 }, new BgTapRotateSubmit.SymbolsAndRotation { symbol = 'C', symbolRotationPos = 180 } };
        dial.correctSymbolCode = "BA";
        dial.submitEvent = new[] { None(), None() };
        dial.incorrect = On(() => wrong++);
        dial.completed = On(() => finished++);
        Host.EndScene();
        Host.Step();

        // Submitting A twice gives AA, which is wrong: incorrect fires and currentCode is emptied.
        Tap(dial.submitButton);
        Tap(dial.submitButton);
        Assert.Equal(1, wrong);
        Assert.Equal("", dial.currentCode);

        Tap(dial.rotateObject.transform);
        // The angle is compared to one decimal place, the third argument of Assert.Equal; the
        // 0.2-second rotation ends within the half-second wait.
        Assert.Equal(90f, dial.rotateObject.transform.localEulerAngles.z, 1);
        Tap(dial.submitButton);
        // From B, two taps pass C and wrap back to A at 0 degrees, so this submit makes BA,
        // completes the dial and stops play.
        Tap(dial.rotateObject.transform);
        Tap(dial.rotateObject.transform);
        Tap(dial.submitButton);
        Assert.Equal("BA", dial.currentCode);
        Assert.Equal(1, finished);
        Assert.False(dial.canPlay);
    }

    /// <summary>Left, right and submit buttons in a row, moving a marker.</summary>
    private BgMoveSubmit BuildMoveSubmit()
    {
        // Leaves the scene open: each caller sets positions and timing, then ends the scene and
        // steps itself.
        Host.BeginScene();
        BuildInput();
        BgMoveSubmit move = Make<BgMoveSubmit>("Move");
        move.canPlay = true;
        move.leftButton = Button("Left", 0);
        move.rightButton = Button("Right", 1);
        move.submitButton = Button("Submit", 2);
        move.moveObject = new GameObject("Marker").transform;
        return move;
    }

    [Fact]
    public void TheMarkerMovesBetweenPositionsAndOnlyASubmitAtTheCorrectOneWins()
    {
        BgMoveSubmit move = BuildMoveSubmit();
        move.positions = new[] { new Vector3(0, 3, 0), new Vector3(1, 3, 0), new Vector3(2, 3, 0) };
        move.correctPositionIndex = 1;
        move.moveTime = 0.2f;
        move.incorectSubmit = On(() => wrong++);
        move.correctSubmit = On(() => finished++);
        Host.EndScene();
        Host.Step();

        // A submit after the first left tap is wrong. Two right taps reach position 2 and one left
        // returns to 1, where the submit wins and stops play.
        Tap(move.leftButton);
        Tap(move.submitButton);
        Assert.Equal(1, wrong);
        Tap(move.rightButton);
        Tap(move.rightButton);
        Assert.Equal(new Vector3(2, 3, 0), move.moveObject.localPosition);
        Tap(move.leftButton);
        Tap(move.submitButton);
        Assert.Equal(1, finished);
        Assert.False(move.canPlay);
    }

    [Fact]
    public void AMoveSubmitTapOnEmptySpaceLeavesTheButtonsWorking()
    {
        BgMoveSubmit move = BuildMoveSubmit();
        move.positions = new[] { new Vector3(0, 3, 0), new Vector3(1, 3, 0) };
        move.moveTime = 0.2f;
        Host.EndScene();
        Host.Step();

        // The world click at (5, -5) is away from every button, and the right button afterwards
        // still moves the marker to the second position.
        Host.ClickWorld(new Vector3(5, -5, 0));
        Tap(move.rightButton);
        Assert.Equal(new Vector3(1, 3, 0), move.moveObject.localPosition);
    }

    /// <summary>The shared Drag, then half a second for the move to play out.</summary>
    private static new void Drag(params Vector3[] points)
    {
        MinigameTest.Drag(points);
        Host.Run(0.5f);
    }

    [Fact]
    public void HandleDropsOnTheSlotsEnterTheCodeAndAWrongCodeSendsTheHandleBack()
    {
        Host.BeginScene();
        BuildInput();
        BgSliderCode slider = Make<BgSliderCode>("Slider");
        slider.handle = Button("Handle", 0);
        slider.positions = new BgSliderCode.Slots[4];
        for (int i = 0; i < 4; i++)
        {
            // Slots sit along x 0 to 3, each carrying one character of "-ABC" taken by
            // Substring(i, 1); the code to enter is CA.
            slider.positions[i] = new BgSliderCode.Slots { location = new GameObject("Slot" + i).transform, symbol = "-ABC".Substring(i, 1) };
            slider.positions[i].location.position = new Vector3(i, 0, 0);
        }
        slider.correctCode = "CA";
        slider.submitEvents = new[] { None(), None() };
        slider.restartEventDuration = 0.2f;
        slider.restart = On(() => wrong++);
        slider.complete = On(() => finished++);
        Host.EndScene();
        Host.Step();

        // Dropping back on slot 0 enters nothing.
        Drag(Vector3.zero, new Vector3(0.3f, 0, 0));
        // Each drop here lands on the nearest slot: 2.2 goes to B and the handle snaps to x 2,
        // then 1.1 goes to A. BA is wrong, so restart counts it and the handle returns to x 0.
        Drag(Vector3.zero, new Vector3(2.2f, 0, 0));
        Assert.Equal(new Vector3(2, 0, 0), slider.handle.position);
        Drag(new Vector3(2, 0, 0), new Vector3(1.1f, 0, 0));
        Assert.Equal(1, wrong);
        Assert.Equal(Vector3.zero, slider.handle.position);

        // A drop at 5 lands on the last slot, C at x 3, where the next drag starts. 0.8 then lands
        // on A, making CA, which completes and stops clicks.
        Drag(Vector3.zero, new Vector3(5, 0, 0));
        Drag(new Vector3(3, 0, 0), new Vector3(0.8f, 0, 0));
        Assert.Equal(1, finished);
        Assert.False(slider.canClick);
    }

    [Fact]
    public void PicksInPairsMustEachAddUpToTheResultOrTheWholeBoardResets()
    {
        Host.BeginScene();
        BuildInput();
        BgAdditionPairs pairs = Make<BgAdditionPairs>("Pairs");
        pairs.additionResultNumber = 5;
        pairs.pairsAmount = 2;
        pairs.clickBlockDuration = pairs.incorrectBlockDuration = 0.2f;
        pairs.numberButtons = new BgAdditionPairs.NumberButtons[4];
        for (int i = 0; i < 4; i++)
        {
            Transform glows = new GameObject("Glows").transform;
            // The button is created and stored inside the SetParent call; the Glows child, with
            // its sprite, fader and two glow children, goes under it.
            glows.SetParent(pairs.numberButtons[i].button = Button("N" + (i + 1), i), false);
            glows.gameObject.AddComponent<SpriteRenderer>();
            glows.gameObject.AddComponent<BgSpriteFader>();
            new GameObject("Glow0").transform.SetParent(glows, false);
            new GameObject("Glow1").transform.SetParent(glows, false);
            // Buttons N1 to N4 sit at x 0 to 3 and hold the numbers 1 to 4.
            pairs.numberButtons[i].number = i + 1;
        }
        pairs.incorrect = On(() => wrong++);
        pairs.completed = On(() => finished++);
        Host.EndScene();
        Host.Step();

        // Picking a chosen number again counts nothing: the pairs are 1+2 and 3+4, and one wrong sum resets all.
        Tap(pairs.numberButtons[0].button);
        Tap(pairs.numberButtons[0].button);
        Tap(pairs.numberButtons[1].button);
        Tap(pairs.numberButtons[2].button);
        // The one-second wait after the last pick covers the board reset after the wrong sum,
        // which leaves the first number unselected.
        Tap(pairs.numberButtons[3].button, 1f);
        Assert.Equal(1, wrong);
        Assert.False(pairs.numberButtons[0].isSelected);

        // 1 + 4 and 2 + 3 both make 5, so the board completes with no further wrong.
        Tap(pairs.numberButtons[0].button);
        Tap(pairs.numberButtons[3].button);
        Tap(pairs.numberButtons[1].button);
        Tap(pairs.numberButtons[2].button);
        Assert.Equal(1, finished);
        Assert.Equal(1, wrong);
    }

    [Fact]
    public void SwappingTokensUntilEveryRowAndColumnAddsUpFinishesTheOpenMinigame()
    {
        BeginMinigameScene();
        BgMathSwap math = Make<BgMathSwap>("MathSwap");
        math.canPlay = true;
        math.sum = 5;
        math.coll = 2;
        math.linearMovementTime = 0.2f;
        // Tokens 1, 1, 4, 4 fill a two-column grid, slots 0 and 1 on y 0 and slots 2 and 3 on y
        // -1, so the rows sum to 2 and 8 and each column to 5.
        int[] values = { 1, 1, 4, 4 };
        math.slot = new BgMathSwap.Slot[4];
        math.token = new BgMathSwap.Token[4];
        for (int i = 0; i < 4; i++)
        {
            math.slot[i].slot = Button("Slot" + i, i % 2, -(i / 2));
            Transform token = new GameObject("Token" + i).transform;
            token.SetParent(math.slot[i].slot, false);
            math.token[i] = new BgMathSwap.Token { token = token, tokenValue = values[i], onSelect = On(() => clicks++), onDeselect = None() };
        }
        MinigameObject zone = Make<MinigameObject>("Zone");
        Host.EndScene();
        InteractableObjectEvents.instance.completeMinigame.AddListener(completed.Add);
        // SetMinigame makes zone the open minigame, so completion is reported as zone through
        // completeMinigame.
        MinigameController.instance.SetMinigame(zone);
        Host.Step();

        // Picking the selected token again puts it back; rows 1+1 and 4+4 stay wrong.
        math.Swap(math.slot[1].slot);
        math.Swap(math.slot[1].slot);
        Host.Run(0.5f);
        // Swapping slots 1 and 3 gives rows 1 + 4 and 4 + 1 and both columns 1 + 4, all 5. Nothing
        // is reported at 0.1 seconds, during the 0.2-second move, but it is by 0.4.
        math.Swap(math.slot[1].slot);
        math.Swap(math.slot[3].slot);
        Host.Run(0.1f);
        Assert.Empty(completed);
        Host.Run(0.3f);
        Assert.Equal(2, clicks);
        // Token 1 ends up a child of slot 3, at its local origin.
        Assert.Same(math.slot[3].slot, math.token[1].token.parent);
        Assert.Equal(Vector3.zero, math.token[1].token.localPosition);
        Assert.Equal(new InteractableObject[] { zone }, completed);
    }

    [Fact]
    public void PouringEnergyFillsWhatTheTargetHoldsAndTheTargetAmountsWin()
    {
        Host.BeginScene();
        BuildInput();
        BgEnergyBarDivision energy = Make<BgEnergyBarDivision>("Energy");
        energy.canPlay = true;
        energy.BlockClickDurationOnChange = 0.2f;
        // Bars A, B and C hold at most 3, 2 and 1 and start at 3, 0 and 0; the win needs 1 in B
        // and 1 in C.
        int[] max = { 3, 2, 1 };
        energy.energyBar = new BgEnergyBarDivision.EnergyBar[3];
        for (int i = 0; i < 3; i++)
        {
            energy.energyBar[i] = new BgEnergyBarDivision.EnergyBar { bar = Digits(max[i], -1), maxCapacity = max[i], currentCapacity = i == 0 ? 3 : 0 };
        }
        Transform a = energy.energyBar[0].bar, b = energy.energyBar[1].bar, c = energy.energyBar[2].bar;
        energy.arrowKeys = new[] { new BgEnergyBarDivision.ArrowKeys { button = Button("BtoA", 0), fromBar = b, toBar = a }, new BgEnergyBarDivision.ArrowKeys { button = Button("AtoB", 1), fromBar = a, toBar = b }, new BgEnergyBarDivision.ArrowKeys { button = Button("BtoC", 2), fromBar = b, toBar = c } };
        energy.winConditions = new[] { new BgEnergyBarDivision.WinConditions { conditionBar = b, conditionAmount = 1 }, new BgEnergyBarDivision.WinConditions { conditionBar = c, conditionAmount = 1 } };
        energy.restartButton = Button("Restart", 3);
        energy.complete = On(() => finished++);
        Host.EndScene();
        Host.Step();

        // Pouring from empty B into A changes nothing. A into B moves what B holds, 2, leaving A
        // at 1 with B's second cell lit.
        Tap(energy.arrowKeys[0].button);
        Assert.Equal(3, energy.energyBar[0].currentCapacity);
        Tap(energy.arrowKeys[1].button);
        Assert.Equal(1, energy.energyBar[0].currentCapacity);
        Assert.True(b.GetChild(1).gameObject.activeSelf);
        // Restart empties B back to 0 with its cells off.
        Tap(energy.restartButton);
        Assert.Equal(0, energy.energyBar[1].currentCapacity);
        Assert.False(b.GetChild(0).gameObject.activeSelf);

        // From the restarted state A pours 2 into B again, and B into C moves the one unit C
        // holds, giving 1, 1, 1 and the win.
        Tap(energy.arrowKeys[1].button);
        Tap(energy.arrowKeys[2].button);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { energy.energyBar[0].currentCapacity, energy.energyBar[1].currentCapacity, energy.energyBar[2].currentCapacity });
        Assert.Equal(1, finished);
        Assert.False(energy.canPlay);
    }

    [Fact]
    public void AFuseDroppedOnAHolderSwapsWithItsFuseAndEveryPairAtItsSumFinishes()
    {
        Host.BeginScene();
        BuildInput();
        BgFuseBoxConnection box = Make<BgFuseBoxConnection>("FuseBox");
        Transform[] holders = new Transform[4];
        box.fuse = new BgFuseBoxConnection.FuseValue[4];
        for (int i = 0; i < 4; i++)
        {
            holders[i] = Button("Holder" + i, i);
            holders[i].SetParent(box.transform, true);
            Transform fuse = new GameObject("Fuse" + i).transform;
            fuse.SetParent(holders[i], false);
            fuse.gameObject.AddComponent<SpriteRenderer>();
            // Holders 0 to 3 sit at x 0 to 3 under the box with fuse values 1, 1, 4 and 4; pairs 0
            // + 1 and 2 + 3 need 5, so the sums start at 2 and 8.
            box.fuse[i] = new BgFuseBoxConnection.FuseValue { fuse = fuse, value = i < 2 ? 1 : 4 };
        }
        box.pair = new BgFuseBoxConnection.Pair[2];
        for (int p = 0; p < 2; p++)
        {
            box.pair[p] = new BgFuseBoxConnection.Pair { fuseHolder1 = holders[2 * p], fuseHolder2 = holders[2 * p + 1], sum = new GameObject("Sum", typeof(RectTransform)).AddComponent<TextMeshProUGUI>(), correctSum = 5, onCorrect = On(() => clicks++), onWrong = None() };
        }
        box.onFinish = On(() => finished++);
        Host.EndScene();
        Host.Step();

        // A drop on no holder flies the fuse back.
        Drag(holders[1].position, new Vector3(1.5f, 3, 0));
        // After a second the fuse is back under holder 1 at its local origin, and the first pair's
        // sum still reads 2.
        Host.Run(1f);
        Assert.Same(holders[1], box.fuse[1].fuse.parent);
        Assert.Equal(Vector3.zero, box.fuse[1].fuse.localPosition);
        Assert.Equal("2", box.pair[0].sum.text);

        // Dragging fuse 1 through (1.5, 1) onto holder 2 swaps it with fuse 2. Each pair now holds
        // 1 + 4 and reads 5, each pair's correct event counts, and the box finishes.
        Drag(holders[1].position, new Vector3(1.5f, 1, 0), holders[2].position);
        Host.Run(1f);
        Assert.Same(holders[2], box.fuse[1].fuse.parent);
        Assert.Same(holders[1], box.fuse[2].fuse.parent);
        Assert.Equal("5", box.pair[1].sum.text);
        Assert.Equal(2, clicks);
        Assert.Equal(1, finished);
    }
}
