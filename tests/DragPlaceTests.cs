// Drag and place puzzles.
using System.Collections.Generic;
using Interfaces.Interactable;
using UnityEngine;
using UnityEngine.Events;
using UnityStandIn;
using Xunit;

public class DragPlaceTests : MinigameTest
{
    [Fact]
    public void DragOnDropSpotDroppingOnEachOfItsSpotsCompletesAndOtherDropsOnlyGoBack()
    {
        // Counts the cup's own onComplete, which is separate from the game's finished count.
        int dropped = 0;
        Host.BeginScene();
        BuildMinigameScene();
        BgDragOnDropSpot game = Make<BgDragOnDropSpot>("DragOnDropSpot");
        game.gameObject.AddComponent<MinigameObject>();
        // A cup at (0,0) that must be dropped on both saucers, at (2,0) and (4,0).
        BgDragOnDropSpot.Drag cup = new BgDragOnDropSpot.Drag { objToDrag = Child(game.transform, "Cup", Vector3.zero, true),
            dropSpot = new BgDragOnDropSpot.DraggableObject[2] };
        for (int i = 0; i < 2; i++)
        {
            // Held as object so the reflective Set writes into the very instance that the cast
            // then stores in the array.
            object spot = new BgDragOnDropSpot.DraggableObject { dropSpot = Child(game.transform, "Saucer" + i, new Vector3(2 + 2 * i, 0), true) };
            Set(spot, "onDrop", new[] { new BgEvent { eventToInvoke = new UnityEvent() } });
            cup.dropSpot[i] = (BgDragOnDropSpot.DraggableObject)spot;
        }
        // onDrag runs once per drag, so four drags give clicks 4 below.
        cup.onDrag = On(() => clicks++);
        cup.onRelease = On(() => { });
        Set(cup, "onComplete", On(() => dropped++));
        game.draggableObject = new[] { cup };
        game.onComplete = On(() => finished++);
        EndScene();

        // A release at (1,3) is on neither saucer: the cup goes back to (0,0) and nothing
        // completes.
        Drag(Vector3.zero, new Vector3(1, 3), new Vector3(1, 3));
        Drag(Vector3.zero, new Vector3(2, 0), new Vector3(2, 0));
        // Dropping on saucer 0 a second time keeps it completed, returns the cup, and still does
        // not complete the cup.
        Drag(Vector3.zero, new Vector3(2, 0), new Vector3(2, 0));
        Assert.Equal(Vector3.zero, cup.objToDrag.localPosition);
        Assert.True(cup.dropSpot[0].IsCompleted);
        Assert.Equal(0, dropped);

        // Saucer 1 completes the last spot: the cup's onComplete and the game's onComplete run
        // once each.
        Drag(Vector3.zero, new Vector3(4, 0), new Vector3(4, 0));
        Assert.Equal(Vector3.zero, cup.objToDrag.localPosition);
        Assert.Equal((4, 1, 1), (clicks, dropped, finished));
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    private static void Near(Vector3 expected, Vector3 actual)
    {
        // Positions come out of float math, so they are compared within 0.01 rather than exactly.
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);
    }

    /// <summary>Press on a point, hold there for a while, move to the target and release.</summary>
    private static void HoldDrag(Vector3 from, Vector3 to, float hold = 0.2f)
    {
        // The pointer stays down for the hold time before moving. A shorter press counts as a
        // click, which rotates the piece in the offset puzzle.
        Host.SetPointer(Host.ScreenPointOf(from));
        Host.PointerDown();
        Host.Run(hold);
        Host.SetPointer(Host.ScreenPointOf(to));
        // One frame with the pointer at the target lets the drag follow before the release is
        // read.
        Host.Step();
        Host.PointerUp();
        Host.Step();
    }

