/*
 * Runs a sliding-block puzzle on a square grid of fields stored row-major in fields, matrixWidth
 * per row. Each piece covers fieldsOccupied cells, starting at its fieldId and running in its
 * dirrection. fields[].pieceId is the occupancy map that SetDirrectionValue writes and CanPlace
 * reads. Pressing a field and dragging onto another field moves the piece one cell toward it
 * through Holding and MoveCo. Pressing and releasing on the same field turns a rotatable piece
 * through Rotate and RotateCo. Every move or turn ends in WinCheck, which finishes the game once
 * no dontOccupie field holds a piece and otherwise refreshes the rotation hints.
 */
using System.Collections;
using UnityEngine;

public class BgMatrixSlide : MiniGameInputController
{
    public enum Dirrection { Up, Down, Left, Right }

    /// <summary>
    /// pieceId is -1 for an empty cell and otherwise an index into pieces; dontOccupie marks cells
    /// that must be empty for the puzzle to count as solved.
    /// </summary>
    [System.Serializable]
    public struct Field
    {
        public Transform field;
        public bool inactive;

        [Header("Win Condition")]
        public bool dontOccupie;
        [ReadOnly]
        public int pieceId;
    }
    /// <summary>
    /// fieldId is the grid index of the piece's start cell, and its other cells follow dirrection.
    /// haveSpaceToRotate caches the latest CanRotate result and decides whether rotateObject is
    /// faded in.
    /// </summary>
    [System.Serializable]
    public struct Piece
    {
        public Transform piece;
        public bool canRotate;
        public int fieldsOccupied;

        [MyBox.ConditionalField("canRotate", false)]
        public BgSpriteFader rotateObject;

        [MyBox.ConditionalField("fieldsOccupied", true, 1, 0)]
        public Dirrection dirrection;

        [HideInInspector]
        public bool haveSpaceToRotate;
        [HideInInspector]
        public bool isRotationPossible;
        [ReadOnly]
        public int fieldId;
    }

    [Space]
    public int matrixWidth;

    [Space]
    public Piece[] pieces;
    public Field[] fields;
    public bool canPlay = true;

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

    [Header("Finish event")]
    public BgEventSystem onFinish;
    public BgEventSystem onClick;
    public BgEventSystem onMove;

    public float rotationTime = 0.5f;
    public float movementTime = 0.5f;

    Camera cam;
    Transform selectedObj;
    Transform lastSelectedObj;

    /// <summary>
    /// Scratch grid positions that Holding rebuilds each time the pointer enters a new field.
    /// </summary>
    Index holdingFieldIndex;
    Index pressedFieldIndex;
    Index newStartIndex;

    bool canClick = true;
    /// <summary>
    /// Field under the initial press, or -1 when no press is in progress; Holding and Released do
    /// nothing while it is -1.
    /// </summary>
    int pressedFieldId = -1;

