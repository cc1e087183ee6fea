// Sliding and token-moving puzzles (tile, block and token slides, BgSokoban with BgPathFinder, tokens on Bezier paths).
using System.Collections.Generic;
using Bezier.BezierAnimation;
using UnityEngine;
using UnityEngine.Events;
using UnityStandIn;
using Xunit;

public class SlidingPuzzleTests : MinigameTest
{
    /// <summary>
    /// Shared by the sokoban tests: BuildSokoban fills it, and Cell and Click read it, so each
    /// sokoban test must call BuildSokoban before using either helper.
    /// </summary>
    private BgSokoban sokoban;

    /// <summary>A sokoban grid, one string a row: D dolly, B crate, W wall, F finish, . free (cells one unit apart).</summary>
    private void BuildSokoban(params string[] rows)
    {
        Host.BeginScene();
        BuildInput();
        sokoban = Make<BgSokoban>("Sokoban");
        // The row count comes from the number of strings and the column count from the first
        // string, so every row must have that length or Cell's r * col + c index stops matching;
        // an empty rows array fails at rows[0].
        sokoban.row = rows.Length;
        sokoban.col = rows[0].Length;
        List<BgSokoban.Field> fields = new List<BgSokoban.Field>();
        // Fields are added row by row, left to right, so a cell's array index is r * col + c. For
        // example, in a 3 x 5 grid cell (1, 4) is field 9.
        for (int r = 0; r < rows.Length; r++)
        {
            for (int c = 0; c < rows[r].Length; c++)
            {
                char k = rows[r][c];
                Transform cell = new GameObject("Cell" + r + c).transform;
                cell.SetParent(sokoban.transform, false);
                // Columns run right and rows run down, one unit apart, so cell (1, 4) sits at
                // local (4, -1).
                cell.localPosition = new Vector3(c, -r, 0);
                // Only walls go without a BoxCollider2D. Every other cell gets one, including
                // dolly, crate and finish cells.
                if (k != 'W')
                {
                    cell.gameObject.AddComponent<BoxCollider2D>();
                }
                if (k == 'D' || k == 'B')
                {
                    // The dolly or crate becomes the cell's only child, child 0. That is how tests
                    // fetch a crate, and a move is checked by the piece's new parent.
                    new GameObject(k == 'D' ? "Dolly" : "Crate").transform.SetParent(cell, false);
                }
                if (k == 'D')
                {
                    // The dolly is stored as the child object, not its cell, so its parent shows
                    // which cell it stands on.
                    sokoban.dolly = cell.GetChild(0);
                }
                // 'D' and 'B' cells are typed Free just like '.', so only 'W' yields Blocked.
                // isFinish is true only for 'F'.
                fields.Add(new BgSokoban.Field { field = cell, type = k == 'W' ? BgSokoban.Type.Blocked : BgSokoban.Type.Free, isFinish = k == 'F' });
            }
        }
        sokoban.field = fields.ToArray();
        // Each callback bumps a counter field, and the tests assert on clicks and finished to see
        // what the puzzle reported.
        sokoban.onClick = On(() => clicks++);
        sokoban.onFinish = On(() => finished++);
        Host.EndScene();
        Host.Step();
    }

    private Transform Cell(int r, int c) => sokoban.field[r * sokoban.col + c].field;

    private void Click(int r, int c) => Host.ClickObject(Cell(r, c).gameObject);

    [Fact]
    public void TheDollyWalksTheFoundPathAndPushingTheLastCrateOntoItsTargetSolves()
    {
        // Dolly at (0, 0), one crate at (1, 4) and the finish directly below it at (2, 4).
        BuildSokoban("D....", "....B", "....F");
        Transform dolly = sokoban.dolly, crate = Cell(1, 4).GetChild(0);

        // The shortest path is the top row, four cells of 0.5 s; any longer one is still walking at 2.2 s.
        Click(0, 4);
        // 1.9 s is less than the 2.0 s of four 0.5 s steps, so the dolly must still be over 0.1
        // away. The next 0.3 s brings the total to 2.2 s, by which time only the shortest path has
        // arrived.
        Host.Run(1.9f);
        Assert.True(Vector3.Distance(dolly.position, Cell(0, 4).position) > 0.1f);
        Host.Run(0.3f);
        Assert.True(Vector3.Distance(dolly.position, Cell(0, 4).position) < 0.01f);
        // Reaching a free cell is not a solve.
        Assert.Equal(0, finished);

        // The dolly stands at (0, 4), right above the crate. Clicking the crate pushes it one cell
        // down onto F at (2, 4), and the dolly takes the crate's old cell.
        Click(1, 4);
        Host.Run(1f);
        // The parent checks show that a push re-parents both pieces to their new cells, not just
        // moves them.
        Assert.Same(Cell(2, 4), crate.parent);
        Assert.True(Vector3.Distance(crate.position, Cell(2, 4).position) < 0.01f);
        Assert.Same(Cell(1, 4), dolly.parent);
        // With the only crate on the only finish, onFinish fires exactly once.
        Assert.Equal(1, finished);
    }

