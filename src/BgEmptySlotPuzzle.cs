/*
 * Runs a sliding puzzle on a grid of slots, each holding at most one piece as its child. Start
 * copies the flat slot list into a 2D grid. Pressing an occupied slot selects it, fades its piece,
 * and marks the empty orthogonal neighbours that may accept it. Dragging onto a marked slot
 * reparents the piece there and slides it into place with input locked. The win check then
 * compares each occupied slot's piece name with the slot's correctObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgEmptySlotPuzzle : MiniGameInputController
{
    private bool canClick = true;
    #region functional variables
    public PuzzleSlot[] puzzleSlot;
    public int gridHeight, gridWidth;
    public float moveTime;

    /// <summary>
    /// Holds copies of the puzzleSlot structs, so canAcceptChild written here does not change
    /// puzzleSlot.
    /// </summary>
    public PuzzleSlot[,] puzzleSlotGrid;
    public GameObject selectedObject;
    public GameObject moveToSlot;
    /// <summary>
    /// Piece colour kept between selection and move so halved alpha can be doubled back.
    /// </summary>
    Color selectedPieceColor;
    public Transform SlotParent;
    #endregion

    #region Events
    public BgEventSystem completed;
    public BgEventSystem moveObject;
    public BgEventSystem selectDeselectObject;
    #endregion

    private bool won;
    #region Private Variables
    Coroutine moveCoroutine;
    Camera cam;
    #endregion

    [System.Serializable]
    public struct PuzzleSlot
    {
        public bool inactive;
        [MyBox.ConditionalField("inactive", false, false)]
        public Transform slotPosition;

        [MyBox.ConditionalField("inactive", false, false)]
        public bool canAcceptChild;
        [MyBox.ConditionalField("inactive", false, false)]

        public string correctObject;
    }

    void Start()
    {
        cam = Camera.main;
        GenerateMatrix();
    }

    /// <summary>
    /// Resizes the flat list to gridHeight × gridWidth, replacing any existing entries.
    /// </summary>
    public void GenerateList()
    {
       
        puzzleSlot = new PuzzleSlot[gridHeight * gridWidth];
    }

    /// <summary>
    /// Fills the grid row by row from the flat list. With gridWidth 4, cell [1,2] takes entry 1 × 4
    /// + 2 = 6. The flat list needs at least gridHeight × gridWidth entries.
    /// </summary>
    public void GenerateMatrix()
    {
        puzzleSlotGrid = new PuzzleSlot[gridHeight, gridWidth];

        for (int i = 0; i < puzzleSlotGrid.GetLength(0); i++)
        {
            for (int j = 0; j < puzzleSlotGrid.GetLength(1); j++)
            {
                Debug.Log("Ubaceno na poziciju " + i + j + " Polje broj " + (i * gridWidth + j));
                puzzleSlotGrid[i, j] = puzzleSlot[i * gridWidth + j];
            }
        }
        Debug.Log("2D Array Filled");
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!hitObject)
        {
            return;
        }

        if (!canClick || won)
        {
            return;
        }

        // Pressing the selected slot again deselects it.
        if (hitObject.collider.transform.gameObject == selectedObject)
        {
            selectDeselectObject.InvokeEvents();
            Deselect();
            return;
        }

        if (selectedObject == null)
        {
            if (hitObject.transform.IsChildOf(SlotParent))
            {
                // Only a slot with exactly one child, its piece, can be selected.
                if (hitObject.transform.childCount == 1)
                {
                    selectDeselectObject.InvokeEvents();
                    selectedObject = hitObject.collider.gameObject;
                    selectedPieceColor = selectedObject.transform.GetChild(0).GetComponent<SpriteRenderer>().color;
                    // Halves the piece's alpha as a selection mark, for example 1 to 0.5. Deselect
                    // and MoveObject double it back.
                    selectedPieceColor.a /= 2;
                    selectedObject.transform.GetChild(0).GetComponent<SpriteRenderer>().color = selectedPieceColor;
                    CheckXYOfSelected();
                }
            }
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (!canClick)
        {
            return;
        }


        // A zero-direction raycast tests only the point under the pointer, so hovering over a slot
        // while held attempts the move.
        var hit = (Physics2D.Raycast(cam.ScreenToWorldPoint(position), Vector2.zero));

        if (hit)
        {
            if (hit.transform.IsChildOf(SlotParent))
            {
                if (selectedObject != null)
                {
                    CheckSwap(hit.transform.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Re-reads the current colour and doubles its alpha, undoing the halving from selection.
    /// </summary>
    private void Deselect()
    {
        selectedPieceColor = selectedObject.transform.GetChild(0).GetComponent<SpriteRenderer>().color;
        selectedPieceColor.a *= 2;
        selectedObject.transform.GetChild(0).GetComponent<SpriteRenderer>().color = selectedPieceColor;
        selectedObject = null;
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (selectedObject != null)
        {
            Deselect();
        }

    }

    /// <summary>
    /// Finds the grid cell of the selected slot and refreshes the neighbours that can accept its
    /// piece.
    /// </summary>
    public void CheckXYOfSelected()
    {
        for (int i = 0; i < puzzleSlotGrid.GetLength(0); i++)
        {
            for (int j = 0; j < puzzleSlotGrid.GetLength(1); j++)
            {
                if (!puzzleSlotGrid[i, j].inactive)
                {
                    if (selectedObject == puzzleSlotGrid[i, j].slotPosition.gameObject)
                    {
                        CheckAvailableSlots(i, j);
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets canAcceptChild only on active, childless cells one step away horizontally or
    /// vertically. Selecting [1,1] makes [0,1], [2,1], [1,0] and [1,2] candidates but never a
    /// diagonal such as [0,0]. Every other active cell, including the selected one, is set false.
    /// </summary>
    public void CheckAvailableSlots(int xx, int yy)
    {
        for (int i = 0; i < puzzleSlotGrid.GetLength(0); i++)
        {
            for (int j = 0; j < puzzleSlotGrid.GetLength(1); j++)
            {
                if (!puzzleSlotGrid[i, j].inactive)
                {
                    if ((((i - xx) == 0) && (Mathf.Abs(j - yy)) == 1) || (((j - yy) == 0) && (Mathf.Abs(i - xx)) == 1))
                    {
                        //Check is there s child for that slot pos
                        if (puzzleSlotGrid[i, j].slotPosition.transform.childCount == 0)
                        {
                            puzzleSlotGrid[i, j].canAcceptChild = true;
                        }
                        else
                        {
                            puzzleSlotGrid[i, j].canAcceptChild = false;
                        }
                    }
                    else
                    {
                        puzzleSlotGrid[i, j].canAcceptChild = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the neighbour flags set at selection. A successful move clears the selection, so
    /// Released does not fade the piece back.
    /// </summary>
    public void CheckSwap(GameObject gb)
    {
        if (IsSlotAvailable(gb))
        {
            moveObject.InvokeEvents();
            moveToSlot = gb;
            canClick = false;
            InputManager.instance.DisableInputs();
            // The target slot had no children, so after reparenting its child 0 is the moved
            // piece.
            selectedObject.transform.GetChild(0).gameObject.transform.SetParent(moveToSlot.transform);
            moveCoroutine = StartCoroutine(MoveObject(moveToSlot.transform.GetChild(0).gameObject.transform));
            moveToSlot = null;
            selectedObject = null;
        }
        else
        {
            Debug.Log("Can't accept");
        }
    }

    /// <summary>
    /// Returns the target's canAcceptChild; it returns false when gb1 is no active cell's slot.
    /// </summary>
    public bool IsSlotAvailable(GameObject gb1)
    {
        for (int i = 0; i < puzzleSlotGrid.GetLength(0); i++)
        {
            for (int j = 0; j < puzzleSlotGrid.GetLength(1); j++)
            {
                if (!puzzleSlotGrid[i, j].inactive)
                {
                    if (puzzleSlotGrid[i, j].slotPosition.transform.gameObject == gb1)
                    {
                        if (puzzleSlotGrid[i, j].canAcceptChild)
                        {
                            return true;
                        }
                        return false;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// SetParent keeps the piece's world position, so its new localPosition is the gap to the slot.
    /// The loop slides it to zero and restores its alpha. With moveTime 0 the loop never runs and
    /// the piece keeps that gap.
    /// </summary>
    private IEnumerator MoveObject(Transform piece)
    {
        float elapsed = 0f;

        Vector3 zeroP = new Vector3(0, 0, 0);
        Vector3 currentP = piece.transform.localPosition;

        selectedPieceColor.a *= 2;
        piece.transform.GetComponent<SpriteRenderer>().color = selectedPieceColor;

        while (elapsed < moveTime)
        {
            elapsed += Time.deltaTime;
            // Lerp clamps elapsed/moveTime to 1, so the last frame lands exactly on the slot.
            piece.localPosition = Vector3.Lerp(currentP, zeroP, elapsed / moveTime);
            yield return null;
        }

        CheckIfWin();
    }


    /// <summary>
    /// Empty and inactive cells are skipped. The first occupied cell whose piece name differs from
    /// correctObject unlocks input and ends the check.
    /// </summary>
    public void CheckIfWin()
    {
        for (int i = 0; i < puzzleSlotGrid.GetLength(0); i++)
        {
            for (int j = 0; j < puzzleSlotGrid.GetLength(1); j++)
            {
                if (!puzzleSlotGrid[i, j].inactive)
                {
                    if (puzzleSlotGrid[i, j].slotPosition.childCount != 0)
                    { 
                        if (puzzleSlotGrid[i, j].correctObject != puzzleSlotGrid[i, j].slotPosition.GetChild(0).gameObject.name)
                        {
                            canClick = true;
                            InputManager.instance.EnableInputs();
                            return;
                        }
                    }
                }
            }
        }
        //WIN WIN WIN
        won = true;
        // On a win, canClick stays false and won is set, so Pressed ignores further presses.
        InputManager.instance.EnableInputs();
        completed.InvokeEvents();

        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                completed.InvokeEvents();
            }

            MinigameController.instance.Finish();
        }
    }
}
