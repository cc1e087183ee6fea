// Timing and reflex puzzles.
using System.Linq;
using Interfaces.Interactable;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class TimingPuzzleTests : MinigameTest
{
    /// <summary>
    /// Two moles at x 0 and 2 rise in turn. At one point per hit and a two-point goal, the sequence
    /// hit, miss, hit, hit scores 1, 0, 1, 2, so the third hit on a mole is the one that completes
    /// the game.
    /// </summary>
    [Fact]
    public void WhacMoleHittingRisenMolesScoresToTheMaximumAndAMissCostsAPoint()
    {
        int misses = 0;
        // Seeding Unity's random generator makes the order in which the moles rise the same on
        // every run.
        Random.InitState(7);
        Host.BeginScene();
        BuildMinigameScene();
        BgWhacMole game = Make<BgWhacMole>("WhacMole");
        game.gameObject.AddComponent<MinigameObject>();
        // Placed behind the moles at z 1 and scaled tenfold, the board is where the off-mole click
        // at (4, 4) is expected to land.
        Child(game.transform, "Board", new Vector3(0, 0, 1), true).localScale = new Vector3(10, 10, 1);
        game.startButton = Child(game.transform, "Start", new Vector3(0, -3), true).gameObject;
        game.whackSlot = new BgWhacMole.WhackSlot[2];
        for (int i = 0; i < 2; i++)
        {
            Transform mole = Child(game.transform, "Mole" + i, new Vector3(2 * i, 0), true);
            // Each mole's click event bumps the shared clicks counter, so the final count tells
            // how many hits landed on moles.
            game.whackSlot[i] = new BgWhacMole.WhackSlot { moleObject = mole, moleClicked = On(() => clicks++) };
        }
        game.moveTime = 0.5f;
        game.moveLength = 1f;
        // A hit adds one point toward the goal of two, and the miss takes one away, which the
        // score text shows going from 1 back to 0.
        game.hitPoints = 1;
        game.maxPoints = 2;
        game.scoreTextBox = new GameObject("Score", typeof(RectTransform)).AddComponent<Text>();
        game.missedClick = On(() => misses++);
        game.completed = On(() => finished++);
        EndScene();
        // Steps at most 100 frames until some mole's local y passes 0.5, halfway through its
        // moveLength of 1, then clicks that mole at its world position.
        void HitRisenMole()
        {
            Transform up = null;
            for (int f = 0; f < 100 && up == null; f++)
            {
                Host.Step();
                up = System.Array.Find(game.whackSlot, s => s.moleObject.localPosition.y > 0.5f).moleObject;
            }
            Host.ClickWorld(up.position);
        }

        // The start button's press (the scene enables gameplay first) brings up the first mole.
        game.EnableGameplay();
        Host.ClickWorld(new Vector3(0, -3));
        HitRisenMole();
        Assert.Equal("1", game.scoreTextBox.text);
        // A click away from both moles is a miss: the missed-click event runs and the score drops
        // from 1 to 0.
        Host.ClickWorld(new Vector3(4, 4));
        Assert.Equal("0", game.scoreTextBox.text);
        HitRisenMole();
        Assert.Equal(0, finished);
        HitRisenMole();
        // Three hits on moles, one miss and a single completion.
        Assert.Equal((3, 1, 1), (clicks, misses, finished));
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    /// <summary>
    /// Each hit here is worth five points against a goal of ten, so two hits reach the goal, and
    /// the score must read 0010 on four digit objects.
    /// </summary>
    [Fact]
    public void WhacMoleShowsTheScoreOnFourDigitsAndAHitStillWins()
    {
        Random.InitState(7);
        Host.BeginScene();
        BuildMinigameScene();
        BgWhacMole game = Make<BgWhacMole>("WhacMole");
        game.startButton = Child(game.transform, "Start", new Vector3(0, -3), true).gameObject;
        game.whackSlot = new BgWhacMole.WhackSlot[2];
        for (int i = 0; i < 2; i++)
        {
            game.whackSlot[i] = new BgWhacMole.WhackSlot { moleObject = Child(game.transform, "Mole" + i, new Vector3(2 * i, 0), true), moleClicked = None() };
        }
        game.moveTime = 0.5f;
        game.moveLength = 1f;
        game.hitPoints = 5;
        game.maxPoints = 10;
        game.scoreTextBox = new GameObject("Score", typeof(RectTransform)).AddComponent<Text>();
        // Each of the four digit objects gets ten children, N0 to N9, and the game is expected to
        // show a digit by leaving the child at that index active.
        game.numbersFont = new GameObject[4];
        for (int d = 0; d < 4; d++)
        {
            game.numbersFont[d] = new GameObject("Digit" + d);
            for (int n = 0; n < 10; n++)
            {
                Child(game.numbersFont[d].transform, "N" + n, Vector3.zero);
            }
        }
        game.completed = On(() => finished++);
        EndScene();

        game.EnableGameplay();
        Host.ClickWorld(new Vector3(0, -3));
        // Two hits of five points: 5 after the first, 10 after the second, which equals maxPoints.
        for (int hit = 0; hit < 2; hit++)
        {
            Transform up = null;
            for (int f = 0; f < 100 && up == null; f++)
            {
                Host.Step();
                up = System.Array.Find(game.whackSlot, s => s.moleObject.localPosition.y > 0.5f).moleObject;
            }
            Assert.NotNull(up);
            Host.ClickWorld(up.position);
        }
        // Reads each digit as the index of its first active child and joins the four, so a score
        // of 10 gives 0010.
        Assert.Equal("0010", string.Concat(game.numbersFont.Select(d => Enumerable.Range(0, 10).First(n => d.transform.GetChild(n).gameObject.activeSelf))));
        Assert.Equal(1, finished);
    }

    /// <summary>
    /// No seed is set, so the round targets are expected to be lights 4, 2 and 9 in turn. A press
    /// on light 1 in the first round counts as wrong and leaves that round to be played again.
    /// </summary>
    [Fact]
    public void DartsHittingTheTargetLightInEachOfTheThreeRoundsCompletesAndAMissRepeatsTheRound()
    {
        Host.BeginScene();
        BuildMinigameScene();
        BgDartsClick game = Make<BgDartsClick>("Darts");
        game.gameObject.AddComponent<MinigameObject>();
        // The component's lights array must already hold ten slots, since the test fills it by
        // index without allocating it.
        for (int i = 0; i < 10; i++)
        {
            game.lights[i] = Child(game.transform, "Light" + i, new Vector3(i, 0), true).gameObject;
            game.lights[i].AddComponent<SpriteRenderer>();
            game.lights[i].SetActive(false);
        }
        game.incorrect = On(() => wrong++);
        game.completed = On(() => finished++);
        EndScene();
        // The running light starts from light 0 after the target's flashes; a press lands on the next frame.
        void ClickWhenLit(int light)
        {
            // Waiting for light 0 first lines the click up with the start of a fresh run. Each
            // wait gives up after 500 frames, so a light that never comes on fails on the asserts
            // instead of hanging the run.
            for (int f = 0; f < 500 && !game.lights[0].activeSelf; f++)
            {
                Host.Step();
            }
            for (int f = 0; f < 500 && !game.lights[light].activeSelf; f++)
            {
                Host.Step();
            }
            // The lights sit at x 0 to 9 on y 0, so a light's index is also its world x.
            Host.ClickWorld(new Vector3(light, 0));
        }

        game.EnableGameplay();
        ClickWhenLit(1);
        // The first round repeats after the wrong press, so its target, light 4, is the one
        // pressed next.
        Assert.Equal(1, wrong);
        ClickWhenLit(4);
        ClickWhenLit(2);
        Assert.Equal(0, finished);
        ClickWhenLit(9);
        Assert.Equal((1, 1), (wrong, finished));
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    /// <summary>
    /// A hit starts a one-second wait with the input controller switched off. Deactivating the game
    /// during that wait must still switch the controller back on.
    /// </summary>
    [Fact]
    public void DartsClosedDuringTheWaitAfterAHitGivesTheInputBack()
    {
        Host.BeginScene();
        BuildMinigameScene();
        BgDartsClick game = Make<BgDartsClick>("Darts");
        for (int i = 0; i < 10; i++)
        {
            game.lights[i] = Child(game.transform, "Light" + i, new Vector3(i, 0), true).gameObject;
            game.lights[i].AddComponent<SpriteRenderer>();
            game.lights[i].SetActive(false);
        }
        game.secondsWaitAfterHit = 1f;
        EndScene();
        // The running light starts from light 0 after the target's flashes.
        game.EnableGameplay();
        for (int f = 0; f < 500 && !game.lights[0].activeSelf; f++)
        {
            Host.Step();
        }
        for (int f = 0; f < 500 && !game.lights[4].activeSelf; f++)
        {
            Host.Step();
        }
        Host.ClickWorld(new Vector3(4, 0));
        Assert.False(InputManager.instance.GetController().gameObject.activeSelf);

        // The minigame is deactivated while the post-hit wait is still running, and the 1.5 s run
        // outlasts that wait.
        game.gameObject.SetActive(false);
        Host.Run(1.5f);
        Assert.True(InputManager.instance.GetController().gameObject.activeSelf);
    }

    /// <summary>
    /// Four bars fill bottom to top over one second, with the top bar as the target. A press at 0.6
    /// s comes before the top bar lights, so it counts as wrong and restarts the fill.
    /// </summary>
    [Fact]
    public void PowerBarAPressWhileTheTopBarIsLitWinsAndAnEarlyPressRestartsTheFill()
    {
        int right = 0;
        Host.BeginScene();
        BuildMinigameScene();
        BgPowerBar game = Make<BgPowerBar>("PowerBar");
        game.gameObject.AddComponent<MinigameObject>();
        game.canPlay = true;
        game.clickObject = Child(game.transform, "Button", Vector3.zero, true);
        game.barObjectsParent = Child(game.transform, "Bars", new Vector3(3, 0));
        for (int i = 0; i < 4; i++)
        {
            Child(game.barObjectsParent, "Bar" + i, new Vector3(0, i)).gameObject.SetActive(false);
        }
        // Bar index 3, the highest at y 3, is the bar that has to be lit when the button is
        // pressed.
        game.correctActiveBar = game.barObjectsParent.GetChild(3).gameObject;
        game.loadFullBarTime = 1f;
        game.IncorrectWait = 0.5f;
        game.correct = On(() => right++);
        game.incorrect = On(() => wrong++);
        EndScene();

        game.StartMove();
        Host.Run(0.6f);
        Host.ClickWorld(Vector3.zero);
        Assert.Equal((0, 1), (right, wrong));
        // After the early press the fill restarts: the bottom bar is lit again and bar 2 is not.
        Assert.True(game.barObjectsParent.GetChild(0).gameObject.activeSelf);
        Assert.False(game.barObjectsParent.GetChild(2).gameObject.activeSelf);

        // This waits out the half-second IncorrectWait before watching for the top bar.
        Host.Run(0.5f);
        for (int f = 0; f < 100 && !game.correctActiveBar.activeSelf; f++)
        {
            Host.Step();
        }
        Host.ClickWorld(Vector3.zero);
        Assert.Equal((1, 1), (right, wrong));
        Assert.False(game.canPlay);
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    /// <summary>Press on a point, hold it there for the given time, release.</summary>
    private static void Hold(Vector3 at, float seconds)
    {
        // The pointer is put on the screen point of the world position before the press, so the
        // press lands on whatever collider is there.
        Host.SetPointer(Host.ScreenPointOf(at));
        Host.PointerDown();
        Host.Run(seconds);
        Host.PointerUp();
        // One more frame after the release gives the game a frame to act on it before the caller
        // asserts.
        Host.Step();
    }

    /// <summary>
    /// At the sweep rate given below, a release after 0.3 s finds the pointer near y 1.2, below the
    /// band. A release after 0.8 s finds it near y 3.2, inside the band from 3 to 3.8.
    /// </summary>
    [Fact]
    public void FlipperReleasingWhileThePointerIsInTheRedBandWinsAndAnEarlyReleaseIsABadHit()
    {
        int good = 0, bad = 0;
        Host.BeginScene();
        BuildMinigameScene();
        BgFlipperClick game = Make<BgFlipperClick>("Flipper");
        game.gameObject.AddComponent<MinigameObject>();
        game.clickHandle = Child(game.transform, "Handle", Vector3.zero, true).gameObject;
        // The pointer sweeps y 0..4 in a second each way; the red band is y 3..3.8.
        game.pointer = Child(game.transform, "Pointer", new Vector3(3, 0)).gameObject;
        game.yUp = 4f;
        game.yUpRed = 3.8f;
        game.yDownRed = 3f;
        game.poitnerMoveTime = 1f;
        // Clicks are held back for half a second after a bad hit, well within the one second the
        // test waits before holding again.
        game.disableClickDuration = 0.5f;
        game.goodHit = On(() => good++);
        game.badHit = On(() => bad++);
        game.completed = On(() => finished++);
        EndScene();

        Hold(Vector3.zero, 0.3f);
        Assert.Equal((0, 1), (good, bad));
        Host.Run(1f);
        // A second after the bad hit the pointer rests at exactly y 0, so the next hold sweeps
        // from the bottom.
        Assert.Equal(0f, game.pointer.transform.localPosition.y);

        Hold(Vector3.zero, 0.8f);
        Assert.Equal((1, 1, 1), (good, bad, finished));
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    /// <summary>
    /// The watch counts tenths toward 0.5 s. Left alone it times out, stopped at 0.2 s it is wrong,
    /// and stopped when it reads five tenths it completes.
    /// </summary>
    [Fact]
    public void StopwatchStoppedOnTheTargetTenthCompletesWhileAWrongStopOrNoStopResetsIt()
    {
        int right = 0, timedOut = 0;
        Host.BeginScene();
        BuildMinigameScene();
        BgStopwatch game = Make<BgStopwatch>("Stopwatch");
        game.gameObject.AddComponent<MinigameObject>();
        game.canPlay = true;
        // The 0.5 s run after the wrong stop covers this 0.3 s wait before the next start.
        game.incorrectWait = 0.3f;
        // One watch with digits 0..1 seconds and 0..9 tenths; the target is 0.5 s.
        Transform face = Child(game.transform, "Face", new Vector3(0, 3));
        // Builds n digit objects on the face, so a digit's value is its index in the array.
        Transform[] Digits(string kind, int n) => Enumerable.Range(0, n).Select(d => Child(face, kind + d, Vector3.zero)).ToArray();
        game.stopwatch = new[] { new BgStopwatch.Stopwatch { seconds = Digits("S", 2), tenths = Digits("T", 10), correctTenths = 5,
            startStopButton = Child(game.transform, "Button", Vector3.zero, true), onCorrect = On(() => right++), onIncorrect = On(() => wrong++),
            onStart = On(() => { }), onButtonClick = On(() => clicks++), onCountFinishNoClick = On(() => timedOut++) } };
        game.allCompleted = On(() => finished++);
        EndScene();

        // Left running, it counts a second past the target and resets.
        Host.ClickWorld(Vector3.zero);
        Host.Run(2f);
        Assert.Equal(1, timedOut);
        // After the timeout, tenths digit 5 is the one left showing.
        Assert.True(game.stopwatch[0].tenths[5].gameObject.activeSelf);

        Host.ClickWorld(Vector3.zero);
        Host.Run(0.2f);
        Host.ClickWorld(Vector3.zero);
        Host.Run(0.5f);
        Assert.Equal((0, 1), (right, wrong));

        Host.ClickWorld(Vector3.zero);
        // Steps frames until the watch reads five tenths, so the stop lands on the target whatever
        // the frame timing.
        for (int f = 0; f < 100 && game.stopwatch[0].currentTenths != 5; f++)
        {
            Host.Step();
        }
        Host.ClickWorld(Vector3.zero);
        // Five button presses in all: one start that timed out, then a start and a stop for each
        // of the two later tries.
        Assert.Equal((1, 1, 1, 5), (right, wrong, finished, clicks));
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    /// <summary>
    /// With half-second sections, a 0.7 s hold is released on the second section; that reduces
    /// pressure once and lets the meter fall back. A 1.2 s hold then reaches the third section and
    /// finishes.
    /// </summary>
    [Fact]
    public void ExtinguisherHoldingUntilTheLastSectionAndReleasingFinishesWhileAnEarlyReleaseBuildsPressureBack()
    {
        int reduced = 0;
        Host.BeginScene();
        BuildMinigameScene();
        BgExtinguisherSlider game = Make<BgExtinguisherSlider>("Extinguisher");
        game.gameObject.AddComponent<MinigameObject>();
        game.extinguisherButton = Child(game.transform, "Button", Vector3.zero, true).gameObject;
        // Three sections of half a second each: a release between 1 s and 1.5 s of holding is on the last one.
        game.timeToHold = 0.5f;
        game.meter = new BgExtinguisherSlider.Ext[3];
        for (int i = 0; i < 3; i++)
        {
            // Each section is a fader at x 3, stacked one unit apart, with no sounds to play.
            game.meter[i] = new BgExtinguisherSlider.Ext { meter = Fader(game.transform, "Section" + i, new Vector3(3, i)), soundId = new string[0] };
        }
        game.power = new[] { Fader(game.transform, "Power", new Vector3(5, 0)) };
        game.onReducePressure = On(() => reduced++);
        game.onFinish = On(() => finished++);
        EndScene();

        Hold(Vector3.zero, 0.7f);
        // A second after the early release the meter has gone back, so the next hold starts again
        // from the first section.
        Host.Run(1f);
        Assert.Equal((1, 0), (reduced, finished));

        // Back at the first section, the full hold reaches the last one.
        Hold(Vector3.zero, 1.2f);
        // The pressure count stays at one, because the finishing release does not raise that
        // event.
        Assert.Equal((1, 1), (reduced, finished));
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }
}
