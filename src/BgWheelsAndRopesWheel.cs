/*
 * Drives one cell of a grid puzzle in which a rope is dragged from a special wheel through
 * ordinary wheels to the other special with the same ID. Wheels form a doubly linked chain through
 * previousWheel and nextWheel, from the special the drag began at toward the newest wheel, while
 * the shared controller holds the drag state: selected special, last selected and current wheel,
 * rope prefab and sorting orders. Consecutive wheels in one row or column share a single rope
 * object, so every extend, backtrack, cut or join re-points ropeParent and rope and stretches them
 * through DrawRope. Reaching a matching wheel or special runs WinCheck and releases the drag.
 */
using System.Collections.Generic;
using UnityEngine;

public class BgWheelsAndRopesWheel : MiniGameInputController
{
    [ReadOnly] public bool isSpecial;

    /// <summary>
    /// Identifies the color pair of a special wheel; CreateRope also passes it to GetRopeColor for
    /// ordinary wheels.
    /// </summary>
    [ReadOnly] [MyBox.ConditionalField(nameof(isSpecial), false, true)]
    public int specialID;

    [ReadOnly] public Vector2 gridPosition;
    [ReadOnly] public BgWheelsAndRopes wheelsMgController;
    [ReadOnly] public Sprite startSprite;
    [ReadOnly] public SpriteRenderer renderer;

    /// <summary>
    /// previousWheel points toward the special the path started from and nextWheel toward its far
    /// end.
    /// </summary>
    [ReadOnly] public BgWheelsAndRopesWheel nextWheel;
    [ReadOnly] public BgWheelsAndRopesWheel previousWheel;
    [HideInInspector] public SpriteRenderer rope;
    /// <summary>
    /// Transform whose position and rotation place a rope segment; several wheels in one straight
    /// run can point at the same one, with rope the SpriteRenderer stretched beneath it.
    /// </summary>
    [ReadOnly] public Transform ropeParent;
    /// <summary>
    /// -1 means the wheel is on no path; otherwise it holds the specialID of its path, which
    /// chooses rope color and marked sprite.
    /// </summary>
    [ReadOnly] public int markedID = -1;

    private float width;
    private Camera mainCam;
    private Quaternion startRot;

    public BgEventSystem smallGearConnect;

    private void Awake()
    {
        startRot = transform.rotation;
        mainCam = Camera.main;
        renderer = GetComponent<SpriteRenderer>();
        // renderer.size is the drawn size, so width is half of it and later offsets new ropes;
        // startSprite and startRot are what ResetToDefault restores.
        width = renderer.size.x / 2;
        startSprite = renderer.sprite;
    }

