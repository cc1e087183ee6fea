// Grid logic and swap puzzles.
using System.Collections.Generic;
using Interfaces.Interactable;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// Each test builds one minigame in a fresh scene and drives it with simulated drags, clicks,
/// reactions or skips. Host.Run advances time between steps. The test then checks the object state
/// and the inherited clicks and finished counters and the completed list.
/// </summary>
public class GridSwapTests : MinigameTest
{
    [Fact]
    public void Match3ChainingThreeTokensCollectsThemAndWinsButAChainOfTwoIsDiscarded()
    {
        // Connect mode with the click event counted. BuildMatch3 has already run half a second, so
        // the grid is filled when it returns.
        BgMatch3 match = BuildMatch3(BgMatch3.MatchType.Connect, On(() => clicks++));
        // Red is the only token type, so each of the three cells starts with a token named exactly
        // "Red".
        for (int j = 0; j < 3; j++)
        {
            Assert.Equal("Red", match.gridHolder.GetChild(j).GetChild(0).name);
        }

        // This chain covers only cells 0 and 1. Two tokens fall short of a match, so nothing is
        // collected and nothing finishes.
        Drag(new Vector3(0, 0), new Vector3(1, 0));
        Host.Run(0.5f);
        Assert.Equal(0, match.tokensToCollect[0].currentAmount);
        Assert.Equal(0, finished);

        // This chain covers all three cells. It collects three reds, which meets the collectable's
        // amount of 3 and wins.
        Drag(new Vector3(0, 0), new Vector3(1, 0), new Vector3(2, 0));
        Host.Run(0.5f);
        Assert.Equal(3, match.tokensToCollect[0].currentAmount);
        // Two clicks after two drags means each drag raised onClick once, including the discarded
        // chain of two.
        Assert.Equal(2, clicks);
        // WinCheck runs again on each refill pass after the win, so the finish may repeat.
        Assert.NotEqual(0, finished);
        // Contains is used rather than an exact list because the finish may repeat.
        Assert.Contains(match.GetComponent<MinigameObject>(), completed);
    }

    /// <summary>
    /// A 2x2 sudoku (slots one unit apart, row-major) with cell (0,0) fixed to 0, so the solution is [0 1 / 1 0];
    /// the seed deals the other three tiles with the 0 off its place.
    /// </summary>
    private BgSudoku BuildSudoku(int seed)
    {
        // The seed fixes the random deal, so the test sees the same layout on every run.
        Random.InitState(seed);
        Host.BeginScene();
        BuildMinigameScene();
        BgSudoku sudoku = Make<BgSudoku>("Sudoku");
        sudoku.gameObject.AddComponent<MinigameObject>();
        // The number templates sit five units above the board, away from every slot that a drag
        // targets.
        sudoku.slotsContainer = Child(sudoku.transform, "Slots", Vector3.zero);
        sudoku.numbersContainer = Child(sudoku.transform, "Numbers", new Vector3(0, 5, 0));
        for (int i = 0; i < 4; i++)
        {
            // Slot i sits at (i % 2, -(i / 2)). Slots 0 to 3 land at (0,0), (1,0), (0,-1) and
            // (1,-1), so rows go down the y axis.
            Child(sudoku.slotsContainer, "Slot" + i, new Vector3(i % 2, -(i / 2), 0), true);
        }
        for (int n = 0; n < 2; n++)
        {
            // There are two templates, named "0" and "1". TileAt tells dealt tiles apart by that
            // leading character.
            Child(sudoku.numbersContainer, n.ToString(), Vector3.zero).gameObject.AddComponent<SpriteRenderer>();
        }
        // There is one lamp per row and one per column of the 2x2 board.
        sudoku.lampsHorizontal = new BgSudoku.Lamp[2];
        sudoku.lampsVertical = new BgSudoku.Lamp[2];
        // With random fixed slots off, the fixedSlots.index list decides which cells are fixed.
        sudoku.useRandomFixedSlots = false;
        sudoku.showAllRandomized = true;
        sudoku.fixedSlots.index = new[] { new BgSudoku.Index { number = 0 } };
        sudoku.onClick = On(() => clicks++);
        sudoku.onFinish = On(() => finished++);
        EndScene();
        return sudoku;
    }

