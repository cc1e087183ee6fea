/*
 * Moves a token across a grid of two-faced fields, one orthogonal step per press. Each step needs
 * matching open edges on both fields, and the first step must land on startPoint. During a move
 * the table slides to bring the token toward centerPoint within fixed bounds. Afterwards the
 * fields around the token flip to their front, and fields left behind flip back. A press on
 * endPoint ends the game only from endPointId: shown fields flip back, onFinish fires and the end
 * is reported. Input stays off from a press until its animations finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class BgTokenTableMover : MiniGameInputController
{
    [Header("Table")]

    public Transform centerPoint;
    public Transform table;
    public Vector3 tableMinLocal;
    public Vector3 tableMaxLocal;

    [Space]

    public Transform token;
    public GameObject backField;

    [Header("Point")]

    public Index startPoint;
    public Transform endPoint;
    public Index endPointId;

    [Space]

    public FieldPath[] fieldPath;
    public FieldRow[] fields;

    [Space]

    public BgEventSystem onClick;
    public BgEventSystem onTokenMove;
    public BgEventSystem onFieldFlip;
    public BgEventSystem onFinish;

    public bool canPlay = true;
    public float travelTime = 0.5f;

    [Space]

    public int columnNum = 8;

    [Header("Flip scale")]

    public float flipTime = 0.4f;
    public Vector3 minScaleSize = new Vector3(0.04f, 1f, 1f);

    private bool canClick;

    /// <summary>
    /// Holds (-1,-1) until the token first enters startPoint, and is updated as soon as a move
    /// starts.
    /// </summary>
    private Index tokenFieldId;

    /// <summary>
    /// Fields shown by the last FlipFields; they are hidden again when the token moves away or
    /// finishes.
    /// </summary>
    private List<Index> flippedFields;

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

    private void Start()
    {
        flippedFields = new List<Index>();

        for (int i = 0; i < fields.Length; i++)
        {
            for (int j = 0; j < fields[i].field.Length; j++)
            {
                // Reads each field's state from the scene. The back is child 0 and the front is
                // child 1, and a field counts as visible when its back is inactive.
                fields[i].field[j].CheckVisibility();
                fields[i].field[j].SetFrontAndBack();
            }
        }
        tokenFieldId = new Index(-1, -1);
        canClick = true;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canPlay || !canClick || hitObject.collider == null)
        {
            return;
        }
        canClick = false;
        InputManager.instance.DisableInputs();
        if (hitObject.collider.transform == endPoint)
        {
            onClick.InvokeEvents();
            GoToFinalPoint();
        }
        else
        {
            for (int i = 0; i < fields.Length; i++)
            {
                for (int j = 0; j < fields[i].field.Length; j++)
                {
                    if (fields[i].field[j].field == hitObject.collider.transform)
                    {
                        onClick.InvokeEvents();
                        GoToField(new Index(i, j));
                        return;
                    }
                }
            }
            InputManager.instance.EnableInputs();
            canClick = true;
        }
    }

    private void GoToField(Index id)
    {
        // Pressing the token's own field, or one it cannot enter, gives control back without
        // moving.
        if (tokenFieldId.IsSame(id) || !CanGoToField(id))
        {
            canClick = true;
            InputManager.instance.EnableInputs();
            return;
        }
        // Set before the animation, so FlipFields, which runs after it, centres on the new field.
        tokenFieldId = id;
        StartCoroutine(MoveToken(token.localPosition, fields[id.row].field[id.coll].field.localPosition));
    }
    private void GoToFinalPoint()
    {
        // Only a token standing on endPointId may move to endPoint.
        if (tokenFieldId.IsSame(-1, -1) || !tokenFieldId.IsSame(endPointId))
        {
            canClick = true;
            InputManager.instance.EnableInputs();
            return;
        }
        StartCoroutine(MoveToken(token.localPosition, endPoint.localPosition, true));
    }

    private IEnumerator MoveToken(Vector3 startPosLocal, Vector3 endPosLocal, bool isFinal = false)
    {
        onTokenMove.InvokeEvents();
        // Started before the token moves, so CenterTable still reads the old token position. The
        // move is passed negated and subtracted there, which adds the delta back.
        StartCoroutine(CenterTable((endPosLocal - startPosLocal) * -1));
        float elapsed = 0;
        while (elapsed < travelTime)
        {
            elapsed += Time.deltaTime;
            token.localPosition = Vector3.Lerp(startPosLocal, endPosLocal, elapsed / travelTime);
            yield return null;
        }
        // A normal step then flips fields. The final move runs Finish instead, which never sets
        // canClick back to true.
        if (!isFinal)
        {
            StartCoroutine(FlipFields());
        }
        else
        {
            StartCoroutine(Finish());
        }
    }

    private IEnumerator Finish()
    {
        InputManager.instance.DisableInputs();
        for (int i = 0; i < flippedFields.Count; i++)
        {
            StartCoroutine(ShowPath(flippedFields[i], false));
        }
        // Waits one full flipTime, the length of ShowPath's shrink and grow halves together, so
        // the flips end before onFinish.
        yield return new WaitForSeconds(flipTime);
        InputManager.instance.EnableInputs();
        onFinish.InvokeEvents();

        if (GetComponent<MinigameObject>())
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }

    private IEnumerator FlipFields()
    {
        onFieldFlip.InvokeEvents();
        List<Index> newFlipFields = new List<Index>();
        // Visits the 3x3 block around the token, clipped to the grid: a corner field shows 4
        // fields, an edge field 6 and an inner field 9. Each row's own length bounds j.
        for (int i = tokenFieldId.row - 1; i <= tokenFieldId.row + 1; i++)
        {
            for (int j = tokenFieldId.coll - 1; j <= tokenFieldId.coll + 1; j++)
            {
                if (i >= 0 && i < fields.Length && j >= 0 && j < fields[i].field.Length)
                {
                    newFlipFields.Add(new Index(i, j));
                    StartCoroutine(ShowPath(new Index(i, j), true));
                }
            }
        }
        // Fields shown before but outside the new block are hidden, and fields in both sets are
        // left alone.
        for (int i = flippedFields.Count - 1; i >= 0; i--)
        {
            bool removePath = true;
            for (int j = 0; j < newFlipFields.Count; j++)
            {
                if (flippedFields[i].IsSame(newFlipFields[j]))
                {
                    removePath = false;
                    break;
                }
            }
            if (removePath)
            {
                StartCoroutine(ShowPath(flippedFields[i], false));
            }
        }
        flippedFields = newFlipFields;
        yield return new WaitForSeconds(flipTime);
        InputManager.instance.EnableInputs();
        canClick = true;
    }

    private IEnumerator ShowPath(Index id, bool show = true)
    {
        // isVisible is set at the start, so a second call for the same state while a flip is
        // running returns at once.
        if (fields[id.row].field[id.coll].isVisible == show)
        {
            yield break;
        }
        fields[id.row].field[id.coll].isVisible = show;
        float time = flipTime / 2;
        Vector3 currentScale;
        float currentZIndex;
        if (!show)
        {
            // Quarter turns of the face being shrunk: eulerAngles.z divided by 90 and floored
            // gives 0 to 3.
            currentZIndex = Mathf.FloorToInt(fields[id.row].field[id.coll].front.localRotation.eulerAngles.z / 90);
            currentScale = fields[id.row].field[id.coll].front.localScale;
        }
        else
        {
            currentZIndex = Mathf.FloorToInt(fields[id.row].field[id.coll].back.localRotation.eulerAngles.z / 90);
            currentScale = fields[id.row].field[id.coll].back.localScale;
        }

        float elapsed = 0;

        Vector3 scaleTo = minScaleSize;

        // For odd quarter turns the squash axes swap, so the face still narrows along the same
        // screen axis: (0.04, 1, 1) at 90 degrees becomes (1, 0.04, 1).
        if(currentZIndex % 2 == 1)
        {
            float oldScaleX = scaleTo.x;
            scaleTo.x = scaleTo.y;
            scaleTo.y = oldScaleX;
        }
        // In the first half the shown face shrinks to scaleTo. Then the faces swap, and the other
        // face grows from its current scale to one.
        while (elapsed < time)
        {
            elapsed += Time.deltaTime;
            if (show)
            {
                fields[id.row].field[id.coll].back.localScale = Vector3.Lerp(currentScale, scaleTo, elapsed / time);
            }
            else
            {
                fields[id.row].field[id.coll].front.localScale = Vector3.Lerp(currentScale, scaleTo, elapsed / time);
            }
            yield return null;
        }
        if (!show)
        {
            fields[id.row].field[id.coll].front.gameObject.SetActive(false);
            fields[id.row].field[id.coll].back.gameObject.SetActive(true);
            currentScale = fields[id.row].field[id.coll].back.localScale;
        }
        else
        {
            fields[id.row].field[id.coll].back.gameObject.SetActive(false);
            fields[id.row].field[id.coll].front.gameObject.SetActive(true);
            currentScale = fields[id.row].field[id.coll].front.localScale;
        }
        elapsed = 0;
        while (elapsed < time)
        {
            elapsed += Time.deltaTime;
            if (show)
            {
                fields[id.row].field[id.coll].front.localScale = Vector3.Lerp(currentScale, Vector3.one, elapsed / time);
            }
            else
            {
                fields[id.row].field[id.coll].back.localScale = Vector3.Lerp(currentScale, Vector3.one, elapsed / time);
            }
            yield return null;
        }
    }
    private IEnumerator CenterTable(Vector3 move)
    {
        float elapsed = 0;
        Vector3 startPosLocal = table.transform.localPosition;
        // Predicts the token's landing point as its current world position plus the move delta,
        // then shifts the table by the gap to centerPoint. Example: a token at (1,0,0) moving +2
        // in x, with centerPoint at the origin, puts the target 3 units left of the table's start.
        Vector3 tokenWorldPos = token.transform.position - move;
        Vector3 centerWorldPos = centerPoint.position;
        Vector3 takeWorldPos = centerWorldPos - tokenWorldPos;
        Vector3 endPosLocal = startPosLocal + takeWorldPos;
        while (elapsed < travelTime)
        {
            elapsed += Time.deltaTime;
            Vector3 moveVar = Vector3.Lerp(startPosLocal, endPosLocal, elapsed / travelTime);
            // Each frame is clamped per axis to tableMinLocal and tableMaxLocal, so the table may
            // stop short of centring the token.
            moveVar.x = Mathf.Clamp(moveVar.x, tableMinLocal.x, tableMaxLocal.x);
            moveVar.y = Mathf.Clamp(moveVar.y, tableMinLocal.y, tableMaxLocal.y);
            moveVar.z = Mathf.Clamp(moveVar.z, tableMinLocal.z, tableMaxLocal.z);
            table.localPosition = moveVar;
            yield return null;
        }
    }

    private bool CanGoToField(Index id)
    {
        // An unplaced token may only enter startPoint. No grid index shares row -1 or column -1,
        // so every other target fails below.
        if (tokenFieldId.IsSame(-1, -1) && id.IsSame(startPoint))
        {
            return true;
        }
        if (id.coll == tokenFieldId.coll)
        {
            // Rows grow downward: going from (2,3) to (3,3) needs fields[3][3].up and
            // fields[2][3].down.
            if (id.row == tokenFieldId.row + 1)
            {
                return fields[id.row].field[id.coll].up && fields[tokenFieldId.row].field[tokenFieldId.coll].down;
            }
            else if (id.row == tokenFieldId.row - 1)
            {
                return fields[id.row].field[id.coll].down && fields[tokenFieldId.row].field[tokenFieldId.coll].up;
            }
        }
        if (id.row == tokenFieldId.row)
        {
            // Likewise, coll-1 is to the left, so the target must be open on the right and the
            // current field on the left.
            if (id.coll == tokenFieldId.coll - 1)
            {
                return fields[id.row].field[id.coll].right && fields[tokenFieldId.row].field[tokenFieldId.coll].left;
            }
            else if (id.coll == tokenFieldId.coll + 1)
            {
                return fields[id.row].field[id.coll].left && fields[tokenFieldId.row].field[tokenFieldId.coll].right;
            }
        }
        return false;
    }

    [System.Serializable]
    public struct Index
    {
        public int row;
        public int coll;

        public Index(int r, int c)
        {
            row = r;
            coll = c;
        }
        public bool IsSame(Index ind)
        {
            return ind.row == row && ind.coll == coll;
        }
        public bool IsSame(int r, int c)
        {
            return r == row && c == coll;
        }
    }
    [System.Serializable]
    public class Field
    {
        public Transform field;
        public int pathId;
        public int zRotation;
        public bool isVisible;
        [Space]

        [ReadOnly]
        public bool right;
        [ReadOnly]
        public bool left;
        [ReadOnly]
        public bool up;
        [ReadOnly]
        public bool down;

        [HideInInspector]
        public Transform back;
        [HideInInspector]
        public Transform front;

        public void SetFrontAndBack()
        {
            back = field.GetChild(0);
            front = field.GetChild(1);
        }
        public void CheckVisibility()
        {
            isVisible = !field.GetChild(0).gameObject.activeSelf;
        }
        public void RotateDirections(int angle)
        {
            // Normalises any angle to 0 to 3 quarter turns: -90 gives 3, 450 gives 1 and 135 gives
            // 1.
            int rotation = (360 + angle % 360) % 360 / 90;
            // A field open on all four sides is unchanged by rotation, so it returns early.
            if (left && right && up)
            {
                if (down)
                {
                    return;
                }
            }
            while (rotation > 0)
            {
                // Each pass turns the openings one quarter: left takes up's value, up takes
                // right's, right takes down's and down takes left's.
                bool oldLeft = left;
                left = up;
                up = right;
                right = down;
                down = oldLeft;
                rotation --;
            }
        }
    }
    [System.Serializable]
    public struct FieldPath
    {
        public GameObject path;
        [Space]

        public bool left;
        public bool right;
        public bool up;
        public bool down;
    }
    [System.Serializable]
    public struct FieldRow
    {
        [ReadOnly]
        public int row;
        public Field[] field;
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
                // Finish runs straight through to its wait (input off, fields start hiding). So
                // the controller's Finish below is called before onFinish and SetEndFinish, which
                // run flipTime later.
                StartCoroutine(Finish());
            }

            MinigameController.instance.Finish();
        }
    }
}