    /// <summary>
    /// Runs as the pointer enters this wheel during a drag, and returns early unless a special is
    /// selected, the controller's CanConnect accepts gridPosition, and this is not the wheel just
    /// left.
    /// </summary>
    public void OnMouseEnterThis()
    {
        if (wheelsMgController.selectedSpecialWheel == -1 || !wheelsMgController.CanConnect(gridPosition) ||
            wheelsMgController.lastSelectedWheel.gameObject == gameObject)
        {
            return;
        }
        if (!isSpecial)
        {
            // Backtracking: the pointer is back on the wheel before the last one, so the last
            // wheel is reset and unlinked, its own rope dropped if it began one, and a fresh live
            // rope is pulled from here toward the pointer.
            if (wheelsMgController.lastSelectedWheel.previousWheel == this)
            {
                wheelsMgController.lastSelectedWheel.ResetToDefault();
                wheelsMgController.lastSelectedGridID = gridPosition;
                nextWheel = null;
                wheelsMgController.currentWheel = this;
                if (wheelsMgController.lastSelectedWheel.ropeParent != ropeParent)
                {
                    DestroyRope(wheelsMgController.lastSelectedWheel);
                }

                if (ropeParent != previousWheel.ropeParent)
                {
                    DestroyRope(this);
                }
                else
                {
                    SetRope();
                }

                wheelsMgController.currentWheel = this;
                CreateRope();
                DrawRope(wheelsMgController.currentWheel.transform.position,
                    mainCam.ScreenToWorldPoint(Input.mousePosition));
                wheelsMgController.lastSelectedWheel = this;
                return;
            }

            // The wheel already lies on a path of the selected color; if that path leads back to
            // the start wheel nothing happens, otherwise the two halves meet here.
            if (markedID == wheelsMgController.selectedSpecialWheel)
            {
                if (SameStartPoint())
                {
                    return;
                }

                WinCheck();

                wheelsMgController.isDragging = false;

                // Everything past this wheel on its old path is cut off and reset, since the
                // joined path now ends at this wheel's far special.
                if (previousWheel != null)
                {
                    var nextWheelTemp = nextWheel;
                    if (nextWheel != null)
                    {
                        if (ropeParent != null && previousWheel.ropeParent != ropeParent)
                        {
                            DestroyRope(this);
                            DestroyRope(previousWheel);
                        }
                        else
                        {
                            wheelsMgController.currentWheel = this;
                            SetRope();
                        }
                    }

                    while (nextWheelTemp != null)
                    {
                        var temp = nextWheelTemp.nextWheel;
                        if (nextWheelTemp.ropeParent != ropeParent)
                        {
                            DestroyRope(nextWheelTemp);
                        }

                        nextWheelTemp.ResetToDefault();
                        nextWheelTemp = temp;
                    }
                }

                // Reverses the links from this wheel back to the other special so that, once the
                // last selected wheel is linked in, one chain runs from the start special to the
                // other. Each reversed wheel takes its new next wheel's rope, and at a segment
                // boundary a rope over 0.5 units from its wheel is moved onto it and turned 180
                // degrees to face the new direction.
                var vCurr = this;
                if (previousWheel != null)
                {
                    while (vCurr != null)
                    {
                        var asd = vCurr.nextWheel;
                        vCurr.nextWheel = vCurr.previousWheel;
                        vCurr.previousWheel = asd;
                        if (vCurr.nextWheel != null)
                        {
                            vCurr.ropeParent = vCurr.nextWheel.ropeParent;
                            vCurr.rope = vCurr.nextWheel.rope;
                            if (vCurr.previousWheel != null)
                            {
                                if (vCurr.previousWheel.ropeParent != vCurr.ropeParent &&
                                    Vector3.Distance(vCurr.ropeParent.position, vCurr.transform.position) > 0.5f)
                                {
                                    vCurr.ropeParent.position = vCurr.transform.position;
                                    vCurr.ropeParent.Rotate(0, 0, 180);
                                }
                            }
                        }

                        vCurr = vCurr.nextWheel;
                    }
                }

                previousWheel = wheelsMgController.lastSelectedWheel;
                wheelsMgController.lastSelectedWheel.nextWheel = this;

                ConnectExistingRope();

                wheelsMgController.Spin();
                wheelsMgController.ReleasedOn(wheelsMgController.startWheel);
                return;
            }

            // The wheel belongs to another color's path: that path stops spinning, the first
            // specialsToSpawn entry with its ID is marked disconnected and raises onDeconnect,
            // ropes around this wheel are rebuilt without it, and pieces left without a special
            // are cleared.
            if (markedID != -1 && markedID != wheelsMgController.selectedSpecialWheel)
            {
                wheelsMgController.StopSpin(markedID);
                for (int i = 0; i < wheelsMgController.specialsToSpawn.Count; i++)
                {
                    if (wheelsMgController.specialsToSpawn[i].index == markedID)
                    {
                        if (wheelsMgController.specialsToSpawn[i].isConnected)
                        {
                            wheelsMgController.specialsToSpawn[i].isConnected = false;
                            wheelsMgController.specialsToSpawn[i].onDeconnect.InvokeEvents();
                        }

                        break;
                    }
                }

                BreakRopeConnection();
                CheckConnected();
            }

            // Cuts this wheel from the wheels behind it. The first loop expects to find the path's
            // starting special before the chain ends; walking forward from it, each new rope more
            // than 0.5 units from its wheel is turned 180 degrees and moved there, and the walk
            // stops at the first rope already in place.
            if (previousWheel != null)
            {
                var current = previousWheel;
                while (!current.isSpecial)
                {
                    current = current.previousWheel;
                }

                previousWheel.nextWheel = null;
                previousWheel = null;

                Transform lastRope = null;
                while (current != null)
                {
                    if (current.ropeParent != null && current.ropeParent != lastRope)
                    {
                        lastRope = current.ropeParent;
                        if (Vector3.Distance(lastRope.transform.position, current.transform.position) < 0.5f)
                        {
                            break;
                        }

                        lastRope.Rotate(0, 0, 180);
                        lastRope.transform.position = current.transform.position;
                    }

                    current = current.nextWheel;
                }
            }

            // Cuts this wheel from the wheels after it. The first loop reverses links from
            // nextWheel through the special at the far end, which then heads the remaining chain;
            // the second walks from that special, giving each wheel its new next wheel's rope and
            // flipping each distinct rope onto the wheel now holding it.
            if (nextWheel != null)
            {
                var current = nextWheel;
                while (current != null)
                {
                    var temp = current.nextWheel;
                    current.nextWheel = current.previousWheel;
                    current.previousWheel = temp;
                    if (current.isSpecial)
                    {
                        break;
                    }

                    current = temp;
                }

                nextWheel.nextWheel = null;
                nextWheel = null;
                Transform lastRope = null;
                while (current != null && current.nextWheel != null)
                {
                    current.ropeParent = current.nextWheel.ropeParent;
                    current.rope = current.nextWheel.rope;

                    if (current.ropeParent != null && current.ropeParent != lastRope)
                    {
                        lastRope = current.ropeParent;
                        lastRope.Rotate(0, 0, 180);
                        lastRope.transform.position = current.transform.position;
                    }

                    current = current.nextWheel;
                }
            }

            // Appends this wheel to the drag: links it, marks it with the selected ID, merges
            // straight runs in ConnectRope, starts a live rope toward the pointer and shows the
            // color's marked sprite.
            previousWheel = wheelsMgController.lastSelectedWheel;
            wheelsMgController.lastSelectedWheel.nextWheel = this;
            markedID = wheelsMgController.selectedSpecialWheel;
            ConnectRope();
            wheelsMgController.currentWheel = this;
            CreateRope();
            DrawRope(wheelsMgController.currentWheel.transform.position,
                mainCam.ScreenToWorldPoint(Input.mousePosition));
            wheelsMgController.lastSelectedGridID = gridPosition;
            wheelsMgController.lastSelectedWheel = this;
            renderer.sprite = wheelsMgController.GetSpecialMarkedSprite(wheelsMgController.selectedSpecialWheel);
        }
        else if (wheelsMgController.selectedSpecialWheel == specialID && gameObject != wheelsMgController.startWheel.gameObject)
        {
            
            // Reached the other special of the selected pair. Any path already attached to it on
            // either side is reset and its ropes removed before the dragged chain is linked in and
            // the drag released.
            WinCheck();
            var current = nextWheel;
            DestroyRope(this);
            while (current != null)
            {
                var prev = current.nextWheel;
                current.ResetToDefault();
                DestroyRope(current);
                current = prev;
            }

            current = previousWheel;
            while (current != null)
            {
                var prev = current.previousWheel;
                current.ResetToDefault();
                DestroyRope(current);
                current = prev;
            }

            if (nextWheel != null)
            {
                nextWheel.ResetToDefault();
                nextWheel = null;
            }

            previousWheel = wheelsMgController.lastSelectedWheel;

            wheelsMgController.lastSelectedWheel.nextWheel = this;

            if (gameObject != wheelsMgController.startWheel.gameObject)
            {
                ConnectRope();
                wheelsMgController.lastSelectedWheel = null;
            }

            wheelsMgController.Spin();
            Debug.Log("Released on: " + wheelsMgController.startWheel.ToString());
            wheelsMgController.ReleasedOn(wheelsMgController.startWheel);
        }
    }

