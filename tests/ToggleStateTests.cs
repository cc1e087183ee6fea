// Toggle, state and light puzzles.
using System.Collections.Generic;
using Interfaces.Interactable;
using UnityEngine;
using UnityEngine.Events;
using UnityStandIn;
using Xunit;

public class ToggleStateTests : MinigameTest
{
    /// <summary>
    /// Counts on-correct events in the reflection and hold-tap tests.
    /// </summary>
    private int correct;

    /// <summary>An object with a sprite (and optionally a fader with the given fade-in time), active or not.</summary>
    private static GameObject Sprite(string name, bool active = true, float fade = -1)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<SpriteRenderer>();
        // The default negative fade leaves the object without a fader. Zero gives a fader with an
        // instant fade-in.
        if (fade >= 0)
        {
            go.AddComponent<BgSpriteFader>().fadeInDuration = fade;
        }
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Alpha of the sprite's color, used to check that a fade-in has run to full.
    /// </summary>
    private static float Alpha(GameObject go) => go.GetComponent<SpriteRenderer>().color.a;

    /// <summary>
    /// Builds one entry with count state sprites, only the first of them shown, a collider button
    /// at x, and the index of the state that counts as solved.
    /// </summary>
    private static BgTapMultiState.State MultiState(float x, int count, int correctState)
    {
        GameObject[] states = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            // The names join x and i, so state objects differ by name across entries.
            states[i] = Sprite("State" + x + i, i == 0);
        }
        return new BgTapMultiState.State { button = Button("Entry" + x, x).GetComponent<Collider2D>(), state = states, correctState = correctState };
    }

    /// <summary>
    /// Entry 0 has three states and needs state 2; entry 1 has two and needs state 1. A tap during
    /// the half-second fade is ignored, so solving takes one counted tap on entry 1 and two on
    /// entry 0.
    /// </summary>
    [Fact]
    public void TapMultiStateCyclesEachEntryIgnoresTapsDuringAFadeAndSolvesWhenAllAreAtTheirState()
    {
        BeginMinigameScene();
        BgTapMultiState mg = Make<BgTapMultiState>("MultiState");
        mg.canPlay = true;
        mg.fadeBetweenStates = true;
        mg.fadeDuration = 0.5f;
        mg.obj = new[] { MultiState(0, 3, 2), MultiState(2, 2, 1) };
        mg.onClick = On(() => clicks++);
        mg.onFinish = On(() => finished++);
        EndScene();

        // The tap on entry 1 comes inside entry 0's fade and is dropped, so one click is counted
        // and entry 1 keeps its first state.
        Click(mg.obj[0].button.gameObject);
        Click(mg.obj[1].button.gameObject);
        Host.Run(0.6f);
        Assert.Equal(1, clicks);
        Assert.False(mg.obj[0].state[0].activeSelf);
        Assert.True(mg.obj[0].state[1].activeSelf);
        Assert.True(mg.obj[1].state[0].activeSelf);

        Click(mg.obj[1].button.gameObject);
        Host.Run(0.6f);
        // Entry 1 is at its target but entry 0 is only at state 1, so the puzzle is not solved
        // yet.
        Assert.Equal(0, finished);
        Click(mg.obj[0].button.gameObject);
        Host.Run(0.6f);
        Assert.True(mg.obj[0].state[2].activeSelf && mg.obj[1].state[1].activeSelf);
        Assert.Equal(1, finished);
    }

    /// <summary>
    /// Three fields in a row at x 0, 2 and 4 each toggle themselves and their neighbours. From all
    /// dark, tapping the two end fields reaches the target lit, dark, lit.
    /// </summary>
    [Fact]
    public void TapStateWNTogglesNeighboursLightsTheLampsAndResetRestoresTheStart()
    {
        BeginMinigameScene();
        BgTapStateWN mg = Make<BgTapStateWN>("LightsOut");
        GameObject[] buttons = { Button("F0", 0), Button("F1", 2), Button("F2", 4) };
        bool[] target = { true, false, true };
        mg.field = new BgTapStateWN.Field[3];
        mg.lampIndicator = new BgTapStateWN.LampIndicator[3];
        for (int i = 0; i < 3; i++)
        {
            mg.field[i] = new BgTapStateWN.Field { button = buttons[i], objToActivate = Sprite("Lit" + i, false), shouldBeActive = target[i] };
            mg.lampIndicator[i] = new BgTapStateWN.LampIndicator { correct = new GameObject("Right" + i), wrong = new GameObject("Wrong" + i) };
        }
        mg.field[0].neighbor = new[] { buttons[1] };
        mg.field[1].neighbor = new[] { buttons[0], buttons[2] };
        mg.field[2].neighbor = new[] { buttons[1] };
        // Each lamp pair then shows whether its field matches the target.
        mg.useLightIndicator = true;
        mg.onFinish = On(() => finished++);
        EndScene();

        // Tapping field 0 lights fields 0 and 1; field 0 now matches the target and field 1 does
        // not.
        Click(buttons[0]);
        Assert.True(mg.field[0].objToActivate.activeSelf && mg.field[1].objToActivate.activeSelf);
        Assert.True(mg.lampIndicator[0].correct.activeSelf && mg.lampIndicator[1].wrong.activeSelf);
        Assert.False(mg.lampIndicator[1].correct.activeSelf);

        // ResetStates puts every field back to dark, the starting state.
        mg.ResetStates();
        Assert.False(mg.field[0].objToActivate.activeSelf || mg.field[1].objToActivate.activeSelf);
        Click(buttons[0]);
        // Field 2 lights itself and turns field 1 back off, giving lit, dark, lit.
        Click(buttons[2]);
        Host.Step();
        Assert.False(mg.field[1].objToActivate.activeSelf);
        Assert.True(mg.lampIndicator[2].correct.activeSelf);
        Assert.Equal(1, finished);
    }

    /// <summary>
    /// Buttons 0 and 2 are correct and button 1 is not. Taps before CanPlay(true) are ignored,
    /// reset clears the selection, and selecting both correct buttons solves even with button 1
    /// also selected.
    /// </summary>
    [Fact]
    public void ToggleObjectsWaitsForCanPlayResetClearsAndAllCorrectButtonsSolveWithExtrasAllowed()
    {
        BeginMinigameScene();
        BgToggleObjects mg = Make<BgToggleObjects>("Toggles");
        mg.toggleButtons = new List<ToggleButton>();
        for (int i = 0; i < 3; i++)
        {
            mg.toggleButtons.Add(new ToggleButton { toggleButton = Button("Toggle" + i, 2 * i), isCorrectButton = i != 1,
                objectsToToggle = new List<GameObject> { new GameObject("Shown" + i) }, selectEvent = None() });
            mg.toggleButtons[i].objectsToToggle[0].SetActive(false);
        }
        mg.resetButton = new ResetButton { resetButton = Button("Reset", 0, 2), resetEvent = None() };
        mg.finishEvent = On(() => finished++);
        EndScene();

        // Before CanPlay(true), the tap leaves the button unselected.
        Click(mg.toggleButtons[0].toggleButton);
        Assert.False(mg.toggleButtons[0].selected);
        mg.CanPlay(true);
        Click(mg.toggleButtons[0].toggleButton);
        Assert.True(mg.toggleButtons[0].objectsToToggle[0].activeSelf);
        // The reset button at (0, 2) deselects the button and hides its object again.
        Click(mg.resetButton.resetButton);
        Assert.False(mg.toggleButtons[0].selected || mg.toggleButtons[0].objectsToToggle[0].activeSelf);

        Click(mg.toggleButtons[0].toggleButton);
        // Button 1 is an extra pick; with only one correct button chosen, there is no finish yet.
        Click(mg.toggleButtons[1].toggleButton);
        Host.Step();
        Assert.Equal(0, finished);
        Click(mg.toggleButtons[2].toggleButton);
        Host.Step();
        // Adding button 2 completes the correct set, and the extra selection does not block the
        // finish.
        Assert.Equal(1, finished);
    }

    /// <summary>
    /// Two mirrors at x 0 and 2 each have two states, with state 1 correct. Light reaches the
    /// second mirror only while the first is lit and correct, so turning the second mirror first
    /// leaves it dark.
    /// </summary>
    [Fact]
    public void LightStatePassesTheBeamOnlyPastLitCorrectMirrorsAndTheLastOneLitSolves()
    {
        BeginMinigameScene();
        BgLightState mg = Make<BgLightState>("Mirrors");
        mg.light = new BgLightState.Light[2];
        for (int i = 0; i < 2; i++)
        {
            BgLightState.State[] states = new BgLightState.State[2];
            for (int k = 0; k < 2; k++)
            {
                // Mirror and beam sprites fade in over 0.2 s, within the 0.5 s run after each tap.
                states[k].mirror = Sprite("Mirror" + i + k, true, 0.2f).GetComponent<BgSpriteFader>();
                states[k].light = Sprite("Beam" + i + k, true, 0.2f).GetComponent<BgSpriteFader>();
            }
            mg.light[i] = new BgLightState.Light { lightButton = Button("Button" + i, 2 * i).GetComponent<Collider2D>(), correctState = 1, state = states };
        }
        mg.onFinish = On(() => finished++);
        EndScene();
        mg.LightFirst();

        // The first mirror is wrong: the second one turns but gets no light.
        Click(mg.light[1].lightButton.gameObject);
        Host.Run(0.5f);
        // The tap still turns mirror 1 to state 1, even though it gets no light.
        Assert.Equal(1, mg.light[1].currentState);
        Assert.False(mg.light[1].isActive);
        Assert.Equal(0, finished);

        Click(mg.light[0].lightButton.gameObject);
        Host.Run(0.5f);
        Assert.True(mg.light[0].isActive && mg.light[1].isActive);
        // The beam of mirror 1's correct state has faded in fully.
        Assert.Equal(1f, Alpha(mg.light[1].state[1].light.gameObject));
        Assert.Equal(1, finished);
    }

    /// <summary>
    /// Wraps onCorrect in a UnityEvent for the correct placement, gives the wrong placement an
    /// empty event and starts with no dependants. The targets are the lookAt objects in the order
    /// given.
    /// </summary>
    private static RotatableObject Reflector(GameObject obj, GameObject correctLookAt, UnityAction onCorrect, params GameObject[] lookAt)
    {
        UnityEvent right = new UnityEvent();
        right.AddListener(onCorrect);
        return new RotatableObject { rotatableObject = obj, lookAtPositions = new List<GameObject>(lookAt), correctLookAt = correctLookAt,
            onCorrectPlacement = new EventToInvoke { eventToTrigger = right }, onWronfPlacement = new EventToInvoke { eventToTrigger = new UnityEvent() },
            dependants = new List<GameObject>() };
    }

    /// <summary>
    /// A at x 0 looks at either Up at (0, 2) or Middle at (2, 0); B at x 4 looks at either UpB at
    /// (4, 2) or Middle. Both are correct when facing Middle, and the delayed finish event runs
    /// once both are placed.
    /// </summary>
    [Fact]
    public void LightReflectionTurnsEachReflectorToItsNextTargetAndAllOnTheirTargetsSolves()
    {
        BeginMinigameScene();
        BgLightReflection mg = Make<BgLightReflection>("Reflection");
        mg.gameObject.AddComponent<MinigameObject>();
        GameObject a = Button("A", 0), b = Button("B", 4);
        GameObject up = new GameObject("Up"), middle = new GameObject("Middle"), upB = new GameObject("UpB");
        up.transform.position = new Vector3(0, 2, 0);
        middle.transform.position = new Vector3(2, 0, 0);
        upB.transform.position = new Vector3(4, 2, 0);
        mg.objectsToRotate = new List<RotatableObject> { Reflector(a, middle, () => { }, up, middle), Reflector(b, middle, () => correct++, upB, middle) };
        mg.objectsToRotate[1].dependants.Add(a);
        UnityEvent finish = new UnityEvent();
        finish.AddListener(() => finished++);
        // The finish event waits 0.1 s, inside the 0.2 s run after the last tap.
        mg.finishEvents = new List<EventToInvoke> { new EventToInvoke { delayTime = 0.1f, eventToTrigger = finish } };
        EndScene();
        // At the start, A faces its first target, Up, straight along +y, which reads as a z angle
        // of 0.
        Assert.Equal(0f, a.transform.eulerAngles.z, 3);

        Click(a);
        Host.Run(0.2f);
        // Middle lies along +x from A, a quarter turn clockwise from +y: 0 minus 90, read as 270.
        Assert.Equal(270f, a.transform.eulerAngles.z, 3);
        Assert.Equal(0, finished);

        Click(b);
        Host.Run(0.2f);
        // From B at x 4, Middle lies along -x, a quarter turn the other way, which gives 90.
        Assert.Equal(90f, b.transform.eulerAngles.z, 3);
        Assert.True(correct > 0);
        Assert.Equal(1, finished);
        Assert.Equal(new[] { mg.GetComponent<InteractableObject>() }, completed);
    }

    /// <summary>
    /// Counter 0 needs two taps and counter 1 needs one. Each counter has two lamps, and a tap past
    /// the last lamp wraps its count to 0.
    /// </summary>
    [Fact]
    public void HoldTapCountsTapsOnTheLampsWrapsPastTheLastAndExactCountsSolve()
    {
        BeginMinigameScene();
        BgHoldTap mg = Make<BgHoldTap>("HoldTap");
        mg.objToHold = new BgHoldTap.Hold[2];
        for (int i = 0; i < 2; i++)
        {
            BgSpriteFader[] lamps = { Sprite("Lamp" + i + "0", true, 0).GetComponent<BgSpriteFader>(), Sprite("Lamp" + i + "1", true, 0).GetComponent<BgSpriteFader>() };
            mg.objToHold[i] = new BgHoldTap.Hold { obj = Button("Hold" + i, 2 * i), correctTapAmount = 2 - i, lampToFade = lamps, onWrong = None(), onCorrect = On(() => correct++) };
        }
        mg.onFinish = On(() => finished++);
        EndScene();

        // The third tap on the first counter runs past its two lamps and wraps it to 0.
        for (int i = 0; i < 3; i++)
        {
            Click(mg.objToHold[0].obj);
        }
        Click(mg.objToHold[1].obj);
        Host.Step();
        // Three taps on counter 0 count 1, then 2, then wrap past the two lamps back to 0.
        Assert.Equal(0, mg.objToHold[0].pressedNum);
        Assert.Equal(0, finished);

        Click(mg.objToHold[0].obj);
        Click(mg.objToHold[0].obj);
        Host.Step();
        // Two on-correct events by now across the two counters, and the puzzle finishes.
        Assert.Equal(2, correct);
        Assert.Equal(1, finished);
    }

    /// <summary>
    /// A tap on empty space at (5, 5) must not stop the one-tap counter from taking the next tap
    /// and solving.
    /// </summary>
    [Fact]
    public void HoldTapATapOnEmptySpaceLeavesTheCounterTappable()
    {
        BeginMinigameScene();
        BgHoldTap mg = Make<BgHoldTap>("HoldTap");
        BgSpriteFader[] lamps = { Sprite("Lamp", true, 0).GetComponent<BgSpriteFader>() };
        mg.objToHold = new[] { new BgHoldTap.Hold { obj = Button("Hold", 0), correctTapAmount = 1, lampToFade = lamps, onWrong = None(), onCorrect = None() } };
        mg.onFinish = On(() => finished++);
        EndScene();

        Host.ClickWorld(new Vector3(5, 5));
        Click(mg.objToHold[0].obj);
        Host.Step();
        Assert.Equal(1, finished);
    }

    /// <summary>
    /// Three nodes in a row, with nodes 0 and 1 as the correct pair and two selections per try. A
    /// non-neighbour is not added, a wrong set is cleared, and the correct pair draws one green
    /// line and solves.
    /// </summary>
    [Fact]
    public void ConnectNeighborsAddsOnlyNeighboursDrawsLinesAndChecksTheSetAfterTheLastSelection()
    {
        BeginMinigameScene();
        BgConnectNeighbors mg = Make<BgConnectNeighbors>("Connect");
        mg.line = Sprite("Line", false);
        mg.lineContainer = new GameObject("Lines").transform;
        mg.numberOfClicks = 2;
        mg.obj = new BgConnectNeighbors.Obj[3];
        for (int i = 0; i < 3; i++)
        {
            mg.obj[i] = new BgConnectNeighbors.Obj { button = Button("Node" + i, 2 * i).transform, objectToActivate = Sprite("On" + i, false),
                objectWrong = new GameObject("Off" + i), correct = i < 2 };
            // The activated objects sit on the nodes, so a drawn line joins node positions.
            mg.obj[i].objectToActivate.transform.position = new Vector3(2 * i, 0, 0);
        }
        mg.obj[0].neighbor = new[] { mg.obj[1].button };
        mg.obj[1].neighbor = new[] { mg.obj[0].button, mg.obj[2].button };
        mg.obj[2].neighbor = new[] { mg.obj[1].button };
        mg.onFinish = On(() => finished++);
        // As a scene wires it: a wrong set clears the selection for a new try.
        mg.onWrong = On(() => { wrong++; mg.DeactivateSelectedObject(); });
        EndScene();

        Click(mg.obj[0].button.gameObject);
        Click(mg.obj[2].button.gameObject);
        // Node 2 is not a neighbour of node 0, so it is not selected.
        Assert.False(mg.obj[2].objectToActivate.activeSelf);
        Click(mg.obj[0].button.gameObject);
        Click(mg.obj[1].button.gameObject);
        Click(mg.obj[2].button.gameObject);
        Host.Step();
        // This run of clicks yields one wrong set; onWrong clears the selection, and no line stays
        // in the container.
        Assert.Equal(1, wrong);
        Assert.Equal(0, finished);
        Assert.Equal(0, mg.lineContainer.childCount);

        Click(mg.obj[0].button.gameObject);
        Click(mg.obj[1].button.gameObject);
        Assert.Equal(1, mg.lineContainer.childCount);
        // The line for the correct pair is coloured green.
        Assert.Equal(Color.green, mg.lineContainer.GetChild(0).GetComponent<SpriteRenderer>().color);
        Host.Step();
        Assert.Equal(1, finished);
    }

    /// <summary>
    /// With endPos y 2 over two segments, each tap moves the piece one unit. The other piece
    /// reaches its final segment in one tap, and completion waits for both pieces.
    /// </summary>
    [Fact]
    public void TapPositionRaisesAPieceASegmentATapSlidesItBackFromTheTopAndTheTargetSolves()
    {
        BeginMinigameScene();
        BgTapPosition mg = Make<BgTapPosition>("TapPosition");
        GameObject piece = Button("Piece", 0), other = Button("Other", 2);
        mg.tapObjects = new List<TapObject>
        {
            new TapObject { coll = piece.GetComponent<Collider2D>(), obj = piece, endPos = new Vector3(0, 2, 0), segments = 2, finalSegment = 1, animationDuration = 0.2f },
            new TapObject { coll = other.GetComponent<Collider2D>(), obj = other, endPos = new Vector3(0, 1, 0), segments = 1, finalSegment = 1, animationDuration = 0.2f }
        };
        EndScene();

        // Each tap is made where the piece is now; the third one, at the top, slides it back to the start.
        float[] heights = { 1, 2, 0, 1 };
        foreach (float h in heights)
        {
            Click(piece);
            Host.Run(0.3f);
            Assert.Equal(h, piece.transform.localPosition.y, 3);
        }
        // The piece sits on its final segment 1, but the other piece has not been tapped, so
        // nothing has completed.
        Assert.Empty(completed);

        Click(other);
        Host.Run(0.3f);
        Assert.Equal(new[] { mg.GetComponent<InteractableObject>() }, completed);
    }

    /// <summary>
    /// Each puzzle owns one piece. After the first puzzle solves, a tap on the second one's piece
    /// must still move it and complete that puzzle too.
    /// </summary>
    [Fact]
    public void TapPositionASolvedPuzzleLeavesAnotherTapPositionPuzzlePlayable()
    {
        BeginMinigameScene();
        BgTapPosition first = Make<BgTapPosition>("FirstTapPosition"), second = Make<BgTapPosition>("SecondTapPosition");
        GameObject a = Button("A", 0), b = Button("B", 2);
        first.tapObjects = new List<TapObject> { new TapObject { coll = a.GetComponent<Collider2D>(), obj = a, endPos = new Vector3(0, 1, 0), segments = 1, finalSegment = 1, animationDuration = 0.2f } };
        second.tapObjects = new List<TapObject> { new TapObject { coll = b.GetComponent<Collider2D>(), obj = b, endPos = new Vector3(0, 1, 0), segments = 1, finalSegment = 1, animationDuration = 0.2f } };
        EndScene();

        Click(a);
        Host.Run(0.3f);
        Click(b);
        Host.Run(0.3f);
        Assert.Equal(1f, b.transform.localPosition.y, 3);
        // Both puzzles report completion, the first one before the second.
        Assert.Equal(new[] { first.GetComponent<InteractableObject>(), second.GetComponent<InteractableObject>() }, completed);
    }

    /// <summary>
    /// endPos y 3 over three segments gives one unit per segment. The piece climbs to 2 and then
    /// bounces back down, and the final segment 0 counts only when a tap reaches it, not at the
    /// start.
    /// </summary>
    [Fact]
    public void SwitcherBouncesBetweenTheEndsWaitsForCanPlayAndSolvesAtTheFinalSegment()
    {
        BeginMinigameScene();
        BgSwitcher mg = Make<BgSwitcher>("Switcher");
        mg.gameObject.AddComponent<MinigameObject>();
        GameObject piece = Button("Piece", 0);
        mg.switchers = new List<Switcher> { new Switcher { coll = piece.GetComponent<Collider2D>(), obj = piece, endPos = new Vector3(0, 3, 0),
            segments = 3, finalSegment = 0, animationDuration = 0.2f, eventsOnSegment = new List<UnityEvent>() } };
        EndScene();

        // With play turned off, the tap leaves the piece at y 0.
        mg.CanPlay(false);
        Click(piece);
        Host.Run(0.3f);
        Assert.Equal(0f, piece.transform.localPosition.y, 3);
        mg.CanPlay(true);

        // Up to 1, 2, then back down to 1 and 0.
        float[] heights = { 1, 2, 1, 0 };
        foreach (float h in heights)
        {
            // Nothing has completed before any tap, including at the start, where the piece
            // already sits on segment 0.
            Assert.Empty(completed);
            Click(piece);
            Host.Run(0.3f);
            Assert.Equal(h, piece.transform.localPosition.y, 3);
        }
        Assert.Equal(new[] { mg.GetComponent<InteractableObject>() }, completed);
    }
}
