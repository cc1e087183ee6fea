/*
 * Runs a grid puzzle of numbered tokens in which two presses swap the tokens of two slots, and the
 * game ends when every row and column adds up to sum. Slots are laid out row-major with coll
 * columns, and a slot's token is its first child transform. The public Swap records the first
 * press; on the second it calls the private Swap. That method animates the pair along two matching
 * bezier curves when both directions are configured, or else reparents at once and slides the
 * tokens linearly. Either path restores sorting orders and ends in WinCheck, which clears the
 * selection and reopens canSwap unless the puzzle is solved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Bezier.BezierAnimation;

public class BgMathSwap : MiniGameInputController
{
    [System.Serializable]
    public struct Slot
    {
        public Transform slot;

        public Index index;

        /// <summary>
        /// Null when the slot has no children; otherwise the slot's first child, whatever it is.
        /// </summary>
        public Transform Token
        {
            get
            {
                if(slot.childCount == 0)
                {
                    return null;
                }
                else
                {
                    return slot.GetChild(0);
                }
            }
        }
    }

    [System.Serializable]
    public struct Bezier
    {
        public Transform slotStart;
        public Transform slotEnd;

        public BezierCurveTransformAnimation bezier;
    }

    [System.Serializable]
    public struct Index
    {
        [ReadOnly]
        public int row;

        [ReadOnly]
        public int col;
    }

    [System.Serializable]
    public struct Token
    {
        public Transform token;
        public int tokenValue;

        public BgEventSystem onSelect;

        public BgEventSystem onDeselect;
    }

    [Header("BG Math Swap")]
    public bool canPlay;

    [Space]
    public int sum = 15;

    /// <summary>
    /// Number of columns. OnValidate and WinCheck both read slot as rows of this many slots, so
    /// slot.Length must be a multiple of it.
    /// </summary>
    [Space]
    public int coll = 3;

    /// <summary>
    /// Length in seconds of the fallback slide, used when no bezier pair links the two slots.
    /// </summary>
    public float linearMovementTime;

    /// <summary>
    /// Added to the first slot's token's sprite sorting orders during a swap and subtracted when
    /// the motion ends; addLayerToSecond does the same for the second token.
    /// </summary>
    public int addLayerToFirst;

    public int addLayerToSecond;

    public Slot[] slot;

    public Token[] token;

    /// <summary>
    /// Each entry moves a token from slotStart to slotEnd. A swap along curves needs one entry for
    /// each direction.
    /// </summary>
    public Bezier[] bezier;

    [Space]
    public BgEventSystem onClick;

    public BgEventSystem onSwapStart;

    public BgEventSystem onSwapEnd;

    /// <summary>
    /// Set false while a press or swap is handled and set true again when it ends, except after a
    /// winning WinCheck.
    /// </summary>
    bool canSwap = true;

    /// <summary>
    /// -1 means no first slot is selected yet.
    /// </summary>
    int selectedSlotId = -1;
    int selectedTokenId = -1;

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

    /// <summary>
    /// Runs in the editor when values change and fills each slot's Index row-major. With coll 3,
    /// slot 4 gets row 1, col 1 and slot 6 gets row 2, col 0.
    /// </summary>
    private void OnValidate()
    {
        if(slot == null) { return; }
        int column = 0;
        int row = 0;

        for (int i = 0; i < slot.Length; i++)
        {
            slot[i].index.row = row;
            slot[i].index.col = column;

            column++;

            if (column == coll)
            {
                column = 0;
                row++;
            }
        }
    }

    /// <summary>
    /// The method calls if player pressed some of the tokens.
    /// </summary>
    public void Swap(Transform slotToSwap)
    {
        if (!canPlay || !canSwap)
        {
            return;
        }

        canSwap = false;

        if (selectedSlotId == -1)
        {
            selectedSlotId = GetSlotID(slotToSwap);
            if (selectedSlotId != -1) { 
                onClick.InvokeEvents();
            }
            else
            {
                canSwap = true;
                return;
            }
            // A press on a slot that is not in the list leaves selectedSlotId at -1 and is
            // ignored.
            selectedTokenId = GetTokenID(slot[selectedSlotId].Token);
            if (selectedTokenId != -1) { token[selectedTokenId].onSelect.InvokeEvents(); }
            canSwap = true;
        }
        else
        {
            // The first token is deselected whether or not this second press lands on a slot.
            int secondSlotId = GetSlotID(slotToSwap);
            onClick.InvokeEvents();
            if (selectedTokenId != -1) { token[selectedTokenId].onDeselect.InvokeEvents(); }
            // A second press that is not on a listed slot cancels the selection instead of
            // swapping.
            if (secondSlotId == -1)
            {
                selectedSlotId = -1;
                selectedTokenId = -1;
                canSwap = true;
                return;
            }
            Swap(selectedSlotId, secondSlotId);
        }
    }
    
    private void Swap(int slot1ID, int slot2ID)
    {
        // Curves are looked up for both directions. If either is missing, the linear fallback
        // moves both tokens.
        int first = GetBezierID(slot[slot1ID].slot, slot[slot2ID].slot);
        int second = GetBezierID(slot[slot2ID].slot, slot[slot1ID].slot);

        // Layer offsets are applied before any movement, while each slot still holds its own
        // token.
        AddLayerOrder(slot[slot1ID].Token, addLayerToFirst);
        AddLayerOrder(slot[slot2ID].Token, addLayerToSecond);

        onSwapStart.InvokeEvents();

        if (first != -1 && second != -1)
        {
            BezierCurveTransformAnimation bez1 = bezier[first].bezier;
            BezierCurveTransformAnimation bez2 = bezier[second].bezier;

            bez1.target = slot[slot1ID].Token;
            bez2.target = slot[slot2ID].Token;

            // An empty slot gives a null target and its curve is not played, so a single token can
            // move into an empty slot.
            if (bez1.target != null) { bez1.Play(); }
            if (bez2.target != null) { bez2.Play(); }

            // The smaller of the two segment times is used, and WaitToFinishMotionCo waits 0.1
            // seconds longer than it.
            float time = bez1.segmentTime;

            if (bez2.segmentTime < time)
            {
                time = bez2.segmentTime;
            }

            StartCoroutine(WaitToFinishMotionCo(time, slot1ID, slot2ID));
        }
        else
        {
            // Tokens are reparented first and then slide their localPosition to zero, the new
            // slot's origin. Setting Transform.parent keeps the world position, so the slide
            // starts where each token was.
            SwapParents(slot1ID, slot2ID);
            // The ids are passed reversed because after SwapParents slot2ID holds the first token.
            // This way LinearMovementCo removes addLayerToFirst from that token.
            StartCoroutine(LinearMovementCo(slot2ID, slot1ID));

        }

    }

    IEnumerator LinearMovementCo(int slot1ID, int slot2ID)
    {
        float elapsed = 0;

        Vector3 token1Start = slot[slot1ID].Token != null ? slot[slot1ID].Token.localPosition : Vector3.zero;
        Vector3 token2Start = slot[slot2ID].Token != null ? slot[slot2ID].Token.localPosition : Vector3.zero;

        Transform token1 = slot[slot1ID].Token;
        Transform token2 = slot[slot2ID].Token;

        while (elapsed < linearMovementTime)
        {
            elapsed += Time.deltaTime;

            // Vector3.Lerp clamps its fraction to 1, so the last frame lands exactly on zero even
            // when elapsed overshoots linearMovementTime.
            if (token1 != null) { token1.transform.localPosition = Vector3.Lerp(token1Start, Vector3.zero, elapsed / linearMovementTime); }
            if (token2 != null) { token2.transform.localPosition = Vector3.Lerp(token2Start, Vector3.zero, elapsed / linearMovementTime); }

            yield return null;
        }

        AddLayerOrder(slot[slot1ID].Token, -addLayerToFirst);
        AddLayerOrder(slot[slot2ID].Token, -addLayerToSecond);

        WinCheck();
    }

    void SwapParents(int slot1ID, int slot2ID)
    {
        Transform target1 = slot[slot1ID].Token;
        Transform target2 = slot[slot2ID].Token;

        if (target1 != null) { target1.parent = slot[slot2ID].slot; }
        if (target2 != null) { target2.parent = slot[slot1ID].slot; }
    }

    IEnumerator WaitToFinishMotionCo(float time, int slot1ID, int slot2ID)
    {
        yield return new WaitForSeconds(time + 0.1f);

        // Layers are restored before SwapParents, while each slot still holds the token it started
        // with, so they match the offsets added in Swap.
        AddLayerOrder(slot[slot1ID].Token, -addLayerToFirst);
        AddLayerOrder(slot[slot2ID].Token, -addLayerToSecond);

        // Reparenting keeps the world position the curve ended on, now under the new slot.
        SwapParents(slot1ID, slot2ID);
        WinCheck();
    }

    void WinCheck()
    {
        onSwapEnd.InvokeEvents();

        // The selection is cleared before the checks, so after a failed check the next press
        // starts a new selection.
        selectedSlotId = -1;
        selectedTokenId = -1;

        //horizontal
        int startIndex = 0;

        // Rows: each block of coll consecutive slots must add up to sum. With coll 3 and sum 15,
        // nine slots form a 3 by 3 grid whose rows and columns must each total 15; diagonals are
        // not checked.
        while (startIndex < slot.Length)
        {
            int horizontal = 0;

            for (int i = 0; i < coll; i++)
            {
                horizontal += GetSlotValue(slot[startIndex + i].Token);
            }

            if (horizontal != sum)
            {
                canSwap = true;
                return;
            }

            startIndex += coll;
        }

        //vertical
        for (int i = 0; i < coll; i++)
        {
            int vertical = 0;

            int j = 0;
            // Columns step through slots i, i + coll, i + 2·coll, so column 1 of a 3 by 3 grid is
            // slots 1, 4 and 7.
            while (j < slot.Length)
            {
                vertical += GetSlotValue(slot[i + j].Token);
                j += coll;
            }

            if (vertical != sum)
            {
                canSwap = true;
                return;
            }
        }

        // Reached only when every row and column matches. canSwap stays false, so no further swap
        // starts.
        MinigameController.instance.Finish();
    }

    /// <summary>
    /// Empty slots, and tokens not found in token, count as 0.
    /// </summary>
    int GetSlotValue(Transform slotToken)
    {
        for (int i = 0; i < token.Length; i++)
        {
            if(token[i].token == slotToken)
            {
                return token[i].tokenValue;
            }
        }

        return 0;
    }

    void AddLayerOrder(Transform toAdd, int val)
    {
        if (toAdd == null) { return; }
        // Passing true includes inactive child renderers, so their order stays in step when they
        // are shown.
        foreach (SpriteRenderer spr in toAdd.GetComponentsInChildren<SpriteRenderer>(true))
        {
            spr.sortingOrder += val;
        }
    }

    /// <summary>
    /// Linear search that returns -1 when the transform is not a listed slot. GetTokenID works the
    /// same way.
    /// </summary>
    public int GetSlotID(Transform s)
    {
        for (int i = 0; i < slot.Length; i++)
        {
            if(slot[i].slot == s)
            {
                return i;
            }
        }

        return -1;
    }

    public int GetTokenID(Transform t)
    {
        for (int i = 0; i < token.Length; i++)
        {
            if(token[i].token == t)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Direction matters: (A, B) and (B, A) are separate entries.
    /// </summary>
    public int GetBezierID(Transform point1, Transform point2)
    {
        for (int i = 0; i < bezier.Length; i++)
        {
            if (bezier[i].slotStart == point1 && bezier[i].slotEnd == point2)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Event to finish the minigame. DO NOT USE IN INSPECTOR!
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        // includeEvents only adds a log message here.
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
            }
            MinigameController.instance.Finish();
        }
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);

        MinigameController.instance.IsMiniGameActive();
    }
}
