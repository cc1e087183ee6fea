// Rotation puzzles.
using System.Collections.Generic;
using Interfaces.Interactable;
using UnityEngine;
using UnityEngine.Events;
using UnityStandIn;
using Xunit;

public class RotationPuzzleTests : MinigameTest
{
    /// <summary>
    /// Counts onCorrect and stage callbacks. xUnit makes a new test class instance per test, so it
    /// starts at zero in each.
    /// </summary>
    private int correct;

    /// <summary>A new object with a 2x2 collider at (x, y).</summary>
    private static GameObject Disc(string name, float x, float y = 0)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        // A 2x2 box reaches one unit from the centre, so the drag points used below, such as (0.5,
        // 0.5), fall inside it.
        go.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        return go;
    }

    /// <summary>Press over the first point, hold over the next ones a frame each, hold still, release.</summary>
    private static void Drag(float hold, params Vector3[] points)
    {
        // Pointer positions are given in world space and turned into screen points for the input
        // host.
        Host.SetPointer(Host.ScreenPointOf(points[0]));
        Host.PointerDown();
        // One step with the button down lets the press register on a frame before the pointer
        // moves.
        Host.Step();
        for (int i = 1; i < points.Length; i++)
        {
            Host.SetPointer(Host.ScreenPointOf(points[i]));
            Host.Step();
        }
        // A nonzero hold gives time-driven following, such as goToMouseDirTime, a chance to act
        // before release.
        Host.Run(hold);
        Host.PointerUp();
        // The final step registers the release, where several puzzles check their angles.
        Host.Step();
    }

    private static Vector3 P(float x, float y) => new Vector3(x, y, 0);

    /// <summary>
    /// DeltaAngle takes the shortest signed difference, so 359.8 matches 0 and 315 matches -45. The
    /// tolerance is half a degree.
    /// </summary>
    private static bool SameAngle(float a, float b) => Mathf.Abs(Mathf.DeltaAngle(a, b)) < 0.5f;

    [Fact]
    public void DragRotationTurnsAStepPerDragAndTheWholeSequenceSolvesAWrongStepStartsOver()
    {
        BeginMinigameScene();
        BgDragRotation mg = Make<BgDragRotation>("DragRotation");
        mg.circle = Disc("Circle", 0);
        mg.tapRotation = 90;
        mg.degreePerSec = 900;
        mg.sequence = new List<BgDragRotation.Direction> { BgDragRotation.Direction.Right, BgDragRotation.Direction.Left };
        EndScene(mg);

        // From the upper right quarter, a drag up and left turns right; down and right turns left. Held on, it would turn again.
        void Turn(Vector3 to)
        {
            // Hold 0: each turn is a press, one move and an immediate release, then 0.3 s. At 900
            // degrees a second a 90-degree turn takes 0.1 s.
            Drag(0, P(0.5f, 0.5f), to);
            Host.Run(0.3f);
        }
        // The first drag is a right turn, matching the first sequence step, and takes z to 90.
        Turn(P(0, 1.2f));
        Assert.True(SameAngle(90, mg.circle.transform.eulerAngles.z));
        // A second right turn where Left is due is a wrong step, so the sequence starts over.
        Turn(P(0, 1.2f));
        Assert.Empty(completed);

        // This right-then-left pair ends at 0, so the wrong step left the circle at 0 (mod 360): 0
        // + 90 - 90.
        Turn(P(0, 1.2f));
        Turn(P(1.2f, 0));
        Assert.True(SameAngle(0, mg.circle.transform.eulerAngles.z));
        Assert.Equal(new[] { mg.GetComponent<InteractableObject>() }, completed);
    }

    /// <summary>
    /// Builds a one-rotation stage whose target has a 5-degree tolerance and whose completedEvent
    /// calls done.
    /// </summary>
    private static BgDragRotationSequence.RotationSequences Stage(float angle, UnityAction done) => new BgDragRotationSequence.RotationSequences
    {
        rotations = new[] { new BgDragRotationSequence.Rotations { correctRotation = angle, correctAngleOffset = 5 } },
        completedEvent = On(done)
    };

    [Fact]
    public void DragRotationSequenceCountsTheStagesOnlyInOrder()
    {
        BeginMinigameScene();
        BgDragRotationSequence mg = Make<BgDragRotationSequence>("Sequence");
        Transform disc = Disc("Disc", 0).transform;
        mg.rotationObjects = new[] { disc };
        mg.rotationSequences = new[] { Stage(90, () => correct++), Stage(180, () => correct++) };
        mg.completedMinigame = On(() => finished++);
        EndScene(mg);

        // To 180 first: the second stage's angle, out of order.
        Drag(0, P(0.5f, 0), P(0, 0.5f), P(-0.5f, 0));
        Assert.True(SameAngle(180, disc.eulerAngles.z));
        // One step lets the release check run. 180 matches stage 2, but stage 1 is still due, so
        // nothing counts.
        Host.Step();
        Assert.Equal(0, correct);

        // From 180 a sweep from 0 to -90 degrees takes the disc to 90, stage 1's angle.
        Drag(0, P(0.5f, 0), P(0, -0.5f));
        Host.Step();
        Assert.Equal(1, correct);
        // A sweep of +90 takes it on to 180, so stage 2 counts and the minigame finishes.
        Drag(0, P(0.5f, 0), P(0, 0.5f));
        Host.Step();
        Assert.Equal(2, correct);
        Assert.Equal(1, finished);
        Assert.Equal(new[] { mg.GetComponent<InteractableObject>() }, completed);
    }

    [Fact]
    public void DragRotationWNTurnsTheNeighbourWithTheDraggedObjectAndChecksAllOnRelease()
    {
        BeginMinigameScene();
        BgDragRotationWN mg = Make<BgDragRotationWN>("WithNeighbours");
        // A lists B as its neighbour and B lists none, so dragging A turns B but not the other
        // way.
        GameObject a = Disc("A", 0), b = Disc("B", 3);
        mg.obj = new[]
        {
            new BgDragRotationWN.ObjRotation { obj = a, correctAngle = 90, allowedAngleOffset = 5, rotationTime = 0.1f,
                neighbor = new[] { new BgDragRotationWN.Neighbor { neighbor = b.transform } } },
            new BgDragRotationWN.ObjRotation { obj = b, correctAngle = 270, allowedAngleOffset = 5, rotationTime = 0.1f,
                neighbor = new BgDragRotationWN.Neighbor[0] }
        };
        mg.onFinish = On(() => finished++);
        EndScene(mg);

        // The pointer turns from 0 to 45 degrees around A. A follows to 45, and B turns the
        // opposite way to -45.
        Drag(0, P(0.5f, 0), P(0.5f, 0.5f));
        Host.Run(0.3f);
        Assert.True(SameAngle(45, a.transform.eulerAngles.z));
        Assert.True(SameAngle(-45, b.transform.eulerAngles.z));
        // A is at 45 against its 90, so the release check does not finish.
        Assert.Equal(0, finished);

        // A second 45-degree drag takes A to 90 and B to -90, which is 270. Both are within 5
        // degrees, so it finishes.
        Drag(0, P(0.5f, 0), P(0.5f, 0.5f));
        Host.Run(0.3f);
        Assert.True(SameAngle(270, b.transform.eulerAngles.z));
        Assert.Equal(1, finished);
        Assert.Equal(new[] { mg.GetComponent<InteractableObject>() }, completed);
    }

    [Fact]
    public void DragRotationWithLockFollowsOnlyTheAllowedSideAndLocksAtTheAngle()
    {
        BeginMinigameScene();
        BgDragRotationWithLock mg = Disc("Lock", 0).AddComponent<BgDragRotationWithLock>();
        mg.side = BgDragRotationWithLock.Side.CCW;
        mg.correctAngle = 90;
        mg.allowedAngleOffset = 5;
        mg.goToMouseDirTime = 0.1f;
        mg.onFinish = On(() => finished++);
        EndScene(mg);

        // (0.5, -0.5) is a clockwise 45 degrees, the side not allowed for CCW, so the lock stays
        // at 0. The 0.3 s hold exceeds goToMouseDirTime.
        Drag(0.3f, P(0.5f, 0), P(0.5f, -0.5f));
        Assert.True(SameAngle(0, mg.transform.eulerAngles.z));

        // A counterclockwise 90-degree sweep is followed to 90, within the 5-degree offset, so the
        // lock finishes.
        Drag(0.3f, P(0.5f, 0), P(0, 0.5f));
        Assert.True(SameAngle(90, mg.transform.eulerAngles.z));
        Assert.Equal(1, finished);
        Assert.Equal(new[] { mg.GetComponent<InteractableObject>() }, completed);
    }

    [Fact]
    public void CircleTapRotationWNTurnsTheTappedCircleAndItsNeighbourAndAllExactlyRightSolves()
    {
        BeginMinigameScene();
        BgCircleTapRotationWN mg = Make<BgCircleTapRotationWN>("Circles");
        mg.isUsingSelfController = true;
        GameObject a = Disc("A", 0), b = Disc("B", 3);
        mg.circle = new[]
        {
            new BgCircleTapRotationWN.CircleAngle { circle = a, tapRotation = 90, correctAngle = 180, degreePerSec = 900,
                neighbour = new[] { new BgCircleTapRotationWN.Neighbour { neighbour = b.transform, neighbourRotation = 90 } },
                onCorrect = On(() => correct++), onWrong = On(() => wrong++) },
            new BgCircleTapRotationWN.CircleAngle { circle = b, tapRotation = 90, correctAngle = 270, degreePerSec = 900,
                neighbour = new BgCircleTapRotationWN.Neighbour[0], onCorrect = On(() => correct++), onWrong = On(() => wrong++) }
        };
        EndScene(mg);

        // Tapping A turns A to 90 and B to 90. Both are wrong, so each reports once: wrong = 2.
        Host.ClickObject(a);
        Host.Run(0.3f);
        Assert.Equal(2, wrong);
        // A is now at 180, correct. B is at 180, wrong again, so correct = 1 and wrong = 3.
        Host.ClickObject(a);
        Host.Run(0.3f);
        Assert.Equal(new[] { 1, 3 }, new[] { correct, wrong });
        Assert.Empty(completed);

        // B has no neighbours, so this tap turns only B, to 270. Every circle is exactly right and
        // the minigame completes.
        Host.ClickObject(b);
        Host.Run(0.3f);
        Assert.True(SameAngle(270, b.transform.eulerAngles.z));
        Assert.Equal(2, correct);
        Assert.Equal(new[] { mg.GetComponent<InteractableObject>() }, completed);
    }

    [Fact]
    public void SimpleRotateTurnsItsObjectByTheAngleOnEachTapAndFiresItsEvents()
    {
        BeginMinigameScene();
        BgSimpleRotate mg = Disc("Knob", 0).AddComponent<BgSimpleRotate>();
        mg.objectToRotate = new GameObject("Dial");
        mg.angle = 90;
        mg.lerpTime = 0.1f;
        UnityEvent tapped = new UnityEvent();
        tapped.AddListener(() => correct++);
        mg.eventsToInvoke = new List<EventToInvoke> { new EventToInvoke { eventToTrigger = tapped } };
        EndScene(mg);

        Host.ClickObject(mg.gameObject);
        Host.Run(0.3f);
        Host.ClickObject(mg.gameObject);
        Host.Run(0.3f);
        // Two taps of 90 give 180, and each tap invokes the listed event once.
        Assert.True(SameAngle(180, mg.objectToRotate.transform.eulerAngles.z));
        Assert.Equal(2, correct);

        // With useTasks set, the test expects a tap to leave the dial at 180.
        mg.useTasks = true;
        Host.ClickObject(mg.gameObject);
        Host.Run(0.3f);
        Assert.True(SameAngle(180, mg.objectToRotate.transform.eulerAngles.z));
    }

    [Fact]
    public void PuzzleLockMergesOnlyWhenTheSymbolAndItsPieceAreTurnedRightElseThePiecesSlideBack()
    {
        BeginMinigameScene();
        BgPuzzleLock mg = Make<BgPuzzleLock>("PuzzleLock");
        mg.canPlay = true;
        mg.timeToRotateCircle = mg.timeToRotateSelf = mg.timeToMerge = 0.1f;
        Transform symbol = new GameObject("Symbol").transform, piece = new GameObject("Piece").transform;
        piece.SetParent(symbol, false);
        // The piece starts one unit off the symbol's centre, and merging moves it toward local
        // zero.
        piece.localPosition = new Vector3(1, 0, 0);
        mg.symbol = new[]
        {
            new BgPuzzleLock.Symbol { rotateAroundSelfBtn = Disc("Self", 0, -3), rotateCircleBtn = Disc("Circle", 3, -3), symbolToRotate = symbol.gameObject,
                correctAngle = 60, piece = new[] { new BgPuzzleLock.SymbolPiece { piece = piece, correctAngle = 45 } }, onCorrect = On(() => correct++) }
        };
        mg.buttonMergeAll = Disc("Merge", -3, -3);
        mg.reactionOnFinish = new string[0];
        mg.onFinish = On(() => finished++);
        EndScene(mg);

        // The symbol turned right but its piece not yet.
        Host.ClickObject(mg.symbol[0].rotateCircleBtn);
        Host.Run(0.2f);
        Host.ClickObject(mg.buttonMergeAll);
        Host.Run(0.1f);
        // After 0.1 s the piece has started toward the centre.
        Assert.True(piece.localPosition.x < 0.5f);
        Host.Run(0.4f);
        // The piece did not match its angle, so it slides back to (1, 0) and onCorrect does not
        // fire.
        Assert.Equal(new Vector3(1, 0, 0), piece.localPosition);
        Assert.Equal(0, correct);

        // Turning the piece about itself brings it to its right angle too, so the next merge
        // completes.
        Host.ClickObject(mg.symbol[0].rotateAroundSelfBtn);
        Host.Run(0.2f);
        Host.ClickObject(mg.buttonMergeAll);
        Host.Run(0.6f);
        // The piece reaches the symbol's centre. onCorrect and onFinish each fire once.
        Assert.Equal(Vector3.zero, piece.localPosition);
        Assert.Equal(1, correct);
        Assert.Equal(1, finished);
    }

    /// <summary>
    /// Clickable parts with reaction objects under the level's holder, found as a level load finds them
    /// (ReactionController.FindInInteractables); the minigame is the current one, as its zoom zone makes it.
    /// </summary>
    private List<Interfaces.Interactable.ClickEventObject> BuildReactionParts(MiniGameInputController mg, int count)
    {
        Make<ReactionController>("ReactionController");
        AddressablesHolder holder = Make<AddressablesHolder>("Holder");
        Make<LevelManager>("LevelManager").holders = new List<AddressablesHolder> { holder };
        List<Interfaces.Interactable.ClickEventObject> parts = new List<Interfaces.Interactable.ClickEventObject>();
        for (int i = 0; i < count; i++)
        {
            // The parts are children of the level's holder, so FindInInteractables can find them
            // there.
            parts.Add(Make<Interfaces.Interactable.ClickEventObject>("Part" + i, holder.transform));
            parts[i].gameObject.AddComponent<ReactionObject>();
            parts[i].transform.position = new Vector3(3 * i, 0, 0);
        }
        EndScene(mg);
        // Runs after EndScene, once the parts and the LevelManager holding the holder all exist.
        ReactionController.instance.FindInInteractables();
        MinigameController.instance.SetMinigame(mg.GetComponent<MinigameObject>());
        return parts;
    }

    /// <summary>A part's click as its task condition passes it on: the reaction "partNN".</summary>
    private static void ClickPart(int index, float wait = 0.3f)
    {
        // Index 0 gives "part01" and index 1 gives "part02".
        ReactionController.instance.InvokeReaction("part0" + (index + 1));
        Host.Run(wait);
    }

    [Fact]
    public void RotateMinigameTurnsAClickedPartOneSegmentOneAtATimeAndAllAtTheirAnglesFinishes()
    {
        BeginMinigameScene();
        BgRotateMinigame mg = Make<BgRotateMinigame>("RotateMinigame");
        // Four segments make 90 degrees a click.
        mg.rotationSegments = 4;
        List<Interfaces.Interactable.ClickEventObject> parts = BuildReactionParts(mg, 2);
        mg.parts = new List<BgRotateMinigame.RotatePart>
        {
            new BgRotateMinigame.RotatePart { obj = parts[0], correctAngle = 270, rotationCenter = parts[0].gameObject },
            new BgRotateMinigame.RotatePart { obj = parts[1], correctAngle = 180, rotationCenter = parts[1].gameObject }
        };
        mg.EnableMinigame();

        ClickPart(0);
        // A click turns a part one segment the negative way: 0 - 90 gives 270, part 0's angle.
        Assert.True(SameAngle(270, parts[0].transform.eulerAngles.z));
        // A click during a turn is ignored.
        ClickPart(1, 0);
        ClickPart(1);
        // Only one of the two clicks turned part 1, so it stands at 270, not 180.
        Assert.True(SameAngle(270, parts[1].transform.eulerAngles.z));
        Assert.Empty(completed);

        // 270 - 90 gives 180, part 1's angle, and with both parts right the minigame completes.
        ClickPart(1);
        Assert.Equal(new[] { mg.GetComponent<InteractableObject>() }, completed);
    }

    [Fact]
    public void RotateMinigameTurnsAClickedPartAtAHighFrameRateWithTheSlowestSpeed()
    {
        BeginMinigameScene();
        BgRotateMinigame mg = Make<BgRotateMinigame>("RotateMinigame");
        mg.rotationSegments = 4;
        mg.rotationSpeed = 1;
        List<Interfaces.Interactable.ClickEventObject> parts = BuildReactionParts(mg, 1);
        mg.parts = new List<BgRotateMinigame.RotatePart>
        {
            new BgRotateMinigame.RotatePart { obj = parts[0], correctAngle = 180, rotationCenter = parts[0].gameObject }
        };
        mg.EnableMinigame();

        // At 240 frames a second a frame's step, 90 x 1 / 240 degrees, rounds to 0.
        ReactionController.instance.InvokeReaction("part01");
        // One second is run in steps of 1/240 s.
        Host.Run(1f, 1f / 240);
        // Even with the per-frame rounding, the part must end a full segment on: 0 - 90 gives 270.
        Assert.True(SameAngle(270, parts[0].transform.eulerAngles.z));
    }

    [Fact]
    public void PuzzleRotateTurnsAClickedPartOneSegmentAndAllPartsUprightFinishes()
    {
        BeginMinigameScene();
        BgPuzzleRotate mg = Make<BgPuzzleRotate>("PuzzleRotate");
        mg.rotationSegments = 4;
        mg.rotationDuration = 0.1f;
        mg.parts = BuildReactionParts(mg, 2);
        // Angles are set after BuildReactionParts creates the parts, and before EnableMinigame.
        mg.parts[0].transform.eulerAngles = new Vector3(0, 0, 270);
        mg.parts[1].transform.eulerAngles = new Vector3(0, 0, 180);
        mg.EnableMinigame();

        // Here a click turns a part the positive way: part 1 goes from 180 to 270, and part 0 from
        // 270 to 0.
        ClickPart(1);
        ClickPart(0);
        Assert.True(SameAngle(270, mg.parts[1].transform.eulerAngles.z));
        Assert.True(SameAngle(0, mg.parts[0].transform.eulerAngles.z));
        Assert.Empty(completed);

        // 270 + 90 brings part 1 upright too, so every part is at 0 and the minigame completes.
        ClickPart(1);
        Assert.Equal(new[] { mg.GetComponent<InteractableObject>() }, completed);
    }
}
