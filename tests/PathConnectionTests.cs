// Path, connection and pairing puzzles.
using System.Collections.Generic;
using Interfaces.Interactable;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// Builds one small puzzle per test on top of the shared minigame scene, drives it through the host
/// with clicks, taps and pointer drags, and checks both the puzzle's own events and the
/// completeMinigame record. Each setup runs in the same order: begin the scene, build the minigame
/// scene, make the puzzle with a MinigameObject beside it, set its fields and events, then call
/// EndScene, which runs Awake/Start and subscribes the completed list; no input comes before that
/// call. Events are counted through On(...) lambdas into the inherited clicks, finished and wrong
/// counters and into the correct and connected fields declared here. Several tests shadow the
/// inherited Click with a local one that also runs time, so each move plays out before the next.
/// The skip tests call InputManager.MiniGameSkipped with the puzzle's object name, and two of them
/// first register the puzzle with MinigameController.
/// </summary>
public class PathConnectionTests : MinigameTest
{
    [Fact]
    public void WireDotsALineOverSameColouredDotsLightsThemAndAllLitWinsButALineCrossingAnotherColourIsRejected()
    {
        // One column of four dots one unit apart: red, red, blue, blue.
        Host.BeginScene();
        BuildMinigameScene();
        BgWireDots dots = Make<BgWireDots>("WireDots");
        // Added by hand because this test calls the plain EndScene and not the generic overload
        // that adds it.
        dots.gameObject.AddComponent<MinigameObject>();
        dots.canPlay = true;
        // The asserts read dot i as grid[0, i], so grid[0, 0] and grid[0, 1] are the two red dots.
        dots.gridSize = new Vector2(1, 4);
        dots.dotObjectsParent = Child(dots.transform, "Dots", Vector3.zero);
        string[] colours = { "Red", "Red", "Blue", "Blue" };
        for (int i = 0; i < 4; i++)
        {
            // Dot i sits at local (i, 0) under a parent at the origin, so its world x equals its
            // index, and its box collider lets a drag hit it; each dot gets a Glow fader child.
            Transform dot = Child(dots.dotObjectsParent, colours[i], new Vector3(i, 0, 0), true);
            Fader(dot, "Glow", Vector3.zero);
        }
        // One sample per colour, each pointing at the first dot of that colour: child 0 for red
        // and child 2 for blue.
        dots.samplePrefabs = new[] { new BgWireDots.Dots { color = "red", dotObject = dots.dotObjectsParent.GetChild(0) },
            new BgWireDots.Dots { color = "blue", dotObject = dots.dotObjectsParent.GetChild(2) } };
        dots.arrowPrefab = new GameObject("Arrow", typeof(SpriteRenderer));
        dots.completed = On(() => finished++);
        // Runs Awake/Start and subscribes completed; the grid is only asserted after this.
        EndScene();

        // Dragging from the red dot at x 0 straight onto the blue dot at x 2 leaves both reds
        // unlit.
        Drag(new Vector3(0, 0), new Vector3(2, 0));
        Assert.False(dots.grid[0, 0].isSelected);
        Assert.False(dots.grid[0, 1].isSelected);

        // Joining the two reds lights both but leaves the blues dark, so there is no win yet.
        Drag(new Vector3(0, 0), new Vector3(1, 0));
        Assert.True(dots.grid[0, 0].isSelected && dots.grid[0, 1].isSelected);
        Assert.Equal(0, finished);
        // The blue pair is drawn in reverse, from x 3 to x 2; with all four dots lit, completed
        // fires once and the minigame completes once.
        Drag(new Vector3(3, 0), new Vector3(2, 0));
        Assert.Equal(1, finished);
        Assert.Equal(new InteractableObject[] { dots.GetComponent<MinigameObject>() }, completed);
    }