    /// <summary>
    /// Builds the occupancy map from the scene. Each field's first child, if it is a listed piece,
    /// makes that field the piece's start cell, and pieces longer than one cell also claim the
    /// cells along their dirrection.
    /// </summary>
    void Start()
    {
        cam = Camera.main;

        for (int i = 0; i < fields.Length; i++)
            fields[i].pieceId = -1;

        for (int i = 0; i < fields.Length; i++)
        {
            if (fields[i].field.childCount > 0)
            {
                for (int j = 0; j < pieces.Length; j++)
                {
                    if (pieces[j].piece == fields[i].field.GetChild(0))
                    {
                        pieces[j].fieldId = i;
                        fields[i].pieceId = j;
                        if (pieces[j].fieldsOccupied > 1)
                            SetDirrectionValue(pieces[j], j);
                        break;
                    }
                }
            }
        }


        // haveSpaceToRotate starts false, so every rotatable piece that has room to turn fades its
        // hint in and restarts its spin. The other pieces get no fade call.
        for (int i = 0; i < pieces.Length; i++)
        {
            if (pieces[i].canRotate)
            {
                if (CanRotate(pieces[i]))
                {
                    if (!pieces[i].haveSpaceToRotate)
                        pieces[i].rotateObject.FadeIn(true);

                    if (pieces[i].rotateObject.GetComponent<BgTransform>())
                    {
                        pieces[i].rotateObject.transform.localRotation = Quaternion.identity;
                        pieces[i].rotateObject.GetComponent<BgTransform>().RotateFullCircle();
                    }

                    pieces[i].haveSpaceToRotate = true;
                }
                else
                {
                    if (pieces[i].haveSpaceToRotate)
                        pieces[i].rotateObject.FadeOut(true);

                    pieces[i].haveSpaceToRotate = false;
                }
            }
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (canClick && canPlay && hitObject)
        {
            // Hits that are not grid fields are ignored; the pressed field can be any cell of a
            // piece, not only its start cell.
            pressedFieldId = GetFieldId(hitObject.transform);

            if (pressedFieldId == -1) return;

            onClick.InvokeEvents();

            selectedObj = hitObject.transform;
            lastSelectedObj = selectedObj;
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (pressedFieldId == -1) return;

        var hitObject = Physics2D.Raycast(cam.ScreenToWorldPoint(position), Vector2.zero);

        if (!hitObject || hitObject.transform == selectedObj) return;

        // lastSelectedObj is set before the checks below, so a field that rejects the move is not
        // tried again until the pointer enters another object.
        if (hitObject.transform == lastSelectedObj) return;

        lastSelectedObj = hitObject.transform;
        var overFieldId = GetFieldId(lastSelectedObj);

        if (overFieldId == -1) return;

        var pId = fields[pressedFieldId].pieceId;
        // Pressing an empty field starts no drag.
        if (pId == -1) return;

        var piece = pieces[pId];

        holdingFieldIndex = ToIndex(overFieldId);

        pressedFieldIndex = ToIndex(pressedFieldId);

        newStartIndex = ToIndex(piece.fieldId);

        // The piece moves one cell toward the hovered field, and a row difference takes priority
        // over a column difference. With matrixWidth 4, a press on field 5 (row 1, col 1) and a
        // hover over field 9 (row 2, col 1) shift the start row down by one. The hovered field
        // need not be adjacent.
        if (pressedFieldIndex.row > holdingFieldIndex.row)
            newStartIndex.row -= 1;
        else if (pressedFieldIndex.row < holdingFieldIndex.row)
            newStartIndex.row += 1;
        else if (pressedFieldIndex.col > holdingFieldIndex.col)
            newStartIndex.col -= 1;
        else
            newStartIndex.col += 1;






        if (newStartIndex.row < 0 || newStartIndex.row >= matrixWidth ||
            newStartIndex.col < 0 || newStartIndex.col >= matrixWidth)
            return;

        // Cells already owned by this same piece count as free, so a piece can slide into its own
        // footprint.
        if (!CanPlace(GetPieceId(piece.piece), newStartIndex, piece.fieldsOccupied, piece.dirrection))
            return;


        // Clears the old cells using the copy, which still holds the old fieldId. This must run
        // before fieldId is updated, or the old cells would stay marked.
        SetDirrectionValue(piece, -1);

        // Reparenting keeps the piece's world position, so its local position becomes the offset
        // that MoveCo then animates to zero.
        piece.piece.parent = fields[ToListId(newStartIndex)].field;



        // Input stays off until MoveCo ends, and MoveCo clears pressedFieldId, so one drag moves a
        // piece at most one cell.
        InputManager.instance.DisableInputs();
        canClick = false;
        selectedObj = null;

        // Writes to the array element, because piece is only a copy.
        pieces[pId].fieldId = ToListId(newStartIndex);

        SetDirrectionValue(pieces[pId], pId);

        onMove.InvokeEvents();
        StartCoroutine(MoveCo(piece.piece));
    }

    /// <summary>
    /// A turn happens only when the pointer is released over the same field it pressed, that field
    /// holds a piece, and the piece is marked canRotate.
    /// </summary>
    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (pressedFieldId == -1) return;

        if (!(releasedObject) || releasedObject.transform != selectedObj || fields[pressedFieldId].pieceId == -1 || !pieces[fields[pressedFieldId].pieceId].canRotate) return;

        Rotate(pressedFieldId);
    }

    /// <summary>
    /// Walks neededFields cells from startIndex along dirrection and fails on the first cell that
    /// leaves the grid or belongs to another piece. startIndex is a struct copy, so stepping it
    /// does not change the caller's value.
    /// </summary>
    bool CanPlace(int pieceId, Index startIndex, int neededFields, Dirrection dirrection)
    {
        for (int i = 0; i < neededFields; i++)
        {
            if (startIndex.row >= matrixWidth || startIndex.row < 0 ||
                startIndex.col < 0 || startIndex.col >= matrixWidth ||
                (fields[ToListId(startIndex)].pieceId != pieceId && fields[ToListId(startIndex)].pieceId != -1))
                return false;


            if (dirrection == Dirrection.Up)
                startIndex.row--;
            else if (dirrection == Dirrection.Down)
                startIndex.row++;
            else if (dirrection == Dirrection.Left)
                startIndex.col--;
            else if (dirrection == Dirrection.Right)
                startIndex.col++;

        }
        return true;
    }

    /// <summary>
    /// Turns the piece a quarter step (Up to Left to Down to Right to Up) about its start cell. It
    /// relies on the haveSpaceToRotate value from the last Start or WinCheck instead of testing the
    /// space again.
    /// </summary>
    void Rotate(int fieldId)
    {
        InputManager.instance.DisableInputs();
        canClick = false;

        int pieceId = fields[fieldId].pieceId;

        var tmpPiece = pieces[pieceId];

        if (!tmpPiece.haveSpaceToRotate)
        {
            ClearSelected();

            canClick = true;
            InputManager.instance.EnableInputs();
            return;
        }


        Dirrection newDirrection = Dirrection.Down;

        switch (tmpPiece.dirrection)
        {
            case Dirrection.Up:
                newDirrection = Dirrection.Left;
                break;
            case Dirrection.Down:
                newDirrection = Dirrection.Right;
                break;
            case Dirrection.Left:
                newDirrection = Dirrection.Down;
                break;
            case Dirrection.Right:
                newDirrection = Dirrection.Up;
                break;
            default:
                break;
        }

        // Clears the cells along the old direction, stores the new direction in the array, then
        // re-reads the copy so the cells are marked along the new direction.
        SetDirrectionValue(tmpPiece, -1);

        pieces[pieceId].dirrection = newDirrection;

        tmpPiece = pieces[pieceId];

        SetDirrectionValue(tmpPiece, pieceId);

        StartCoroutine(RotateCo(tmpPiece.piece));
    }
    /// <summary>
    /// Checks the turned footprint from each current cell, so the whole area swept by the turn must
    /// be free. A two-cell piece at row 1, col 1 pointing Right covers (1,1) and (1,2); turning it
    /// Up needs (1,1),(0,1) and (1,2),(0,2).
    /// </summary>
    bool CanRotate(Piece p)
    {
        Dirrection newDirrection = Dirrection.Down;
        switch (p.dirrection)
        {
            case Dirrection.Up:
                newDirrection = Dirrection.Left;
                break;
            case Dirrection.Down:
                newDirrection = Dirrection.Right;
                break;
            case Dirrection.Left:
                newDirrection = Dirrection.Down;
                break;
            case Dirrection.Right:
                newDirrection = Dirrection.Up;
                break;
            default:
                break;
        }

        var nextStartFieldIndex = ToIndex(p.fieldId);

        for (int i = 0; i < p.fieldsOccupied; i++)
        {
            if (!CanPlace(GetPieceId(p.piece), nextStartFieldIndex, p.fieldsOccupied, newDirrection))
                return false;

            if (p.dirrection == Dirrection.Down)
                nextStartFieldIndex.row++;
            else if (p.dirrection == Dirrection.Up)
                nextStartFieldIndex.row--;
            else if (p.dirrection == Dirrection.Left)
                nextStartFieldIndex.col--;
            else
                nextStartFieldIndex.col++;
        }

        return true;
    }

    /// <summary>
    /// Adds 90 degrees about z over rotationTime. Quaternion.Lerp clamps its factor, so the frame
    /// that passes rotationTime lands exactly on endRot.
    /// </summary>
    IEnumerator RotateCo(Transform piece)
    {
        float elapsed = 0.0f;
        var startRot = piece.transform.localRotation;
        var endRot = startRot * Quaternion.Euler(0, 0, 90);
        while (elapsed < rotationTime)
        {
            elapsed += Time.deltaTime;
            piece.localRotation = Quaternion.Lerp(startRot, endRot, elapsed / rotationTime);
            yield return null;
        }
        ClearSelected();
        WinCheck();
    }

    /// <summary>
    /// Slides the already reparented piece to its new field's origin; Vector3.Lerp clamps its
    /// factor, so the last frame ends exactly at zero.
    /// </summary>
    IEnumerator MoveCo(Transform piece)
    {
        float elapsed = 0.0f;
        var startPos = piece.transform.localPosition;
        var endPos = Vector3.zero;
        while (elapsed < movementTime)
        {
            elapsed += Time.deltaTime;
            piece.localPosition = Vector3.Lerp(startPos, endPos, elapsed / movementTime);
            yield return null;
        }
        ClearSelected();
        WinCheck();
    }

    void ClearSelected()
    {
        selectedObj = null;
        lastSelectedObj = null;
        pressedFieldId = -1;
    }

    /// <summary>
    /// Writes id into every cell of the piece's footprint, or -1 to free those cells. It does no
    /// bounds checks, so the footprint must already lie inside the grid, as CanPlace ensures before
    /// a move.
    /// </summary>
    void SetDirrectionValue(Piece piece, int id = -1)
    {
        var startIndex = ToIndex(piece.fieldId);
        var fieldsOccupied = piece.fieldsOccupied;
        var dirrection = piece.dirrection;

        switch (dirrection)
        {
            case Dirrection.Up:
                for (int i = 0; i < fieldsOccupied; i++)
                {
                    fields[ToListId(startIndex)].pieceId = id;
                    startIndex.row--;

                }
                break;
            case Dirrection.Down:
                for (int i = 0; i < fieldsOccupied; i++)
                {
                    fields[ToListId(startIndex)].pieceId = id;
                    startIndex.row++;

                }
                break;
            case Dirrection.Left:
                for (int i = 0; i < fieldsOccupied; i++)
                {
                    fields[ToListId(startIndex)].pieceId = id;
                    startIndex.col--;

                }
                break;
            case Dirrection.Right:
                for (int i = 0; i < fieldsOccupied; i++)
                {
                    fields[ToListId(startIndex)].pieceId = id;
                    startIndex.col++;

                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Hands input back, then looks for a dontOccupie field that still holds a piece. The first one
    /// found makes it refresh every rotatable piece's hint and space flag and allow clicks again.
    /// </summary>
    void WinCheck()
    {
        InputManager.instance.EnableInputs();
        for (int i = 0; i < fields.Length; i++)
        {
            if (fields[i].dontOccupie && fields[i].pieceId != -1)
            {
                for (int j = 0; j < pieces.Length; j++)
                {
                    if (pieces[j].canRotate)
                    {
                        if (CanRotate(pieces[j]))
                        {
                            // A hint fades in only when a piece goes from no space to space, and
                            // fades out only on the reverse; the spin restarts on every refresh
                            // with space.
                            if (!pieces[j].haveSpaceToRotate)
                                pieces[j].rotateObject.FadeIn(true);

                            if (pieces[j].rotateObject.GetComponent<BgTransform>())
                            {
                                pieces[j].rotateObject.transform.localRotation = Quaternion.identity;
                                pieces[j].rotateObject.GetComponent<BgTransform>().RotateFullCircle();
                            }

                            pieces[j].haveSpaceToRotate = true;
                        }
                        else
                        {
                            if (pieces[j].haveSpaceToRotate)
                                pieces[j].rotateObject.FadeOut(true);

                            pieces[j].haveSpaceToRotate = false;
                        }
                    }

                }
                canClick = true;
                return;
            }
        }

        // Solved: all hints fade out and onFinish fires. canClick stays false, so the grid takes
        // no further presses.
        for (int i = 0; i < pieces.Length; i++)
        {
            if (pieces[i].canRotate)
            {
                pieces[i].rotateObject.FadeOut(true);
            }
        }

        onFinish.InvokeEvents();
        Debug.LogError("END");
        if(GetComponent<MinigameObject>())
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }

    /// <summary>
    /// Splits a list index row-major. With matrixWidth 4, index 9 gives row 2, col 1, and ToListId
    /// maps that back to 2*4+1 = 9. i / matrixWidth is already integer division.
    /// </summary>
    Index ToIndex(int i)
    {
        return new Index()
        {
            row = Mathf.FloorToInt(i / matrixWidth),
            col = i - Mathf.FloorToInt(i / matrixWidth) * matrixWidth
        };
    }

    int ToListId(Index id)
    {
        return id.row * matrixWidth + id.col;
    }


    int GetFieldId(Transform field)
    {
        for (int i = 0; i < fields.Length; i++)
        {
            if (fields[i].field == field)
                return i;
        }
        return -1;
    }

    int GetPieceId(Transform piece)
    {
        for (int i = 0; i < pieces.Length; i++)
        {
            if (pieces[i].piece == piece)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Add changes this copy's row and col by id, subtracting when negative is true, and returns
    /// the result.
    /// </summary>
    struct Index
    {
        public int row;
        public int col;

        public Index Add(Index id, bool negative = false)
        {
            if (negative)
                this.row -= id.row;
            else
                this.row += id.row;

            if (negative)
                this.col -= id.col;
            else
                this.col += id.col;

            return this;
        }
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }
    /// <summary>
    /// Ends the minigame through the controller only while it reports an active minigame;
    /// includeEvents decides whether onFinish fires as well.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
                onFinish.InvokeEvents();
            MinigameController.instance.Finish();
        }
    }
}