    /// <summary>
    /// A tile whose name starts with "0" counts as 0, and any other counts as 1. Only the first
    /// child of the slot is read.
    /// </summary>
    private static int TileAt(BgSudoku sudoku, int slot)
    {
        return sudoku.slotsContainer.GetChild(slot).GetChild(0).name.StartsWith("0") ? 0 : 1;
    }

    [Fact]
    public void SudokuSwappingTheZeroIntoPlaceSolvesAndADropOffTheBoardTravelsBack()
    {
        BgSudoku sudoku = BuildSudoku(3);
        // The solution puts 0 in slots 0 and 3. The deal keeps slot 0 fixed and puts the free 0
        // off its place, so it sits in slot 1 or slot 2. The next line confirms the pick.
        int from = TileAt(sudoku, 1) == 0 ? 1 : 2;
        Assert.Equal(0, TileAt(sudoku, from));
        Assert.Equal(0, finished);

        // Dropped beside the board: the tile travels back to its slot, nothing is swapped.
        Drag(new Vector3(from % 2, -(from / 2)), new Vector3(5, 0), new Vector3(5, 0));
        // Two seconds gives the tile time to travel back. A localPosition of zero then shows it is
        // seated in its own slot again.
        Host.Run(2f);
        Assert.Equal(0, TileAt(sudoku, from));
        Assert.Equal(Vector3.zero, sudoku.slotsContainer.GetChild(from).GetChild(0).localPosition);
        Assert.Equal(0, finished);

        // This drag drops the 0 on slot 3 at (1,-1). The tiles swap: the 0 lands in its place and
        // the 1 moves back to the slot the 0 left.
        Drag(new Vector3(from % 2, -(from / 2)), new Vector3(1, -1), new Vector3(1, -1));
        Host.Run(2f);
        Assert.Equal(0, TileAt(sudoku, 3));
        Assert.Equal(1, TileAt(sudoku, from));
        // Two clicks means the failed drop beside the board also raised onClick.
        Assert.Equal(2, clicks);
        Assert.Equal(1, finished);
        // An exact list shows the Sudoku reports its own MinigameObject once, unlike the repeating
        // Match3 finish.
        Assert.Equal(new InteractableObject[] { sudoku.GetComponent<MinigameObject>() }, completed);
    }

