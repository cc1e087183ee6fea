/*
 * Runs a puzzle in which a token, or with dontUseToken just the drawn lines, travels over a graph
 * of slots, and each step must follow an edge listed under the current slot. In line mode no edge
 * may be used twice, and in dot mode no dot may be entered twice. Pressed validates a click,
 * OnClick draws the edge and starts either MoveToken or WinCheckCo, and both of these end in
 * WinCheck. WinCheck finishes the game once every dot or line is used, resets automatically when
 * the token is stuck, and otherwise re-enables clicking. ResetMgF restores the slots captured in
 * Start and fades the lines out before DeactivateLines hides them.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MyBox;

public class BgVisitOnce : MiniGameInputController
{
    /// <summary>
    /// Gate that is switched from outside through CanPlay; while false, every press is ignored.
    /// </summary>
    public bool canPlay;
    [Space]
    public VisitType visitType;
    public enum VisitType
    {
        Visit_Line_Once,
        Visit_Dot_Once
    }

    [Space]
    public bool dontUseToken;
    [ConditionalField(nameof(dontUseToken), false, false)]
    public Transform token;
    [ConditionalField(nameof(dontUseToken), false, true)]
    public int tokenIndex;

    [Space]
    public Slot[] neighbor;

    public BgEventSystem onClick;
    public BgEventSystem onFinish;
    public BgEventSystem onReset;
    public BgEventSystem onStartMove;
    public BgEventSystem onEndMove;

    /// <summary>
    /// HIDE_FROM_INSPECTOR
    /// </summary>
    int tokenDefaultIndex;
    /// <summary>
    /// Parent captured in Start so ResetMgF can put the token back on its first dot.
    /// </summary>
    Transform tokenDefaultParent;

    /// <summary>
    /// False from an accepted press until the move resolves or the reset's lines are hidden, so
    /// moves never overlap.
    /// </summary>
    bool canClick;
    /// <summary>
    /// Only true while a game is in progress and not finished; both ResetMg and ResetMgF return
    /// early without it.
    /// </summary>
    [ReadOnly] public bool canReset;

    [ConditionalField(nameof(dontUseToken), false, false)]
    public float movementTime = 0.25f;

    public void CanPlay(bool val)
    {
        canPlay = val;
    }

    void Start()
    {
        // With a token, the starting slot is found by matching the token's current parent against
        // each dot; without a token the inspector tokenIndex is kept.
        for (int i = 0; i < neighbor.Length; i++)
        {
            if (!dontUseToken)
            {
                if (neighbor[i].dot == token.parent)
                {
                    tokenIndex = i;
                    break;
                }
            }
        }

        canClick = true;
        tokenDefaultIndex = tokenIndex;
        if (!dontUseToken)
        {
            tokenDefaultParent = token.parent;
        }

        // The starting dot counts as already visited, so in dot mode the token can never come back
        // to it.
        if (visitType == VisitType.Visit_Dot_Once)
        {
            neighbor[tokenDefaultIndex].isVisited = true;
        }
    }

    [System.Serializable]
    public struct NeighborState
    {
        public Transform neighbor;
        public GameObject connectingLine;
        [Space]
        public bool defaultState;
    }

    [System.Serializable]
    public struct Slot
    {
        public Transform dot;
        [Tooltip("Only if visiting dot once")]
        public GameObject dotGlow;
        public NeighborState[] neighbor;
        [ReadOnly]
        public bool isVisited;
    }

    /// <summary>
    /// Linear search over the slots; returns -1 when the transform is not one of the dots.
    /// </summary>
    int GetClickDotId(Transform dot)
    {
        for (int i = 0; i < neighbor.Length; i++)
        {
            if (neighbor[i].dot == dot)
                return i;
        }
        return -1;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!canPlay)
        {
            return;
        }

        if (!canClick)
        {
            return;
        }

        int dotIndex = GetClickDotId(hitObject.transform);
        // A click on anything that is not a dot, or on the dot the token already occupies, is
        // dropped before input is disabled.
        if (dotIndex == -1 || dotIndex == tokenIndex)
        {
            return;
        }

        onClick.InvokeEvents();
        // Input and clicking stay off from here on; OnClick or WinCheck turns them back on.
        InputManager.instance.DisableInputs();

        canClick = false;
        canReset = false;

        OnClick(dotIndex);
    }

    void OnClick(int index)
    {
        bool neighbourFound = false;
        // Only edges listed under the current slot are searched, so a dot that is not adjacent
        // leaves neighbourFound false.
        for (int i = 0; i < neighbor[tokenIndex].neighbor.Length; i++)
        {
            if (neighbor[tokenIndex].neighbor[i].neighbor == neighbor[index].dot)
            {
                neighbourFound = true;
                // Since && binds before ||, this reads (line mode and this edge's line already
                // shown) or (dot mode and the target already visited). Either case rejects the
                // move and restores input.
                if (visitType == VisitType.Visit_Line_Once && neighbor[tokenIndex].neighbor[i].connectingLine.activeSelf || visitType == VisitType.Visit_Dot_Once && neighbor[index].isVisited)
                {
                    InputManager.instance.EnableInputs();
                    canClick = true;
                    canReset = true;
                    return;
                }

                onStartMove.InvokeEvents();
                if (!dontUseToken)
                {
                    StartCoroutine(MoveToken(index));
                }
                else
                {
                    // Without a token there is nothing to animate, so the win check waits for the
                    // line's fade-in plus a quarter second. For example, a 0.5 s fade gives a 0.75
                    // s wait.
                    StartCoroutine(WinCheckCo(neighbor[tokenIndex].neighbor[i].connectingLine.GetComponent<BgSpriteFader>().fadeInDuration + 0.25f));
                }

                // Set in both modes, but only dot mode reads isVisited when deciding whether a
                // move is allowed.
                neighbor[index].isVisited = true;
                if (visitType == VisitType.Visit_Dot_Once)
                {
                    neighbor[index].dotGlow.GetComponent<BgSpriteFader>().FadeIn(true);
                }

                // The line object is activated before fading in because line mode uses its
                // activeSelf as the record that the edge has been used.
                neighbor[tokenIndex].neighbor[i].connectingLine.SetActive(true);
                neighbor[tokenIndex].neighbor[i].connectingLine.GetComponent<BgSpriteFader>().FadeIn(true);

                // The current slot changes right away, before the coroutine runs, so WinCheck
                // later inspects the edges of the destination.
                tokenIndex = index;
                break;
            }
        }

        if (!neighbourFound)
        {
            InputManager.instance.EnableInputs();
            canClick = true;
            canReset = true;
        }
    }

    IEnumerator MoveToken(int index)
    {
        // Reparenting happens first, so localPosition becomes an offset from the target dot and
        // lerping it to zero slides the token onto that dot.
        token.parent = neighbor[index].dot;
        Vector3 startLocalPos = token.localPosition;
        float elapsed = 0f;
        while (elapsed < movementTime)
        {
            elapsed += Time.deltaTime;
            // On the last frame elapsed/movementTime can go past 1, but Vector3.Lerp clamps t, so
            // the token ends exactly at the dot's origin.
            token.localPosition = Vector3.Lerp(startLocalPos, Vector3.zero, elapsed / movementTime);
            yield return new WaitForEndOfFrame();
        }
        onEndMove.InvokeEvents();

        WinCheck();
    }

    IEnumerator WinCheckCo(float time)
    {
        yield return new WaitForSeconds(time);
        onEndMove.InvokeEvents();

        WinCheck();
    }

    void WinCheck()
    {
        // completed becomes true when no move is left from the current slot, meaning every
        // outgoing line is drawn or every adjacent dot is visited.
        bool completed = true;
        if (visitType == VisitType.Visit_Line_Once)
        {
            for (int i = 0; i < neighbor[tokenIndex].neighbor.Length; i++)
            {
                if (!neighbor[tokenIndex].neighbor[i].connectingLine.activeSelf)
                {
                    completed = false;
                    break;
                }
            }
        }
        else
        {
            bool couldChk = false;
            for (int i = 0; i < neighbor[tokenIndex].neighbor.Length; i++)
            {
                for (int j = 0; j < neighbor.Length; j++)
                {
                    // Each outgoing edge is matched back to its slot by dot transform so that
                    // slot's isVisited flag can be read.
                    if (neighbor[tokenIndex].neighbor[i].neighbor == neighbor[j].dot)
                    {
                        if (!neighbor[j].isVisited)
                        {
                            completed = false;
                            couldChk = true;
                            break;
                        }
                    }
                }

                if (couldChk)
                    break;
            }                
        }

        InputManager.instance.EnableInputs();
        // The scan looks for any unused dot or line in the whole graph. If one exists and the
        // token is stuck, the board resets; if it is not stuck, play continues.
        for (int i = 0; i < neighbor.Length; i++)
        {
            if (visitType == VisitType.Visit_Dot_Once)
            {
                if (!neighbor[i].isVisited)
                {
                    // canReset must be true before ResetMgF is called, or ResetMgF would return
                    // without doing anything.
                    canReset = true;

                    if (completed)
                    {
                        ResetMgF();
                    }
                    else
                    {
                        canClick = true;
                    }
                    return;
                }
            }
            else
            {
                for (int j = 0; j < neighbor[i].neighbor.Length; j++)
                {
                    if (!neighbor[i].neighbor[j].connectingLine.activeSelf)
                    {
                        canReset = true;

                        if (completed)
                        {
                            ResetMgF();
                        }
                        else
                        {
                            canClick = true;
                        }
                        return;
                    }
                }
            }
        }

        // This point is only reached when every dot is visited or every line is drawn, and the
        // finished board can then no longer be reset.
        canReset = false;

        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
        onFinish.InvokeEvents();        
    }

    public void ResetMg()
    {
        if (!canReset)
            return;

        ResetMgF();
    }

    void ResetMgF()
    {
        if (!canReset)
            return;

        // Cleared first, so a second call made during the same reset does nothing.
        canReset = false;

        for (int i = 0; i < neighbor.Length; i++)
        {
            neighbor[i].isVisited = false;
            if (visitType == VisitType.Visit_Dot_Once)
            {
                neighbor[i].dotGlow.GetComponent<BgSpriteFader>().FadeOut(true);
            }

            // Repeats the rule from Start that the starting dot counts as visited in dot mode.
            if (i == tokenDefaultIndex && visitType == VisitType.Visit_Dot_Once)
            {
                neighbor[i].isVisited = true;
            }
        }

        tokenIndex = tokenDefaultIndex;
        if (!dontUseToken)
        {
            token.parent = tokenDefaultParent;
            token.localPosition = Vector3.zero;
        }

        onReset.InvokeEvents();
        // timer ends at the longest fade-out among the active lines. For example, lines fading
        // over 0.4 s and 0.7 s give 0.7 s, so every fade finishes before the lines are hidden.
        float timer = 0;
        for (int i = 0; i < neighbor.Length; i++)
        {
            for (int j = 0; j < neighbor[i].neighbor.Length; j++)
            {
                if (neighbor[i].neighbor[j].connectingLine.activeSelf)
                {
                    BgSpriteFader fader = neighbor[i].neighbor[j].connectingLine.GetComponent<BgSpriteFader>();
                    fader.FadeOut(true);
                    if (timer < fader.fadeOutDuration)
                        timer = fader.fadeOutDuration;
                }
            }
        }

        StartCoroutine(DeactivateLines(timer));
    }

    IEnumerator DeactivateLines(float time)
    {
        yield return new WaitForSeconds(time);
        for (int i = 0; i < neighbor.Length; i++)
        {
            for (int j = 0; j < neighbor[i].neighbor.Length; j++)
            {
                neighbor[i].neighbor[j].connectingLine.SetActive(false);
            }
        }

        // Only once the lines are inactive can clicking resume, since line mode reads activeSelf
        // to decide which edges are used.
        canClick = true;
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    public void FinishMinigame(bool includeEvents)
    {
        // Acts only while the controller reports an active minigame; includeEvents decides whether
        // onFinish listeners also run.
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