    /// <summary>
    /// Unhooks the forward chain up to the next special and, with previous true, the backward chain
    /// to the special behind, destroying ropes and restoring mark and sprite on ordinary wheels
    /// without resetting rotation. With previous false this wheel keeps its back link and re-adopts
    /// the rope behind it, forward wheels that share its rope only lose their references, and
    /// previousWheel must be set.
    /// </summary>
    public void DestroyConnection(bool previous = true)
    {
        var current = nextWheel;

        if (previous)
        {
            if (ropeParent != null)
            {
                DestroyRope(this);
            }
        }
        else
        {
            if (previousWheel.ropeParent != ropeParent)
            {
                DestroyRope(this);
            }
            else
            {
                SetRope();
            }
        }

            while (current != null)
        {
            if (previous || current.ropeParent != ropeParent)
            {
                DestroyRope(current);
            }
            else
            {
                current.ropeParent = null;
                current.rope = null;
            }

            // A special ends the walk; its back link is cleared but its mark and sprite stay.
            if (current.isSpecial)
            {
                current.previousWheel = null;
                break;
            }

            current.markedID = -1;
            current.renderer.sprite = current.startSprite;

            var temp = current;
            current.previousWheel = null;
            current = current.nextWheel;
            temp.nextWheel = null;
        }

        nextWheel = null;
        if (!previous)
        {
            return;
        }

        current = previousWheel;
        while (current != null)
        {
            if (current.ropeParent != null)
            {
                DestroyRope(current);
            }

            if (current.isSpecial)
            {
                current.nextWheel = null;
                break;
            }

            current.markedID = -1;
            current.renderer.sprite = current.startSprite;

            var temp = current;
            current.nextWheel = null;
            current = current.previousWheel;
            temp.previousWheel = null;
        }

        previousWheel = null;
    }