    [Fact]
    public void VisitOnceTheTokenWalksUnusedLinesGettingStuckResetsAndUsingEveryLineWins()
    {
        // Dots A (0,1), B (1,1), C (0,0), D (1,0); lines A-B, B-C, C-A and C-D; the token starts on C.
        int resets = 0;
        Host.BeginScene();
        BuildMinigameScene();
        BgVisitOnce visit = Make<BgVisitOnce>("VisitOnce");
        visit.gameObject.AddComponent<MinigameObject>();
        visit.canPlay = true;
        // These positions double as click targets: the local Click(i) below presses at[i], the
        // world position of dot i.
        Vector3[] at = { new Vector3(0, 1), new Vector3(1, 1), new Vector3(0, 0), new Vector3(1, 0) };
        Transform[] dot = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            dot[i] = Child(visit.transform, "ABCD"[i].ToString(), at[i], true);
        }
        // The token starts parented to C, and its parent is how the asserts tell which dot it
        // stands on.
        visit.token = Child(dot[2], "Token", Vector3.zero);
        List<BgVisitOnce.NeighborState>[] links = { new(), new(), new(), new() };
        // Each line is added to both endpoints' lists in edge order, so C's list is B (BC), A
        // (CA), D (CD), and neighbor[2].neighbor[2] is the C-D line.
        foreach (string edge in new[] { "AB", "BC", "CA", "CD" })
        {
            GameObject line = new GameObject("Line" + edge, typeof(SpriteRenderer), typeof(BgSpriteFader));
            // A line starts hidden, and its activeSelf is what the asserts read after a reset.
            line.SetActive(false);
            // Subtracting 'A' turns a letter into its dot index: "CA" gives a = 2 and b = 0.
            int a = edge[0] - 'A', b = edge[1] - 'A';
            links[a].Add(new BgVisitOnce.NeighborState { neighbor = dot[b], connectingLine = line });
            links[b].Add(new BgVisitOnce.NeighborState { neighbor = dot[a], connectingLine = line });
        }
        // Slot i ties dot i to its neighbour list, in the same index order as dot.
        visit.neighbor = new BgVisitOnce.Slot[4];
        for (int i = 0; i < 4; i++)
        {
            visit.neighbor[i] = new BgVisitOnce.Slot { dot = dot[i], neighbor = links[i].ToArray() };
        }
        visit.onReset = On(() => resets++);
        visit.onFinish = On(() => finished++);
        EndScene();
        // Shadows the inherited Click; a second of run time lets the token's move finish before
        // the next press.
        void Click(int i)
        {
            Host.ClickWorld(at[i]);
            Host.Run(1f);
        }

        // Into the dead end D with lines left: everything resets and the token is back on C.
        Click(3);
        // C to D uses C-D, and D has no other line while three are unused, so onReset fires once,
        // the token returns to C and the C-D line is hidden again.
        Assert.Equal(1, resets);
        Assert.Same(dot[2], visit.token.parent);
        Assert.False(visit.neighbor[2].neighbor[2].connectingLine.activeSelf);

        // A used line is refused.
        Click(0);
        // C to A uses C-A, and going back from A to C would reuse it, so the token stays on A.
        Click(2);
        Assert.Same(dot[0], visit.token.parent);

