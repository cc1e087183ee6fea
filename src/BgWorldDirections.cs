/*
 * Runs a grid puzzle where a token moves one orthogonal step at a time between slots stored by row
 * as slot[row].slot[coll]. The first click on the token selects it and makes the adjacent slots
 * glow. Each later click on an adjacent slot moves the token and counts one step, and the slot
 * reached is checked against winSequence at that step. After winSequence.Length moves, one wrong
 * step sends the token back to its starting slot; if all steps were right, onFinish fires and the
 * end is reported to MinigameController. CanClick sets the canClick flag and the InputManager
 * inputs together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgWorldDirections : MiniGameInputController
{
	public bool canPlay=true;

    public float moveTime = 0.5f;
    public float resetEventDuration = 1.5f;

	[Space]
    public Transform token;
    [Space]
    public Slots[] slot;

    [Space]
    public Transform[] winSequence;

    [Space]
    public BgEventSystem onClick;
    public BgEventSystem onTokenMove;
    public BgEventSystem onFinish;
    public BgEventSystem onReset;


    private bool canClick = true;
    /// <summary>
    /// Starts at -1 so that the first move's increment makes it 0, the first winSequence index.
    /// </summary>
    private int clickAmount = -1;
    private bool isWrong;

    private Index tokenIndex;
    private Index tokenOriginalIndex;
    private bool isTokenSelected;

    public bool CanPlay { get => canPlay; set => canPlay = value; }

    /// <summary>
    /// Finds the slot whose transform is the token's parent and stores its row and column as both
    /// the current and the original position; if none matches, both stay at 0,0.
    /// </summary>
    private void Start()
    {
        tokenIndex = new Index();
        tokenOriginalIndex = new Index();
        for (int row = 0; row < slot.Length; row++)
        {
            for (int coll = 0; coll < slot[row].slot.Length; coll++)
            {
                if (slot[row].slot[coll].slot == token.parent)
                {
                    tokenIndex.row = row;
                    tokenIndex.coll = coll;
                    tokenOriginalIndex.row = row;
                    tokenOriginalIndex.coll = coll;
                    return;
                }
            }
        }
    }
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject); 
        
        if (!canClick || !canPlay)
            return;
        if (!hitObject)
            return;
        // Input is locked first; the selection branch reopens it at once because selecting plays
        // no animation.
        CanClick(false);
        if (!isTokenSelected)
        {
            CanClick();
            if (hitObject.transform != token)
                return;
            onClick.InvokeEvents();
            isTokenSelected = true;
            SlotsGlow();
        }
        else
        {
            Index index = GetIndexOfSlot(hitObject.transform);
            // A Manhattan distance of exactly 1 means an orthogonal neighbor; with the token at
            // (1,1), (1,2) is accepted and (2,2), at distance 2, is rejected. A transform that is
            // no slot gives null and is rejected too.
            if (index == null || index.Distance(tokenIndex) != 1)
            {
                CanClick();
                return;
            }
            onClick.InvokeEvents();
            // Input stays locked through MoveToken until WinCheck reopens it or resets.
            clickAmount++;
            SlotsGlow(false);
            onTokenMove.InvokeEvents();
            StartCoroutine(MoveToken(index));
        }
        
    }
    Index GetIndexOfSlot(Transform hitSlot)
    {
        for (int row = 0; row < slot.Length; row++)
        {
            for (int coll = 0; coll < slot[row].slot.Length; coll++)
            {
                if (slot[row].slot[coll].slot == hitSlot)
                {
                    return new Index() { coll = coll, row = row };
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Turning the glow on lights only the slots at distance 1 from the token; turning it off fades
    /// every slot.
    /// </summary>
    void SlotsGlow(bool val=true)
    {
        if (val)
        {
            for (int row = 0; row < slot.Length; row++)
            {
                for (int coll = 0; coll < slot[row].slot.Length; coll++)
                {
                    if (tokenIndex.Distance(row, coll) == 1)
                    {
                        slot[row].slot[coll].glow.FadeIn();
                    }
                }
            }
        }
        else
        {
            for (int row = 0; row < slot.Length; row++)
            {
                for (int coll = 0; coll < slot[row].slot.Length; coll++)
                {
                    slot[row].slot[coll].glow.FadeOut();
                }
            }
        }
    }
    IEnumerator MoveToken(Index newIndex)
    {
        float elapsed = 0.0f;
        // Reparenting happens first, so localPosition becomes the token's offset from the new
        // slot, and lerping to zero, with the local z kept, slides it onto the slot.
        token.parent = slot[newIndex.row].slot[newIndex.coll].slot;
        tokenIndex.row = newIndex.row;
        tokenIndex.coll = newIndex.coll;
        Vector3 startLocalPos = token.localPosition;
        Vector3 endLocalPos = Vector3.zero;
        endLocalPos.z = startLocalPos.z;
        while (elapsed < moveTime)
        {
            elapsed += Time.deltaTime;
            token.localPosition = Vector3.Lerp(startLocalPos, endLocalPos, elapsed / moveTime);
            yield return null;
        }
        WinCheck(newIndex);
    }

    void WinCheck(Index index)
    {
        // A wrong step only marks the attempt; play goes on until the sequence length is reached,
        // and only then is the attempt judged.
        if (winSequence[clickAmount] != slot[index.row].slot[index.coll].slot)
        {
            isWrong = true;
        }
        // With 4 entries, moves at clickAmount 0, 1 and 2 bring the glow and input back; the move
        // at clickAmount 3 decides the outcome.
        if (winSequence.Length - 1 > clickAmount)
        {
            SlotsGlow();
            CanClick();
        }
        else
        {
            if (isWrong)
            {
                ResetMg();
            }
            else
            {
                InputManager.instance.EnableInputs();
                onFinish.InvokeEvents();
                if (GetComponent<MinigameObject>())
                {
                    MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
                }
            }
        }
    }
    /// <summary>
    /// Restores the original index, reparents the token there and zeroes its position; the
    /// selection is cleared, so the token must be clicked again.
    /// </summary>
    void ResetMg()
    {
        isTokenSelected = false;
        isWrong = false;
        clickAmount = -1;
        tokenIndex.row = tokenOriginalIndex.row;
        tokenIndex.coll = tokenOriginalIndex.coll;
        token.parent = slot[tokenIndex.row].slot[tokenIndex.coll].slot;
        token.localPosition = Vector3.zero;
        CanClick();
        onReset.InvokeEvents();
    }

    void CanClick(bool value=true)
    {
        if (value)
        {
            canClick = true;
            InputManager.instance.EnableInputs();
        }
        else
        {
            canClick = false;
            InputManager.instance.DisableInputs();
        }
    }
    private class Index
    {
        public int row;
        public int coll;
        /// <summary>
        /// Manhattan distance between two grid positions.
        /// </summary>
        public int Distance(Index index)
        {
            return Mathf.Abs(row - index.row) + Mathf.Abs(coll - index.coll);
        }
        public int Distance(int r,int c)
        {
            return Mathf.Abs(row - r) + Mathf.Abs(coll - c);
        }
    }

    [System.Serializable]
    public struct Slot {
        public Transform slot;
        public BgSpriteFader glow;
    }
    [System.Serializable]
    public struct Slots {
        public Slot[] slot;
    }
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }
    /// <summary>
    /// Acts only while the controller reports the minigame active; includeEvents decides whether
    /// onFinish fires first.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                onFinish.InvokeEvents();
            }
            MinigameController.instance.Finish();
        }
    }
}