    [Fact]
    public void APathFinderNodeReachedAgainMoreCheaplyIsExpandedInItsNewTurnSoTheShortestPathWins()
    {
        // As straight-line distances, the route 0-1-2-3-5 is about 2.24 + 3.61 + 1 + 4.12 = 10.97
        // and 0-4-3-5 is 4 + 5 + 4.12 = 13.12. Node 3 is also reached through 4 at 9 before the
        // cheaper 6.84 through 2.
        Vector3[] at = { new Vector3(1, 2), new Vector3(2, 0), new Vector3(5, 2), new Vector3(5, 3), new Vector3(1, 6), new Vector3(1, 4) };
        List<BgNode> nodes = new List<BgNode>();
        foreach (Vector3 position in at)
        {
            nodes.Add(new BgNode(position));
        }
        // Each edge is added in both directions, so the graph is undirected.
        foreach ((int a, int b) in new[] { (0, 1), (0, 4), (1, 2), (2, 3), (2, 4), (3, 4), (3, 5) })
        {
            nodes[a].neighbours.Add(nodes[b]);
            nodes[b].neighbours.Add(nodes[a]);
        }

        // The expected list starts after start node 0 and ends with goal node 5, so the returned
        // path leaves out the start.
        Assert.Equal(new[] { nodes[1], nodes[2], nodes[3], nodes[5] }, BgPathFinder.Instance.FindPath(nodes, 0, 5));
    }

    [Fact]
    public void PushesAgainstTheEdgeACrateOrAWallAndAWalkWithNoPathMoveNothing()
    {
        // The dolly at (2, 2) has crates at (2, 3), (1, 2), (2, 1) and (2, 0) and a wall below it
        // at (3, 2), so it has no free neighbour at all.
        BuildSokoban("..W.", "..B.", "BBDB", "..WF");
        Transform dolly = sokoban.dolly;
        Transform[] crates = { Cell(2, 3).GetChild(0), Cell(1, 2).GetChild(0), Cell(2, 1).GetChild(0) };

        // Pushing right would take the crate off the grid's right edge.
        Click(2, 3);
        // Pushing up runs into the wall at (0, 2).
        Click(1, 2);
        // Pushing left runs into the crate at (2, 0).
        Click(2, 1);
        // The free corner (0, 0) is unreachable because every neighbour of the dolly is a crate or
        // a wall.
        Click(0, 0);
        Host.Run(1f);

        // onClick fires for all four clicks, even though every one is refused.
        Assert.Equal(4, clicks);
        Assert.Same(Cell(2, 2), dolly.parent);
        Assert.Same(Cell(2, 3), crates[0].parent);
        Assert.Same(Cell(1, 2), crates[1].parent);
        Assert.Same(Cell(2, 1), crates[2].parent);
    }

    [Fact]
    public void TheTappedCrateLightsUpAndGoesDarkWhenAnotherCellIsTapped()
    {
        // The crate sits in the right column next to the dolly, so a rightward push would leave
        // the grid.
        BuildSokoban("DB", "..");
        Transform crate = Cell(0, 1).GetChild(0);
        // Its two lights: child 0 on a target, child 1 while selected.
        SpriteRenderer selected = null;
        // Both lights are added in order as children 0 and 1. After the loop, selected holds
        // Light1, the selection light.
        for (int i = 0; i < 2; i++)
        {
            selected = Child(crate, "Light" + i, Vector3.zero).gameObject.AddComponent<SpriteRenderer>();
            // Both lights start fully transparent.
            selected.color = new Color(1, 1, 1, 0);
        }

        // At the edge it cannot be pushed, so it stays lit after the release.
        Click(0, 1);
        // Color.white means the selection light's alpha went from 0 to 1 when the crate was
        // clicked.
        Assert.Equal(Color.white, selected.color);
        // Tapping any other cell clears the selection and sets the light's alpha back to 0.
        Click(1, 0);
        Assert.Equal(0f, selected.color.a);
    }

    /// <summary>Slots two units apart in a row, each with an arched Bezier path to the next; a null name is an empty slot.</summary>
    private BgTokenSwap BuildTokenSwap(bool canPlay, params string[] tokenNames)
    {
        Host.BeginScene();
        BuildInput();
        BgTokenSwap swap = Make<BgTokenSwap>("TokenSwap");
        swap.canPlay = canPlay;
        swap.inputBlockDuration = -1;
        swap.finishEvent = On(() => finished++);
        for (int i = 0; i < tokenNames.Length; i++)
        {
            GameObject slot = new GameObject("Slot" + i);
            // Slots are two units apart along x at y = 0, so slot i sits at (2i, 0).
            slot.transform.position = new Vector3(2 * i, 0, 0);
            slot.AddComponent<BoxCollider2D>();
            // A null name leaves startingToken null, which makes the slot empty. Each slot gets
            // its own neighbours list for the path links below.
            swap.tokens.Add(new TokenSlot { slot = slot, startingToken = tokenNames[i] == null ? null : new GameObject(tokenNames[i]), neighbours = new List<TokenNeighbour>() });
            // A path is built only from slot i - 1 to slot i and is listed under the earlier slot.
            // Links therefore run one way, left to right, and the last slot has no neighbour.
            if (i > 0)
            {
                BezierCurveTransformAnimation path = Make<BezierCurveTransformAnimation>("Path" + i);
                BezierCurveTransformPathPoint from = Make<BezierCurveTransformPathPoint>("From", path.transform);
                from.transform.position = swap.tokens[i - 1].slot.transform.position;
                from.outTangent = Vector3.up;
                BezierCurveTransformPathPoint to = Make<BezierCurveTransformPathPoint>("To", path.transform);
                to.transform.position = slot.transform.position;
                to.inTangent = Vector3.up;
                // Each hop is a single segment lasting 0.5 s, which the 50 frames and the 1 s runs
                // in the tests are expected to cover.
                path.segments.Add(new BezierCurveTransformSegment { startPoint = from, endPoint = to, duration = 0.5f });
                swap.tokens[i - 1].neighbours.Add(new TokenNeighbour { neighbour = slot, pathToNeighbour = path });
            }
        }
        Host.EndScene();
        Host.Step();
        return swap;
    }

