// Tap-order and sequence puzzles.
using System.Collections.Generic;
using Economy.Inventory;
using Interfaces.Interactable;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class TapSequenceTests : MinigameTest
{
    /// <summary>
    /// Set by Build. Tests compare completed with it to see that this minigame finished.
    /// </summary>
    private MinigameObject minigame;
    /// <summary>
    /// One counter per key. Count's listeners fill it and N reads it.
    /// </summary>
    private readonly Dictionary<string, int> counts = new Dictionary<string, int>();

    /// <summary>The camera, input and minigame singletons, the gameplay screen's help buttons, and the puzzle on an active minigame object.</summary>
    private T Build<T>() where T : MiniGameInputController
    {
        Host.BeginScene();
        BuildInput();
        Make<MinigameController>("MinigameController");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        GameplayScreen screen = Make<GameplayScreen>("GameplayScreen");
        // The gameplay screen stays disabled. It exists so its help, skip and inventory references
        // are set.
        screen.enabled = false;
        screen.helpButton = new GameObject("HelpButton", typeof(RectTransform));
        screen.helpButton.AddComponent<Button>();
        screen.skipMiniGameMissingButton = new GameObject("SkipMissing");
        screen.inventoryObject = ScriptableObject.CreateInstance<UserInventory>();
        GameObject go = new GameObject("Puzzle");
        minigame = go.AddComponent<MinigameObject>();
        // The minigame is flagged as in scene, active and registering on enable, and the puzzle
        // component goes on the same GameObject.
        minigame.isInScene = minigame.isActive = minigame.registerOnEnable = true;
        // The caller configures the returned component before calling EndScene.
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A key that never fired reads as 0.
    /// </summary>
    private int N(string key) => counts.TryGetValue(key, out int n) ? n : 0;

    private UnityEvent Count(string key, UnityAction then = null)
    {
        UnityEvent e = new UnityEvent();
        // The counter listener is added before then, so the count is already updated when then
        // runs.
        e.AddListener(() => counts[key] = N(key) + 1);
        if (then != null)
        {
            e.AddListener(then);
        }
        return e;
    }

    private BgEvent Evt(string key, UnityAction then = null) => new BgEvent { eventToInvoke = Count(key, then) };

    private BgEventSystem Ev(string key) => new BgEventSystem { events = new[] { Evt(key) } };

    [Fact]
    public void TapSequence_TheArrayOrderFinishesAndAMistakeRewindsToTheLockedTap()
    {
        BgTapSequence tap = Build<BgTapSequence>();
        GameObject a = new GameObject("A"), b = new GameObject("B"), c = new GameObject("C");
        tap.sequence = new BgTapSequence.Sequence[3];
        GameObject[] objs = { a, b, c };
        for (int i = 0; i < 3; i++)
        {
            // Each object gets its own reset key (resetA, resetB, resetC), so rewinds can be told
            // apart.
            tap.sequence[i] = new BgTapSequence.Sequence { sequenceObj = objs[i], onTap = Ev("tap"), onReset = Ev("reset" + objs[i].name) };
        }
        // Only the first tap has order events.
        tap.events = new[] { new BgTapSequence.EventOnOrder { tapNumber = 0, onCorrect = Ev("correct0"), onWrong = Ev("wrong0") } };
        // A mistake after the lock point rewinds only to tap 1 and keeps earlier taps.
        tap.lockRestartOn = 1;
        EndScene();

        foreach (GameObject go in new[] { b, a, c })
        {
            tap.Tap(go);
            Host.Step();
        }
        // B first resets all; C second rewinds only to tap 1, so A stays tapped.
        Assert.Equal(2, N("resetB"));
        // A's single reset comes from B's first mistake. The later rewind leaves A tapped.
        Assert.Equal(1, N("resetA"));
        Assert.Equal(1, N("correct0"));
        Assert.Empty(completed);

        // A is still tapped, so B then C complete the sequence.
        tap.Tap(b);
        Host.Step();
        tap.Tap(c);
        Host.Step();
        Assert.Equal(new InteractableObject[] { minigame }, completed);
    }

    [Fact]
    public void TapSequence_AMistakeUndoesTheTapsMadeAndFiresTheirWrongEvents()
    {
        BgTapSequence tap = Build<BgTapSequence>();
        GameObject a = new GameObject("A"), b = new GameObject("B");
        tap.sequence = new[] { new BgTapSequence.Sequence { sequenceObj = a, onTap = Ev("tap"), onReset = Ev("reset") }, new BgTapSequence.Sequence { sequenceObj = b, onTap = Ev("tap"), onReset = Ev("reset") } };
        tap.events = new[] { new BgTapSequence.EventOnOrder { tapNumber = 0, onCorrect = Ev("correct0"), onWrong = Ev("wrong0") } };
        EndScene();

        // The first tap of A is correct at position 0, which fires correct0.
        tap.Tap(a);
        Host.Step();
        // Tapping A again is wrong at position 1. Undoing the earlier tap fires the wrong event of
        // tap 0.
        tap.Tap(a);
        Host.Step();
        Assert.Equal(1, N("correct0"));
        Assert.Equal(1, N("wrong0"));
    }

    [Fact]
    public void TapSequenceSimple_AMissUsesATapAndResetsTheRoundOnceAllAreUsed()
    {
        BgTapSequenceSimple tap = Build<BgTapSequenceSimple>();
        GameObject a = Button("A", 0), b = Button("B", 2), free = Button("Free", 4), other = Button("Other", 6);
        tap.sequence = new[]
        {
            new BgTapSequenceSimple.Sequence { sequenceObj = a, onTap = Ev("tapA"), onReset = Ev("resetA") },
            new BgTapSequenceSimple.Sequence { sequenceObj = b, onTap = Ev("tapB"), onReset = Ev("resetB") }
        };
        // Free is a clickable outside the sequence.
        tap.clickables = new[] { new BgTapSequenceSimple.Clickable { obj = free, onTap = Ev("tapFree") } };
        tap.onClick = Ev("click");
        tap.onReset = Ev("reset");
        tap.onFinish = Ev("finish");
        EndScene();

        // Other is neither a sequence entry nor a clickable, so it raises no click. Free and A use
        // the two taps the sequence allows, the order is wrong, and the round resets once.
        Click(other, free, a);
        Assert.Equal(2, N("click"));
        Assert.Equal(1, N("reset"));
        Assert.Empty(completed);

        // A then B is the array order, so the minigame finishes.
        Click(a, b);
        Assert.Equal(1, N("finish"));
        Assert.Equal(new InteractableObject[] { minigame }, completed);
    }

    [Fact]
    public void TapSequenceExtended_AnOrderMistakeIsJudgedAtResetOnThenInputRestsASecond()
    {
        BgTapSequenceExtended tap = Build<BgTapSequenceExtended>();
        GameObject[] objs = { Button("A", 0), Button("B", 2), Button("C", 4) };
        tap.sequence = new BgTapSequenceExtended.SequenceMember[3];
        for (int i = 0; i < 3; i++)
        {
            string n = objs[i].name;
            tap.sequence[i] = new BgTapSequenceExtended.SequenceMember
            {
                obj = objs[i], onClick = Count("click" + n), onClickDelayed = Evt("late" + n), onReset = Count("reset"), onResetDelayed = Evt("lateReset")
            };
        }
        // The order is judged after the second tap.
        tap.resetOn = 2;
        tap.onWrong = new[] { Evt("wrong") };
        EndScene();

        // B out of order still plays; B again is ignored; A is the second tap, so the round resets.
        Click(objs[1], objs[1], objs[0]);
        Assert.Equal(1, N("clickB"));
        Assert.Equal(0, N("clickA"));
        // Each of the three members' onReset fires once.
        Assert.Equal(3, N("reset"));
        Assert.Equal(1, N("wrong"));

        // This tap falls inside the second of rest after the reset, so A's click does not play.
        Click(objs[0]);
        Assert.Equal(0, N("clickA"));
        Host.Run(1f);
        // After the wait, A, B, C in order complete the sequence.
        Click(objs);
        Assert.Equal(1, N("lateC"));
        Assert.Equal(new InteractableObject[] { minigame }, completed);
    }

    [Fact]
    public void Sequence_OnClickAWrongClickGoesBackToTheFirstAndOnEndAMismatchClearsTheClicks()
    {
        BgSequence seq = Build<BgSequence>();
        GameObject[] objs = { new GameObject("A"), new GameObject("B"), new GameObject("C") };
        // A gets an Idle child 0 and a hidden Feedback child 1.
        new GameObject("Idle").transform.SetParent(objs[0].transform);
        GameObject feedback = new GameObject("Feedback");
        feedback.transform.SetParent(objs[0].transform);
        feedback.SetActive(false);
        seq.sequenceList = new List<SequenceObject>();
        foreach (GameObject go in objs)
        {
            seq.sequenceList.Add(new SequenceObject { sequenceObject = go });
        }
        // As a scene wires it: a mistake clears the clicks, and the end finishes the minigame.
        seq.onWrong = new List<BgEvent> { Evt("wrong", seq.ResetSequence) };
        seq.onFinish = new List<BgEvent> { Evt("finish", () => MinigameController.instance.Finish()) };
        // A second sequence on its own object checks the whole order only at the end, over A then
        // B.
        BgSequence atEnd = new GameObject("AtEnd").AddComponent<BgSequence>();
        atEnd.checkIfCorrect = BgSequence.CheckSequence.OnEND;
        atEnd.sequenceList = new List<SequenceObject> { new SequenceObject { sequenceObject = objs[0] }, new SequenceObject { sequenceObject = objs[1] } };
        atEnd.onWrong = new List<BgEvent> { Evt("wrongEnd") };
        atEnd.onFinish = new List<BgEvent> { Evt("finishEnd") };
        EndScene();

        // C after A is a mistake: wrong fires and ResetSequence clears the clicks. A, B, C then
        // finishes.
        foreach (GameObject go in new[] { objs[0], objs[2], objs[0], objs[1], objs[2] })
        {
            seq.SequenceCheck(go);
            Host.Step();
        }
        // A's feedback child was turned on by the clicks.
        Assert.True(feedback.activeSelf);
        Assert.Equal(1, N("wrong"));
        Assert.Equal(1, N("finish"));
        Assert.Equal(new InteractableObject[] { minigame }, completed);

        // B, A is judged at the end as wrong. The clicks are cleared, and A, B then finishes.
        foreach (GameObject go in new[] { objs[1], objs[0], objs[0], objs[1] })
        {
            atEnd.SequenceCheck(go);
            Host.Step();
        }
        Assert.Equal(1, N("wrongEnd"));
        Assert.Equal(1, N("finishEnd"));
    }

    [Fact]
    public void SequenceExtended_OnEndAWrongObjectCountsAndTheRoundIsJudgedAtTheEnd()
    {
        BgSequence_Extended seq = Build<BgSequence_Extended>();
        GameObject a = Button("A", 0), b = Button("B", 2), wrong = Button("Wrong", 4);
        seq.checkIfCorrect = BgSequence_Extended.CheckSequence.OnEND;
        seq.sequenceList = new List<SequenceObject>
        {
            new SequenceObject { sequenceObject = a, correctPositionInSequence = new List<int> { 0 }, onCorrectClickEvent = Evt("clickA") },
            new SequenceObject { sequenceObject = b, correctPositionInSequence = new List<int> { 1 }, onCorrectClickEvent = Evt("clickB") }
        };
        seq.wrongObjects = new List<SequenceObject> { new SequenceObject { sequenceObject = wrong, correctPositionInSequence = new List<int>(), onCorrectClickEvent = Evt("clickWrong") } };
        seq.onWrong = new List<BgEvent> { Evt("wrong") };
        seq.onFinish = new List<BgEvent> { Evt("finish") };
        EndScene();

        // The sequence is not active yet, so the click is ignored.
        Click(a);
        Assert.Equal(0, N("clickA"));
        seq.SetActive(true);
        // The wrong object's own event fires and it still counts as a click. With two clicks the
        // round is judged at the end and fails.
        Click(wrong, b);
        Assert.Equal(1, N("clickWrong"));
        Assert.Equal(1, N("wrong"));
        Host.Run(0.4f);
        // 0.4 s after the failure, the clicked list is empty again.
        Assert.Empty(seq.clickedSequence);

        Click(a, b);
        Assert.Equal(1, N("finish"));
        Assert.Equal(new InteractableObject[] { minigame }, completed);
    }

    [Fact]
    public void SequenceExtended_OnClickFinishesOnlyOnceTheWholeSequenceIsClicked()
    {
        BgSequence_Extended seq = Build<BgSequence_Extended>();
        GameObject a = Button("A", 0), b = Button("B", 2);
        seq.checkIfCorrect = BgSequence_Extended.CheckSequence.OnCLICK;
        seq.sequenceList = new List<SequenceObject>
        {
            new SequenceObject { sequenceObject = a, correctPositionInSequence = new List<int> { 0 }, onCorrectClickEvent = Evt("clickA") },
            new SequenceObject { sequenceObject = b, correctPositionInSequence = new List<int> { 1 }, onCorrectClickEvent = Evt("clickB") }
        };
        seq.onFinish = new List<BgEvent> { Evt("finish") };
        EndScene();
        seq.SetActive(true);

        // One correct click of two does not finish.
        Click(a);
        Assert.Equal(0, N("finish"));
        Click(b);
        Assert.Equal(1, N("finish"));
    }

    [Fact]
    public void SequenceConnection_LinesJoinThePointsAndAWrongOrderClearsThemAfterTheLastTap()
    {
        BgSequenceConnection dots = Build<BgSequenceConnection>();
        GameObject line = new GameObject("Line");
        // At the default 100 pixels per unit, the line sprite is 1 unit long, so a line between
        // points two units apart is scaled 2 in x.
        line.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(100, 10), new Rect(0, 0, 100, 10), Vector2.one / 2);
        line.SetActive(false);
        dots.linePrefab = line;
        dots.linesContainer = new GameObject("Lines").transform;
        dots.objectToConnect = new BgSequenceConnection.Connection[3];
        GameObject[] points = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            points[i] = Button("P" + i, 2 * i);
            points[i].AddComponent<SpriteRenderer>();
            dots.objectToConnect[i] = new BgSequenceConnection.Connection { obj = points[i].transform, fadeToggle = points[i].AddComponent<BgSpriteFader>(), onClick = new BgEvent[0] };
        }
        dots.onClick = Ev("click");
        dots.onReset = Ev("reset");
        dots.onFinish = Ev("finish");
        EndScene();

        // The repeated P1 is ignored, so three clicks count. The two lines P1-P0 and P0-P2 are
        // drawn before the wrong order is judged.
        Click(points[1], points[1], points[0], points[2]);
        Assert.Equal(3, N("click"));
        Assert.Equal(2, dots.linesContainer.childCount);
        // The reset and the removal of the lines wait until after the last tap.
        Host.Run(0.4f);
        Assert.Equal(1, N("reset"));
        Assert.Equal(0, dots.linesContainer.childCount);

        // In order, the two lines stay and the minigame finishes.
        Click(points);
        Host.Run(0.4f);
        Assert.Equal(1, N("finish"));
        Assert.Equal(new InteractableObject[] { minigame }, completed);
        Assert.Equal(2f, dots.linesContainer.GetChild(0).localScale.x, 3);
    }

    [Fact]
    public void ClickSequence_SubmitWinsOnlyWithEachCountRightAndAMismatchZeroesThem()
    {
        BgClickSequence clicks = Build<BgClickSequence>();
        clicks.clickObjectsParentFolder = new GameObject("Folder").transform;
        GameObject a = Button("A", 0, 0, clicks.clickObjectsParentFolder), b = Button("B", 2, 0, clicks.clickObjectsParentFolder);
        GameObject submit = Button("Submit", 4);
        clicks.submitButton = submit.transform;
        clicks.clickObjects = new[]
        {
            new BgClickSequence.ClickObjects { button = a.transform, correctClickAmount = 2, onClickEvenet = Ev("click") },
            new BgClickSequence.ClickObjects { button = b.transform, correctClickAmount = 1, onClickEvenet = Ev("click") }
        };
        clicks.completed = Ev("completed");
        EndScene();

        // canPlay starts off in code.
        Click(a);
        Assert.Equal(0, N("click"));
        clicks.CanPlay = true;
        // A once and B once fails A's count of 2. Submit then zeroes both counts.
        Click(a, b, submit);
        Assert.Equal(0, clicks.clickObjects[0].currentClickAmount);
        Assert.Equal(0, clicks.clickObjects[1].currentClickAmount);
        Assert.Empty(completed);

        // A twice and B once match the counts exactly.
        Click(a, a, b, submit);
        Assert.Equal(1, N("completed"));
        Assert.Equal(new InteractableObject[] { minigame }, completed);
    }

    [Fact]
    public void LampLetterSequence_EachStepNeedsExactlyItsLampsAndTheLampsGoOffBetweenSteps()
    {
        BgLampLetterSequence lamps = Build<BgLampLetterSequence>();
        lamps.lamp = new BgLampLetterSequence.Lamp[3];
        for (int i = 0; i < 3; i++)
        {
            lamps.lamp[i] = new BgLampLetterSequence.Lamp { lamp = new GameObject("L" + i), onActivate = Ev("on"), onDeactivate = Ev("off") };
        }
        lamps.sequence = new[]
        {
            new BgLampLetterSequence.LampSequence { correctLampId = new[] { 0, 2 }, onCorrect = Ev("step0") },
            new BgLampLetterSequence.LampSequence { correctLampId = new[] { 1 }, onCorrect = Ev("step1") }
        };
        EndScene();

        // CanPlay is still off, so the toggle does nothing.
        lamps.ToggleLamp(lamps.lamp[0].lamp);
        Assert.False(lamps.lamp[0].active);
        lamps.CanPlay = true;
        // Lamp 0 on, lamp 1 on then off, lamp 2 on: exactly lamps 0 and 2 are lit, which step 0
        // needs.
        foreach (int i in new[] { 0, 1, 1, 2 })
        {
            lamps.ToggleLamp(lamps.lamp[i].lamp);
        }
        Assert.Equal(1, N("step0"));
        Host.Run(0.3f);
        Assert.False(lamps.lamp[0].active || lamps.lamp[2].active);
        // Three offs: lamp 1 toggled off once, then lamps 0 and 2 switched off between steps.
        Assert.Equal(3, N("off"));

        // Lamp 1 alone completes the last step.
        lamps.ToggleLamp(lamps.lamp[1].lamp);
        Assert.Equal(1, N("step1"));
        Assert.Equal(new InteractableObject[] { minigame }, completed);
    }

    [Fact]
    public void HookMg_ALockedHookUndoesTheReleasedOnesAndBlocksInputForTheResetTime()
    {
        BgHookMg hooks = Build<BgHookMg>();
        GameObject[] objs = { Button("H0", 0), Button("H1", 2), Button("H2", 4) };
        hooks.hook = new BgHookMg.Hook[3];
        for (int i = 0; i < 3; i++)
        {
            hooks.hook[i] = new BgHookMg.Hook
            {
                obj = objs[i].transform, lockedBy = i == 0 ? new Transform[0] : new[] { objs[i - 1].transform }, resetTime = 0.2f,
                onCorrect = Ev("correct" + i), onWrong = Ev("undo" + i)
            };
        }
        hooks.inactiveTimeOnReset = 1f;
        hooks.onWrong = Ev("wrong");
        hooks.onFinish = Ev("finish");
        EndScene();

        // H0 releases. H2 is still locked by H1, so the click is wrong and undoes H0. The third
        // click, inside the 1 s inactive time, adds no correct0.
        Click(objs[0], objs[2], objs[0]);
        Assert.Equal(1, N("wrong"));
        Assert.Equal(1, N("undo0"));
        Assert.Equal(1, N("correct0"));

        Host.Run(1f);
        // The repeated H0 adds no second correct0. H1, then H2 release in order and finish.
        Click(objs[0], objs[0], objs[1], objs[2]);
        Assert.Equal(2, N("correct0"));
        Assert.Equal(1, N("finish"));
        Assert.Equal(new InteractableObject[] { minigame }, completed);
    }

    [Fact]
    public void JoystickCode_TwoDirectionsASlotAndAWrongCodeClearsEverySlot()
    {
        BgJoystickCode joy = Build<BgJoystickCode>();
        joy.leftButton = Button("Left", 0);
        joy.rightButton = Button("Right", 2);
        joy.upButton = Button("Up", 4);
        joy.downButton = Button("Down", 6);
        joy.codeObjects = new Transform[2];
        for (int s = 0; s < 2; s++)
        {
            joy.codeObjects[s] = new GameObject("Slot" + s).transform;
            for (int d = 0; d < 4; d++)
            {
                GameObject light = new GameObject("Dir" + d);
                light.transform.SetParent(joy.codeObjects[s], false);
                light.SetActive(false);
            }
        }
        // Left then up, then right then down.
        joy.correctActiveOnes = new[] { Dir(joy, 0, 0), Dir(joy, 0, 2), Dir(joy, 1, 1), Dir(joy, 1, 3) };
        joy.wrongCode = Ev("wrong");
        joy.completed = Ev("completed");
        joy.wrongCodeAnimationDuration = 0.5f;
        EndScene();

        // The repeated left adds nothing. Up completes slot 0, and slot 1 stays dark.
        Click(joy.leftButton, joy.leftButton, joy.upButton);
        Assert.True(Dir(joy, 0, 0).activeSelf && Dir(joy, 0, 2).activeSelf);
        Assert.False(Dir(joy, 1, 0).activeSelf);
        // Right, up does not match slot 1's right, down, so the code is wrong and every light goes
        // off.
        Click(joy.rightButton, joy.upButton);
        Assert.Equal(1, N("wrong"));
        Assert.False(Dir(joy, 0, 0).activeSelf || Dir(joy, 1, 1).activeSelf);

        // The wait outlasts the 0.5 s wrong-code animation before the correct code is entered.
        Host.Run(0.6f);
        Click(joy.leftButton, joy.upButton, joy.rightButton, joy.downButton);
        Assert.Equal(1, N("completed"));
        Assert.Equal(new InteractableObject[] { minigame }, completed);
    }

    private static GameObject Dir(BgJoystickCode joy, int slot, int dir) => joy.codeObjects[slot].GetChild(dir).gameObject;

    [Fact]
    public void RandomClicks_OnlyTheActiveColourCountsAndAWrongOneUndoesTheProgress()
    {
        BgRandomClicks game = Build<BgRandomClicks>();
        Transform blues = new GameObject("Blues").transform, reds = new GameObject("Reds").transform;
        game.pressedBlues = new GameObject("PressedBlues");
        game.pressedReds = new GameObject("PressedReds");
        game.blueCircles = new List<GameObject>();
        game.redCircles = new List<GameObject>();
        for (int i = 0; i < 2; i++)
        {
            // Circles of each colour sit at x = 0 and 1 under their own parent, and each gets a
            // pressed marker of the same index.
            game.blueCircles.Add(Button("Blue" + i, i, 0, blues));
            game.redCircles.Add(Button("Red" + i, i, 0, reds));
            new GameObject("PB" + i).transform.SetParent(game.pressedBlues.transform);
            new GameObject("PR" + i).transform.SetParent(game.pressedReds.transform);
        }
        game.correctClickEvent = Count("correct");
        game.wrongClickEvent = Count("wrong");
        EndScene();

        // The colour first switches after one second; until then blue is active.
        game.CircleClick(game.blueCircles[1]);
        Assert.Equal(1, N("correct"));
        // The pressed marker with the clicked circle's index turns on, and the red circle at that
        // index moves to z = -50.
        Assert.True(game.pressedBlues.transform.GetChild(1).gameObject.activeSelf);
        Assert.Equal(-50f, game.redCircles[1].transform.localPosition.z);

        // Red is clicked while blue is active. This wrong click turns the marker back off and
        // returns the red circle to z = 0.01.
        game.CircleClick(game.redCircles[0]);
        Assert.Equal(1, N("wrong"));
        Assert.False(game.pressedBlues.transform.GetChild(1).gameObject.activeSelf);
        Assert.Equal(0.01f, game.redCircles[1].transform.localPosition.z);
    }
}