    /// <summary>
    /// A 100x100 pixel texture at Unity's default of 100 pixels per unit gives a sprite one world
    /// unit square. That matches cellSize 1.
    /// </summary>
    private static Sprite UnitSprite(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>A picross grid of unit cells from the origin, with its five cell sprites.</summary>
    private BgPicrossMinigame BuildPicross()
    {
        // The builder does not end the scene. Callers first set the clues and events, then call
        // EndScene.
        Host.BeginScene();
        BuildMinigameScene();
        BgPicrossMinigame picross = Make<BgPicrossMinigame>("Picross");
        picross.gameObject.AddComponent<MinigameObject>();
        picross.startPosition = Child(picross.transform, "Start", Vector3.zero);
        picross.cellSize = 1f;
        picross.defaultStart = UnitSprite("start");
        picross.select = UnitSprite("select");
        picross.locked = UnitSprite("locked");
        picross.correct = UnitSprite("correct");
        picross.wrong = UnitSprite("wrong");
        return picross;
    }

    [Fact]
    public void PicrossFillingTheCluesSolvesAndACellOfASolvedLineOnlyBlinks()
    {
        // Rows {1} {2}, columns {2} {1}: the solution is (0,0), (1,0) and (1,1), cells one unit apart.
        BgPicrossMinigame picross = BuildPicross();
        picross.rowNumbers = new[] { new BgPicrossMinigame.CellNumber { number = new[] { 1 } }, new BgPicrossMinigame.CellNumber { number = new[] { 2 } } };
        picross.colNumbers = new[] { new BgPicrossMinigame.CellNumber { number = new[] { 2 } }, new BgPicrossMinigame.CellNumber { number = new[] { 1 } } };
        picross.onFinish = On(() => finished++);
        EndScene();
        // Half a second passes before any cell is looked up by its "[row,column]" name.
        Host.Run(0.5f);
        SpriteRenderer Cell(int r, int c) => picross.transform.Find("[" + r + "," + c + "]").GetComponent<SpriteRenderer>();

        // Cell (r, c) sits at world (c, -r). This click at (0,-1) hits row 1, column 0, and the
        // next hits row 1, column 1.
        Host.ClickWorld(new Vector3(0, -1));
        Host.ClickWorld(new Vector3(1, -1));
        // Row 1 needs two filled cells. Both are now filled, and (1,1) shows the correct sprite.
        Assert.Equal("correct", Cell(1, 1).sprite.name);
        // Column 1 is solved with (0,1) empty: that cell is locked and a click only blinks it.
        Assert.Equal("locked", Cell(0, 1).sprite.name);
        // The click at (1,0) is cell (0,1). It shows the wrong sprite at once, and after two
        // seconds it is back to locked.
        Host.ClickWorld(new Vector3(1, 0));
        Assert.Equal("wrong", Cell(0, 1).sprite.name);
        Host.Run(2f);
        Assert.Equal("locked", Cell(0, 1).sprite.name);
        Assert.Equal(0, finished);

        // (0,0) is the last of the three solution cells, so this click finishes the puzzle once.
        Host.ClickWorld(new Vector3(0, 0));
        Assert.Equal(1, finished);
        Assert.Equal(new InteractableObject[] { picross.GetComponent<MinigameObject>() }, completed);
    }

    [Fact]
    public void PicrossAfterTheResetButtonTheCellsStillTakeClicksAndSolve()
    {
        // Rows {1} {2}, columns {2} {1}: the solution is (0,0), (1,0) and (1,1), cells one unit apart.
        BgPicrossMinigame picross = BuildPicross();
        // At (5,0) the button lies outside the 2x2 grid, which spans x 0 to 1, so clicking it
        // cannot also hit a cell.
        picross.resetButton = Child(picross.transform, "Reset", new Vector3(5, 0), true);
        // The reset raises every line's onSumUnder, so the lines carry their (empty) events as a scene's do.
        BgPicrossMinigame.CellNumber Line(int n) => new BgPicrossMinigame.CellNumber { number = new[] { n }, onSumOver = None(), onSumUnder = None() };
        picross.rowNumbers = new[] { Line(1), Line(2) };
        picross.colNumbers = new[] { Line(2), Line(1) };
        picross.onFinish = On(() => finished++);
        // The reset event is counted in clicks, which has no other use in this test.
        picross.onReset = On(() => clicks++);
        EndScene();
        Host.Run(0.5f);

        // (0,0) is filled before the reset. After the reset its sprite is null, not the start
        // sprite, which shows the reset cleared it.
        Host.ClickWorld(new Vector3(0, 0));
        Host.ClickObject(picross.resetButton.gameObject);
        Assert.Equal(1, clicks);
        Assert.Null(picross.transform.Find("[0,0]").GetComponent<SpriteRenderer>().sprite);

        // The same three solution clicks after the reset still finish exactly once.
        Host.ClickWorld(new Vector3(0, 0));
        Host.ClickWorld(new Vector3(0, -1));
        Host.ClickWorld(new Vector3(1, -1));
        Assert.Equal(1, finished);
        Assert.Equal(new InteractableObject[] { picross.GetComponent<MinigameObject>() }, completed);
    }

    [Fact]
    public void Match3InSwapModeDraggingATokenOntoItsNeighbourSwapsThemAndALineOfThreeWins()
    {
        // Swap mode is built with an empty click event.
        BgMatch3 match = BuildMatch3(BgMatch3.MatchType.Swap, None());
        // The token that starts in cell 0 is kept so the test can follow it after the swap.
        Transform first = match.gridHolder.GetChild(0).GetChild(0);

        Drag(new Vector3(0, 0), new Vector3(1, 0));
        Host.Run(0.1f);
        // One tenth of a second after the drag, the token is already parented to cell 1.
        Assert.Same(match.gridHolder.GetChild(1), first.parent);
        Host.Run(0.5f);
        // Every token is red, so the swapped row is still a line of three and all three are
        // collected.
        Assert.Equal(3, match.tokensToCollect[0].currentAmount);
        Assert.Contains(match.GetComponent<MinigameObject>(), completed);
    }

    /// <summary>A row of three cells one unit apart, filled with red tokens; three collected win.</summary>
    private BgMatch3 BuildMatch3(BgMatch3.MatchType type, BgEventSystem onClick)
    {
        Host.BeginScene();
        BuildMinigameScene();
        BgMatch3 match = Make<BgMatch3>("Match3");
        match.gameObject.AddComponent<MinigameObject>();
        match.type = type;
        // swapSpeed sets the pace of token movement in swap mode.
        match.swapSpeed = 5f;
        match.gridHolder = Child(match.transform, "Grid", Vector3.zero);
        // Each spawn point sits one unit above its cell.
        match.spawnPositionHolder = Child(match.transform, "Spawns", Vector3.zero);
        for (int j = 0; j < 3; j++)
        {
            Child(match.gridHolder, "Cell" + j, new Vector3(j, 0, 0), true);
            Child(match.spawnPositionHolder, "Spawn" + j, new Vector3(j, 1, 0));
        }
        GameObject red = new GameObject("Red");
        // The template stays inactive. The tokens placed in the grid carry its name "Red", as the
        // first test checks.
        red.SetActive(false);
        match.tokens = new[] { new BgMatch3.Token { token = red } };
        // Collecting three reds meets the target. The mask is given a bare transform of its own.
        match.tokensToCollect = new[] { new BgMatch3.Collectable { token = red, amount = 3, mask = new GameObject("Mask").transform } };
        match.onDestroyParticle = Make<ParticleSystem>("Particle").gameObject;
        match.onClick = onClick;
        match.onFinish = On(() => finished++);
        EndScene();
        // Half a second passes before returning, so callers find the grid filled.
        Host.Run(0.5f);
        return match;
    }

    /// <summary>Jigsaw slots two units apart in a row, each holding a piece with a collider; slot i wants piece "P" + i.</summary>
    private BgPuzzle BuildPuzzle(params string[] pieces)
    {
        Host.BeginScene();
        BuildMinigameScene();
        BgPuzzle puzzle = Make<BgPuzzle>("Puzzle");
        // canPlay is set directly, because no minigame is opened for the puzzle's own object.
        puzzle.canPlay = true;
        puzzle.puzzleSlot = new BgPuzzle.PuzzleSlot[pieces.Length];
        for (int i = 0; i < pieces.Length; i++)
        {
            // Slot i sits at x = 2i, so a world click at (2i, 0) hits the piece in slot i.
            Transform slot = Child(puzzle.transform, "Slot" + i, new Vector3(2 * i, 0, 0));
            Child(slot, pieces[i], Vector3.zero, true).gameObject.AddComponent<SpriteRenderer>();
            // Slot i expects the piece named "P" + i. A piece is in place when its name matches
            // the pieceName of its slot.
            puzzle.puzzleSlot[i] = new BgPuzzle.PuzzleSlot { slot = slot, pieceName = "P" + i };
        }
        puzzle.onSwap = On(() => clicks++);
        puzzle.completed = On(() => finished++);
        EndScene();
        return puzzle;
    }

    [Fact]
    public void PuzzleSwappingTwoPiecesPutsThemInPlaceAndTheSamePieceTwiceOnlyDeselects()
    {
        // Slot 0 at x 0 holds P1 and slot 1 at x 2 holds P0. The two pieces are swapped.
        BgPuzzle puzzle = BuildPuzzle("P1", "P0");

        // Clicking the same piece twice selects and then deselects it. No swap happens, so P1
        // stays in slot 0.
        Host.ClickWorld(new Vector3(0, 0));
        Host.ClickWorld(new Vector3(0, 0));
        Host.Run(1f);
        Assert.Null(puzzle.selectedPiece);
        Assert.Equal("P1", puzzle.puzzleSlot[0].slot.GetChild(0).name);

        Host.ClickWorld(new Vector3(0, 0));
        // The second click picks the piece in slot 1. The two pieces swap, and P0 settles at the
        // local origin of slot 0.
        Host.ClickWorld(new Vector3(2, 0));
        Host.Run(1f);
        Assert.Equal("P0", puzzle.puzzleSlot[0].slot.GetChild(0).name);
        Assert.Equal(Vector3.zero, puzzle.puzzleSlot[0].slot.GetChild(0).localPosition);
        // One onSwap call shows the earlier double click on a single piece did not count as a
        // swap.
        Assert.Equal(1, clicks);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void PuzzleSkippingTheOpenMinigameSwapsEveryPieceIntoPlace()
    {
        // P2, P0 and P1 puts every piece in the wrong slot, so a single swap cannot solve it.
        BgPuzzle puzzle = BuildPuzzle("P2", "P0", "P1");
        // The open minigame is a separate Zone object. The skip is matched by the name "Puzzle"
        // given to the puzzle.
        MinigameController.instance.SetMinigame(new GameObject("Zone").AddComponent<MinigameObject>());

        InputManager.instance.MiniGameSkipped("Puzzle");
        // Two seconds lets every swap the skip performs run to completion.
        Host.Run(2f);
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal("P" + i, puzzle.puzzleSlot[i].slot.GetChild(0).name);
        }
        Assert.Equal(1, finished);
    }

    /// <summary>Figures that swap along straight lines, 0.1 s a unit; figure i stands on place at[i] (x = 2 at[i]) and belongs on place i.</summary>
    private BgSwapFigures BuildSwapFigures(params int[] at)
    {
        Host.BeginScene();
        BuildMinigameScene();
        BgSwapFigures swap = Make<BgSwapFigures>("SwapFigures");
        swap.gameObject.AddComponent<MinigameObject>();
        // Figures move along straight lines. With swapSpeed 0.1, moving two units takes 0.2 s.
        swap.swap = BgSwapFigures.SwapType.Linear;
        swap.swapSpeed = 0.1f;
        swap.figure = new BgSwapFigures.Figure[at.Length];
        for (int i = 0; i < at.Length; i++)
        {
            // Figure i starts at x = 2 * at[i], with currentPosition at[i] and correctPosition i.
            GameObject figure = Child(swap.transform, "Figure" + i, new Vector3(2 * at[i], 0, 0), true).gameObject;
            // The select and deselect event arrays are empty. Figures have no finish event, so
            // completion is read from the completed list.
            swap.figure[i] = new BgSwapFigures.Figure { figure = figure, currentPosition = at[i], correctPosition = i,
                onSelect = new BgEvent[0], onDeselect = new BgEvent[0] };
        }
        swap.onClick = On(() => clicks++);
        EndScene();
        return swap;
    }

    [Fact]
    public void SwapFiguresTwoPicksSwapThemIntoTheirPlacesAndFinish()
    {
        // Figure 0 stands on place 1 at x 2 and figure 1 on place 0 at x 0. Each belongs on the
        // other's place.
        BgSwapFigures swap = BuildSwapFigures(1, 0);

        // The first click picks figure 1 at x 0 and the second picks figure 0 at x 2. Each pick
        // raises onClick, giving two clicks.
        Host.ClickWorld(new Vector3(0, 0));
        Host.ClickWorld(new Vector3(2, 0));
        // After 0.1 s the figures are still halfway through their 0.2 s move, so nothing is
        // completed yet.
        Host.Run(0.1f);
        Assert.Empty(completed);
        Host.Run(0.5f);
        // The figures end exactly on their places: figure 0 at the origin and figure 1 at x 2.
        Assert.Equal(Vector3.zero, swap.figure[0].figure.transform.position);
        Assert.Equal(new Vector3(2, 0, 0), swap.figure[1].figure.transform.position);
        Assert.Equal(0, swap.figure[0].currentPosition);
        Assert.Equal(2, clicks);
        Assert.Equal(new InteractableObject[] { swap.GetComponent<MinigameObject>() }, completed);
    }

    [Fact]
    public void SwapFiguresSkippingTheOpenMinigameSwapsEveryFigureHomeAndFinishes()
    {
        // Places 1, 2 and 0 form a cycle of three, so at least two swaps are needed to bring every
        // figure home.
        BgSwapFigures swap = BuildSwapFigures(1, 2, 0);
        // Here the open minigame is the figures' own object, and the skip names it "SwapFigures".
        MinigameController.instance.SetMinigame(swap.GetComponent<MinigameObject>());

        InputManager.instance.MiniGameSkipped("SwapFigures");
        Host.Run(2f);
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(i, swap.figure[i].currentPosition);
            // Positions are compared within 0.01 rather than exactly, because the skip's moves end
            // on their places only within that margin.
            Assert.True(Vector3.Distance(new Vector3(2 * i, 0, 0), swap.figure[i].figure.transform.position) < 0.01f);
        }
        // The last swap's win check finishes it, and the skip finishes it once more.
        Assert.Contains(swap.GetComponent<MinigameObject>(), completed);
    }