    /// <summary>
    /// Starts a new segment at this wheel: a rope prefab copy under a fresh "Rope N" parent, N
    /// being the controller counter read before its increment. Color comes from specialID on
    /// specials and markedID on ordinary wheels. The rope sits left of the parent by half the wheel
    /// width plus half the right padding, so turning the parent turns it about this wheel's center.
    /// </summary>
    public void CreateRope()
    {
        rope = Instantiate(wheelsMgController.rope).GetComponent<SpriteRenderer>();
        ropeParent = new GameObject("Rope " + wheelsMgController.ropeint++).transform;
        ropeParent.gameObject.AddComponent<BgWheelsAndRopeColor>();
        ropeParent.parent = wheelsMgController.ropeContainer;
        ropeParent.GetComponent<BgWheelsAndRopeColor>().ropeColor = wheelsMgController.GetRopeColor(specialID);


        rope.color = wheelsMgController.GetSpecialColor(isSpecial ? specialID : markedID);
        ropeParent.position = transform.position;
        rope.transform.parent = ropeParent;
        rope.sortingOrder = wheelsMgController.ropeOrder;
        // The controller's ropeRenderer follows the newest rope.
        wheelsMgController.ropeRenderer = rope;
        rope.transform.position = transform.position - new Vector3(width + wheelsMgController.padding.right / 2, 0, 0);
        if (!isSpecial)
        {
            smallGearConnect.InvokeEvents();
        }
    }

    /// <summary>
    /// Acts on the controller's currentWheel rope, not necessarily this wheel's, so callers set
    /// currentWheel first. Width is originalRopeWidth*(1 + distance/originalDistance), clamped to
    /// one to two widths unless infinity lifts the cap: with width 1, originalDistance 2 and
    /// distance 3 it is 2.5, drawn as 2 while dragging and 2.5 when placed. The parent's Z angle is
    /// the signed angle from +X to pos2 - pos1.
    /// </summary>
    public void DrawRope(Vector2 pos1, Vector2 pos2, bool infinity = false)
    {
        var distance = Vector2.Distance(pos1, pos2);
        var result = wheelsMgController.originalRopeWidth +
                     wheelsMgController.originalRopeWidth * distance / wheelsMgController.originalDistance;
        wheelsMgController.currentWheel.rope.size = new Vector2(
            Mathf.Clamp(result, wheelsMgController.originalRopeWidth,
                infinity ? float.PositiveInfinity : wheelsMgController.originalRopeWidth * 2),
            wheelsMgController.currentWheel.rope.size.y);

        wheelsMgController.currentWheel.ropeParent.rotation =
            Quaternion.Euler(0, 0, Vector2.SignedAngle(Vector2.right, pos2 - pos1));
    }

    /// <summary>
    /// Adopts the rope of the nearest wheel behind, or ahead when reverse is set, that holds one,
    /// and assumes such a wheel exists. It then gives that rope the placed sorting order and
    /// stretches it without cap from its parent to this wheel; because DrawRope works on
    /// currentWheel, this wheel should be current or share its rope.
    /// </summary>
    private void SetRope(bool reverse = false)
    {
        var temp = reverse ? nextWheel : previousWheel;
        ropeParent = temp.ropeParent;
        rope = temp.rope;
        while (ropeParent == null)
        {
            ropeParent = temp.ropeParent;
            rope = temp.rope;
            if (!reverse)
            {
                temp = temp.previousWheel;
            }
            else
            {
                temp = temp.nextWheel;
            }
        }

        rope.sortingOrder = wheelsMgController.ropePlacedOrder;
        DrawRope(ropeParent.position, transform.position, true);
    }

