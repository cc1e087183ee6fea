/*
 * Drives a drag-and-rotate puzzle. A press raises the piece's sorting order and starts
 * CheckHolding. If the press lasts 0.1 s, Holding drags the piece and Released checks whether its
 * local position lies inside the piece's target box. A shorter press counts as a click and rotates
 * the piece by rotationAngle, and Released then checks its angle. After either case, CheckWin
 * finishes the game once every piece has both flags set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgDragPuzzleOffset : MiniGameInputController
{
    #region Puzzle Variables
    public bool canPlay = false;
    public Pieces[] pieces;
    /// <summary>
    /// Sorting order for a piece while it is pressed; releasedLayerOrder is restored on release.
    /// </summary>
    public int holdingLayerOrder;
    public int releasedLayerOrder;

    public bool CanPlay { get => canPlay; set => canPlay = value; }
    #endregion

    #region Puzzle Utilities Variables
    private Camera cam;
    private float camZ;
    private Vector3 colClickPoint;
    public bool isHolding = false;
    public float rotationAngle;
    #endregion

    #region BgEventSystem Variables
    public BgEventSystem pieceClicked;
    public BgEventSystem pieceDropped;

    public BgEventSystem completed;

    public BgEventSystem rotationClick;
    #endregion

    #region Private Variables
    /// <summary>
    /// Index into pieces for the current press, or -1 when the press missed every piece; Released
    /// returns early on -1.
    /// </summary>
    private int clickedIndex = -1;
    private Coroutine waiter;
    private Vector3 clickOffsetDistance;
    private float angle;
    #endregion

    /// <summary>
    /// CheckWin runs before the loop below recomputes the flags, so it judges the flag values set
    /// in the inspector.
    /// </summary>
    private void Start()
    {
        cam = Camera.main; // working camera
        CheckWin();
        for (int i = 0; i < pieces.Length; i++)
        {

            if (Mathf.Abs(pieces[i].correctRotation - pieces[i].puzzlePiece.rotation.eulerAngles.z) < 1)
            {
                pieces[i].isCorrectRotation = true;
            }
            else
            {
                pieces[i].isCorrectRotation = false;
            }

            // Bounds are strict: with min (0,0) and max (2,2), a piece at local x = 2 counts as
            // outside.
            if (pieces[i].puzzlePiece.localPosition.x < pieces[i].maxXYArea.x
                && pieces[i].puzzlePiece.localPosition.x > pieces[i].minXYArea.x
                && pieces[i].puzzlePiece.localPosition.y < pieces[i].maxXYArea.y
                && pieces[i].puzzlePiece.localPosition.y > pieces[i].minXYArea.y)
            {
                pieces[i].inCorrectArea = true;
            }
            else
            {
                pieces[i].inCorrectArea = false;
            }
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        // Reset first so a press on nothing leaves Released with -1.
        clickedIndex = -1;
        //Check if minigame is active
        if (!canPlay || !hitObject) return;

        //GET CLICKED INDEX
        clickedIndex = GetPieceIndex(hitObject.transform);
        if (clickedIndex == -1) return;


        //ON PRESS CHANGE LAYER ORDER FOR RENDERER CLICKED AND START COROUTINE FOR CHECKING PRESS OR HOLD
        pieces[clickedIndex].spriteRenderer.sortingOrder = holdingLayerOrder;
        pieceClicked.InvokeEvents();
        waiter = StartCoroutine(CheckHolding(position));
    }

    /// <summary>
    /// If the pointer is still down after 0.1 s, switches to dragging and captures the grab offset
    /// from the press position. A release before then stops this coroutine in Released.
    /// </summary>
    private IEnumerator CheckHolding(Vector3 posi)
    {
        //IF 0.1 secs passed and player still clicks, allow holding
        yield return new WaitForSeconds(0.1f);
        isHolding = true;
        SetToMouseRotation(posi);
    }
    #region Utilitys
    public int GetPieceIndex(Transform piece)
    {
        for (int i = 0; i < pieces.Length; i++)
        {
            if (pieces[i].puzzlePiece == piece)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Stores where the piece was grabbed relative to its position, with z matched so the offset is
    /// only in x and y. For example, a piece at (1,1) clicked at (1.3,0.8) gives an offset of
    /// (0.3,-0.2).
    /// </summary>
    public void SetToMouseRotation(Vector3 mousePos)
    {
        //THIS MAKES SURE THERE IS NO JUMPING WITH PIECES WHEN FOLLOWING MOUSE CLICK
        colClickPoint = cam.ScreenToWorldPoint(mousePos);

        colClickPoint.z = pieces[clickedIndex].puzzlePiece.position.z;
        clickOffsetDistance = colClickPoint - pieces[clickedIndex].puzzlePiece.position;
    }

    #endregion

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (!isHolding || !canPlay) return;
        FollowDrag(position);
    }


    /// <summary>
    /// Subtracts the grab offset so the grabbed point stays under the pointer. With offset
    /// (0.3,-0.2), a pointer at (2,2) puts the piece at (1.7,2.2).
    /// </summary>
    public void FollowDrag(Vector3 mousePos)
    {
        colClickPoint = cam.ScreenToWorldPoint(mousePos);

        colClickPoint.z = pieces[clickedIndex].puzzlePiece.position.z;
        pieces[clickedIndex].puzzlePiece.position = colClickPoint - clickOffsetDistance;
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (!canPlay || clickedIndex == -1) return;
        if (isHolding)
        {
            isHolding = false;
            // A drop never rotates the piece; only its area flag is re-evaluated.
            pieceDropped.InvokeEvents();

            //CHECK POS
            if (pieces[clickedIndex].puzzlePiece.localPosition.x < pieces[clickedIndex].maxXYArea.x
                && pieces[clickedIndex].puzzlePiece.localPosition.x > pieces[clickedIndex].minXYArea.x
                && pieces[clickedIndex].puzzlePiece.localPosition.y < pieces[clickedIndex].maxXYArea.y
                && pieces[clickedIndex].puzzlePiece.localPosition.y > pieces[clickedIndex].minXYArea.y)
            {
                pieces[clickedIndex].inCorrectArea = true;
            }
            else
            {
                pieces[clickedIndex].inCorrectArea = false;
            }
        }
        else
        {
            // A click turns the piece, then compares eulerAngles.z with the target within 1
            // degree. For example, a target of 180 and z of 179.5 differ by 0.5 and pass. The
            // alternative angle counts only when hasAlternativeCorrectRotation is set.
            StopCoroutine(waiter);
            //CLICK EVENT
            Rotate180();
            //CHECK ROTATION
            if (Mathf.Abs(pieces[clickedIndex].correctRotation - pieces[clickedIndex].puzzlePiece.rotation.eulerAngles.z) < 1)
            {
                //for case when rounded rotation angle will not be same as target rotation 
                pieces[clickedIndex].isCorrectRotation = true;
            }
            else if (Mathf.Abs(pieces[clickedIndex].alternativeCorrectRotation - pieces[clickedIndex].puzzlePiece.rotation.eulerAngles.z) < 1 && pieces[clickedIndex].hasAlternativeCorrectRotation)
            {
                //for case when rounded rotation angle will not be same as target rotation 
                pieces[clickedIndex].isCorrectRotation = true;
            }
            else
            {
                pieces[clickedIndex].isCorrectRotation = false;
            }
        }

        pieces[clickedIndex].spriteRenderer.sortingOrder = releasedLayerOrder;
        CheckWin();
    }

    /// <summary>
    /// Rotates by rotationAngle about z relative to the current rotation. For example,
    /// rotationAngle 90 applied at z = 180 gives 270.
    /// </summary>
    public void Rotate180()
    {
        //BASIC ROTATION
        rotationClick.InvokeEvents();
        Quaternion startRotation = pieces[clickedIndex].puzzlePiece.rotation;
        pieces[clickedIndex].puzzlePiece.rotation = startRotation * Quaternion.Euler(0, 0, rotationAngle);
    }

    /// <summary>
    /// Needs both flags on every piece. An empty pieces array passes at once and completes the
    /// game.
    /// </summary>
    public void CheckWin()
    {
        //GO CHECK EVERY PIECE, IF endIsCorrect IS FALSE RETURN FUNC
        for (int i = 0; i < pieces.Length; i++)
        {
            if (!pieces[i].inCorrectArea || !pieces[i].isCorrectRotation)
            {
                return;
            }
        }
        completed.InvokeEvents();
        CanPlay = false;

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

    [System.Serializable]
    public struct Pieces
    {
        public Transform puzzlePiece;
        public SpriteRenderer spriteRenderer;
        public bool inCorrectArea;
        public bool isCorrectRotation;
        /// <summary>
        /// Target box in the piece's local space, compared with strict bounds.
        /// </summary>
        [Header("Min and Max Correct Local Position")]
        public Vector2 minXYArea, maxXYArea;
        public float correctRotation;
        [Space]

        public bool hasAlternativeCorrectRotation;
        public float alternativeCorrectRotation;
    }
}
