/*
 * Runs a token-moving puzzle: each SlotContainer is set up with one token as the first child of
 * one of its slot transforms, plus a visual token under a matching slot found by name. Each
 * direction method moves, in one step, every container's token whose slot is not final and has a
 * neighbor that way. It reparents both tokens and hands all moved transforms to a coroutine that
 * slides them to their new parents' origin. canMove locks input from the start of a move until
 * WinCheck or the no-move branch releases it. WinCheck fires the per-container rewards and, once
 * every checked final slot is filled, onFinish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgHanoiMinigame : MiniGameInputController
{
    [Header("Hanoi MG")]
    public bool canPlay = false;

    [Space]
    public float moveDuration;

    [Space]
    public SlotContainer[] slotContainer;

    [Space]
    public BgEvent[] onMoveStart;
    public BgEvent[] onMoveEnd;
    public BgEvent[] onFinish;

    /// <summary>
    /// Set in Start and cleared for the length of a move, so presses during the slide are ignored.
    /// </summary>
    bool canMove;

    public bool CanPlay
    {
        get => canPlay;
        set => canPlay = value;
    }

    [System.Serializable]
    public struct Slot
    {
        [HideInInspector] public string name;
        public Transform slot;
        public string vaSlotName;
        Transform vaSlot;
        public bool isFinal;
        [Space]
        public Transform neighborLeft;
        public Transform neighborRight;
        public Transform neighborDown;
        public Transform neighborUp;

        /// <summary>
        /// Looks up the visual slot by vaSlotName on first use and keeps the result in vaSlot for
        /// later reads.
        /// </summary>
        [HideInInspector] public Transform VaSlot
        {
            get
            {
                if (vaSlot == null)
                {
                    vaSlot = GameObject.Find(vaSlotName).transform;
                }

                return vaSlot;
            }
            private set
            {
                vaSlot = value;
            }
        }

        /// <summary>
        /// The logical token is the slot's first child; a slot with no children counts as empty.
        /// </summary>
        public Transform Token
        {
            get
            {
                if (slot.childCount == 0)
                {
                    return null;
                }

                return slot.GetChild(0);
            }
        }

        /// <summary>
        /// Unlike Token there is no empty case: the visual slot is expected to hold a child.
        /// </summary>
        public Transform VaToken
        {
            get
            {
                return VaSlot.GetChild(0);
            }
        }
    }

    [System.Serializable]
    public struct SlotContainer
    {
        public string slotName;
        public Slot[] slot;
        public BgEvent[] onCorrect;
        public string[] onCorrectReactionID;
        [HideInInspector] public bool isCorrect;
        /// <summary>
        /// Index of the first slot in this container holding a token, or -1 when none does; the Go
        /// methods index slot with it directly, so every container is expected to hold a token.
        /// </summary>
        public int TokenId
        {
            get
            {
                for (int i = 0; i < slot.Length; i++)
                {
                    if (slot[i].Token != null)
                    {
                        return i;
                    }
                }
                return -1;
            }
        }
    }

    public enum Side
    {
        Left,
        Middle,
        Right
    }

    void Start()
    {
        canMove = true;
    }

    public void GoUp()
    {
        if (!canMove || !canPlay)
        {
            return;
        }
        canMove = false;

        StartEvents(onMoveStart);

        List<Transform> tokenList = new List<Transform>();

        for (int i = 0; i < slotContainer.Length; i++)
        {
            // A token on a final slot never moves again, and a slot with no neighbor in this
            // direction keeps its token; other containers still move in the same step. Token and
            // VaToken are read before any reparenting, because once the token has a new parent
            // TokenId points at the neighbor slot.
            if (slotContainer[i].slot[slotContainer[i].TokenId].isFinal == false && slotContainer[i].slot[slotContainer[i].TokenId].neighborUp != null)
            {
                //pomoću pomoćne metode nalazimo komadić na zadatom slotu
                Transform token = slotContainer[i].slot[slotContainer[i].TokenId].Token;
                //vizuelni komadić koji se nalazi na zadatom slotu
                Transform vaToken = slotContainer[i].slot[slotContainer[i].TokenId].VaToken;
                //postavljamo parent novog slota
                token.parent = slotContainer[i].slot[slotContainer[i].TokenId].neighborUp;
                //postavljamo parent novog vizuelnog slota
                vaToken.parent = slotContainer[i].slot[GetNeighborSlotId(i, token.parent)].VaSlot;
                // The neighbor has to be a slot of the same container, since its index picks the
                // visual slot. Setting parent keeps world position, so both tokens stay where they
                // were on screen until the lerp carries them to the new slot.
                tokenList.Add(token);
                tokenList.Add(vaToken);
            }
        }

        // When no container could move, the move ends at once: onMoveEnd fires and canMove is
        // restored without animation or WinCheck.
        if (tokenList.Count == 0)
        {
            StartEvents(onMoveEnd);
            canMove = true;
            return;
        }

        //lerpamo slotove u centar
        StartCoroutine(MoveToLocalZeroCo(tokenList));
    }

    /// <summary>
    /// Maps a neighbor transform back to its index in the container's slot array, or -1 if it is
    /// not one of them.
    /// </summary>
    int GetNeighborSlotId(int slotContainerId, Transform neighbor)
    {
        for (int i = 0; i < slotContainer[slotContainerId].slot.Length; i++)
        {
            if (slotContainer[slotContainerId].slot[i].slot == neighbor)
            {
                return i;
            }
        }

        return -1;
    }
    //ponavlja se prethodna metoda za sve mogućnosti
    public void GoDown()
    {
        if (!canMove || !canPlay)
        {
            return;
        }
        canMove = false;

        StartEvents(onMoveStart);

        List<Transform> tokenList = new List<Transform>();

        for (int i = 0; i < slotContainer.Length; i++)
        {
            // Same steps as GoUp with neighborDown; the read-then-reparent order matters here too.
            if (slotContainer[i].slot[slotContainer[i].TokenId].isFinal == false && slotContainer[i].slot[slotContainer[i].TokenId].neighborDown != null)
            {
                Transform token = slotContainer[i].slot[slotContainer[i].TokenId].Token;
                Transform vaToken = slotContainer[i].slot[slotContainer[i].TokenId].VaToken;
                token.parent = slotContainer[i].slot[slotContainer[i].TokenId].neighborDown;
                vaToken.parent = slotContainer[i].slot[GetNeighborSlotId(i, token.parent)].VaSlot;
                tokenList.Add(token);
                tokenList.Add(vaToken);
            }
        }
        if (tokenList.Count == 0)
        {
            StartEvents(onMoveEnd);
            canMove = true;
            return;
        }
        StartCoroutine(MoveToLocalZeroCo(tokenList));
    }

    public void GoLeft()
    {
        if (!canMove || !canPlay)
        {
            return;
        }
        canMove = false;

        StartEvents(onMoveStart);

        List<Transform> tokenList = new List<Transform>();

        for (int i = 0; i < slotContainer.Length; i++)
        {
            // Same steps as GoUp with neighborLeft.
            if (slotContainer[i].slot[slotContainer[i].TokenId].isFinal == false && slotContainer[i].slot[slotContainer[i].TokenId].neighborLeft != null)
            {
                Transform token = slotContainer[i].slot[slotContainer[i].TokenId].Token;
                Transform vaToken = slotContainer[i].slot[slotContainer[i].TokenId].VaToken;
                token.parent = slotContainer[i].slot[slotContainer[i].TokenId].neighborLeft;
                vaToken.parent = slotContainer[i].slot[GetNeighborSlotId(i, token.parent)].VaSlot;
                tokenList.Add(token);
                tokenList.Add(vaToken);
            }
        }

        if (tokenList.Count == 0)
        {
            StartEvents(onMoveEnd);
            canMove = true;
            return;
        }
        StartCoroutine(MoveToLocalZeroCo(tokenList));
    }

    public void GoRight()
    {
        if (!canMove || !canPlay)
        {
            return;
        }
        canMove = false;

        StartEvents(onMoveStart);

        List<Transform> tokenList = new List<Transform>();

        for (int i = 0; i < slotContainer.Length; i++)
        {
            // Same steps as GoUp with neighborRight.
            if (slotContainer[i].slot[slotContainer[i].TokenId].isFinal == false && slotContainer[i].slot[slotContainer[i].TokenId].neighborRight != null)
            {
                Transform token = slotContainer[i].slot[slotContainer[i].TokenId].Token;
                Transform vaToken = slotContainer[i].slot[slotContainer[i].TokenId].VaToken;
                token.parent = slotContainer[i].slot[slotContainer[i].TokenId].neighborRight;
                vaToken.parent = slotContainer[i].slot[GetNeighborSlotId(i, token.parent)].VaSlot;
                tokenList.Add(token);
                tokenList.Add(vaToken);
            }
        }

        if (tokenList.Count == 0)
        {
            StartEvents(onMoveEnd);
            canMove = true;
            return;
        }
        StartCoroutine(MoveToLocalZeroCo(tokenList));
    }

    /// <summary>
    /// Lerps each moved transform from its local position after reparenting to its new parent's
    /// origin. With moveDuration 0.5, a frame at elapsed 0.25 puts it halfway; the last frame
    /// overshoots elapsed, but Lerp clamps t to 1, so it ends exactly at zero.
    /// </summary>
    IEnumerator MoveToLocalZeroCo(List<Transform> token)
    {
        float elapsed = 0f;

        List<Transform> tokenToMove = token;

        //inicijalna pozicija slota
        Vector3[] start = new Vector3[tokenToMove.Count];

        for (int i = 0; i < start.Length; i++)
        {
            start[i] = tokenToMove[i].localPosition;
        }

        // lerpamo objekat na 0, za odredjeni moveDuration
        while (elapsed < moveDuration)
        {
            elapsed += Time.deltaTime;

            for (int i = 0; i < tokenToMove.Count; i++)
            {
                tokenToMove[i].localPosition = Vector3.Lerp(start[i], Vector3.zero, elapsed / moveDuration);
            }

            yield return null;
        }

        //nakon lerpa, pokrećemo pobjedničku provjeru
        WinCheck();
    }

    /// <summary>
    /// Only the first final slot of each container is examined. An empty one blocks finishing and
    /// lets the player move again, while a filled one fires that container's onCorrect events and
    /// reactions once, guarded by isCorrect. Containers with no final slot never block. If nothing
    /// blocks, onFinish fires and canMove stays false, so play ends.
    /// </summary>
    void WinCheck()
    {
        StartEvents(onMoveEnd);

        bool canContinue = true;

        for (int i = 0; i < slotContainer.Length; i++)
        {
            for (int j = 0; j < slotContainer[i].slot.Length; j++)
            {
                if (slotContainer[i].slot[j].isFinal)
                {
                    if (slotContainer[i].slot[j].Token == null)
                    {
                        canContinue = false;
                        break;
                    }
                    if (slotContainer[i].isCorrect)
                    {
                        break;
                    }
                    slotContainer[i].isCorrect = true;
                    StartEvents(slotContainer[i].onCorrect);
                    for (int r = 0; r < slotContainer[i].onCorrectReactionID.Length; r++)
                    {
                        ReactionController.instance.InvokeReaction(slotContainer[i].onCorrectReactionID[r]);
                    }
                    break;
                }
            }
        }

        if (!canContinue)
        {
            canMove = true;
            return;
        }

        StartEvents(onFinish);
    }

    /// <summary>
    /// Starts each event's InvokeDelayed as its own coroutine on this component without waiting, so
    /// the events in one array run side by side.
    /// </summary>
    void StartEvents(BgEvent[] events)
    {
        for (int i = 0; i < events.Length; i++)
        {
            StartCoroutine(events[i].InvokeDelayed());
        }
    }


    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);

        MinigameController.instance.IsMiniGameActive();
    }

    public void FinishMinigame(bool includeEvents)
    {
        // Does nothing unless the controller reports the mini-game active; onFinish fires only
        // when includeEvents is set.
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                StartEvents(onFinish);
            }
            MinigameController.instance.Finish();
        }
    }
}