    [Fact]
    public void DragPuzzleOffsetAPieceDroppedInItsAreaAndClickedToItsRotationCompletes()
    {
        int rotations = 0;
        Host.BeginScene();
        BuildMinigameScene();
        BgDragPuzzleOffset game = Make<BgDragPuzzleOffset>("DragPuzzleOffset");
        game.gameObject.AddComponent<MinigameObject>();
        game.canPlay = true;
        // 180 degrees per click, so the upside-down piece becomes upright after one quick click.
        game.rotationAngle = 180f;
        // Upside down at (0,0); its place is x 2..4, y -1..1, upright.
        Transform piece = Child(game.transform, "Piece", Vector3.zero, true);
        piece.rotation = Quaternion.Euler(0, 0, 180);
        game.pieces = new[] { new BgDragPuzzleOffset.Pieces { puzzlePiece = piece, spriteRenderer = piece.gameObject.AddComponent<SpriteRenderer>(),
            minXYArea = new Vector2(2, -1), maxXYArea = new Vector2(4, 1) } };
        game.rotationClick = On(() => rotations++);
        game.completed = On(() => finished++);
        EndScene();

        // Upright (a quick click) but dropped outside the area, then moved into it.
        Host.ClickWorld(Vector3.zero);
        // The quick click rotated the piece by 180 to upright and counts one rotationClick.
        Assert.True(Mathf.Abs(piece.eulerAngles.z) < 0.01f);
        // (6,0) is outside the x 2..4 area: the piece stays where it was dropped, and the game is
        // not finished.
        HoldDrag(Vector3.zero, new Vector3(6, 0));
        Assert.Equal(new Vector3(6, 0, 0), piece.position);
        Assert.Equal(0, finished);

        // (3,0) is inside x 2..4, y -1..1 and the piece is upright, so the game completes. The
        // rotation count is still 1 from the first click.
        HoldDrag(new Vector3(6, 0), new Vector3(3, 0));
        Assert.Equal(new Vector3(3, 0, 0), piece.position);
        Assert.Equal((1, 1), (rotations, finished));
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    [Fact]
    public void MoveRotatePuzzleAPieceDraggedSlotToNeighbourSlotIntoItsPlaceCompletesAndRestartPutsItBack()
    {
        int restarts = 0;
        Host.BeginScene();
        BuildMinigameScene();
        BgMoveRotateObjectPuzzle game = Make<BgMoveRotateObjectPuzzle>("MoveRotate");
        game.gameObject.AddComponent<MinigameObject>();
        game.canPlay = true;
        // Slots S0-S1-S2 in a row, neighbours in a chain; S3 sits on the circle, away from them.
        game.slotsParent = Child(game.transform, "Slots", Vector3.zero);
        game.circleObject = Child(game.transform, "Circle", new Vector3(0, 4));
        Transform[] slot = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            // S0, S1 and S2 lie at x 0, 1 and 2. S3 is at (0,4), the circle's position.
            slot[i] = Child(game.slotsParent, "S" + i, i < 3 ? new Vector3(i, 0) : new Vector3(0, 4), true);
        }
        game.slots = new BgMoveRotateObjectPuzzle.Slots[4];
        for (int i = 0; i < 4; i++)
        {
            // S1 neighbours S0 and S2, S0 and S2 neighbour only S1, and S3 has no neighbours.
            game.slots[i] = new BgMoveRotateObjectPuzzle.Slots { slot = slot[i], isInsideRotateCircle = i == 3,
                neighbourSlots = i == 1 ? new[] { slot[0], slot[2] } : i < 3 ? new[] { slot[1] } : new Transform[0] };
        }
        Transform piece = Child(slot[0], "Piece", Vector3.zero);
        game.pieces = new[] { new BgMoveRotateObjectPuzzle.Pieces { piece = piece, correctSlot = slot[2] } };
        game.restartButton = Child(game.transform, "Restart", new Vector3(0, -3), true);
        game.restart = On(() => restarts++);
        game.completed = On(() => finished++);
        EndScene();

        // S2 is not a neighbour of S0, so the piece stays in S0.
        Drag(Vector3.zero, new Vector3(2, 0));
        Assert.Same(slot[0], piece.parent);
        Drag(Vector3.zero, new Vector3(1, 0));
        Assert.Same(slot[1], piece.parent);
        // The restart button at (0,-3) puts the piece back in S0 and counts one restart.
        Host.ClickWorld(new Vector3(0, -3));
        Assert.Same(slot[0], piece.parent);

        // One drag passing S1 on its way to S2 moves slot by slot into the correct slot, and the
        // game completes.
        Drag(Vector3.zero, new Vector3(1, 0), new Vector3(2, 0));
        Assert.Same(slot[2], piece.parent);
        Assert.Equal((1, 1), (restarts, finished));
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    [Fact]
    public void CocktailIngredientsPouredInTheirOrderWinAWrongRoundStartsOverAndADropBesideTheBottleGoesBack()
    {
        int fills = 0, wrong = 0;
        Host.BeginScene();
        BuildMinigameScene();
        BgCocktail game = Make<BgCocktail>("Cocktail");
        game.gameObject.AddComponent<MinigameObject>();
        game.bottle = Child(game.transform, "Bottle", new Vector3(4, 0), true);
        // Ingredient 0 first, then ingredient 1; as the scene wires it, pouring runs the win check.
        game.obj = new BgCocktail.Obj[2];
        for (int i = 0; i < 2; i++)
        {
            UnityEvent pour = new UnityEvent();
            pour.AddListener(() => fills++);
            // Every pour runs WinCheck, so a check follows each ingredient.
            pour.AddListener(game.WinCheck);
            game.obj[i] = new BgCocktail.Obj { obj = Child(game.transform, "Ingredient" + i, new Vector3(i, 0), true).GetComponent<Collider2D>(),
                order = new List<int> { i }, onSelect = On(() => { }), onDeselect = On(() => { }),
                onFillBottle = new BgEventSystem { events = new[] { new BgEvent { eventToInvoke = pour } } } };
        }
        game.onCorrect = On(() => finished++);
        game.onWrong = On(() => wrong++);
        EndScene();

        // A release at (2,2) misses the bottle at (4,0): the ingredient goes back and nothing is
        // poured.
        Drag(Vector3.zero, new Vector3(2, 2), new Vector3(2, 2));
        Assert.Equal(Vector3.zero, game.obj[0].obj.transform.localPosition);
        Assert.Equal(0, fills);

        // Ingredient 1 is poured before ingredient 0: two fills, one onWrong, and the round starts
        // over.
        Drag(new Vector3(1, 0), new Vector3(4, 0), new Vector3(4, 0));
        Drag(Vector3.zero, new Vector3(4, 0), new Vector3(4, 0));
        Assert.Equal((2, 1, 0), (fills, wrong, finished));

        // In order 0 then 1 the game wins. The poured ingredient 1 is back at its start, (1,0).
        Drag(Vector3.zero, new Vector3(4, 0), new Vector3(4, 0));
        Drag(new Vector3(1, 0), new Vector3(4, 0), new Vector3(4, 0));
        Assert.Equal(new Vector3(1, 0), game.obj[1].obj.transform.localPosition);
        Assert.Equal((4, 1), (fills, finished));
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    [Fact]
    public void VinylsARecordReleasedOnThePlayerPlaysAndSendsThePreviousOneBackWhileAnotherReleaseShowsIt()
    {
        int plays = 0;
        Host.BeginScene();
        BuildMinigameScene();
        VinylsPlayMG game = Make<VinylsPlayMG>("Vinyls");
        // The player gets a collider at z 1, behind the records at z 0.
        Child(game.transform, "Player", new Vector3(0, 0, 1), true);
        // Record 0 lies on the player, record 1 beside it; the player's trigger marks the record on it.
        SpriteRenderer[] record = new SpriteRenderer[2];
        for (int i = 0; i < 2; i++)
        {
            // Each record has a trigger collider, a Rigidbody2D and a collision detector, so the
            // player's trigger can mark which record lies on it.
            GameObject vinyl = new GameObject("Record" + i, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BgCollisionDetection));
            vinyl.transform.position = new Vector3(3 * i, 0);
            vinyl.AddComponent<CircleCollider2D>().isTrigger = true;
            record[i] = vinyl.GetComponent<SpriteRenderer>();
            UnityEvent play = new UnityEvent();
            play.AddListener(() => plays++);
            game.vinyls.Add(new VinylObject { vinyl = vinyl, vinylEvent = new List<BgEvent> { new BgEvent { eventToInvoke = play } } });
        }
        EndScene();
        Host.Step();

        // Clicking record 0 on the player plays it and hides it. Clicking record 1 beside the
        // player only shows it, so plays stays 1.
        Host.ClickWorld(Vector3.zero);
        Host.ClickWorld(new Vector3(3, 0));
        Assert.False(record[0].enabled);
        Assert.True(record[1].enabled);
        Assert.Equal(1, plays);

        // Record 1 is dragged onto the player (another component moves it) and released there.
        record[1].transform.position = Vector3.zero;
        // A frame lets the physics trigger register record 1 on the player before the click.
        Host.Step();
        Host.ClickWorld(Vector3.zero);
        Host.Step();
        // Record 1 is now played and hidden, and record 0 has been sent back and shows again.
        Assert.False(record[1].enabled);
        Assert.True(record[0].enabled);
        Assert.Equal(2, plays);
    }

    [Fact]
    public void TubesMovingTopPiecesUntilEachTubeHoldsFourOfAColourWinsAndAFullTubeRefuses()
    {
        Host.BeginScene();
        BuildMinigameScene();
        BgTubesMinigame game = Make<BgTubesMinigame>("Tubes");
        game.gameObject.AddComponent<MinigameObject>();
        game.spawnParent = new GameObject("Spawn");
        game.moveSpeed = 10f;
        game.tubeHeight = 4f;
        game.objectMoveAboveDistance = 0.5f;
        // Tubes 1 x 4 units at x 0, 2 and 4 (bottom at y 0), filled bottom to top; four slots a tube.
        game.objectsPositions = new[] { new Vector3(0.5f, 3.5f), new Vector3(0.5f, 2.5f), new Vector3(0.5f, 1.5f), new Vector3(0.5f, 0.5f) };
        // At the default 100 pixels per unit, the sprite makes each tube 1 by 4 units.
        Sprite tall = Sprite.Create(new Texture2D(100, 400), new Rect(0, 0, 100, 400), new Vector2(0.5f, 0.5f));
        // Children are added in string order, bottom to top, and the names give the colours. Tube
        // 0's top is B, tube 1's top is R, tube 2 is empty.
        string[] fill = { "RRRB", "BBBR", "" };
        game.tubes = new BgTubesMinigame.Tubes[3];
        for (int t = 0; t < 3; t++)
        {
            Transform tube = Child(game.spawnParent.transform, "Tube" + t, new Vector3(2 * t, 2), true);
            tube.gameObject.AddComponent<SpriteRenderer>().sprite = tall;
            foreach (char c in fill[t])
            {
                Child(tube, c.ToString(), Vector3.zero);
            }
            game.tubes[t] = new BgTubesMinigame.Tubes { tubeObjects = tube.gameObject, colorNames = new string[4] };
        }
        game.completed = On(() => finished++);
        EndScene();
        // Local helpers. Each click waits 1.5 s so a move at speed 10 has finished before the next
        // click.
        Transform Tube(int t) => game.tubes[t].tubeObjects.transform;
        void Click(int t)
        {
            Host.ClickWorld(new Vector3(2 * t, 2));
            Host.Run(1.5f);
        }

        // The lifted blue does not go into the full tube 1, but into the empty tube 2.
        Click(0);
        Click(1);
        Assert.Equal(4, Tube(1).childCount);
        Click(2);
        Assert.Equal("B", Tube(2).GetChild(0).name);
        Assert.True(Vector3.Distance(new Vector3(4, 0.5f), Tube(2).GetChild(0).position) < 0.01f);

        // R goes from tube 1 onto tube 0's RRR, then B from tube 2 onto tube 1's BBB. Each tube
        // then holds four of a colour, tube 2 is empty and the game finishes.
        Click(1);
        Click(0);
        Click(2);
        Click(1);
        Assert.Equal(0, Tube(2).childCount);
        Assert.Equal(1, finished);
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    [Fact]
    public void SliderMgDraggingASliderMovesItsReversedNeighbourAndBothInRangeFinish()
    {
        int correct = 0;
        Host.BeginScene();
        BuildMinigameScene();
        BgSliderMg game = Make<BgSliderMg>("Sliders");
        game.gameObject.AddComponent<MinigameObject>();
        // Two tracks 4 units long at y 0 and y 2; slider 0 starts at its minimum, slider 1 at its maximum and moves
        // the other way. Both are right between 0.4 and 0.6.
        game.slider = new BgSliderMg.Slider[2];
        for (int i = 0; i < 2; i++)
        {
            Transform track = Child(game.transform, "Track" + i, new Vector3(0, 2 * i));
            // Knob 0 starts at x 0, its minimum; knob 1 starts at x 4, its maximum. A value of
            // 0.4..0.6 is x 1.6..2.4 along a 4-unit track.
            game.slider[i] = new BgSliderMg.Slider { slider = Child(track, "Knob", new Vector3(4 * i, 0), true), minPosition = Child(track, "Min", Vector3.zero),
                maxPosition = Child(track, "Max", new Vector3(4, 0)), correctValue = new BgSliderMg.CorrectRange { min = 0.4f, max = 0.6f },
                neighbor = new BgSliderMg.Neighbor[0], onCorrectEvent = On(() => correct++), onWrongEvent = On(() => wrong++) };
        }
        // Slider 1 follows slider 0 the opposite way, by the same distance.
        game.slider[0].neighbor = new[] { new BgSliderMg.Neighbor { neighbor = game.slider[1].slider, reverseDirection = true } };
        game.onFinish = On(() => finished++);
        EndScene();

        // Knob 0 moves to x 1 (0.25) and knob 1 back to x 3 (0.75). Neither is in range, so no
        // event runs.
        Drag(Vector3.zero, new Vector3(1, 0));
        Near(new Vector3(1, 0), game.slider[0].slider.localPosition);
        Near(new Vector3(3, 0), game.slider[1].slider.localPosition);
        Assert.Equal((0, 0, 0), (correct, wrong, finished));

        // Knob 0 reaches x 2 and knob 1 x 2, so both values are 0.5. Each runs onCorrectEvent, and
        // onFinish runs once.
        Drag(new Vector3(1, 0), new Vector3(2, 0.5f));
        Near(new Vector3(2, 0), game.slider[1].slider.localPosition);
        Assert.Equal((2, 0, 1), (correct, wrong, finished));
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    /// <summary>
    /// Screws 1.5 apart, so gears of radius 1 on them mesh; the turning start gear sits on screw 0, gear 1 waits in the
    /// holder below and belongs on screw 1.
    /// </summary>
    private BgCogGearController BuildCogGears()
    {
        Host.BeginScene();
        BuildMinigameScene();
        // Marks the interactable collection as collected.
        Make<BgInteractableCollection>("InteractableCollection").collectedInteractableObjects = true;
        BgCogGearController game = Make<BgCogGearController>("CogGears");
        game.gameObject.AddComponent<MinigameObject>();
        game.canPlay = true;
        game.allGearsMustRotate = true;
        // A 20 by 20 collider at z 5 behind everything serves as the play area's boundary.
        game.boundaries = Child(game.transform, "Bounds", new Vector3(0, 0, 5), true).GetComponent<BoxCollider2D>();
        game.boundaries.transform.localScale = new Vector3(20, 20, 1);
        game.nonPlacedCogsHolder = Child(game.transform, "Holder", new Vector3(0, -3));
        game.screws = new Transform[2];
        game.gears = new BgCogGear[2];
        for (int i = 0; i < 2; i++)
        {
            game.screws[i] = Child(game.transform, "Screw" + i, new Vector3(1.5f * i, 0));
            // The screws' colliders, radius 0.3, are small beside the gears. Each screw's cog type
            // is its index.
            game.screws[i].gameObject.AddComponent<CircleCollider2D>().radius = 0.3f;
            game.screws[i].gameObject.AddComponent<BgCog>().cogType = (CogType)i;
            GameObject gear = new GameObject("Gear" + i, typeof(Rigidbody2D));
            gear.transform.SetParent(i == 0 ? game.screws[0] : game.nonPlacedCogsHolder, false);
            CircleCollider2D teeth = gear.AddComponent<CircleCollider2D>();
            // Trigger radius 1 on screws 1.5 apart makes the two gears overlap, since 1 + 1 is
            // more than 1.5.
            teeth.radius = 1f;
            teeth.isTrigger = true;
            BgCogGear cog = game.gears[i] = gear.AddComponent<BgCogGear>();
            cog.mainScript = game;
            cog.targetScrew = game.screws[i];
            cog.staticGraphic = Child(gear.transform, "Static", Vector3.zero);
            cog.staticGraphic.gameObject.AddComponent<SpriteRenderer>();
            cog.rotationGraphic = Child(gear.transform, "Rotating", Vector3.zero);
            cog.waver = Child(cog.rotationGraphic, "Teeth", Vector3.zero).gameObject.AddComponent<BGWaver>();
        }
        // Gear 0 is placed, always turns and cannot be moved, so it drives whatever meshes with
        // it.
        game.gears[0].isPlaced = game.gears[0].alwaysRotates = game.gears[0].neverMoves = true;
        // A placed gear sits behind its screw (PlaceCogOnScrew).
        game.gears[0].currentScrew = game.screws[0];
        game.gears[0].transform.localPosition = new Vector3(0, 0, 2);
        game.startGear = game.gears[0];
        EndScene();
        // A second lets the start gear begin turning before the tests drag.
        Host.Run(1f);
        return game;
    }

    [Fact]
    public void CogGearADraggedGearOnItsScrewBesideTheTurningGearRotatesAndWinsButAnOccupiedScrewSendsItBack()
    {
        BgCogGearController game = BuildCogGears();
        Transform gear1 = game.gears[1].transform;

        // Screw 0 is occupied, so gear 1 goes back to the holder at (0,-3) and nothing completes.
        Drag(new Vector3(0, -3), new Vector3(0, 0), new Vector3(0, 0));
        Host.Run(1f);
        Assert.Same(game.nonPlacedCogsHolder, gear1.parent);
        Near(new Vector3(0, -3), gear1.position);
        Assert.Empty(completed);

        // On screw 1 gear 1 is parented to it, meshes with the turning start gear, and the game
        // completes.
        Drag(new Vector3(0, -3), new Vector3(1.5f, 0), new Vector3(1.5f, 0));
        Host.Run(1f);
        Assert.Same(game.screws[1], gear1.parent);
        Assert.True(game.gears[1].isRotating);
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }

    [Fact]
    public void CogGearSkippingTheOpenMinigamePlacesEveryGearAndWins()
    {
        BgCogGearController game = BuildCogGears();
        // The minigame is made current so the skip below applies to it.
        MinigameController.instance.SetMinigame(game.GetComponent<MinigameObject>());

        // Skipped by the name given to the object in BuildCogGears. Within two seconds the skip
        // places gear 1 on its screw, turning, and the game completes.
        InputManager.instance.MiniGameSkipped("CogGears");
        Host.Run(2f);
        Assert.Same(game.screws[1], game.gears[1].transform.parent);
        Assert.True(game.gears[1].isRotating);
        Assert.Equal(new InteractableObject[] { game.GetComponent<MinigameObject>() }, completed);
    }
}