    [Fact]
    public void ATokenArcsAlongItsPathAndTheLastOneInPlaceSolves()
    {
        // One token in slot 0 and two empty slots, with a single one-way chain 0 → 1 → 2.
        BgTokenSwap swap = BuildTokenSwap(true, "Token", null, null);
        GameObject token = swap.tokens[0].startingToken;
        // The solution is this token in slot 2.
        swap.tokens[2].finalToken = token;

        Host.ClickObject(swap.tokens[0].slot);
        float top = 0f;
        // The highest y over 50 frames is tracked, because at the end of the hop the token is back
        // at y = 0.
        for (int i = 0; i < 50; i++)
        {
            Host.Step();
            top = Mathf.Max(top, token.transform.position.y);
        }
        Assert.True(top > 0.5f);
        Assert.True(Vector3.Distance(token.transform.position, swap.tokens[1].slot.transform.position) < 0.01f);
        // Slot 1 is not the token's final slot, so nothing finishes yet.
        Assert.Equal(0, finished);

        Host.ClickObject(swap.tokens[1].slot);
        Host.Run(1f);
        // The token is re-parented to the slot it lands in.
        Assert.Same(swap.tokens[2].slot.transform, token.transform.parent);
        Assert.True(Vector3.Distance(token.transform.position, swap.tokens[2].slot.transform.position) < 0.01f);
        // The only token in its finalToken slot gives exactly one finish.
        Assert.Equal(1, finished);
    }

    [Fact]
    public void NoTokenMovesBeforeCanPlayOrIntoAFullSlot()
    {
        // canPlay starts false, with slots 0 and 1 full and slot 2 empty.
        BgTokenSwap swap = BuildTokenSwap(false, "First", "Second", null);
        Transform first = swap.tokens[0].startingToken.transform, second = swap.tokens[1].startingToken.transform;

        Host.ClickObject(swap.tokens[1].slot);
        swap.CanPlay(true);
        // First's only neighbour is slot 1, which is full, so it stays put.
        Host.ClickObject(swap.tokens[0].slot);
        Host.Run(1f);
        Assert.Same(swap.tokens[0].slot.transform, first.parent);
        Assert.Same(swap.tokens[1].slot.transform, second.parent);

        // Second's neighbour, slot 2, is empty, so this click moves it. That shows input works
        // once play is enabled.
        Host.ClickObject(swap.tokens[1].slot);
        Host.Run(1f);
        Assert.Same(swap.tokens[2].slot.transform, second.parent);
    }

    /// <summary>A collider cell at (x, y), under an optional parent, holding child objects of the given names.</summary>
    private static Transform Cell(string name, float x, float y, Transform parent, params string[] children)
    {
        Transform t = new GameObject(name).transform;
        // The parent is attached first and then position is set in world space, so (x, y) is the
        // world position whatever the parent. A null parent leaves the cell at the root.
        t.SetParent(parent, false);
        t.position = new Vector3(x, y, 0);
        t.gameObject.AddComponent<BoxCollider2D>();
        foreach (string child in children)
        {
            // Children keep the order given, so the first name is child 0. Each child gets a
            // SpriteRenderer, which some tests read back.
            new GameObject(child).AddComponent<SpriteRenderer>().transform.SetParent(t, false);
        }
        return t;
    }

