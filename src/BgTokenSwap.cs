/*
 * Runs a sliding puzzle in which a pressed slot sends its token along a Bezier path to the first
 * empty neighbour. Occupancy (isEmpty and currentlyHolds) is updated as soon as the move starts,
 * while the path animation carries the token. The animation-end event of every neighbour path,
 * subscribed in OnEnable, re-enables input and checks whether every slot holds its finalToken.
 * Input is ignored until canPlay is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Bezier.BezierAnimation;
using System;
using MyBox;

public class BgTokenSwap : MiniGameInputController
{

    public bool canPlay = false;

    [Tooltip("On value -1 input will be disabled while token is moving")]
    public float inputBlockDuration;

    [Space(10)]
    public List<TokenSlot> tokens;

    [Space(10)]
    public BgEventSystem finishEvent;

    public override void OnEnable()
    {
        base.OnEnable();
        // Subscribes once per neighbour entry. OnDisable removes the same handlers, so a disabled
        // game receives no animation ends.
        foreach (TokenSlot to in tokens)
        {
            foreach (TokenNeighbour n in to.neighbours)
            {
                n.pathToNeighbour.GetComponent<BezierCurveTransformAnimation>().onAnimationEndEvent += BgTokenSwap_onAnimationEndEvent;
            }
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();
        foreach (TokenSlot to in tokens)
        {
            foreach (TokenNeighbour n in to.neighbours)
            {
                n.pathToNeighbour.GetComponent<BezierCurveTransformAnimation>().onAnimationEndEvent -= BgTokenSwap_onAnimationEndEvent;
            }
        }
    }

    void Start()
    {
        Initialise();
    }

    private void Initialise()
    {
        for (int i = 0; i < tokens.Count; i++)
        {
            // A slot with no starting token begins empty. A filled slot gets its token parented to
            // it and centred at local zero.
            if (tokens[i].startingToken == null)
            {
                tokens[i].isEmpty = true;
            }
            else
            {
                tokens[i].currentlyHolds = tokens[i].startingToken;
                tokens[i].startingToken.transform.SetParent(tokens[i].slot.transform);
                tokens[i].startingToken.transform.localPosition = Vector3.zero;
            }
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!canPlay || !hitObject)
            return;

        foreach (TokenSlot to in tokens)
        {
            if (to.slot == hitObject.transform.gameObject)
            {
                ClickToken(to);
                break;
            }
        }
    }

    private void ClickToken(TokenSlot to)
    {
        GameObject neighbour = null;

        neighbour = CheckNeighbour(to);

        if (neighbour != null)
        {
            foreach (TokenNeighbour n in to.neighbours)
            {
                if (n.neighbour == neighbour)
                {
                    // The token becomes a child of the destination slot before MoveToken starts
                    // its path animation.
                    to.currentlyHolds.transform.SetParent(n.neighbour.transform);
                    MoveToken(to, n, neighbour);
                    break;
                }
            }
        }
    }

    GameObject CheckNeighbour(TokenSlot to)
    {
        // Neighbours are tried in list order. For each one the matching slot is looked up, and the
        // first empty one is returned; null comes back when none is empty.
        for (int i = 0; i < to.neighbours.Count; i++)
        {
            for (int j = 0; j < tokens.Count; j++)
            {
                if (to.neighbours[i].neighbour == tokens[j].slot)
                {
                    if (tokens[j].isEmpty)
                        return tokens[j].slot;
                    break;
                }
            }
        }
        return null;
    }

    private void Test()
    {

    }

    private void MoveToken(TokenSlot fromSlot, TokenNeighbour toSlot, GameObject freeSlot)
    {
        // With -1, input stays off until the animation-end handler turns it back on. Any other
        // value blocks input for that duration, and the handler still calls EnableInputs at the
        // end.
        if (inputBlockDuration != -1)
        {
            InputManager.instance.DisableInputsForDuration(inputBlockDuration);
        }
        else
        {
            InputManager.instance.DisableInputs();
        }

        toSlot.pathToNeighbour.GetComponent<BezierCurveTransformAnimation>().target = fromSlot.currentlyHolds.transform;
        toSlot.pathToNeighbour.Play();

        // The destination takes the token before the source is cleared, because
        // fromSlot.currentlyHolds is read here.
        foreach (TokenSlot to in tokens)
        {
            if (to.slot == freeSlot)
            {
                to.currentlyHolds = fromSlot.currentlyHolds;
                to.isEmpty = false;
                // Collider changes wait 0.06 seconds. The destination slot's collider is enabled
                // and the source's disabled, so only filled slots keep reacting to presses.
                StartCoroutine(LateColliderStateChange(to.slot, true));
                break;
            }
        }

        StartCoroutine(LateColliderStateChange(fromSlot.slot, false));

        fromSlot.currentlyHolds = null;
        fromSlot.isEmpty = true;
    }

    private void BgTokenSwap_onAnimationEndEvent()
    {
        InputManager.instance.EnableInputs();
        WinCheck();
    }

    IEnumerator LateColliderStateChange(GameObject go, bool state)
    {
        yield return new WaitForSeconds(0.06f);
        go.GetComponent<Collider2D>().enabled = state;
    }

    public void CanPlay(bool state)
    {
        canPlay = state;
    }

    void WinCheck()
    {
        // A slot whose finalToken is null has to end empty, since currentlyHolds is then compared
        // with null.
        bool win = true;
        foreach (TokenSlot to in tokens)
        {
            if (to.currentlyHolds != to.finalToken)
                win = false;
        }

        if (win)
        {
            finishEvent.InvokeEvents();
            if(GetComponent<MinigameObject>())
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
                finishEvent.InvokeEvents();
            }
            MinigameController.instance.Finish();
        }
    }
}

[Serializable]
public class TokenSlot
{
    [ReadOnly]
    public bool isEmpty;
    [ReadOnly]
    public GameObject currentlyHolds;

    [Space(5)]
    public GameObject slot;
    public GameObject startingToken;
    public GameObject finalToken;

    [Space(5)]
    public List<TokenNeighbour> neighbours;
}

[Serializable]
public class TokenNeighbour
{
    public GameObject neighbour;
    public BezierCurveAnimation pathToNeighbour;
}