        // A-B, B-C and C-D walk the three unused lines; with C-A already used every line is taken,
        // so the walk ends on D with one finish and no new reset.
        Click(1);
        Click(2);
        Click(3);
        Assert.Same(dot[3], visit.token.parent);
        Assert.Equal((1, 1), (resets, finished));
        Assert.Equal(new InteractableObject[] { visit.GetComponent<MinigameObject>() }, completed);
    }

    [Fact]
    public void TriangleColorDrawingEachEdgeOnceColoursTheTriangleAndWinsAfterAResetClearsTheDrawing()
    {
        int restarts = 0;
        Host.BeginScene();
        BuildMinigameScene();
        BgVisitOnceTriangleColor game = Make<BgVisitOnceTriangleColor>("TriangleColor");
        game.gameObject.AddComponent<MinigameObject>();
        game.canPlay = true;
        // Moves of 0.2 s finish inside each 0.5 s Click below.
        game.objectMoveDuration = 0.2f;
        Vector3[] at = { new Vector3(0, 0), new Vector3(2, 0), new Vector3(1, 2) };
        Transform[] point = new Transform[3], path = new Transform[3];
        Transform triangle = Child(game.transform, "Triangle", new Vector3(1, 1));
        for (int i = 0; i < 3; i++)
        {
            point[i] = Child(game.transform, "Point" + i, at[i], true);
            path[i] = Child(game.transform, "Path" + i, Vector3.zero);
            Fader(path[i], "Line", Vector3.zero);
            // Each path gets a Line fader, and the triangle gets one Colour fader per edge.
            Fader(triangle, "Colour" + i, Vector3.zero);
        }
        // Path i joins point i and point i + 1.
        game.points = new BgVisitOnceTriangleColor.Points[3];
        // Point i's neighbours are point i + 1 over path i and point i + 2 over path (i + 2) % 3,
        // the path joining i + 2 back to i; for point 0 that is point 1 over path 0 and point 2
        // over path 2.
        for (int i = 0; i < 3; i++)
        {
            game.points[i] = new BgVisitOnceTriangleColor.Points { pointObject = point[i], neightbourPoints = new[] {
                new BgVisitOnceTriangleColor.NeighbourPoint { neighbourPointObject = point[(i + 1) % 3], neighbourPointPath = path[i] },
                new BgVisitOnceTriangleColor.NeighbourPoint { neighbourPointObject = point[(i + 2) % 3], neighbourPointPath = path[(i + 2) % 3] } } };
        }
        // All three paths bound the single triangle, and it needs all three active.
        game.triangles = new[] { new BgVisitOnceTriangleColor.Triangles { triangleObject = triangle, edgePaths = path, activeEdgesAmountWin = 3 } };
        game.startPoint = point[0];
        // The pen starts on point 0, the start point; its position is what the asserts check.
        game.moveObject = Child(game.transform, "Pen", at[0]);
        // The reset button sits at (5, 0), clear of the three points.
        game.resetButton = Child(game.transform, "Reset", new Vector3(5, 0), true);
        game.restart = On(() => restarts++);
        game.completed = On(() => finished++);
        EndScene();
        void Click(Vector3 p)
        {
            Host.ClickWorld(p);
            Host.Run(0.5f);
        }

        // Moving from 0 to 1 over path 0 moves the pen; going back from 1 to 0 would reuse path 0
        // and is refused, so the pen stays on point 1.
        Click(at[1]);
        Assert.Equal(at[1], game.moveObject.position);
        Click(at[0]);
        Assert.Equal(at[1], game.moveObject.position);
        // The reset press returns the pen to point 0, fires restart once and clears pathTaken on
        // point 0's link to point 1.
        Click(new Vector3(5, 0));
        Assert.Equal(at[0], game.moveObject.position);
        Assert.False(game.points[0].neightbourPoints[0].pathTaken);

        // The route 0, 1, 2, 0 draws paths 0, 1 and 2 once each, and the closing edge brings the
        // single win.
        Click(at[1]);
        Click(at[2]);
        Assert.Equal(0, finished);
        Click(at[0]);
        Assert.Equal((1, 1), (restarts, finished));
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    [Fact]
    public void WorldDirectionsStepsFollowingTheRouteWinAndAWrongRouteResetsAfterItsLength()
    {
        int resets = 0;
        Host.BeginScene();
        BuildMinigameScene();
        BgWorldDirections game = Make<BgWorldDirections>("WorldDirections");
        game.gameObject.AddComponent<MinigameObject>();
        // Moves of 0.2 s finish inside each 0.5 s Click below.
        game.moveTime = 0.2f;
        // A 2x2 grid of cells one unit apart; the route from the top-left cell is east, then south.
        game.slot = new BgWorldDirections.Slots[2];
        for (int r = 0; r < 2; r++)
        {
            game.slot[r].slot = new BgWorldDirections.Slot[2];
            for (int c = 0; c < 2; c++)
            {
                // Cell (r, c) sits at (c, -r), so row 1 lies below row 0 and a press at that
                // position hits the cell's collider.
                Transform cell = Child(game.transform, "Cell" + r + c, new Vector3(c, -r), true);
                game.slot[r].slot[c] = new BgWorldDirections.Slot { slot = cell, glow = Fader(cell, "Glow", Vector3.zero) };
            }
        }
        // In front of its cell, so a press on it hits the token.
        game.token = Child(game.slot[0].slot[0].slot, "Token", new Vector3(0, 0, -1), true);
        // winSequence lists the cells after the start: east to (0,1), then south to (1,1).
        game.winSequence = new[] { game.slot[0].slot[1].slot, game.slot[1].slot[1].slot };
        game.onReset = On(() => resets++);
        game.onFinish = On(() => finished++);
        EndScene();
        // Shadows the inherited Click, pressing the cell's world position and letting the move
        // finish.
        void Click(int r, int c)
        {
            Host.ClickWorld(new Vector3(c, -r));
            Host.Run(0.5f);
        }

        // South then east ends on the goal by the wrong route; a diagonal click is ignored.
        Click(0, 0);
        Click(1, 1);
        Assert.Same(game.slot[0].slot[0].slot, game.token.parent);
        // South to (1,0) and then east to (1,1) is two moves, the length of winSequence, but not
        // its cells, so onReset fires once and the token goes back to (0,0).
        Click(1, 0);
        Click(1, 1);
        Assert.Equal(1, resets);
        Assert.Same(game.slot[0].slot[0].slot, game.token.parent);

        // The token is pressed again, then moved east and south along winSequence; it ends on
        // (1,1) and the single win fires with no further reset.
        Click(0, 0);
        Click(0, 1);
        Click(1, 1);
        Assert.Same(game.slot[1].slot[1].slot, game.token.parent);
        Assert.Equal((1, 1), (resets, finished));
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    [Fact]
    public void MagnetBallHittingTheLabyrinthEdgeReturnsTheBallAndReachingTheFinishWins()
    {
        int edges = 0;
        Host.BeginScene();
        BuildMinigameScene();
        Transform board = new GameObject("Board").transform;
        // The ball is a dynamic body under the board, so its local position is measured from the
        // board's origin.
        GameObject ball = new GameObject("Ball", typeof(Rigidbody2D));
        ball.transform.SetParent(board, false);
        CircleCollider2D body = ball.AddComponent<CircleCollider2D>();
        body.radius = 0.2f;
        // The 0.2 trigger radius means the ball meets the wall's lower edge at y 1 when its centre
        // reaches y 0.8.
        body.isTrigger = true;
        BgMagnetBall magnet = ball.AddComponent<BgMagnetBall>();
        ball.AddComponent<MinigameObject>();
        magnet.canPlay = true;
        magnet.moveSpeed = 5f;
        // Magnets east (3,0) and north (0,3); a wall at y 1..2 on the way north, the finish at x 2 on the way east.
        magnet.magnetParentObject = Child(board, "Magnets", Vector3.zero);
        Child(magnet.magnetParentObject, "East", new Vector3(3, 0), true);
        Child(magnet.magnetParentObject, "North", new Vector3(0, 3), true);
        // The polygon spans x -1 to 1 and y 1 to 2, a band across the way north but not across the
        // way east along y 0.
        magnet.labyrinth = Child(board, "Labyrinth", Vector3.zero).gameObject.AddComponent<PolygonCollider2D>();
        magnet.labyrinth.points = new[] { new Vector2(-1, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(-1, 2) };
        magnet.finishPoint = Child(board, "Finish", new Vector3(2, 0), true).gameObject;
        magnet.checkPointsParentObject = Child(board, "CheckPoints", Vector3.zero).gameObject;
        magnet.hitEdge = On(() => edges++);
        magnet.completed = On(() => finished++);
        EndScene();

        // Pressing the north magnet sends the ball up at 5 units a second, so it meets the band
        // well within the second; hitEdge fires and the ball is put back at its local start.
        Host.ClickWorld(new Vector3(0, 3));
        Host.Run(1f);
        Assert.Equal(1, edges);
        Assert.Equal(Vector3.zero, ball.transform.localPosition);

        // The finish box spans x 1.5 to 2.5, so an x under 2.5 shows the ball did not run on to
        // the magnet at x 3; there is one finish and still only one edge hit.
        Host.ClickWorld(new Vector3(3, 0));
        Host.Run(1f);
        Assert.True(ball.transform.position.x < 2.5f);
        Assert.Equal((1, 1), (edges, finished));
        Assert.Equal(new InteractableObject[] { magnet.GetComponent<MinigameObject>() }, completed);
    }

    /// <summary>
    /// Counters for the correct-pair and connect events of the pair and wheel builders below,
    /// beside the inherited clicks, finished and wrong.
    /// </summary>
    private int correct, connected;

    /// <summary>Cards A1, A2, B1, B2 one unit apart.</summary>
    private BgPairConnect BuildPairConnect()
    {
        Host.BeginScene();
        BuildMinigameScene();
        BgPairConnect game = Make<BgPairConnect>("PairConnect");
        game.gameObject.AddComponent<MinigameObject>();
        game.pair = new BgPairConnect.Pair[2];
        for (int i = 0; i < 2; i++)
        {
            // Pair i puts its first card at x 2i and its second at x 2i + 1, giving A1 at 0, A2 at
            // 1, B1 at 2 and B2 at 3.
            game.pair[i] = new BgPairConnect.Pair { first = Child(game.transform, "AB"[i] + "1", new Vector3(2 * i, 0), true),
                second = Child(game.transform, "AB"[i] + "2", new Vector3(2 * i + 1, 0), true),
                onSelectFirst = None(), onDeselectFirst = None(), onSelectSecond = None(), onDeselectSecond = None(), onConnect = On(() => connected++) };
        }
        // Counts every press the puzzle accepts, so ignored presses are left out of clicks.
        game.onClick = On(() => clicks++);
        game.onCorrectPair = On(() => correct++);
        game.onIncorrectPair = On(() => wrong++);
        game.onFinish = On(() => finished++);
        EndScene();
        return game;
    }

    [Fact]
    public void PairConnectMatchingCardsConnectAndAllPairsWinWhileWrongPairsAndTheSameCardTwiceAreIncorrect()
    {
        BgPairConnect game = BuildPairConnect();
        // Presses every x in turn and then runs 0.2 s once for the whole batch.
        void Click(params float[] xs)
        {
            foreach (float x in xs)
            {
                Host.ClickWorld(new Vector3(x, 0));
            }
            Host.Run(0.2f);
        }

        // A1 then B1 is a wrong pair, and A1 twice is also wrong, which makes two incorrect and
        // none correct.
        Click(0, 2);
        Click(0, 0);
        Assert.Equal((0, 2), (correct, wrong));

        // A1 then A2 connects pair 0.
        Click(0, 1);
        Assert.True(game.pair[0].isConnected);
        // The connected A2 is ignored, so B1 is the first card of the next pair.
        Click(1, 2, 3);
        // Nine presses give eight onClick calls because the press on the connected A2 is not
        // counted; B1 and B2 then make the second correct pair.
        Assert.Equal((2, 2, 8), (correct, wrong, clicks));
        Assert.Equal(1, finished);
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    [Fact]
    public void PairConnectSkippingTheOpenMinigameConnectsEveryPairAndFinishes()
    {
        BgPairConnect game = BuildPairConnect();
        // Registers the puzzle as the open minigame, which the skip acts on.
        MinigameController.instance.SetMinigame(game.GetComponent<MinigameObject>());

        // The name passed is the object name given to Make.
        InputManager.instance.MiniGameSkipped("PairConnect");
        // Half a second after the skip the minigame has not completed; by one second both pairs
        // have fired onConnect and it has completed once.
        Host.Run(0.5f);
        Assert.Empty(completed);
        Host.Run(0.5f);
        Assert.Equal(2, connected);
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    /// <summary>Cards A1, B1 (first) and A2, B2 (second) one unit apart, each with its highlight as child 0; the pairs are in the scene.</summary>
    private BgMinigamePairs BuildMinigamePairs()
    {
        Host.BeginScene();
        BuildMinigameScene();
        // The InteractableCollection object the cards' InteractableCollection components work
        // with.
        Make<BgInteractableCollection>("InteractableCollection");
        BgMinigamePairs pairs = Make<BgMinigamePairs>("Pairs");
        pairs.gameObject.AddComponent<MinigameObject>();
        pairs.inScene = true;
        string[] names = { "A1", "B1", "A2", "B2" };
        GameObject[] card = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            card[i] = Child(pairs.transform, names[i], new Vector3(i, 0), true).gameObject;
            // Each card gets an InteractableCollection and an Animator; its child 0, the
            // highlight, starts hidden.
            card[i].AddComponent<InteractableCollection>();
            card[i].AddComponent<Animator>();
            Child(card[i].transform, "Highlight", Vector3.zero).gameObject.SetActive(false);
        }
        // Index i of firstPairs and secondPairs forms pair i: A1 with A2, and B1 with B2.
        pairs.firstPairs = new List<GameObject> { card[0], card[1] };
        pairs.secondPairs = new List<GameObject> { card[2], card[3] };
        pairs.onCorrectPair = On(() => correct++);
        pairs.onIncorrectPair = On(() => wrong++);
        EndScene();
        return pairs;
    }

    [Fact]
    public void MinigamePairsFindingEveryPairFinishesTheOpenMinigameAndAMismatchDeselects()
    {
        BgMinigamePairs pairs = BuildMinigamePairs();
        // Presses every x in turn, then runs one second for the match or mismatch to play out.
        void Click(params float[] xs)
        {
            foreach (float x in xs)
            {
                Host.ClickWorld(new Vector3(x, 0));
            }
            Host.Run(1f);
        }

        // A1 with B2 is a mismatch, giving one incorrect, and A1's highlight is switched off
        // again.
        Click(0, 3);
        Assert.Equal(1, wrong);
        Assert.False(pairs.firstPairs[0].transform.GetChild(0).gameObject.activeSelf);
        // A1 with A2 removes pair 0, but pair 1 remains, so nothing has completed yet.
        Click(0, 2);
        Assert.Equal(new List<int> { 0 }, pairs.removedIndexes);
        Assert.Empty(completed);

        // B1 with B2 removes the last pair, which gives two correct, still one wrong, and one
        // completion.
        Click(1, 3);
        Assert.Equal((2, 1), (correct, wrong));
        Assert.Equal(new InteractableObject[] { pairs.GetComponent<MinigameObject>() }, completed);
    }

    [Fact]
    public void MinigamePairsSkippingTheOpenMinigameRemovesTheRemainingPairs()
    {
        BgMinigamePairs pairs = BuildMinigamePairs();

        // There is no SetMinigame call here; skipping by name alone removes both pairs in order
        // and fires onCorrectPair for each.
        InputManager.instance.MiniGameSkipped("Pairs");
        Host.Run(1.5f);
        Assert.Equal(new List<int> { 0, 1 }, pairs.removedIndexes);
        Assert.Equal(2, correct);
        // The skip finishes it at once, and the last removed pair once more.
        Assert.Contains(pairs.GetComponent<MinigameObject>(), completed);
    }

    [Fact]
    public void TubesPuzzleAPipeJoiningTheTwoRedEndsColoursThemAndWinsWhileADropOnAnEndGoesBackToThePile()
    {
        Host.BeginScene();
        BuildMinigameScene();
        BgTubesPuzzle game = Make<BgTubesPuzzle>("TubesPuzzle");
        game.gameObject.AddComponent<MinigameObject>();
        game.canPlay = true;
        // A 3x3 grid, cell (i, j) at (j, -i); red ends at (0,0) facing right and (0,2) facing left.
        game.gridWidthAndHeight = new Vector2(3, 3);
        game.slots = new BgTubesPuzzle.Slots[9];
        for (int k = 0; k < 9; k++)
        {
            // Slot k sits at (k % 3, -(k / 3)); only slots 0 and 2 are red ends, with slot 1
            // between them.
            bool end = k == 0 || k == 2;
            BgTubesPuzzle.Sides facing = k == 0 ? BgTubesPuzzle.Sides.right : k == 2 ? BgTubesPuzzle.Sides.left : BgTubesPuzzle.Sides.none;
            game.slots[k] = new BgTubesPuzzle.Slots { slot = Child(game.transform, "Slot" + k, new Vector3(k % 3, -(k / 3)), true),
                isStartOrEndSlot = end, color = end ? "red" : "", currentColor = "", StartOrEndPipeDirection = facing };
        }
        // The piece sample carries its sprite on a child.
        GameObject straight = new GameObject("Straight");
        Child(straight.transform, "Sprite", Vector3.zero).gameObject.AddComponent<SpriteRenderer>();
        // Both counter holders sit at (5, 5), off the grid, with three digit children each.
        Transform current = Child(game.transform, "Current", new Vector3(5, 5)), available = Child(game.transform, "Available", new Vector3(5, 5));
        for (int d = 0; d < 3; d++)
        {
            Child(current, "Digit" + d, Vector3.zero);
            Child(available, "Digit" + d, Vector3.zero);
        }
        // A single pile at (0, -4) of two straight left-right pieces.
        game.pieces = new[] { new BgTubesPuzzle.Pieces { piecesPileClick = Child(game.transform, "Pile", new Vector3(0, -4), true), pieceSample = straight,
            availableAmount = 2, currentAmountDigitsHolder = current, availableAmountDigitsHolder = available,
            sideA = BgTubesPuzzle.Sides.left, sideB = BgTubesPuzzle.Sides.right } };
        game.colorBlocks = new[] { new BgTubesPuzzle.ColorBlocks { colorName = "red", colorBlockSample = new GameObject("RedBlock") } };
        game.completed = On(() => finished++);
        EndScene();

        // A piece dropped on the end slot 0 leaves that slot with no children, and the current
        // counter stays on digit child 2.
        Drag(new Vector3(0, -4), new Vector3(0, 0), new Vector3(0, 0));
        Assert.Equal(0, game.slots[0].slot.childCount);
        Assert.True(current.GetChild(2).gameObject.activeSelf);

        // A straight in slot 1 faces left and right onto both red ends: the current counter moves
        // to digit child 1, slot 1's second child is a clone of the red block, and the win fires
        // once.
        Drag(new Vector3(0, -4), new Vector3(1, 0), new Vector3(1, 0));
        Assert.True(current.GetChild(1).gameObject.activeSelf);
        Assert.Equal("RedBlock(Clone)", game.slots[1].slot.GetChild(1).name);
        Assert.Equal(1, finished);
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    [Fact]
    public void TubesPuzzleOnAWideGridAPathWhoseColourRunsAgainstTheScanStillColoursAndWinsOnItsLastPiece()
    {
        Host.BeginScene();
        BuildMinigameScene();
        BgTubesPuzzle game = Make<BgTubesPuzzle>("TubesPuzzle");
        game.gameObject.AddComponent<MinigameObject>();
        game.canPlay = true;
        // 5 wide and 3 high, cell (i, j) at (j, -i); red ends at (0,4) and (2,4), both facing left, joined by a U
        // through column 0, so the colour has to run leftwards from both ends.
        game.gridWidthAndHeight = new Vector2(5, 3);
        game.slots = new BgTubesPuzzle.Slots[15];
        for (int k = 0; k < 15; k++)
        {
            // Cell k sits at (k % 5, -(k / 5)); the red ends are slot 4 at the top right and slot
            // 14 at the bottom right.
            bool end = k == 4 || k == 14;
            game.slots[k] = new BgTubesPuzzle.Slots { slot = Child(game.transform, "Slot" + k, new Vector3(k % 5, -(k / 5)), true),
                isStartOrEndSlot = end, color = end ? "red" : "", currentColor = "", StartOrEndPipeDirection = end ? BgTubesPuzzle.Sides.left : BgTubesPuzzle.Sides.none };
        }
        Transform current = Child(game.transform, "Current", new Vector3(9, 9)), available = Child(game.transform, "Available", new Vector3(9, 9));
        // Seven digit children in each counter holder.
        for (int d = 0; d < 7; d++)
        {
            Child(current, "Digit" + d, Vector3.zero);
            Child(available, "Digit" + d, Vector3.zero);
        }
        // Pile n sits at (2n, -5) with its own sample, and every pile shares the two counter
        // holders.
        BgTubesPuzzle.Pieces Pile(int n, int amount, BgTubesPuzzle.Sides a, BgTubesPuzzle.Sides b)
        {
            GameObject sample = new GameObject("Piece" + n);
            Child(sample.transform, "Sprite", Vector3.zero).gameObject.AddComponent<SpriteRenderer>();
            return new BgTubesPuzzle.Pieces { piecesPileClick = Child(game.transform, "Pile" + n, new Vector3(2 * n, -5), true), pieceSample = sample,
                availableAmount = amount, currentAmountDigitsHolder = current, availableAmountDigitsHolder = available, sideA = a, sideB = b };
        }
        // The six straights fill slots 1, 2, 3, 11, 12 and 13 exactly; the right-down corner goes
        // to slot 0, the vertical piece to slot 5 and the up-right corner to slot 10.
        game.pieces = new[] { Pile(0, 6, BgTubesPuzzle.Sides.left, BgTubesPuzzle.Sides.right), Pile(1, 1, BgTubesPuzzle.Sides.up, BgTubesPuzzle.Sides.down),
            Pile(2, 1, BgTubesPuzzle.Sides.right, BgTubesPuzzle.Sides.down), Pile(3, 1, BgTubesPuzzle.Sides.up, BgTubesPuzzle.Sides.right) };
        game.colorBlocks = new[] { new BgTubesPuzzle.ColorBlocks { colorName = "red", colorBlockSample = new GameObject("RedBlock") } };
        game.completed = On(() => finished++);
        EndScene();

        // Presses on the pile, holds over slot k for two frames and releases there.
        void Place(int pile, int k) => Drag(game.pieces[pile].piecesPileClick.position, game.slots[k].slot.position, game.slots[k].slot.position);
        // The U first, then the piece beside the lower end, and last the one beside the upper end.
        Place(0, 1);
        Place(0, 2);
        Place(2, 0);
        Place(1, 5);
        Place(3, 10);
        Place(0, 11);
        Place(0, 12);
        Place(0, 13);
        // With slot 3 still empty, the upper end is cut off, so there is no win even though the
        // lower end already reaches the U.
        Assert.Equal(0, finished);
        // The sixth straight, beside the upper end, closes the path: the win fires once and slot
        // 5, the middle of the U, gets a red block clone.
        Place(0, 3);
        Assert.Equal(1, finished);
        Assert.Equal("RedBlock(Clone)", game.slots[5].slot.GetChild(1).name);
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    /// <summary>One row of wheels one unit apart, as the grid generator leaves them: red, plain, red.</summary>
    private BgWheelsAndRopes BuildWheels()
    {
        Host.BeginScene();
        BuildMinigameScene();
        BgWheelsAndRopes game = Make<BgWheelsAndRopes>("WheelsAndRopes");
        game.gameObject.AddComponent<MinigameObject>();
        // A 100 by 100 texture at Sprite.Create's default of 100 pixels per unit makes each sprite
        // one world unit wide, matching the one-unit spacing of the wheels.
        Sprite unit = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        game.rope = new GameObject("Rope", typeof(SpriteRenderer), typeof(Animator));
        game.rope.GetComponent<SpriteRenderer>().sprite = unit;
        game.defaultTokenToSpawn = new GameObject("Token", typeof(SpriteRenderer));
        game.defaultTokenToSpawn.GetComponent<SpriteRenderer>().sprite = unit;
        game.ropeContainer = Child(game.transform, "Ropes", Vector3.zero);
        game.resetButton = Child(game.transform, "Reset", new Vector3(0, -3), true).gameObject;
        // One special-wheel entry with its connect counted; its spin and animator lists start
        // empty.
        game.specialsToSpawn.Add(new BgWheelsAndRopes.SpecialWheel { onConnect = On(() => connected++), onDeconnect = On(() => { }),
            spin = new List<Transform>(), ropeAnim = new List<Animator>() });
        game.gridParent = Child(game.transform, "Grid", Vector3.zero);
        for (int j = 0; j < 3; j++)
        {
            // The wheels sit at x 0, 1 and 2 with grid position (0, j); wheels 0 and 2 are special
            // and the middle one is plain.
            Transform wheel = Child(game.gridParent, "Wheel" + j, new Vector3(j, 0), true);
            wheel.gameObject.AddComponent<SpriteRenderer>().sprite = unit;
            BgWheelsAndRopesWheel w = wheel.gameObject.AddComponent<BgWheelsAndRopesWheel>();
            w.isSpecial = j != 1;
            w.gridPosition = new Vector2(0, j);
            w.wheelsMgController = game;
        }
        game.onFinish = On(() => finished++);
        EndScene();
        return game;
    }

    [Fact]
    public void WheelsAndRopesARopeDrawnThroughNeighbouringWheelsJoiningTheTwoRedWheelsWins()
    {
        BgWheelsAndRopes game = BuildWheels();

        // A rope dragged from one red wheel straight onto the other, two cells away, does not connect.
        Drag(Vector3.zero, new Vector3(2, 0));
        Assert.Equal(0, connected);

        // Drawn through the plain wheel between them, the rope joins both red wheels: there is one
        // connect, IsFinished is true, onFinish fires once and the minigame completes once.
        Drag(Vector3.zero, new Vector3(1, 0), new Vector3(2, 0));
        Assert.Equal(1, connected);
        Assert.True(game.IsFinished);
        Assert.Equal(1, finished);
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    [Fact]
    public void WheelsAndRopesSkippingTheOpenMinigameDrawsTheRedChainAndFinishes()
    {
        BgWheelsAndRopes game = BuildWheels();
        // Fills redWheels with every wheel under the grid, the plain middle one included, in
        // hierarchy order.
        game.redWheels = new List<BgWheelsAndRopesWheel>(game.gridParent.GetComponentsInChildren<BgWheelsAndRopesWheel>());
        MinigameController.instance.SetMinigame(game.GetComponent<MinigameObject>());

        InputManager.instance.MiniGameSkipped("WheelsAndRopes");
        // Six seconds give the skip time to draw the chain; completion is checked with Contains
        // rather than as an exact list.
        Host.Run(6f);
        Assert.Equal(1, connected);
        Assert.True(game.IsFinished);
        Assert.Contains(game.GetComponent<MinigameObject>(), completed);
    }
}