    [Fact]
    public void SwapMinigamePartReactionsSwapTwoPartsAndTheRightOrderFinishesTheOpenMinigame()
    {
        Host.BeginScene();
        BuildMinigameScene();
        Make<ReactionController>("ReactionController");
        AddressablesHolder holder = Make<AddressablesHolder>("Holder");
        // The holder is registered with the LevelManager, and both parts and the swap sit under
        // it. FindInInteractables can then hook the parts' ReactionObjects.
        Make<LevelManager>("LevelManager").holders = new List<AddressablesHolder> { holder };
        BgSwapMinigame swap = Make<BgSwapMinigame>("SwapMinigame", holder.transform);
        ClickEventObject a = Make<ClickEventObject>("A", holder.transform), b = Make<ClickEventObject>("B", holder.transform);
        a.gameObject.AddComponent<ReactionObject>();
        b.gameObject.AddComponent<ReactionObject>();
        // A starts at the origin and B at x 2. The swap trades their positions.
        b.transform.position = new Vector3(2, 0, 0);
        swap.values = new List<ClickEventObject> { a, b };
        swap.startPosition = new List<ClickEventObject> { b, a };
        // The start order lists B before A, while the final order lists A before B.
        swap.finalPosition = new List<ClickEventObject> { a, b };
        swap.onSwap = On(() => clicks++);
        MinigameObject zone = Make<MinigameObject>("Zone");
        EndScene();
        // The open minigame is the separate zone, so completion is reported on the zone and not on
        // the swap object.
        MinigameController.instance.SetMinigame(zone);
        // The level load hooks every ReactionObject under the holders; the Inspector then enables the minigame.
        ReactionController.instance.FindInInteractables();
        swap.EnableMinigame();

        // The same reaction twice picks and then drops one part. No swap happens and A stays at
        // the origin.
        ReactionController.instance.InvokeReaction("part01");
        ReactionController.instance.InvokeReaction("part01");
        Host.Run(1f);
        Assert.Equal(0, clicks);
        Assert.Equal(Vector3.zero, a.transform.position);

        // Two different reactions in a row swap the parts once. A moves to x 2 and B moves to the
        // origin, which completes the open zone.
        ReactionController.instance.InvokeReaction("part01");
        ReactionController.instance.InvokeReaction("part02");
        Host.Run(1f);
        Assert.Equal(1, clicks);
        Assert.Equal(new Vector3(2, 0, 0), a.transform.position);
        Assert.Equal(Vector3.zero, b.transform.position);
        Assert.Equal(new InteractableObject[] { zone }, completed);
    }