    /// <summary>
    /// Destroys the last selected wheel's rope object and, when the current wheel has a
    /// predecessor, points the current wheel at that predecessor's rope.
    /// </summary>
    public void DestroyRope()
    {
        if (wheelsMgController.lastSelectedWheel != null && wheelsMgController.lastSelectedWheel.ropeParent != null)
        {
            Destroy(wheelsMgController.lastSelectedWheel.ropeParent.gameObject);
            if (wheelsMgController.currentWheel != null && wheelsMgController.currentWheel.previousWheel != null)
            {
                wheelsMgController.currentWheel.ropeParent = wheelsMgController.currentWheel.previousWheel.ropeParent;
                wheelsMgController.currentWheel.rope = wheelsMgController.currentWheel.previousWheel.rope;
            }
        }
    }

    /// <summary>
    /// Removes the wheel's rope parent, taking the child rope with it, and clears both fields;
    /// other wheels in the same run keep their references to that object.
    /// </summary>
    private void DestroyRope(BgWheelsAndRopesWheel wheel)
    {
        if (wheel == null || wheel.ropeParent == null)
        {
            return;
        }

        Destroy(wheel.ropeParent.gameObject);
        wheel.ropeParent = null;
        wheel.rope = null;
    }

    /// <summary>
    /// Joins the dragged chain onto an existing one at this wheel, whose nextWheel leads along the
    /// rest of the joined path. If next lies in line with the last selected wheel, straight runs
    /// across the join are merged into one rope; otherwise only the turn at this wheel is redrawn.
    /// It finishes by clearing lastSelectedWheel and currentWheel.
    /// </summary>
    private void ConnectExistingRope()
    {
        var nextWheelTemp = nextWheel;
        // "In line" means equal x or equal y, compared exactly.
        if (nextWheelTemp.gridPosition.x == wheelsMgController.lastSelectedWheel.gridPosition.x ||
            nextWheelTemp.gridPosition.y == wheelsMgController.lastSelectedWheel.gridPosition.y)
        {
            if (wheelsMgController.lastSelectedWheel.previousWheel != null)
            {
                if (nextWheelTemp.gridPosition.x == wheelsMgController.lastSelectedWheel.previousWheel.gridPosition.x ||
                    nextWheelTemp.gridPosition.y == wheelsMgController.lastSelectedWheel.previousWheel.gridPosition.y)
                {
                    DestroyRope();
                }
            }

            wheelsMgController.currentWheel = this;
            DestroyRope(this);
            SetRope();
            if (nextWheelTemp.ropeParent != null)
            {
                if (nextWheelTemp.nextWheel != null && nextWheelTemp.nextWheel.ropeParent != null)
                {
                    if (nextWheelTemp.nextWheel.gridPosition.x == gridPosition.x ||
                        nextWheelTemp.nextWheel.gridPosition.y == gridPosition.y)
                    {
                        DestroyRope(nextWheelTemp);
                    }
                }
            }

            // The last wheel of the straight run gets its own rope references back after SetRope
            // redraws the shared rope, because its rope starts the following segment.
            var reserveRope = nextWheelTemp.ropeParent;
            var reserveRendererRope = nextWheelTemp.rope;
            nextWheelTemp.SetRope();
            while (nextWheelTemp.nextWheel != null &&
                   (nextWheelTemp.nextWheel.gridPosition.x == gridPosition.x ||
                    nextWheelTemp.nextWheel.gridPosition.y == gridPosition.y))
            {
                nextWheelTemp = nextWheelTemp.nextWheel;
                reserveRope = nextWheelTemp.ropeParent;
                reserveRendererRope = nextWheelTemp.rope;

                wheelsMgController.currentWheel = nextWheelTemp;
                nextWheelTemp.SetRope();
            }

            nextWheelTemp.ropeParent = reserveRope;
            nextWheelTemp.rope = reserveRendererRope;
        }
        else
        {
            // On a turn, if the wheel two back shares this wheel's row or column, the last
            // selected wheel's separate rope is dropped and the previous wheel rejoins the run
            // before it.
            if (previousWheel.previousWheel != null)
            {
                if (previousWheel.previousWheel.gridPosition.x == gridPosition.x ||
                    previousWheel.previousWheel.gridPosition.y == gridPosition.y)
                {
                    DestroyRope();
                    wheelsMgController.currentWheel = previousWheel;
                    previousWheel.SetRope();
                }
            }


            wheelsMgController.currentWheel = this;


            // This wheel stretches the incoming rope up to itself but then keeps its own
            // references.
            var reserveRope = ropeParent;
            var reserveRendererRope = rope;
            SetRope();
            ropeParent = reserveRope;
            rope = reserveRendererRope;
        }


        wheelsMgController.lastSelectedWheel = null;
        wheelsMgController.currentWheel = null;
    }

