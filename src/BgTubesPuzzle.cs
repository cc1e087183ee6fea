using System;
using UnityEngine;

public class BgTubesPuzzle: MiniGameInputController
{
    public bool canPlay;
    // First element in the array is for down left corner slot, incrementing order to go width-wise
    public Slots[] slots;
    // Types of pieces that can be moved around
    public Pieces[] pieces;
    //As array filled with color name types and their respectful blocks that will fill the slots when completed
    [Space]
    public ColorBlocks[] colorBlocks;
    public Transform restartButton;
    public int orderInLayerWhilePlacing;
    public int orderInLayerPlaced;
    // Grid width and height
    public Vector2 gridWidthAndHeight;
    public BgEventSystem completed;
    public BgEventSystem tubePickedFromPile;
    public BgEventSystem tubeDroppedOnSlot;
    public BgEventSystem twoTubesConnectedRight;
    public BgEventSystem restart;
    public float BlockClickDurationColorFadeIn;

    // Variable to check if player can click and drag
    private bool canClick = true;
    // Index of clicked sprite
    private int clickedPieceIndex;
    // Pool variable that replaces reference to the pile object without destroying it
    private GameObject generatedPiece;
    // Boolean that simply checks if player isn't holding anything
    private bool isHolding;
    // Main camera reference
    private Camera cam;
    // Released slot index
    private int releaseSlotIndex = -1;
    // Drag pos calculated from touches
    private Vector3 dragPos;

    public bool CanPlay
    {
        get
        {
            return canPlay;
        }
        set
        {
            canPlay = value;
        }
    }