    [Fact]
    public void SwapNeighborsButtonsSwapTheirSlotsReportEachSlotsChangeAndFinishWhenAllAreRight()
    {
        int correct = 0, wrong = 0;
        Host.BeginScene();
        BuildMinigameScene();
        BgSwapNeighbors swap = Make<BgSwapNeighbors>("SwapNeighbors");
        // canPlay is set directly, so the buttons work without an opening step.
        swap.canPlay = true;
        Transform[] slot = new Transform[3];
        // Slots 0 to 2 at x 0, 1 and 2 start out holding B, A and C.
        string[] holds = { "B", "A", "C" };
        swap.solution = new BgSwapNeighbors.SlotSolution[3];
        for (int i = 0; i < 3; i++)
        {
            slot[i] = Child(swap.transform, "Slot" + i, new Vector3(i, 0, 0));
            Child(slot[i], holds[i], Vector3.zero);
            swap.solution[i] = new BgSwapNeighbors.SlotSolution { slot = slot[i], onCorrect = On(() => correct++), onWrong = On(() => wrong++) };
        }
        for (int i = 0; i < 3; i++)
        {
            // The lookups give slot 0 "Slot1/A", slot 1 "Slot0/B" and slot 2 "Slot2/C". The target
            // order is A, B, C, and only C starts in place.
            swap.solution[i].correctChild = swap.transform.Find("Slot" + "102"[i] + "/" + "ABC"[i]);
        }
        Transform[] buttons = { Child(swap.transform, "Left", Vector3.zero), Child(swap.transform, "Right", Vector3.zero) };
        swap.button = new BgSwapNeighbors.Button[2];
        for (int i = 0; i < 2; i++)
        {
            // Button 0 (Left) links slots 0 and 1 and button 1 (Right) links slots 1 and 2. Each
            // link is listed in both directions.
            swap.button[i] = new BgSwapNeighbors.Button { button = buttons[i], slot = new[] {
                new BgSwapNeighbors.SlotConnection { slot = slot[i], neighborSlot = slot[i + 1] },
                new BgSwapNeighbors.SlotConnection { slot = slot[i + 1], neighborSlot = slot[i] } } };
        }
        MinigameObject zone = Make<MinigameObject>("Zone");
        EndScene();
        MinigameController.instance.SetMinigame(zone);

        // The second press comes during the swap and is ignored; the right slot turns wrong.
        swap.Swap(buttons[1]);
        swap.Swap(buttons[1]);
        Host.Run(0.5f);
        // Right swaps slots 1 and 2 to B, C, A. Only slot 2 changes from right to wrong, so it
        // alone raises onWrong. Slot 1 goes from wrong A to wrong C and raises nothing.
        Assert.Equal("C", slot[1].GetChild(0).name);
        Assert.Equal((0, 1), (correct, wrong));

        // Right again gives B, A, C, and slot 2 turns correct (1 correct). Left then gives A, B,
        // C, and slots 0 and 1 turn correct, for 3 correct in all.
        swap.Swap(buttons[1]);
        Host.Run(0.5f);
        swap.Swap(buttons[0]);
        Host.Run(0.5f);
        Assert.Equal("A", slot[0].GetChild(0).name);
        // The swapped child ends at the slot's local origin.
        Assert.Equal(Vector3.zero, slot[0].GetChild(0).localPosition);
        Assert.Equal((3, 1), (correct, wrong));
        Assert.Equal(new InteractableObject[] { zone }, completed);
    }