    [Fact]
    public void ATappedTileSlidesIntoTheEmptySlotADragOntoAFullOneIsRefusedAndResetRestores()
    {
        Host.BeginScene();
        BuildInput();
        BgSlidePuzzle puzzle = Make<BgSlidePuzzle>("SlidePuzzle");
        puzzle.canPlay = true;
        // With MoveToEmpty, a tapped tile goes to the empty slot, while drags are checked
        // separately below.
        puzzle.onClick = BgSlidePuzzle.OnClick.MoveToEmpty;
        puzzle.movementTime = 0.2f;
        puzzle.col = 3;
        puzzle.grid = new BgSlidePuzzle.Slot[3];
        // A in slot 0, B in slot 1 and slot 2 empty, in a row of three (col = 3).
        string[][] tiles = { new[] { "A" }, new[] { "B" }, new string[0] };
        for (int i = 0; i < 3; i++)
        {
            puzzle.grid[i].slot = Cell("Slot" + i, i, 0, puzzle.transform, tiles[i]).gameObject;
        }
        // The tiles are read through Tile before any move, so a and b stay bound to the pieces
        // while they change slots.
        Transform a = puzzle.grid[0].Tile, b = puzzle.grid[1].Tile;
        // Solved means A in slot 1 and B in slot 2, with slot 0 left empty.
        puzzle.grid[1].correctTile = a;
        puzzle.grid[2].correctTile = b;
        puzzle.onFinish = On(() => finished++);
        Host.EndScene();
        Host.Step();

        // Dragging A from slot 0 onto slot 1 is refused because B fills slot 1.
        Drag(new Vector3(0, 0, 0), new Vector3(1, 0, 0));
        Host.Run(0.5f);
        Assert.Same(puzzle.grid[0].slot.transform, a.parent);
        // B's slot 1 is next to the empty slot 2, so a tap slides it there.
        Tap(puzzle.grid[1].slot.transform);
        Assert.Same(puzzle.grid[2].slot.transform, b.parent);
        // ResetPuzzle returns B to its starting slot and does not count as a solve.
        puzzle.ResetPuzzle();
        Assert.Same(puzzle.grid[1].slot.transform, b.parent);
        Assert.Equal(0, finished);

        // B is tapped first to free slot 1, and then A can slide into it. That completes the
        // target layout and fires one finish.
        Tap(puzzle.grid[1].slot.transform, puzzle.grid[0].slot.transform);
        Assert.Same(puzzle.grid[1].slot.transform, a.parent);
        // The tile comes to rest exactly at the slot's centre.
        Assert.Equal(Vector3.zero, a.localPosition);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void ABlockDraggedOffTheGridOrIntoAnotherStaysAndFreeingTheMarkedCellSolves()
    {
        Host.BeginScene();
        BuildInput();
        BgMatrixSlide matrix = Make<BgMatrixSlide>("MatrixSlide");
        matrix.matrixWidth = 3;
        matrix.movementTime = 0.2f;
        matrix.fields = new BgMatrixSlide.Field[9];
        for (int i = 0; i < 9; i++)
        {
            // A 3 x 3 grid placed at (i % 3, -(i / 3)), so field 5 is at (2, -1). Field 0 holds
            // the long block and field 3 the short one.
            matrix.fields[i].field = Cell("Field" + i, i % 3, -(i / 3), matrix.transform, i == 0 ? new[] { "Long" } : i == 3 ? new[] { "Short" } : new string[0]);
        }
        // The two-cell block covers fields 0-1 and must leave field 0; the one-cell block below it blocks the way down.
        matrix.fields[0].dontOccupie = true;
        // The long block spans two fields and is given direction Right. The short block leaves
        // direction at its default.
        matrix.pieces = new[] { new BgMatrixSlide.Piece { piece = matrix.fields[0].field.GetChild(0), fieldsOccupied = 2, dirrection = BgMatrixSlide.Dirrection.Right }, new BgMatrixSlide.Piece { piece = matrix.fields[3].field.GetChild(0), fieldsOccupied = 1 } };
        matrix.onFinish = On(() => finished++);
        Host.EndScene();
        Host.Step();

        // Dragging the long block left from field 1 would push it off the grid's left edge.
        Drag(new Vector3(1, 0, 0), Vector3.zero);
        // Dragging it down from field 0 is refused. Field 3 below it is taken by the short block,
        // and the long block's direction is Right.
        Drag(Vector3.zero, new Vector3(0, -1, 0));
        Host.Run(0.5f);
        Assert.Same(matrix.fields[0].field, matrix.pieces[0].piece.parent);
        Assert.Equal(0, finished);

        // Moving right shifts the long block from fields 0-1 to fields 1-2, which frees field 0,
        // the cell marked with dontOccupie.
        Drag(Vector3.zero, new Vector3(1, 0, 0));
        Host.Run(0.5f);
        Assert.Same(matrix.fields[1].field, matrix.pieces[0].piece.parent);
        // Field 2 now records piece id 0, the index of the long block in pieces.
        Assert.Equal(0, matrix.fields[2].pieceId);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void ASelectedPieceMovesOnlyOntoAnAdjacentEmptySlotAndTheNamesInPlaceSolve()
    {
        Host.BeginScene();
        BuildInput();
        BgEmptySlotPuzzle puzzle = Make<BgEmptySlotPuzzle>("EmptySlot");
        puzzle.SlotParent = new GameObject("Slots").transform;
        puzzle.gridHeight = 1;
        puzzle.gridWidth = 3;
        puzzle.moveTime = 0.2f;
        // The empty string is the correct name for slot 1, which must end with no piece, while
        // start uses null for a slot with no child.
        string[] start = { "P0", "P1", null }, correct = { "P0", "", "P1" };
        puzzle.puzzleSlot = new BgEmptySlotPuzzle.PuzzleSlot[3];
        for (int i = 0; i < 3; i++)
        {
            puzzle.puzzleSlot[i] = new BgEmptySlotPuzzle.PuzzleSlot { slotPosition = Cell("Slot" + i, i, 0, puzzle.SlotParent, start[i] == null ? new string[0] : new[] { start[i] }), correctObject = correct[i] };
        }
        puzzle.completed = On(() => finished++);
        Host.EndScene();
        Host.Step();

        // P0 is not next to the empty slot, and a slot with a piece is not free.
        Drag(Vector3.zero, new Vector3(2, 0, 0));
        Drag(Vector3.zero, new Vector3(1, 0, 0));
        Host.Run(0.5f);
        // P0 stayed after both drags, and slot 2 is still empty.
        Assert.Equal("P0", puzzle.puzzleSlot[0].slotPosition.GetChild(0).name);
        Assert.Equal(0, puzzle.puzzleSlot[2].slotPosition.childCount);

        // P1 in slot 1 sits next to the empty slot 2, so it moves. P0 and P1 then match correct,
        // and one completion follows.
        Drag(new Vector3(1, 0, 0), new Vector3(2, 0, 0));
        Host.Run(0.5f);
        Assert.Equal("P1", puzzle.puzzleSlot[2].slotPosition.GetChild(0).name);
        // The moved piece ends fully opaque.
        Assert.Equal(1f, puzzle.puzzleSlot[2].slotPosition.GetChild(0).GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void TheGridGeneratorLaysSlotsOverTheBackgroundScattersTheBlocksAndEnablesThePuzzle()
    {
        Host.BeginScene();
        BuildInput();
        BgEmptySlotPuzzle puzzle = Make<BgEmptySlotPuzzle>("EmptySlot");
        puzzle.enabled = false;
        BgEmptySlotPuzzleGridGenerator generator = puzzle.gameObject.AddComponent<BgEmptySlotPuzzleGridGenerator>();
        generator.backgroundSprite = new GameObject("Background").AddComponent<SpriteRenderer>();
        // Sprite.Create defaults to 100 pixels per unit, so the background is 4 x 1 units and a
        // slot sample is 1 x 1.
        generator.backgroundSprite.sprite = Sprite.Create(new Texture2D(400, 100), new Rect(0, 0, 400, 100), new Vector2(0.5f, 0.5f));
        generator.slotSample = new GameObject("SlotSample");
        generator.slotSample.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        generator.slotSample.AddComponent<BoxCollider2D>();
        generator.gridSize = new Vector2Int(1, 4);
        // Column 3 is marked inactive.
        generator.IndexOfInactiveSlots = new[] { new BgEmptySlotPuzzleGridGenerator.Index { col = 3 } };
        // P0 belongs in column 0 and P1 in column 2. Column 1 gets no block and ends with an empty
        // correct name.
        generator.IndexOfCorrectBlocks = new[] { new BgEmptySlotPuzzleGridGenerator.CorrectBlocksInfo { gameObjectName = new GameObject("P0"), slotNum = new BgEmptySlotPuzzleGridGenerator.Index { col = 0 } }, new BgEmptySlotPuzzleGridGenerator.CorrectBlocksInfo { gameObjectName = new GameObject("P1"), slotNum = new BgEmptySlotPuzzleGridGenerator.Index { col = 2 } } };
        Host.EndScene();
        Host.Run(0.1f);

        Assert.True(puzzle.enabled);
        // Only three slots end up under the background, one fewer than the four cells. The fourth
        // is column 3, which is flagged inactive.
        Assert.Equal(3, generator.backgroundSprite.transform.childCount);
        Assert.True(puzzle.puzzleSlot[3].inactive);
        for (int c = 0; c < 3; c++)
        {
            // Four one-unit slots across the 4-unit background centred on the origin put the
            // centres at c - 1.5, so columns 0-2 sit at -1.5, -0.5 and 0.5.
            Assert.Equal(new Vector3(c - 1.5f, 0, 0), puzzle.puzzleSlot[c].slotPosition.position);
        }
        Assert.Equal(new[] { "P0", "", "P1" }, new[] { puzzle.puzzleSlot[0].correctObject, puzzle.puzzleSlot[1].correctObject, puzzle.puzzleSlot[2].correctObject });
        // Each block is put into a different slot, whose parent is the background.
        Assert.NotSame(generator.IndexOfCorrectBlocks[0].gameObjectName.transform.parent, generator.IndexOfCorrectBlocks[1].gameObjectName.transform.parent);
        Assert.Same(generator.backgroundSprite.transform, generator.IndexOfCorrectBlocks[1].gameObjectName.transform.parent.parent);
        Assert.Equal(4, puzzle.puzzleSlotGrid.GetLength(1));
    }

    /// <summary>Slots one unit apart in a row, each holding the named token (null: empty), with a mini display three units below.</summary>
    private BgSwapTokens BuildSwapTokens(params string[] start)
    {
        Host.BeginScene();
        BuildInput();
        BgSwapTokens swap = Make<BgSwapTokens>("SwapTokens");
        swap.canPlay = true;
        // Tokens move at speed 4.
        swap.speed = 4;
        swap.slots = new BgSwapTokens.Slot[start.Length];
        for (int i = 0; i < start.Length; i++)
        {
            string[] tokens = start[i] == null ? new string[0] : new[] { start[i] };
            // The slot and its mini display twin three units below get the same named child, so
            // the mini display starts as a copy of the board.
            swap.slots[i] = new BgSwapTokens.Slot { slot = Cell("Slot" + i, i, 0, null, tokens), minidisplaySlot = Cell("Mini" + i, i, -3, null, tokens), onTokenCorrectEnter = None(), onTokenExit = None() };
        }
        // Returns with the scene still open. Callers link neighbours and set correct tokens and
        // onFinish, then call EndScene and Step themselves.
        return swap;
    }

    [Fact]
    public void AClickedSlotsTokenSlidesToAFreeNeighbourAndResetPutsTheStartBack()
    {
        BgSwapTokens swap = BuildSwapTokens("A", "B", null);
        swap.resetButton = Cell("Reset", 0, 2, null);
        // Each link names both the neighbour slot and its mini display twin, so a move can be
        // mirrored below.
        BgSwapTokens.Neighbor To(int n) => new BgSwapTokens.Neighbor { neighborSlot = swap.slots[n].slot, minidisplayNeighborSlot = swap.slots[n].minidisplaySlot };
        // A chain 0-1-2 with links both ways.
        swap.slots[0].neighbor = new[] { To(1) };
        swap.slots[1].neighbor = new[] { To(0), To(2) };
        swap.slots[2].neighbor = new[] { To(1) };
        Transform a = swap.slots[0].slot.GetChild(0), b = swap.slots[1].slot.GetChild(0);
        // The goal is A in slot 1 and B in slot 2.
        swap.slots[1].correctToken = a.gameObject;
        swap.slots[2].correctToken = b.gameObject;
        swap.onFinish = On(() => finished++);
        Host.EndScene();
        Host.Step();

        // A has no free neighbour; B slides right; reset puts it back.
        Host.ClickObject(swap.slots[0].slot.gameObject);
        Tap(swap.slots[1].slot);
        Assert.Same(swap.slots[0].slot, a.parent);
        Assert.Same(swap.slots[2].slot, b.parent);
        // The token lands exactly at the slot's centre.
        Assert.Equal(Vector3.zero, b.localPosition);
        // The mini display follows the move: its slot 2 gains the token copy.
        Assert.Equal(1, swap.slots[2].minidisplaySlot.childCount);
        Host.ClickObject(swap.resetButton.gameObject);
        // Reset puts B back in its starting slot 1.
        Assert.Same(swap.slots[1].slot, b.parent);

        // B goes first into slot 2, which frees slot 1 for A, and that layout is the goal.
        Tap(swap.slots[1].slot, swap.slots[0].slot);
        Assert.Same(swap.slots[1].slot, a.parent);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void ATapOnAnEmptySlotBesideAnotherEmptyOneMovesNothingAndTokensStillSlide()
    {
        // A in slot 0 and two empty slots. Slot 1 lists slot 2 before slot 0 among its neighbours.
        BgSwapTokens swap = BuildSwapTokens("A", null, null);
        BgSwapTokens.Neighbor To(int n) => new BgSwapTokens.Neighbor { neighborSlot = swap.slots[n].slot, minidisplayNeighborSlot = swap.slots[n].minidisplaySlot };
        swap.slots[0].neighbor = new[] { To(1) };
        swap.slots[1].neighbor = new[] { To(2), To(0) };
        swap.slots[2].neighbor = new[] { To(1) };
        Transform a = swap.slots[0].slot.GetChild(0);
        swap.slots[2].correctToken = a.gameObject;
        swap.onFinish = On(() => finished++);
        Host.EndScene();
        Host.Step();

        // Slot 2 holds no token, and its only neighbour, slot 1, is empty too.
        Tap(swap.slots[2].slot);
        Assert.Same(swap.slots[0].slot, a.parent);
        // A moves to slot 1. From there both neighbours are free, and the tap sends it to slot 2,
        // the first one listed.
        Tap(swap.slots[0].slot, swap.slots[1].slot);
        Assert.Same(swap.slots[2].slot, a.parent);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void TheT5VariantMovesTheVisibleTokenOnlyOnceCanPlayIsSet()
    {
        Host.BeginScene();
        BuildInput();
        BgSwapTokensT5 swap = Make<BgSwapTokensT5>("SwapTokensT5");
        swap.speed = 4;
        // Slot 0 holds a hidden child 0 and token A as child 1, and slot 1 starts empty.
        swap.slots = new[] { new BgSwapTokensT5.Slot { slot = Cell("Slot0", 0, 0, null, "Hidden", "A"), onTokenCorrectEnter = None(), onTokenExit = None() }, new BgSwapTokensT5.Slot { slot = Cell("Slot1", 1, 0, null), onTokenCorrectEnter = None(), onTokenExit = None() } };
        // Child 0 is deactivated, so A is the only visible token.
        swap.slots[0].slot.GetChild(0).gameObject.SetActive(false);
        Transform a = swap.slots[0].slot.GetChild(1);
        swap.slots[0].neighbor = new[] { new BgSwapTokensT5.Neighbor { neighborSlot = swap.slots[1].slot } };
        // Slot 0's correct token is the hidden one, which is already in place, so only A has to
        // move into slot 1.
        swap.slots[0].correctToken = swap.slots[0].slot.GetChild(0).gameObject;
        swap.slots[1].correctToken = a.gameObject;
        swap.onFinish = On(() => finished++);
        Host.EndScene();
        Host.Step();

        // canPlay is still off, so the tap leaves A where it is.
        Tap(swap.slots[0].slot);
        Assert.Same(swap.slots[0].slot, a.parent);

        swap.CanPlay(true);
        Tap(swap.slots[0].slot);
        Assert.Same(swap.slots[1].slot, a.parent);
        Assert.Equal(Vector3.zero, a.localPosition);
        Assert.Equal(1, finished);
        // Besides onFinish, the finishMinigame flag is set.
        Assert.True(swap.finishMinigame);
    }

    [Fact]
    public void ATokenOnTheRingMovesAlongTheCurveIntoTheEmptySlotAndTheFinalOrderFinishes()
    {
        Host.BeginScene();
        BuildInput();
        BgTokensOrderMinigame game = Make<BgTokensOrderMinigame>("TokensOrder");
        BezierCurveTransformAnimation curve = game.gameObject.AddComponent<BezierCurveTransformAnimation>();
        GameObject[] slots = new GameObject[3];
        BezierCurveTransformPathPoint[] points = new BezierCurveTransformPathPoint[3];
        for (int i = 0; i < 3; i++)
        {
            slots[i] = new GameObject("Slot" + i);
            points[i] = Make<BezierCurveTransformPathPoint>("Point" + i, curve.transform);
            // The three points are at (0, 0), (2, 1) and (4, 0), with the middle one raised.
            points[i].transform.position = new Vector3(2 * i, i == 1 ? 1 : 0, 0);
            game.slots.Add(new BgSlotsOrder { slot = slots[i], BezierPathPoint = points[i] });
        }
        for (int i = 0; i < 3; i++)
        {
            // The % 3 wraps the last segment back to point 0, which closes a ring 0 → 1 → 2 → 0.
            curve.segments.Add(new BezierCurveTransformSegment { startPoint = points[i], endPoint = points[(i + 1) % 3] });
        }
        // A starts at (0, 0) and B at (2, 1), matching points 0 and 1, where start places them.
        GameObject a = Cell("A", 0, 0, null).gameObject, b = Cell("B", 2, 1, null).gameObject;
        // Only B's onPathStart has a listener, and it bumps clicks, so clicks counts B's moves.
        game.tokes = new[] { new BgTokensOrderMinigame.Tokens { token = a, onPathStart = new BgEventSystem[0], onPathFinish = new BgEventSystem[0] }, new BgTokensOrderMinigame.Tokens { token = b, onPathStart = new[] { On(() => clicks++) }, onPathFinish = new BgEventSystem[0] } };
        game.start = new List<BgTokenOrder> { Order(a, slots[0]), Order(b, slots[1]), Order(null, slots[2]) };
        // Final has slot 0 empty, A in slot 1 and B in slot 2, so each token moves one step along
        // the ring.
        game.final = new List<BgTokenOrder> { Order(null, slots[0]), Order(a, slots[1]), Order(b, slots[2]) };
        game.onFinish = new List<BgEventSystem> { On(() => finished++) };
        Host.EndScene();
        Host.Step();

        // B moves from slot 1 to the empty slot 2. Its onPathStart fires once, and it ends on
        // point 2.
        Host.ClickObject(b);
        Host.Run(1f);
        Assert.Equal(1, clicks);
        Assert.Equal(points[2].transform.position, b.transform.position);
        // A has not moved and is still at (0, 0).
        Assert.Equal(Vector3.zero, a.transform.position);
        Assert.Equal(0, finished);

        // Slot 1 is now empty, so A moves there and the layout matches final.
        Host.ClickObject(a);
        Host.Run(1f);
        Assert.Equal(points[1].transform.position, a.transform.position);
        Assert.Equal(1, finished);
    }

    /// <summary>A token-slot pair as the Inspector list holds it (Unity's serializer calls no constructor).</summary>
    private static BgTokenOrder Order(GameObject token, GameObject slot)
    {
        // GetUninitializedObject also skips field initializers, so only token and slot are set.
        BgTokenOrder order = (BgTokenOrder)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(BgTokenOrder));
        order.token = token;
        order.slot = slot;
        return order;
    }

    [Fact]
    public void EveryArrowPressMovesEachLooseTokenOneSlotAndTokensOnFinalSlotsStay()
    {
        Host.BeginScene();
        BuildInput();
        BgHanoiMinigame hanoi = Make<BgHanoiMinigame>("Hanoi");
        hanoi.canPlay = true;
        hanoi.moveDuration = 0.2f;
        // onFinish holds a single event whose listener bumps finished.
        hanoi.onFinish = new[] { new BgEvent { eventToInvoke = new UnityEvent() } };
        hanoi.onFinish[0].eventToInvoke.AddListener(() => finished++);
        // Two rows of three slots; row 0 ends on its middle slot, row 1 on its last; each slot has a mirror "Va" slot.
        hanoi.slotContainer = new BgHanoiMinigame.SlotContainer[2];
        for (int r = 0; r < 2; r++)
        {
            hanoi.slotContainer[r] = new BgHanoiMinigame.SlotContainer { slot = new BgHanoiMinigame.Slot[3], onCorrect = new BgEvent[0], onCorrectReactionID = new string[0] };
            for (int c = 0; c < 3; c++)
            {
                // Each row's token starts in column 0.
                string[] token = c == 0 ? new[] { "Token" + r } : new string[0];
                // Row 0 is final at column 1 and row 1 at column 2, as 1 + r.
                hanoi.slotContainer[r].slot[c] = new BgHanoiMinigame.Slot { slot = Cell("Slot" + r + c, c, -r, null, token), vaSlotName = "Va" + r + c, isFinal = c == 1 + r };
                // The mirror "Va" cell sits three rows up and holds a copy of the same token, so
                // GameObject.Find can reach it by the name stored in vaSlotName.
                Cell("Va" + r + c, c, 3 - r, null, token);
            }
            for (int c = 0; c < 3; c++)
            {
                // Column 0 has no left neighbour and column 2 no right one.
                hanoi.slotContainer[r].slot[c].neighborLeft = c > 0 ? hanoi.slotContainer[r].slot[c - 1].slot : null;
                hanoi.slotContainer[r].slot[c].neighborRight = c < 2 ? hanoi.slotContainer[r].slot[c + 1].slot : null;
            }
        }
        BgHanoiInputController arrows = Make<BgHanoiInputController>("Arrows");
        arrows.hanoiMg = hanoi;
        arrows.leftArrow = Cell("Left", -2, 2, null).gameObject;
        arrows.rightArrow = Cell("Right", -1, 2, null).gameObject;
        Host.EndScene();
        Host.Step();
        // The tokens are read after the first Step, while both are still in column 0.
        Transform token0 = hanoi.slotContainer[0].slot[0].Token, token1 = hanoi.slotContainer[1].slot[0].Token;

        // Both tokens are already in column 0 with no left neighbour, so the left arrow moves
        // nothing.
        Tap(arrows.leftArrow.transform);
        Assert.Same(hanoi.slotContainer[0].slot[0].slot, token0.parent);

        // One right press moves each loose token a slot: row 0's token onto its final column 1 and
        // row 1's to column 1.
        Tap(arrows.rightArrow.transform);
        Assert.Same(hanoi.slotContainer[1].slot[1].slot, token1.parent);
        // The mirror Va11 also gains a child when row 1's token arrives at column 1.
        Assert.Equal(1, GameObject.Find("Va11").transform.childCount);
        Assert.Equal(0, finished);
        // Row 0's token is on a final slot and stays, while row 1's moves on to its final column
        // 2. Both are now in place, so the puzzle finishes once.
        Tap(arrows.rightArrow.transform);
        Assert.Same(hanoi.slotContainer[0].slot[1].slot, token0.parent);
        Assert.Same(hanoi.slotContainer[1].slot[2].slot, token1.parent);
        Assert.Equal(Vector3.zero, token1.localPosition);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void TheTokenStepsFromTheStartAlongJoinedTilesToTheEndPointAndFlipsTheTilesAround()
    {
        Host.BeginScene();
        BuildInput();
        BgTokenTableMover mover = Make<BgTokenTableMover>("TableMover");
        mover.table = new GameObject("Table").transform;
        mover.centerPoint = new GameObject("Center").transform;
        // The table bounds are ±10 on each axis, which keeps every tile and the end point inside
        // them.
        mover.tableMinLocal = -10 * Vector3.one;
        mover.tableMaxLocal = 10 * Vector3.one;
        mover.token = new GameObject("Token").transform;
        mover.token.SetParent(mover.table, false);
        // The token starts off the row at (0, 2), so its first move is onto the start tile.
        mover.token.localPosition = new Vector3(0, 2, 0);
        mover.travelTime = 0.2f;
        mover.flipTime = 0.2f;
        mover.fields = new[] { new BgTokenTableMover.FieldRow { field = new BgTokenTableMover.Field[4] } };
        for (int c = 0; c < 4; c++)
        {
            // Each tile has Back as child 0 and Front as child 1. Front is hidden, so tiles start
            // face down.
            Transform tile = Cell("Tile" + c, c, 0, mover.table, "Back", "Front");
            tile.GetChild(1).gameObject.SetActive(false);
            // Tile 2 opens only to the left, so the path ends there.
            mover.fields[0].field[c] = new BgTokenTableMover.Field { field = tile, left = c > 0, right = c < 2 };
        }
        // Start is tile 0 and the end tile is 2, using the same indices as fields[0].field.
        mover.startPoint = new BgTokenTableMover.Index(0, 0);
        mover.endPointId = new BgTokenTableMover.Index(0, 2);
        // The end point lies just below tile 2.
        mover.endPoint = Cell("End", 2, -1, mover.table);
        mover.onFinish = On(() => finished++);
        Host.EndScene();
        Host.Step();
        BgTokenTableMover.Field[] row = mover.fields[0].field;

        // Not the start tile, nor the end point yet; then the start, and the tiles around it turn face up.
        Tap(row[1].field, mover.endPoint, row[0].field);
        // The token lands on tile 0's local position.
        Assert.Equal(row[0].field.localPosition, mover.token.localPosition);
        // Tile 1, next to the start, is flipped face up. Tile 2, two away, stays face down.
        Assert.True(row[1].front.gameObject.activeSelf && !row[1].back.gameObject.activeSelf);
        Assert.False(row[2].front.gameObject.activeSelf);

        // Two tiles away, then past a tile with no opening toward the next, are refused.
        Tap(row[2].field);
        Assert.Equal(row[0].field.localPosition, mover.token.localPosition);
        // Tile 1, then tile 2 are accepted. Tile 3 is refused because tile 2 has no right opening.
        Tap(row[1].field, row[2].field, row[3].field);
        Assert.Equal(row[2].field.localPosition, mover.token.localPosition);
        // Only tiles around the token's current tile stay face up. With the token on tile 2, tile
        // 0 is face down again.
        Assert.False(row[0].front.gameObject.activeSelf);
        Assert.Equal(0, finished);

        // From the end tile, the end point is accepted. The token moves onto it and the puzzle
        // finishes once.
        Tap(mover.endPoint);
        Assert.Equal(mover.endPoint.localPosition, mover.token.localPosition);
        Assert.Equal(1, finished);
    }
}