    /// <summary>
    /// Since &amp;&amp; binds tighter than ||, the merge runs when the three wheels share a column
    /// or share a row, e.g. (0,0),(1,0),(2,0): previous's rope is destroyed and it takes its
    /// predecessor's, so the run keeps one rope. A non-special previous wheel must have a
    /// predecessor.
    /// </summary>
    private void ConnectRope()
    {
        if (!previousWheel.isSpecial)
        {
            if (previousWheel.previousWheel.gridPosition.x == previousWheel.gridPosition.x &&
                previousWheel.gridPosition.x == gridPosition.x ||
                previousWheel.previousWheel.gridPosition.y == previousWheel.gridPosition.y &&
                previousWheel.gridPosition.y == gridPosition.y)
            {
                DestroyRope(previousWheel);
                previousWheel.rope = previousWheel.previousWheel.rope;
                previousWheel.ropeParent = previousWheel.previousWheel.ropeParent;
            }
        }

        SetRope();
    }

    /// <summary>
    /// Rebuilds ropes after this wheel leaves the middle of a path, first destroying its own and
    /// its neighbours' ropes. Since nextWheel.previousWheel is this wheel, the forward test asks
    /// whether next shares this wheel's column or row; if so next starts a new rope that following
    /// wheels in line adopt, and the wheel ending that run gets its own references back.
    /// </summary>
    private void BreakRopeConnection()
    {
        DestroyRope(this);
        DestroyRope(previousWheel);
        DestroyRope(nextWheel);

        var current = nextWheel;
        if (current != null && current.nextWheel != null)
        {
            if (gridPosition.x == current.previousWheel.gridPosition.x &&
                current.gridPosition.x == current.previousWheel.gridPosition.x ||
                gridPosition.y == current.previousWheel.gridPosition.y &&
                current.gridPosition.y == current.previousWheel.gridPosition.y)
            {
                current.CreateRope();
                current = current.nextWheel;
                Transform lastRope = null;
                SpriteRenderer lastRendererRope = null;
                bool changedTransform = false;
                while (current != null &&
                       (current.gridPosition.x == nextWheel.gridPosition.x ||
                        current.gridPosition.y == nextWheel.gridPosition.y))
                {
                    lastRope = current.ropeParent;
                    lastRendererRope = current.rope;
                    changedTransform = true;
                    wheelsMgController.currentWheel = current;
                    current.SetRope();
                    current = current.nextWheel;
                }

                if (current != null && changedTransform)
                {
                    current.previousWheel.rope = lastRendererRope;
                    current.previousWheel.ropeParent = lastRope;
                }
            }
        }

        // The backward side mirrors this with SetRope(true); the last wheel reached has its rope
        // moved onto it and turned 180 degrees so the segment faces the other way. If previous is
        // not in line it just takes its predecessor's rope.
        current = previousWheel;

        if (current != null && current.previousWheel != null)
        {
            if (gridPosition.x == current.previousWheel.gridPosition.x &&
                current.gridPosition.x == current.previousWheel.gridPosition.x ||
                gridPosition.y == current.previousWheel.gridPosition.y &&
                current.gridPosition.y == current.previousWheel.gridPosition.y)
            {
                BgWheelsAndRopesWheel lastRopeHolder = null;
                current.CreateRope();
                current = current.previousWheel;
                while (current != null &&
                       (current.gridPosition.x == previousWheel.gridPosition.x ||
                        current.gridPosition.y == previousWheel.gridPosition.y))
                {
                    lastRopeHolder = current;
                    wheelsMgController.currentWheel = current;
                    current.SetRope(true);
                    current = current.previousWheel;
                }

                if (lastRopeHolder != null)
                {
                    lastRopeHolder.ropeParent.transform.position = lastRopeHolder.transform.position;
                    lastRopeHolder.ropeParent.Rotate(0, 0, 180);
                }
            }
            else
            {
                current.ropeParent = current.previousWheel.ropeParent;
                current.rope = current.previousWheel.rope;
            }
        }

        wheelsMgController.currentWheel = this;
    }