    /// <summary>One row of tiles one unit apart; tiles 0 and 1 hold each other's traits, tile 2 is in place.</summary>
    private BgGridNeighbourSwap BuildGridNeighbourSwap()
    {
        // Each row is current A, current B, correct A, correct B. Tiles 0 and 1 both have trait A
        // "red" and swap their B values 1 and 2. Tile 2 is blue 3 and already right.
        string[,] traits = { { "red", "1", "red", "2" }, { "red", "2", "red", "1" }, { "blue", "3", "blue", "3" } };
        Host.BeginScene();
        BuildMinigameScene();
        BgGridNeighbourSwap grid = Make<BgGridNeighbourSwap>("GridSwap");
        grid.gameObject.AddComponent<MinigameObject>();
        grid.canPlay = true;
        // There is a single row with three columns, and the row is filled in the loop below.
        grid.row = new List<Row> { new Row { column = new List<Colum>() } };
        for (int j = 0; j < 3; j++)
        {
            // Tile j sits at x = j and carries a picture child. The test checks that the picture
            // moves with a swap.
            Transform tile = Child(grid.transform, "Tile" + j, new Vector3(j, 0, 0), true);
            Child(tile, "Picture" + j, Vector3.zero);
            // The glow objects are children of the grid, not of the tiles, so they stay put when
            // tiles swap.
            grid.row[0].column.Add(new Colum { selectableObject = new SelectableObject {
                selectable = tile.gameObject, glow = Child(grid.transform, "Glow" + j, Vector3.zero).gameObject,
                current_A = traits[j, 0], current_B = traits[j, 1], correct_A = traits[j, 2], correct_B = traits[j, 3] } });
        }
        grid.finish = On(() => finished++);
        EndScene();
        return grid;
    }

