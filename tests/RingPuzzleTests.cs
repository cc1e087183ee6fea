// Ring and rotate-and-place puzzles.
using System;
using System.Collections.Generic;
using System.Reflection;
using Interfaces.Interactable;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class RingPuzzleTests : MinigameTest
{
    private int correct;

    /// <summary>
    /// Rotates the point (0, radius) about the z axis by i/count of a full turn, counterclockwise
    /// as Unity's z rotation goes. For example, i = 1, count = 6, radius = 1.5 gives 60 degrees, so
    /// (-1.5 sin 60, 1.5 cos 60), about (-1.30, 0.75). i = 0 always gives (0, radius).
    /// </summary>
    private static Vector3 OnRing(int i, int count, float radius) =>
        Quaternion.Euler(0, 0, 360f * i / count) * new Vector3(0, radius, 0);

    /// <summary>
    /// Assert.Equal on sequences compares count and order, so this passes only when exactly one
    /// completion was recorded and it is the puzzle's own InteractableObject.
    /// </summary>
    private void Completed(Component puzzle) => Assert.Equal(new[] { puzzle.GetComponent<InteractableObject>() }, completed);

    /// <summary>BgGemSwap's private GemOrder entries {slot, gem}, as the Inspector fills them.</summary>
    private static Array GemOrders(GameObject[] slots)
    {
        // GemOrder is a private nested type the test cannot name, so reflection with
        // BindingFlags.NonPublic finds it.
        Type t = typeof(BgGemSwap).GetNestedType("GemOrder", BindingFlags.NonPublic);
        // Array.CreateInstance makes a GemOrder[] rather than an object[], so the array has the
        // element type the "pairs" field holds.
        Array pairs = Array.CreateInstance(t, slots.Length);
        for (int i = 0; i < slots.Length; i++)
        {
            object pair = Activator.CreateInstance(t);
            // GetField without binding flags finds only public instance fields, so slot and gem
            // must be public on GemOrder.
            t.GetField("slot").SetValue(pair, slots[i]);
            // Each slot's first child at setup is its home gem, so these pairs record the solved
            // arrangement before Awake scrambles it.
            t.GetField("gem").SetValue(pair, slots[i].transform.GetChild(0).gameObject);
            pairs.SetValue(pair, i);
        }
        return pairs;
    }

    [Fact]
    public void GemSwapTurnsTheRingAroundTheTappedCentreAndAllGemsHomeSolves()
    {
        BeginMinigameScene();
        BgGemSwap mg = Make<BgGemSwap>("GemSwap");
        GameObject[] slots = new GameObject[7];
        for (int i = 0; i < 7; i++)
        {
            // Only slot 0 is made by Button, so in this test the centre is the only slot with a
            // collider to click.
            slots[i] = i == 0 ? Button("Centre", 0) : new GameObject("Slot" + i);
            // The six edge slots sit at 60-degree steps on a ring of radius 1.5 around the centre
            // at the origin.
            slots[i].transform.position = i == 0 ? Vector3.zero : OnRing(i, 6, 1.5f);
            new GameObject("Gem" + i).transform.SetParent(slots[i].transform, false);
        }
        Set(mg, "pairs", GemOrders(slots));
        Set(mg, "allowedToRotate", new List<Collider2D> { slots[0].GetComponent<Collider2D>() });
        // Awake scrambles by one turn of the ring (six turns would bring it back).
        Set(mg, "randomRotateTimes", 1);
        EndScene(mg);
        // One scramble turn moves every edge gem one place, so slot 1 no longer holds Gem1.
        Assert.NotEqual("Gem1", slots[1].transform.GetChild(0).name);

        // The scramble made one turn and these four clicks make five of six, so the ring is not
        // yet home. Each 0.6 s run lets a turn finish before the next click.
        for (int i = 0; i < 4; i++)
        {
            Host.ClickObject(slots[0]);
            Host.Run(0.6f);
        }
        Assert.Empty(completed);
        // The fifth click makes six turns with the scramble, bringing every gem back.
        Host.ClickObject(slots[0]);
        Host.Run(0.6f);
        for (int i = 0; i < 7; i++)
        {
            // Gem0 must also still sit under the centre, since a ring turn moves only the edge
            // gems.
            Assert.Equal("Gem" + i, slots[i].transform.GetChild(0).name);
        }
        Completed(mg);
    }

    [Fact]
    public void GemSwapATapOnAnEdgeSlotWithoutAFullRingTurnsNothingAndTheCentreStillSolves()
    {
        BeginMinigameScene();
        BgGemSwap mg = Make<BgGemSwap>("GemSwap");
        GameObject[] slots = new GameObject[7];
        for (int i = 0; i < 7; i++)
        {
            // Every slot can be tapped; only the centre has six neighbours.
            slots[i] = Button(i == 0 ? "Centre" : "Slot" + i, 0);
            slots[i].transform.position = i == 0 ? Vector3.zero : OnRing(i, 6, 1.5f);
            new GameObject("Gem" + i).transform.SetParent(slots[i].transform, false);
        }
        Set(mg, "pairs", GemOrders(slots));
        Set(mg, "allowedToRotate", new List<Collider2D> { slots[0].GetComponent<Collider2D>() });
        Set(mg, "randomRotateTimes", 1);
        EndScene(mg);
        // Records slot 1's gem after the scramble, to show the edge tap leaves it in place.
        string onEdge = slots[1].transform.GetChild(0).name;

        Host.ClickObject(slots[1]);
        Host.Run(0.6f);
        // The edge tap turned nothing, so slot 1 still holds the same gem.
        Assert.Equal(onEdge, slots[1].transform.GetChild(0).name);
        // Five centre turns plus the scramble's one make six, so the ring solves only if the edge
        // tap shifted nothing.
        for (int i = 0; i < 5; i++)
        {
            Host.ClickObject(slots[0]);
            Host.Run(0.6f);
        }
        Completed(mg);
    }

    [Fact]
    public void CircleSwitchPlaceCarriesLettersThroughTheHolderAndTheRingSpellingTheWordSolves()
    {
        BeginMinigameScene();
        BgCircleSwitchPlace mg = Make<BgCircleSwitchPlace>("CircleSwitch");
        mg.moveTime = 0.1f;
        mg.finalWord = "CAT";
        mg.mainParentObject = new GameObject("Ring").transform;
        mg.middleCircle = new GameObject("Middle");
        mg.emptyCircleObject = new GameObject("Holder").transform;
        // The holder is a child of the middle circle, so it turns with it toward whichever letter
        // the middle faces.
        mg.emptyCircleObject.SetParent(mg.middleCircle.transform, false);
        string[] letters = { "T", "A", "C" };
        mg.circles = new BgCircleSwitchPlace.Circles[3];
        for (int i = 0; i < 3; i++)
        {
            Transform letter = new GameObject(letters[i]).transform;
            letter.SetParent(mg.mainParentObject, false);
            // T, A and C sit at 0, 120 and 240 degrees on a ring of radius 2.
            letter.position = OnRing(i, 3, 2);
            mg.circles[i] = new BgCircleSwitchPlace.Circles { circleTransform = letter, circleLetter = letters[i] };
        }
        mg.switcher = Button("Switch", 10);
        mg.moveLeft = Button("Left", 12);
        mg.moveRight = Button("Right", 14);
        mg.completed = On(() => finished++);
        EndScene(mg);

        // Take T into the holder, turn to C and swap, turn back and put C down: CAT.
        GameObject[] presses = { mg.switcher, mg.moveRight, mg.switcher, mg.moveLeft };
        foreach (GameObject press in presses)
        {
            Host.ClickObject(press);
            // 0.2 s is twice moveTime, so each move finishes before the next press.
            Host.Run(0.2f);
        }
        // After four presses circle 0 is emptied ("_"), C is in the holder and T has taken C's
        // place. The word does not yet read CAT.
        Assert.Equal(new[] { "_", "A", "T" }, Array.ConvertAll(mg.circles, c => c.circleLetter));
        Assert.Empty(completed);

        // The switch puts the held C into the empty circle 0, giving C, A, T.
        Host.ClickObject(mg.switcher);
        Host.Run(0.2f);
        Assert.Equal(new[] { "C", "A", "T" }, Array.ConvertAll(mg.circles, c => c.circleLetter));
        // finished counts the puzzle's own completed event, which fires once.
        Assert.Equal(1, finished);
        Completed(mg);
    }

    [Fact]
    public void CircleSwitchPlaceATapOnEmptySpaceLeavesTheRingTurnable()
    {
        BeginMinigameScene();
        BgCircleSwitchPlace mg = Make<BgCircleSwitchPlace>("CircleSwitch");
        mg.moveTime = 0.1f;
        mg.mainParentObject = new GameObject("Ring").transform;
        mg.middleCircle = new GameObject("Middle");
        mg.emptyCircleObject = new GameObject("Holder").transform;
        mg.circles = new BgCircleSwitchPlace.Circles[3];
        for (int i = 0; i < 3; i++)
        {
            Transform letter = new GameObject("L" + i).transform;
            letter.position = OnRing(i, 3, 2);
            mg.circles[i] = new BgCircleSwitchPlace.Circles { circleTransform = letter, circleLetter = "L" + i };
        }
        mg.switcher = Button("Switch", 10);
        mg.moveLeft = Button("Left", 12);
        mg.moveRight = Button("Right", 14);
        EndScene(mg);

        // (-6, 6) is far from every button and letter, so this tap hits nothing.
        Host.ClickWorld(new Vector3(-6, 6, 0));
        Host.Run(0.2f);
        Host.ClickObject(mg.moveRight);
        Host.Run(0.2f);
        // The test expects the stray tap not to block the ring: moveRight still turns the middle
        // to face circle 2. eulerAngles reports 240 rather than -120.
        Assert.Equal(240f, mg.middleCircle.transform.eulerAngles.z, 1);
    }

    private TilesGroup Ring(string name, float x, string groupColor, params string[] colors)
    {
        // Each ring counts its onCorrect into correct and its onWrong into wrong.
        TilesGroup ring = new TilesGroup { groupColor = groupColor, circle = new GameObject(name), group = new List<TileColored>(),
            onCorrect = On(() => correct++), onWrong = On(() => wrong++) };
        ring.circle.transform.position = new Vector3(x, 0, 0);
        for (int i = 0; i < colors.Length; i++)
        {
            GameObject tile = new GameObject(name + "Tile" + i);
            tile.transform.SetParent(ring.circle.transform, false);
            // Tiles sit on a unit ring in the circle's local space. With three colours they are at
            // 0, 120 and 240 degrees.
            tile.transform.localPosition = OnRing(i, colors.Length, 1);
            ring.group.Add(new TileColored { tile = tile, color = colors[i] });
        }
        return ring;
    }

    [Fact]
    public void TilesSwapTurnsTheRingsFromTheCentreSwapsTilesBetweenThemAndOneColourARingSolves()
    {
        BeginMinigameScene();
        BgTilesSwapMinigame mg = Make<BgTilesSwapMinigame>("TilesSwap");
        mg.canPlay = true;
        mg.swapDuration = mg.rotationDuration = 0.1f;
        // Each ring holds one tile of the other ring's colour, at index 2.
        mg.group = new List<TilesGroup> { Ring("Red", -3, "R", "R", "R", "B"), Ring("Blue", 3, "B", "B", "B", "R") };
        mg.centreCircle = Button("Centre", 0);
        mg.buttons = new List<SwitchButtons> { new SwitchButtons { button = Button("Swap", 0, -3),
            first = new TileIdentifier { group = 0, tile = 0 }, second = new TileIdentifier { group = 1, tile = 0 } } };
        mg.onFinish = On(() => finished++);
        EndScene(mg);
        // Keeps references to the two odd tiles before the turns reorder the group lists.
        GameObject redsBlue = mg.group[0].group[2].tile, bluesRed = mg.group[1].group[2].tile;

        // The rings turn one place: the last tiles come to the first places.
        Host.ClickObject(mg.centreCircle);
        Host.Run(0.3f);
        // The red ring's blue tile moved from index 2 to index 0 in place and in the list.
        Assert.Equal(OnRing(0, 3, 1), redsBlue.transform.localPosition);
        Assert.Same(redsBlue, mg.group[0].group[0].tile);
        Assert.Empty(completed);

        // The blue ring's red tile also came to index 0, so the swap button exchanges exactly the
        // two odd tiles. It must then stand where the blue tile stood.
        Vector3 at = redsBlue.transform.position;
        Host.ClickObject(mg.buttons[0].button);
        Host.Run(0.3f);
        Assert.Equal(at, bluesRed.transform.position);
        // Both rings are now one colour, so onCorrect fires once per ring.
        Assert.Equal(2, correct);
        Assert.Equal(1, finished);
        // canPlay is cleared once the puzzle is solved.
        Assert.False(mg.canPlay);
        Completed(mg);
    }

    [Fact]
    public void SlotRotationAcceptsAPieceOnTheDropSpotOnlyAtItsSlotsCorrectAngleAndAllPlacedSolves()
    {
        BeginMinigameScene();
        BgSlotRotationPuzzle mg = Make<BgSlotRotationPuzzle>("SlotRotation");
        mg.canPlay = true;
        mg.rotationDegree = 90;
        mg.rotationTime = 0.1f;
        mg.slots = new BgSlotRotationPuzzle.Slots[2];
        for (int i = 0; i < 2; i++)
        {
            Transform slot = Button("Slot" + i, 4 * i - 2).transform;
            new GameObject("Piece" + i).transform.SetParent(slot, false);
            // Slot 0 starts at 0 and needs 90. Slot 1 starts at 90 and needs 180, so one 90-degree
            // turn serves both.
            mg.slots[i] = new BgSlotRotationPuzzle.Slots { rotationSlot = slot, startRotation = 90 * i, correctRotation = 90 * (i + 1), correct = On(() => { }) };
        }
        mg.dropSpotObject = Button("DropSpot", 0, -3).transform;
        mg.rotateLeftButton = Button("Left", -2, 3).transform;
        mg.rotateRightButton = Button("Right", 2, 3).transform;
        mg.pieceDroppedCorrect = On(() => correct++);
        mg.pieceDroppedIncorrect = On(() => wrong++);
        mg.completed = On(() => finished++);
        EndScene(mg);
        Transform piece0 = mg.slots[0].rotationSlot.GetChild(0);
        Vector3 drop = mg.dropSpotObject.position;

        // Slot 0 is at 0, not 90, so the drop is refused. The piece returns to its slot's origin.
        Drag(mg.slots[0].rotationSlot.position, new Vector3(-1, -1, 0), drop);
        Host.Step();
        Assert.Equal(1, wrong);
        Assert.Equal(Vector3.zero, piece0.localPosition);

        // After this left turn both drops are accepted, so the turn takes slot 0 to 90 and slot 1
        // to 180.
        Host.ClickObject(mg.rotateLeftButton.gameObject);
        Host.Run(0.3f);
        Drag(mg.slots[0].rotationSlot.position, drop);
        Host.Run(0.1f);
        // An accepted piece is hidden rather than left on the drop spot.
        Assert.False(piece0.gameObject.activeSelf);
        Assert.Empty(completed);
        Drag(mg.slots[1].rotationSlot.position, drop);
        Host.Run(0.1f);
        // correct counts the two accepted drops, and completed fires once after the last one.
        Assert.Equal(2, correct);
        Assert.Equal(1, finished);
        Completed(mg);
    }

    [Fact]
    public void BoxRotationTakesOnlyTheFacingSidesItemAndTurningTheBoxBringsTheNextSide()
    {
        BeginMinigameScene();
        BgBoxRotation mg = Make<BgBoxRotation>("Box");
        mg.canPlay = true;
        mg.slots = new BgBoxRotation.Slots[2];
        for (int i = 0; i < 2; i++)
        {
            // Items start at (-2, -3) and (2, -3). The drop spot is at the origin.
            GameObject item = Button("Item" + i, 4 * i - 2, -3);
            item.AddComponent<SpriteRenderer>();
            mg.slots[i] = new BgBoxRotation.Slots { correctObject = item.transform, leftView = new GameObject("Left" + i).transform,
                frontView = new GameObject("Front" + i).transform, rightView = new GameObject("Right" + i).transform, placedEvent = On(() => correct++) };
        }
        mg.dropSpot = Button("DropSpot", 0, 0).transform;
        mg.leftArrow = Button("LeftArrow", -3, 3).transform;
        mg.rightArrow = Button("RightArrow", 3, 3).transform;
        mg.complete = On(() => finished++);
        EndScene(mg);
        Transform first = mg.slots[0].correctObject, second = mg.slots[1].correctObject;

        // The second side's item dropped while the first side faces: it goes back.
        Drag(second.position, new Vector3(1, -1, 0), Vector3.zero);
        // Slot 1's side is not facing, so its item goes back to its start at (2, -3).
        Assert.Equal(new Vector3(2, -3, 0), second.position);
        Drag(first.position, Vector3.zero);
        Host.Run(0.1f);
        // The facing side's item is accepted and hidden.
        Assert.False(first.gameObject.activeSelf);
        Assert.Empty(completed);

        Host.ClickObject(mg.leftArrow.gameObject);
        Host.Run(0.1f);
        // The left arrow brings slot 1's side to the front, showing its front view and hiding slot
        // 0's.
        Assert.True(mg.slots[1].frontView.gameObject.activeSelf);
        Assert.False(mg.slots[0].frontView.gameObject.activeSelf);
        Drag(second.position, Vector3.zero);
        Host.Step();
        // Both placedEvents have fired and complete fired once.
        Assert.Equal(2, correct);
        Assert.Equal(1, finished);
        Completed(mg);
    }
}