    /// <summary>
    /// True when walking back from this wheel reaches the special used as the drag start, meaning
    /// this path already begins where the drag began.
    /// </summary>
    private bool SameStartPoint()
    {
        var current = previousWheel;
        while (current != null)
        {
            if (current.isSpecial && current.gameObject == wheelsMgController.startWheel.gameObject)
            {
                return true;
            }

            current = current.previousWheel;
        }

        return false;
    }

    /// <summary>
    /// Clears path state and rotation only; ropes are left for the caller to destroy.
    /// </summary>
    public void ResetToDefault()
    {
        markedID = -1;
        renderer.sprite = startSprite;
        previousWheel = null;
        nextWheel = null;
        transform.rotation = startRot;
    }

    /// <summary>
    /// Checks both neighbours after a cut. A special that is a direct neighbour drops its link to
    /// this wheel; a side that reaches a special is kept, while a side that ends without one has
    /// every wheel reset and its rope destroyed.
    /// </summary>
    private void CheckConnected()
    {
        List<BgWheelsAndRopesWheel> prev = new List<BgWheelsAndRopesWheel>();
        List<BgWheelsAndRopesWheel> next = new List<BgWheelsAndRopesWheel>();

        var temp = nextWheel;
        if (temp != null && temp.isSpecial)
        {
            temp.previousWheel = null;
        }

        while (temp != null)
        {
            if (temp.isSpecial)
            {
                prev.Clear();
                break;
            }

            prev.Add(temp);
            temp = temp.nextWheel;
        }

        temp = previousWheel;
        if (temp != null && temp.isSpecial)
        {
            temp.nextWheel = null;
        }

        while (temp != null)
        {
            if (temp.isSpecial)
            {
                next.Clear();
                break;
            }

            next.Add(temp);
            temp = temp.previousWheel;
        }

        for (int i = 0; i < prev.Count; i++)
        {
            DestroyRope(prev[i]);
            prev[i].ResetToDefault();
        }

        for (int i = 0; i < next.Count; i++)
        {
            DestroyRope(next[i]);
            next[i].ResetToDefault();
        }


        prev.Clear();
        next.Clear();
    }

    /// <summary>
    /// Marks the first specialsToSpawn entry whose index matches the start wheel's specialID as
    /// connected and raises its onConnect. The level is won when every entry is connected, so an
    /// empty list counts as won.
    /// </summary>
    private void WinCheck()
    {
        for (int i = 0; i < wheelsMgController.specialsToSpawn.Count; i++)
        {
            if (wheelsMgController.specialsToSpawn[i].index == wheelsMgController.startWheel.specialID)
            {
                wheelsMgController.specialsToSpawn[i].isConnected = true;
                wheelsMgController.specialsToSpawn[i].onConnect.InvokeEvents();
                break;
            }
        }
    
        
        bool win = true;
        for (int i = 0; i < wheelsMgController.specialsToSpawn.Count; i++)
        {
            if (!wheelsMgController.specialsToSpawn[i].isConnected)
            {
                win = false;
                break;
            }
        }

        if (win)
        {
            wheelsMgController.IsFinished = true;
            wheelsMgController.onFinish.InvokeEvents();
            wheelsMgController.FinishMinigame(false);
            // onFinish is raised once above, so the finish calls here do not raise it again.
            FinishMinigame(false);
        }
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }
    
    /// <summary>
    /// Acts only while MinigameController reports a game active; includeEvents also raises onFinish
    /// before Finish.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        Debug.Log("Finish mini game wheels and rope wheel");
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
                wheelsMgController.onFinish.InvokeEvents();
            MinigameController.instance.Finish();
        }
    }
}