    [Fact]
    public void GridNeighbourSwapATileSwapsWithAGlowingNeighbourSharingATraitAndOtherTilesDeselect()
    {
        BgGridNeighbourSwap grid = BuildGridNeighbourSwap();
        SelectableObject Tile(int j) => grid.row[0].column[j].selectableObject;

        // Tile 2 is blue and its neighbour tile 1 is red. They share no trait, so tile 1 does not
        // glow.
        Host.ClickWorld(new Vector3(2, 0));
        Assert.False(Tile(1).glow.activeSelf);
        // Tile 1 was not glowing, so clicking it only deselects. Nothing swaps, and tile 0 does
        // not glow either, which shows tile 1 was not selected.
        Host.ClickWorld(new Vector3(1, 0));
        Assert.Equal("red", Tile(1).current_A);
        Assert.False(Tile(0).glow.activeSelf);

        // Tile 0 and its neighbour tile 1 share "red", so selecting tile 0 makes tile 1 glow.
        Host.ClickWorld(new Vector3(0, 0));
        Assert.True(Tile(1).glow.activeSelf);
        // Clicking the glowing neighbour swaps the traits and the pictures. Every tile is then in
        // place and the grid finishes once.
        Host.ClickWorld(new Vector3(1, 0));
        Host.Run(0.5f);
        Assert.Equal("2", Tile(0).current_B);
        Assert.Equal("Picture1", Tile(0).selectable.transform.GetChild(0).name);
        Assert.Equal(1, finished);
        Assert.Equal(new InteractableObject[] { grid.GetComponent<MinigameObject>() }, completed);
    }

    [Fact]
    public void GridNeighbourSwapSkippingTheOpenMinigameSwapsEveryTileIntoPlaceAndFinishes()
    {
        BgGridNeighbourSwap grid = BuildGridNeighbourSwap();
        // The skip is matched by the name "GridSwap", with the grid's own object open.
        MinigameController.instance.SetMinigame(grid.GetComponent<MinigameObject>());

        InputManager.instance.MiniGameSkipped("GridSwap");
        Host.Run(1f);
        Assert.Equal("2", grid.row[0].column[0].selectableObject.current_B);
        Assert.Equal("Picture1", grid.row[0].column[0].selectableObject.selectable.transform.GetChild(0).name);
        Assert.Equal(1, finished);
        Assert.Equal(new InteractableObject[] { grid.GetComponent<MinigameObject>() }, completed);
    }
}
