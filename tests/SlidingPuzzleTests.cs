// Group 27: sliding and token-moving puzzles (BgSokoban with BgPathFinder, BgTokenSwap on Bezier paths).
using System.Collections.Generic;
using Bezier.BezierAnimation;
using UnityEngine;
using UnityEngine.Events;
using UnityStandIn;
using Xunit;

public class SlidingPuzzleTests : GameTest
{
    private int clicks, finished;
    private BgSokoban sokoban;

    /// <summary>The camera and the input singletons a minigame's press and InputManager.EnableInputs reach.</summary>
    private static void BuildInput()
    {
        Camera cam = Make<Camera>("Main Camera");
        cam.gameObject.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        Make<InputManager>("InputManager");
        Make<HOLevelOrder>("HOLevelOrder");
        new GameObject("Assets");
        // EnableInputs asks these two; their Starts (zoom tree, profile and intro) are not part of a minigame.
        Make<ZoomZoneController>("ZoomZoneController").enabled = false;
        Make<UIManager>("UIManager").enabled = false;
    }

    private static BgEventSystem On(UnityAction action)
    {
        UnityEvent e = new UnityEvent();
        e.AddListener(action);
        return new BgEventSystem { events = new[] { new BgEvent { eventToInvoke = e } } };
    }

    /// <summary>A sokoban grid, one string a row: D dolly, B crate, W wall, F finish, . free (cells one unit apart).</summary>
    private void BuildSokoban(params string[] rows)
    {
        Host.BeginScene();
        BuildInput();
        sokoban = Make<BgSokoban>("Sokoban");
        sokoban.row = rows.Length;
        sokoban.col = rows[0].Length;
        List<BgSokoban.Field> fields = new List<BgSokoban.Field>();
        for (int r = 0; r < rows.Length; r++)
        {
            for (int c = 0; c < rows[r].Length; c++)
            {
                char k = rows[r][c];
                Transform cell = new GameObject("Cell" + r + c).transform;
                cell.SetParent(sokoban.transform, false);
                cell.localPosition = new Vector3(c, -r, 0);
                if (k != 'W')
                {
                    cell.gameObject.AddComponent<BoxCollider2D>();
                }
                if (k == 'D' || k == 'B')
                {
                    new GameObject(k == 'D' ? "Dolly" : "Crate").transform.SetParent(cell, false);
                }
                if (k == 'D')
                {
                    sokoban.dolly = cell.GetChild(0);
                }
                fields.Add(new BgSokoban.Field { field = cell, type = k == 'W' ? BgSokoban.Type.Blocked : BgSokoban.Type.Free, isFinish = k == 'F' });
            }
        }
        sokoban.field = fields.ToArray();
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
        BuildSokoban("D....", "....B", "....F");
        Transform dolly = sokoban.dolly, crate = Cell(1, 4).GetChild(0);

        // The shortest path is the top row, four cells of 0.5 s; any longer one is still walking at 2.2 s.
        Click(0, 4);
        Host.Run(1.9f);
        Assert.True(Vector3.Distance(dolly.position, Cell(0, 4).position) > 0.1f);
        Host.Run(0.3f);
        Assert.True(Vector3.Distance(dolly.position, Cell(0, 4).position) < 0.01f);
        Assert.Equal(0, finished);

        Click(1, 4);
        Host.Run(1f);
        Assert.Same(Cell(2, 4), crate.parent);
        Assert.True(Vector3.Distance(crate.position, Cell(2, 4).position) < 0.01f);
        Assert.Same(Cell(1, 4), dolly.parent);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void PushesAgainstTheEdgeACrateOrAWallAndAWalkWithNoPathMoveNothing()
    {
        BuildSokoban("..W.", "..B.", "BBDB", "..WF");
        Transform dolly = sokoban.dolly;
        Transform[] crates = { Cell(2, 3).GetChild(0), Cell(1, 2).GetChild(0), Cell(2, 1).GetChild(0) };

        Click(2, 3);
        Click(1, 2);
        Click(2, 1);
        Click(0, 0);
        Host.Run(1f);

        Assert.Equal(4, clicks);
        Assert.Same(Cell(2, 2), dolly.parent);
        Assert.Same(Cell(2, 3), crates[0].parent);
        Assert.Same(Cell(1, 2), crates[1].parent);
        Assert.Same(Cell(2, 1), crates[2].parent);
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
            slot.transform.position = new Vector3(2 * i, 0, 0);
            slot.AddComponent<BoxCollider2D>();
            swap.tokens.Add(new TokenSlot { slot = slot, startingToken = tokenNames[i] == null ? null : new GameObject(tokenNames[i]), neighbours = new List<TokenNeighbour>() });
            if (i > 0)
            {
                BezierCurveTransformAnimation path = Make<BezierCurveTransformAnimation>("Path" + i);
                BezierCurveTransformPathPoint from = Make<BezierCurveTransformPathPoint>("From", path.transform);
                from.transform.position = swap.tokens[i - 1].slot.transform.position;
                from.outTangent = Vector3.up;
                BezierCurveTransformPathPoint to = Make<BezierCurveTransformPathPoint>("To", path.transform);
                to.transform.position = slot.transform.position;
                to.inTangent = Vector3.up;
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
        BgTokenSwap swap = BuildTokenSwap(true, "Token", null, null);
        GameObject token = swap.tokens[0].startingToken;
        swap.tokens[2].finalToken = token;

        Host.ClickObject(swap.tokens[0].slot);
        float top = 0f;
        for (int i = 0; i < 50; i++)
        {
            Host.Step();
            top = Mathf.Max(top, token.transform.position.y);
        }
        Assert.True(top > 0.5f);
        Assert.True(Vector3.Distance(token.transform.position, swap.tokens[1].slot.transform.position) < 0.01f);
        Assert.Equal(0, finished);

        Host.ClickObject(swap.tokens[1].slot);
        Host.Run(1f);
        Assert.Same(swap.tokens[2].slot.transform, token.transform.parent);
        Assert.True(Vector3.Distance(token.transform.position, swap.tokens[2].slot.transform.position) < 0.01f);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void NoTokenMovesBeforeCanPlayOrIntoAFullSlot()
    {
        BgTokenSwap swap = BuildTokenSwap(false, "First", "Second", null);
        Transform first = swap.tokens[0].startingToken.transform, second = swap.tokens[1].startingToken.transform;

        Host.ClickObject(swap.tokens[1].slot);
        swap.CanPlay(true);
        Host.ClickObject(swap.tokens[0].slot);
        Host.Run(1f);
        Assert.Same(swap.tokens[0].slot.transform, first.parent);
        Assert.Same(swap.tokens[1].slot.transform, second.parent);

        Host.ClickObject(swap.tokens[1].slot);
        Host.Run(1f);
        Assert.Same(swap.tokens[2].slot.transform, second.parent);
    }
}