    public void Start()
    {
        // Find main camera
        cam = Camera.main;
        // Setup start pieces
        SetUpStartPieces();
        SetUpPileDigits();
        UpdatePilesDigits();
    }
    /// <summary>
    /// Re-enables colors for start and end slots
    /// </summary>
    public void SetUpStartPieces()
    {
        // Start and end slots are never cleared by restart, so this only restores their own colour
        // as the seed that paths spread from.
        for (int i = 0; i < gridWidthAndHeight.y; i++)
        {
            for (int j = 0; j < gridWidthAndHeight.x; j++)
            {
                // Slot for row i, column j is slots[i * x + j], so x is the row stride. With x =
                // 4, row 1 column 2 is slot 6. The same indexing is used in every grid loop below.
                if (slots[i * (int)gridWidthAndHeight.x + j].isStartOrEndSlot)
                {
                    slots[i * (int)gridWidthAndHeight.x + j].currentColor = slots[i * (int)gridWidthAndHeight.x + j].color;
                }
            }
        }
    }
    public void SetUpPileDigits()
    {
        for (int i = 0; i < pieces.Length; i++)
        {
            pieces[i].currentAmount = pieces[i].availableAmount;
        }
    }
    /// <summary>
    /// Updates current/available amounts of the tube objects on the sides
    /// </summary>
    public void UpdatePilesDigits()
    {
        for (int i = 0; i < pieces.Length; i++)
        {
            // Every digit is hidden first so exactly one child stays visible per holder.
            DisableAllChildren(pieces[i].availableAmountDigitsHolder);
            DisableAllChildren(pieces[i].currentAmountDigitsHolder);
            Debug.Log("Available " + pieces[i].availableAmount.ToString() + " Current " + pieces[i].currentAmount);
            // GetChild uses the amount as an index, so each digits holder needs one child per
            // possible value, from 0 up to availableAmount.
            pieces[i].availableAmountDigitsHolder.GetChild(pieces[i].availableAmount).gameObject.SetActive(true);
            pieces[i].currentAmountDigitsHolder.GetChild(pieces[i].currentAmount).gameObject.SetActive(true);
        }
    }
    public void DisableAllChildren(Transform parentPieces)
    {
        for (int i = 0; i < parentPieces.childCount; i++)
        {
            parentPieces.GetChild(i).gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// A press on the restart button takes priority over taking a piece. A press on a pile spawns a
    /// dragged copy and takes one from the stock right away. Released gives that piece back if the
    /// drop fails.
    /// </summary>
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        // Presses on empty space do nothing. Presses are also ignored while colours fade in or
        // after the win.
        if(!hitObject)
            return;
        if (!canClick)
        {
            return;
        }
        
        if(!canPlay)
            return;

        if (hitObject.collider.transform == restartButton)
        {
            RestartGame();
            return;
        }
        clickedPieceIndex = GetPieceIndex(hitObject.collider.transform);
        if (clickedPieceIndex != -1)
        {
            generatedPiece = Instantiate(pieces[clickedPieceIndex].pieceSample, pieces[clickedPieceIndex].piecesPileClick.position, pieces[clickedPieceIndex].pieceSample.transform.localRotation);
            // Stock is reduced as soon as the piece is taken, so the pile hides itself at zero
            // while the last piece is being dragged.
            pieces[clickedPieceIndex].currentAmount -= 1; 
            // The dragged copy is drawn at a separate sorting order so it shows above the board
            // until it is placed.
            generatedPiece.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = orderInLayerWhilePlacing;
            CheckPiecesAmount(clickedPieceIndex);
            isHolding = true;
            tubePickedFromPile.InvokeEvents();
        }
    }
    public int GetPieceIndex(Transform piece)
    {
        for (int i = 0; i < pieces.Length; i++)
        {
            if (piece == pieces[i].piecesPileClick)
            {
                return i;
            }
        }
        return -1;
    }
    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (isHolding)
        {
             FollowCursor(position);
        }
    }
    /// <summary>
    /// A drop is accepted only on an empty slot that is not a start or end slot. Any other drop
    /// destroys the copy and returns it to stock, so the stock total is unchanged.
    /// </summary>
    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (!isHolding)
        {
            return;
        }
        // A release over nothing keeps releaseSlotIndex at its reset value of -1, which sends the
        // piece back to its pile.
        if (releasedObject)
        {
            releaseSlotIndex = GetSlotIndex(releasedObject.collider.transform);
        }
        if (releaseSlotIndex != -1)
        {
            if (!slots[releaseSlotIndex].isTaken && !slots[releaseSlotIndex].isStartOrEndSlot)
            {
                // The piece is reparented to the slot so that restart can find and destroy it
                // through the slot's children.
                generatedPiece.transform.SetParent(slots[releaseSlotIndex].slot);
                generatedPiece.transform.localPosition = Vector3.zero;
                generatedPiece.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = orderInLayerPlaced;
                slots[releaseSlotIndex].isTaken = true;
                // The reference is cleared so the placed piece is not destroyed by a later failed
                // drop.
                generatedPiece = null;
                // The slot copies the piece's two open sides. Colour spreading and path checks
                // read only these copies.
                slots[releaseSlotIndex].slotSideA = pieces[clickedPieceIndex].sideA;
                slots[releaseSlotIndex].slotSideB = pieces[clickedPieceIndex].sideB;
                releaseSlotIndex = -1;
                clickedPieceIndex = -1;
                isHolding = false;
                tubeDroppedOnSlot.InvokeEvents();
                // Colour spreading runs again below on every release, so a successful drop runs it
                // twice.
                GetColorFromNeighbour();
            }
            else
            {
                pieces[clickedPieceIndex].currentAmount += 1;
                CheckPiecesAmount(clickedPieceIndex);
                Destroy(generatedPiece);
                generatedPiece = null;
                releaseSlotIndex = -1;
                clickedPieceIndex = -1;
                isHolding = false;
            }
        }
        else
        {
            // clickedPieceIndex is -1 when nothing was taken, and then there is no stock to
            // return.
            if (clickedPieceIndex != -1)
            {
                pieces[clickedPieceIndex].currentAmount += 1;
                CheckPiecesAmount(clickedPieceIndex);
                Destroy(generatedPiece);
                generatedPiece = null;
                releaseSlotIndex = -1;
                clickedPieceIndex = -1;
            }
            isHolding = false;
        }
        GetColorFromNeighbour();
    }
    // Callback for piece that is back on pile
    public void CheckPiecesAmount(int index)
    {
        if (pieces[index].currentAmount == 0)
        {
            pieces[index].piecesPileClick.gameObject.SetActive(false);
        }
        else
        {
            pieces[index].piecesPileClick.gameObject.SetActive(true);
        }
        UpdatePilesDigits();
    }
    public int GetSlotIndex(Transform releaseObj)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (releaseObj == slots[i].slot)
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Screen position is converted to world space. z is taken from the pile so the piece stays on
    /// the pile's depth plane.
    /// </summary>
    public void FollowCursor(Vector3 mousePos)
    {
        dragPos = cam.ScreenToWorldPoint(mousePos);
        // This reads clickedPieceIndex, so it is only valid while a piece is held.
        dragPos.z = pieces[clickedPieceIndex].piecesPileClick.position.z;
        generatedPiece.transform.position = dragPos;
    }
    /// <summary>
    /// Grabs color from neighbour
    /// </summary>

    public void GetColorFromNeighbour()
    {
        for (int pass = 0; pass < slots.Length; pass++)
        for (int i = 0; i < gridWidthAndHeight.y; i++)
        {
            for (int j = 0; j < gridWidthAndHeight.x; j++)
            {
                if (slots[i * (int)gridWidthAndHeight.x + j].isTaken)
                {
                    // Make sure that left isn't left block line and it is a left pipe
                    if ((slots[i * (int)gridWidthAndHeight.x + j].slotSideA == Sides.left || slots[i * (int)gridWidthAndHeight.x + j].slotSideB == Sides.left) && j != 0)
                    {
                        // A start or end slot counts as a neighbour only if its pipe direction
                        // faces this slot. A placed pipe counts only if one of its sides faces
                        // back.
                        if ((slots[i * (int)gridWidthAndHeight.x + (j - 1)].slotSideA == Sides.right || slots[i * (int)gridWidthAndHeight.x + (j - 1)].slotSideB == Sides.right || (slots[i * (int)gridWidthAndHeight.x + (j - 1)].isStartOrEndSlot && slots[i * (int)gridWidthAndHeight.x + (j - 1)].StartOrEndPipeDirection == Sides.right)) && slots[i * (int)gridWidthAndHeight.x + (j - 1)].currentColor != "")
                        {
                            // Get left neighbour color
                            GetFromLeft(i, j);
                            continue;
                        }
                    }
                    // The last column is excluded so that j + 1 never wraps into the next row.
                    if ((slots[i * (int)gridWidthAndHeight.x + j].slotSideA == Sides.right || slots[i * (int)gridWidthAndHeight.x + j].slotSideB == Sides.right) && j != gridWidthAndHeight.x - 1)
                    {
                        if ((slots[i * (int)gridWidthAndHeight.x + (j + 1)].slotSideA == Sides.left || slots[i * (int)gridWidthAndHeight.x + (j + 1)].slotSideB == Sides.left || (slots[i * (int)gridWidthAndHeight.x + (j + 1)].isStartOrEndSlot && slots[i * (int)gridWidthAndHeight.x + (j + 1)].StartOrEndPipeDirection == Sides.left)) && slots[i * (int)gridWidthAndHeight.x + (j + 1)].currentColor != "")
                        {
                            GetFromRight(i, j);
                            continue;
                        }
                    }
                    // Check for a up blocks tube
                    if ((slots[i * (int)gridWidthAndHeight.x + j].slotSideA == Sides.up || slots[i * (int)gridWidthAndHeight.x + j].slotSideB == Sides.up) && i != 0)
                    {
                        // Check up blocks tube exists 
                        if ((slots[(i - 1) * (int)gridWidthAndHeight.x + j].slotSideA == Sides.down || slots[(i - 1) * (int)gridWidthAndHeight.x + j].slotSideB == Sides.down || (slots[(i - 1) * (int)gridWidthAndHeight.x + j].isStartOrEndSlot && slots[(i - 1) * (int)gridWidthAndHeight.x + j].StartOrEndPipeDirection == Sides.down)) && slots[(i - 1) * (int)gridWidthAndHeight.x + j].currentColor != "")
                        {
                            GetFromUp(i, j);
                            continue;
                        }
                    }
                    // Check for a down blocks tube
                    if ((slots[i * (int)gridWidthAndHeight.x + j].slotSideA == Sides.down || slots[i * (int)gridWidthAndHeight.x + j].slotSideB == Sides.down) && i != gridWidthAndHeight.y - 1)
                    {
                        // Check down blocks tube exists 
                        if ((slots[(i + 1) * (int)gridWidthAndHeight.x + j].slotSideA == Sides.up || slots[(i + 1) * (int)gridWidthAndHeight.x + j].slotSideB == Sides.up || (slots[(i + 1) * (int)gridWidthAndHeight.x + j].isStartOrEndSlot && slots[(i + 1) * (int)gridWidthAndHeight.x + j].StartOrEndPipeDirection == Sides.up)) && slots[(i + 1) * (int)gridWidthAndHeight.x + j].currentColor != "")
                        {
                            GetFromDown(i, j);
                        }
                    }
                }
            }
        }
        // Start/end pipes fill up their color
        StarEndPipesGetNeighbourColor();
    }
    /// <summary>
    /// A start or end neighbour gives its fixed colour. A placed pipe gives its current colour, but
    /// only when that colour is set.
    /// </summary>
    public void GetFromUp(int i, int j)
    {
        if (slots[(i - 1) * (int)gridWidthAndHeight.x + j].isStartOrEndSlot && slots[(i - 1) * (int)gridWidthAndHeight.x + j].StartOrEndPipeDirection == Sides.down)
        {
            slots[i * (int)gridWidthAndHeight.x + j].currentColor = slots[(i - 1) * (int)gridWidthAndHeight.x + j].color;
            Debug.Log("Getting from up START " + i.ToString() + " " + j.ToString());
        }
        else
        if ((slots[(i - 1) * (int)gridWidthAndHeight.x + j].slotSideA == Sides.down || slots[(i - 1) * (int)gridWidthAndHeight.x + j].slotSideB == Sides.down) && slots[(i - 1) * (int)gridWidthAndHeight.x + j].currentColor != "")
        {
            slots[i * (int)gridWidthAndHeight.x + j].currentColor = slots[(i - 1) * (int)gridWidthAndHeight.x + j].currentColor;
            Debug.Log("Getting from up REGULAR " + i.ToString() + " " + j.ToString());
        }
    }
    public void GetFromDown(int i, int j)
    {
        if (slots[(i + 1) * (int)gridWidthAndHeight.x + j].isStartOrEndSlot && slots[(i + 1) * (int)gridWidthAndHeight.x + j].StartOrEndPipeDirection == Sides.up)
        {
            slots[i * (int)gridWidthAndHeight.x + j].currentColor = slots[(i + 1) * (int)gridWidthAndHeight.x + j].color;
            Debug.Log("Getting from down START " + i.ToString() + " " + j.ToString());
        }
        else
        if ((slots[(i + 1) * (int)gridWidthAndHeight.x + j].slotSideA == Sides.up || slots[(i + 1) * (int)gridWidthAndHeight.x + j].slotSideB == Sides.up) && slots[(i + 1) * (int)gridWidthAndHeight.x + j].currentColor != "")
        {
            slots[i * (int)gridWidthAndHeight.x + j].currentColor = slots[(i + 1) * (int)gridWidthAndHeight.x + j].currentColor;
            Debug.Log("Getting from down REGULAR " + i.ToString() + " " + j.ToString());
        }
    }
    public void GetFromLeft(int i, int j)
    {
        if (slots[(i) * (int)gridWidthAndHeight.x + (j - 1)].isStartOrEndSlot && slots[(i) * (int)gridWidthAndHeight.x + (j - 1)].StartOrEndPipeDirection == Sides.right)
        {
            slots[i * (int)gridWidthAndHeight.x + j].currentColor = slots[(i) * (int)gridWidthAndHeight.x + (j - 1)].color;
            Debug.Log("Getting from left START " + i.ToString() + " " + j.ToString());
        }
        else
        if ((slots[(i) * (int)gridWidthAndHeight.x + (j - 1)].slotSideA == Sides.right || slots[(i) * (int)gridWidthAndHeight.x + (j - 1)].slotSideB == Sides.right) && slots[(i) * (int)gridWidthAndHeight.x + (j - 1)].currentColor != "")
        {
            slots[i * (int)gridWidthAndHeight.x + j].currentColor = slots[(i) * (int)gridWidthAndHeight.x + (j - 1)].currentColor;
            Debug.Log("Getting from left REGULAR " + i.ToString() + " " + j.ToString());
        }
    }
    public void GetFromRight(int i, int j)
    {
        if (slots[(i) * (int)gridWidthAndHeight.x + (j + 1)].isStartOrEndSlot && slots[(i) * (int)gridWidthAndHeight.x + (j + 1)].StartOrEndPipeDirection == Sides.left)
        {
            Debug.Log("Getting from right START " + i.ToString() + " " + j.ToString());
            slots[i * (int)gridWidthAndHeight.x + j].currentColor = slots[(i) * (int)gridWidthAndHeight.x + (j + 1)].color;
        }
        else
        if ((slots[(i) * (int)gridWidthAndHeight.x + (j + 1)].slotSideA == Sides.left || slots[(i) * (int)gridWidthAndHeight.x + (j + 1)].slotSideB == Sides.left) && slots[(i) * (int)gridWidthAndHeight.x + (j + 1)].currentColor != "")
        {
            slots[i * (int)gridWidthAndHeight.x + j].currentColor = slots[(i) * (int)gridWidthAndHeight.x + (j + 1)].currentColor;
            Debug.Log("Getting from right REGULAR " + i.ToString() + " " + j.ToString());
        }
    }
    /// <summary>
    /// Colours with no matching entry in colorBlocks are skipped with no block created.
    /// </summary>
    public void InstantiateColorBlock(string color, Transform parentSlot)
    {
        var colorIndex = GetColorIndex(color);
        if (colorIndex != -1)
        {
            var colorBlock = Instantiate(colorBlocks[colorIndex].colorBlockSample, Vector3.zero, Quaternion.identity);
            colorBlock.transform.parent = parentSlot;
            colorBlock.transform.localPosition = Vector3.zero;
            
            // The fade is only played when the block prefab has a fader.
            if(colorBlock.GetComponent<BgSpriteFader>() != null)
                colorBlock.GetComponent<BgSpriteFader>().FadeIn(false);
        }
    }
    public int GetColorIndex(string color)
    {
        for (int i = 0; i < colorBlocks.Length; i++)
        {
            if (colorBlocks[i].colorName == color)
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Function to colorize start and end pipes color and progress of the colored pipes
    /// </summary>
    public void StarEndPipesGetNeighbourColor()
    {
        int index;
        for (int i = 0; i < gridWidthAndHeight.y; i++)
        {
            for (int j = 0; j < gridWidthAndHeight.x; j++)
            {
                if (slots[i * (int)gridWidthAndHeight.x + j].isStartOrEndSlot)
                {
                    index = GetColorIndex(slots[i * (int)gridWidthAndHeight.x + j].color);
                    // The colour of each start or end slot must be listed in colorBlocks.
                    // Otherwise index is -1 and this lookup throws.
                    if (!colorBlocks[index].isColored)
                    {
                        CheckConnection(colorBlocks[index].colorName, i, j, index);
                    }
                }
            }
        }
        index = 0;
        RestarColorCounters();
    }
    /// <summary>
    /// Restores all the color counters to 0
    /// </summary>
    public void RestarColorCounters()
    {
        for (int i = 0; i < colorBlocks.Length; i++)
        {
            colorBlocks[i].counter = 0;
        }
    }
    /// <summary>
    /// Once the start and end pipe are conntected, turns on colors based on colorName 
    /// </summary>
    /// <param name="colorName"></param>
    public void TurnOnSpecificColor(string colorName)
    {
        for (int i = 0; i < gridWidthAndHeight.y; i++)
        {
            for (int j = 0; j < gridWidthAndHeight.x; j++)
            {
                if (slots[i * (int)gridWidthAndHeight.x + j].currentColor == colorName && !slots[i * (int)gridWidthAndHeight.x + j].isStartOrEndSlot)
                {
                    InstantiateColorBlock(slots[i * (int)gridWidthAndHeight.x + j].currentColor, slots[i * (int)gridWidthAndHeight.x + j].slot);
                }
            }
        }
        // isColored is set here after the blocks are placed. CheckWin then sees this colour as
        // finished.
        colorBlocks[GetColorIndex(colorName)].isColored = true;
        twoTubesConnectedRight.InvokeEvents();
        CheckWin();
    }
    /// <summary>
    /// Determines and checks for full completion of the a single color checks
    /// </summary>
    /// <param name="color"></param>
    /// <param name="ii"></param>
    /// <param name="jj"></param>
    public void CheckConnection(string color, int ii, int jj, int colIndex)
    {
        // Create a local copy of starting pos
        var i = ii;
        var j = jj;
        var previous = -1; var previous_j = -1;
        var isConnected = false;
        var checkWin = false;
        var firstRun = true;
        // Each matched step ends in continue, so the dead-end branch below only runs once no
        // direction matches.
        while (!isConnected)
        {
            // Only the slot the walk starts from counts as the origin pipe.
            firstRun = i == ii && j == jj;
            // First subdivision is is there a tube that points at the other tube, ie a tube that points down and the neighbour up?
            if (i != gridWidthAndHeight.y - 1 && (slots[i * (int)gridWidthAndHeight.x + j].slotSideA == Sides.down || slots[i * (int)gridWidthAndHeight.x + j].slotSideB == Sides.down || slots[i * (int)gridWidthAndHeight.x + j].StartOrEndPipeDirection == Sides.down) &&
                (slots[(i + 1) * (int)gridWidthAndHeight.x + j].slotSideA == Sides.up || slots[(i + 1) * (int)gridWidthAndHeight.x + j].slotSideB == Sides.up || slots[(i + 1) * (int)gridWidthAndHeight.x + j].StartOrEndPipeDirection == Sides.up) &&
                // Check that each pipe has the same color, and not different pipe color
                slots[i * (int)gridWidthAndHeight.x + j].currentColor == slots[(i + 1) * (int)gridWidthAndHeight.x + j].currentColor &&
                previous != i + 1) // And check that there is no self reference
            {
                // For hashing
                previous = i;
                previous_j = j;
                // Check that the down tube is not an origin pipe
                if (slots[i * (int)gridWidthAndHeight.x + j].isStartOrEndSlot && !firstRun)
                {
                    // Exit while loop and turn on a colors
                    isConnected = true;
                    checkWin = true;
                }
                i += 1;
                continue;
            }
            // Check up-down touching pipes
            if (i != 0 && (slots[i * (int)gridWidthAndHeight.x + j].slotSideA == Sides.up || slots[i * (int)gridWidthAndHeight.x + j].slotSideB == Sides.up || slots[i * (int)gridWidthAndHeight.x + j].StartOrEndPipeDirection == Sides.up) &&
                (slots[(i - 1) * (int)gridWidthAndHeight.x + j].slotSideA == Sides.down || slots[(i - 1) * (int)gridWidthAndHeight.x + j].slotSideB == Sides.down || slots[(i - 1) * (int)gridWidthAndHeight.x + j].StartOrEndPipeDirection == Sides.down) &&
                slots[i * (int)gridWidthAndHeight.x + j].currentColor == slots[(i - 1) * (int)gridWidthAndHeight.x + j].currentColor &&
                previous != i - 1)
            {
                 // For hashing
                 previous = i;
                 previous_j = j;
                // Check that the up tube is not an origin pipe
                if (slots[i * (int)gridWidthAndHeight.x + j].isStartOrEndSlot && !firstRun)
                {
                    // Exit while loop and turn on a colors
                    isConnected = true;
                    checkWin = true;
                }
                i -= 1;
                continue;
            }
            // Check left-right touching pipes
            if (j != 0 && (slots[i * (int)gridWidthAndHeight.x + j].slotSideA == Sides.left || slots[i * (int)gridWidthAndHeight.x + j].slotSideB == Sides.left || slots[i * (int)gridWidthAndHeight.x + j].StartOrEndPipeDirection == Sides.left) &&
                (slots[i * (int)gridWidthAndHeight.x + (j - 1)].slotSideA == Sides.right || slots[i * (int)gridWidthAndHeight.x + (j - 1)].slotSideB == Sides.right || slots[i * (int)gridWidthAndHeight.x + (j - 1)].StartOrEndPipeDirection == Sides.right) &&
                slots[i * (int)gridWidthAndHeight.x + j].currentColor == slots[i * (int)gridWidthAndHeight.x + (j - 1)].currentColor &&
                /*checks needed due to left-right blocks getting checked in two methods otherwise*/
                previous_j != j - 1)
            {
                previous_j = j;
                previous = i;
                // Check that the left tube is not an origin pipe
                if (slots[i * (int)gridWidthAndHeight.x + j].isStartOrEndSlot && !firstRun)
                {
                    // Exit while loop and turn on a colors
                    isConnected = true;
                    checkWin = true;
                }
                j -= 1;
                continue;
            }
            // Check right-left touching pipes
            if (j != gridWidthAndHeight.x - 1 && (slots[i * (int)gridWidthAndHeight.x + j].slotSideA == Sides.right || slots[i * (int)gridWidthAndHeight.x + j].slotSideB == Sides.right || slots[i * (int)gridWidthAndHeight.x + j].StartOrEndPipeDirection == Sides.right) &&
                (slots[i * (int)gridWidthAndHeight.x + (j + 1)].slotSideA == Sides.left || slots[i * (int)gridWidthAndHeight.x + (j + 1)].slotSideB == Sides.left || slots[i * (int)gridWidthAndHeight.x + (j + 1)].StartOrEndPipeDirection == Sides.left) &&
                slots[i * (int)gridWidthAndHeight.x + j].currentColor == slots[i * (int)gridWidthAndHeight.x + (j + 1)].currentColor &&
                /*checks needed due to right-left blocks getting checked in two methods otherwise*/
                previous_j != j + 1)
            {
                previous_j = j;
                previous = i;
                // Check that the right tube is not an origin pipe
                if (slots[i * (int)gridWidthAndHeight.x + j].isStartOrEndSlot && !firstRun)
                {
                    // Exit while loop and turn on a colors
                    isConnected = true;
                    checkWin = true;
                }
                j += 1;
                continue;
            }
            // Else block isn't a colored connection
            if (slots[i * (int)gridWidthAndHeight.x + j].isStartOrEndSlot && !firstRun && slots[i * (int)gridWidthAndHeight.x + j].color == color)
            {
                isConnected = true;
                checkWin = true; // it's time to turn on the color with the specific color
                colorBlocks[colIndex].isColored = true;
            }
            else
            {
                // Else break out of the loop
                isConnected = true;
            }
        }
        if (checkWin)
        {
            // Input is blocked for the fade duration before the colour blocks start fading in.
            StartCoroutine(BlockClickTurnColors());
            TurnOnSpecificColor(color);
        }
    }
    /// <summary>
    /// Restarts the game by restoring the state, can be triggered via inspector called by a button
    /// </summary>
    public void RestartGame()
    {
        restart.InvokeEvents();
        for (int i = 0; i < gridWidthAndHeight.y; i++)
        {
            for (int j = 0; j < gridWidthAndHeight.x; j++)
            {
                if (!slots[i * (int)gridWidthAndHeight.x + j].isStartOrEndSlot)
                {
                    // Clear slot
                    if (slots[i * (int)gridWidthAndHeight.x + j].slot.childCount > 0)
                    {
                        DeleteAllChildren(slots[i * (int)gridWidthAndHeight.x + j].slot);
                        slots[i * (int)gridWidthAndHeight.x + j].slotSideA = Sides.none;
                        slots[i * (int)gridWidthAndHeight.x + j].slotSideB = Sides.none;
                        slots[i * (int)gridWidthAndHeight.x + j].isTaken = false;
                        slots[i * (int)gridWidthAndHeight.x + j].currentColor = "";
                    }
                }
            }
        }
        // Restore up available tubes state
        SetUpPileDigits();
        // CheckPiecesAmount shows each pile again and redraws its digits to match the restored
        // stock.
        for (int i = 0; i < pieces.Length; i++)
        {
            CheckPiecesAmount(i);
        }
        // Reset colored state of all colors
        for (int i = 0; i < colorBlocks.Length; i++)
        {
            colorBlocks[i].isColored = false;
        }
    }
    public void DeleteAllChildren(Transform parent)
    {
        // Children are removed from the last one back to the first.
        for(int i = parent.childCount - 1; i >= 0; i--)
        {
            Destroy(parent.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// Completes the win check, if all the colors are filled with color
    /// </summary>
    public void CheckWin()
    {
        for(int i = 0; i < colorBlocks.Length; i++)
        {
            if (!colorBlocks[i].isColored)
            {
                return;
            }
        }
        completed.InvokeEvents();
        // Both flags are cleared, so Pressed ignores all further input after the win.
        canClick = false;
        canPlay = false;
        // The finish is reported to the controller only when a MinigameObject is on the same
        // GameObject.
        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }
    /// <summary>
    /// Covroutine for timer to wait for the fading out in order for Input manager to engage
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator BlockClickTurnColors()
    {
        canClick = false;
        InputManager.instance.DisableInputs();
        yield return new WaitForSeconds(BlockClickDurationColorFadeIn);
        canClick = true;
        InputManager.instance.EnableInputs();
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);

        MinigameController.instance.IsMiniGameActive();
    }

    /// <summary>
    /// This only does something while the controller reports a minigame as active. The completed
    /// events are optional.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if(MinigameController.instance.IsMiniGameActive())
        {
            if(includeEvents)
                completed.InvokeEvents();

            MinigameController.instance.Finish();
        }
    }

    [Serializable]
    public struct Slots
    {
        public Transform slot;
        [HideInInspector]
        public bool isTaken;
        [HideInInspector]
        public string currentColor;
        // A sample for checking a start/end pipe, based on their units
        public bool isStartOrEndSlot;
        // Based on the color pick color that the tubes will attempt to reach out to
        public string color;
        // Directs the off case, when a down tube has extra up slot that is designated for other color don't try updating it
        public Sides StartOrEndPipeDirection;
        /// <summary>
        /// These are filled when a piece is dropped and reset to none on restart. A start or end
        /// slot uses StartOrEndPipeDirection instead.
        /// </summary>
        [HideInInspector]
        // This data will be automatically filled up by each tube on each being placed in the slot
        public Sides slotSideA;
        [HideInInspector]
        public Sides slotSideB;
    }
    [Serializable]
    public struct ColorBlocks
    {
        public string colorName;
        public GameObject colorBlockSample;
        /// <summary>
        /// This is zeroed after every scan of start and end slots.
        /// </summary>
        [HideInInspector]
        public int counter;
        [HideInInspector]
        public bool isColored;

    }
    [Serializable]
    public struct Pieces
    {
        public Transform piecesPileClick;
        public GameObject pieceSample;
        [HideInInspector]
        public int currentAmount;
        public int availableAmount;
        public Transform currentAmountDigitsHolder;
        public Transform availableAmountDigitsHolder;
        // Left/bottom side of the tube
        public Sides sideA;
        // Right/right side of the tube
        public Sides sideB;
    }
    public enum Sides
    {
        none, up, down, left, right
    }

}
