/*
 * Moves one token of the token-ordering game along a shared Bezier path into a free neighbouring
 * slot. BgTokensOrderMinigame adds this component to each token and fills the static fields, so
 * all tokens share one game, one curve and one occupancy list. A press on the token finds an empty
 * adjacent entry, records the move in the list at once, fires the token's path-start events and
 * walks the token the shorter way round the path. On arrival it fires the path-finish events and
 * asks the game to finish if occupancy matches the final layout.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class BgTokenBehaviour : MiniGameInputController
{
    public static BgTokensOrderMinigame game;

    public static Bezier.BezierAnimation.BezierCurveTransformAnimation curve;
    /// <summary>
    /// Runtime occupancy: one entry per slot, in the order of the game's start list, with a null
    /// token when the slot is empty.
    /// </summary>
    public static List<BgTokenOrder> current;

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!hitObject)
            return;
        bool child = false;
        // Every token has its own controller and gets every press: only the pressed token reacts,
        // and only when it is listed in the game.
        for (int i = 0; i < game.tokes.Length; i++)
        {
            if (game.tokes[i].token == hitObject.transform.gameObject)
                child = true;
        }
        if (!child || hitObject.transform != transform)
            return;

        MoveToken();
    }

    private int GetSlot()
    {
        return -1;
    }

    void MoveToken()
    {
        Debug.Log("Selected " + name);
        GameObject target = GetNeighbourSlot();
        GameObject start = GetCurrentSlot();

        if (target == null)
            return;

        MoveViaCurve(start, target);
    }

    private void MoveViaCurve(GameObject start, GameObject target)
    {
        BgBezierSegment s = game.GetSegment(start, target);

        if (s == null)
        {
            Debug.Log("Segment is null");
            return;
        }
        Debug.Log("Segment " + s.start.name + " to " + s.end.name);

        // segStart is the segment leaving the current slot's path point and segEnd the one
        // arriving at the target's. Both stay 0 when no segment matches.
        int segStart = 0;
        int segEnd = 0;

        for (int i = 0; i < curve.segments.Count; i++)
        {
            if (curve.segments[i].startPoint == s.start)
                segStart = i;
            if (curve.segments[i].endPoint == s.end)
                segEnd = i;
        }

        for (int i = 0; i < game.tokes.Length; i++)
        {
            if (game.tokes[i].token == gameObject)
            {
                for (int a = 0; a < game.tokes[i].onPathStart.Length; a++)
                {
                    game.tokes[i].onPathStart[a].InvokeEvents();
                }
                break;
            }
        }

        // Occupancy changes before the animation starts, so presses made during the move already
        // see the target slot as taken.
        Switch(start, target);
        StartCoroutine(MoveSegment(segStart, segEnd));
    }

    IEnumerator MoveSegment(int start, int end)
    {
        Debug.Log("Moving from " + start + " toward " + end);

        bool moveDirection = GetDirection(start, end);
        int i = start;
        int j;

        if (moveDirection)
        {
            do
            {
                // Forward example with 8 segments, start 6 and end 1: the token visits the end
                // points of segments 6, 7, 0 and 1, wrapping from 8 back to 0.
                if (i == curve.segments.Count)
                {
                    i = 0;
                }

                Debug.Log("Moving " + i);
                // Moves in a straight line toward each segment end point at 10 units per second,
                // with distance measured in the XY plane, then snaps once within 0.1.
                while (Vector2.Distance(curve.segments[i].endPoint.transform.position, transform.position) > 0.1f)
                {
                    transform.position = Vector3.MoveTowards(transform.position, curve.segments[i].endPoint.transform.position, Time.deltaTime * 10.0f);
                    yield return null;
                }

                transform.position = curve.segments[i].endPoint.transform.position;
                j = i;
                i = j + 1;
            }
            while (j != end);
        }
        else
        {
            // Backward, end points are visited in falling index order, wrapping from -1 to the
            // last segment. When start and end are more than one apart, the walk begins at the
            // segment before start.
            if (Mathf.Abs(start - end) > 1)
            {
                j = i;
                i = j - 1;
            }

            do
            {
                if (i == -1)
                {
                    i = curve.segments.Count - 1;
                }

                Debug.Log("Moving opposite " + i);
                while (Vector2.Distance(curve.segments[i].endPoint.transform.position, transform.position) > 0.1f)
                {
                    transform.position = Vector3.MoveTowards(transform.position, curve.segments[i].endPoint.transform.position, Time.deltaTime * 10.0f);
                    yield return null;
                }

                transform.position = curve.segments[i].endPoint.transform.position;
                j = i;
                i = j - 1;
            }
            while (j != end);
        }

        CheckFinish();
    }

    GameObject GetNeighbourSlot()
    {
        for (int i = 0; i < current.Count; i++)
        {
            // Entries are found by GameObject name, not by reference.
            if (current[i].token != null && current[i].token.name == name)
            {
                for (int a = 0; a < current.Count; a++)
                {
                    // Adjacency is by list position and wraps. In a five-entry list the token at
                    // index 0 may move to index 1 or 4, and the lower free index is tried first.
                    if (current[a].token == null && (a == i - 1 || a == i + 1 || (i == 0 && a == current.Count - 1) || (i == current.Count - 1 && a == 0)))
                    {
                        return current[a].slot;
                    }
                }
            }
        }
        Debug.Log("Target is null");
        return null;
    }

    GameObject GetCurrentSlot()
    {
        for (int i = 0; i < current.Count; i++)
        {
            if (current[i].token != null && current[i].token.name == name)
            {
                return current[i].slot;
            }
        }

        return null;
    }

    /// <summary>
    /// Moves the token reference from the entry for currentSlot to the entry for targetSlot. Both
    /// entries are found by slot name.
    /// </summary>
    void Switch(GameObject currentSlot, GameObject targetSlot)
    {
        GameObject current = null;

        for (int i = 0; i < BgTokenBehaviour.current.Count; i++)
        {
            if (BgTokenBehaviour.current[i].slot != null && BgTokenBehaviour.current[i].slot.name == currentSlot.name)
            {
                current = BgTokenBehaviour.current[i].token;
                BgTokenBehaviour.current[i].token = null;
                break;
            }
        }

        for (int i = 0; i < BgTokenBehaviour.current.Count; i++)
        {
            if (BgTokenBehaviour.current[i].slot != null && BgTokenBehaviour.current[i].slot.name == targetSlot.name)
            {
                BgTokenBehaviour.current[i].token = current;
                break;
            }
        }
    }

    /// <summary>
    /// i is the forward distance in segments and j the backward one, and ties go forward. With 8
    /// segments, start 6 and end 1 give i 3 and j 5, so the move is forward. Start 1 and end 6 give
    /// i 5 and j 3, so it is backward.
    /// </summary>
    bool GetDirection(int start, int end)
    {
        int i = 0;
        int j = 0;
        if (start < end)
        {
            i = end - start;
        }
        else
        {
            i = curve.segments.Count - start + end;
        }

        j = curve.segments.Count - i;

        if (i <= j)
            return true;
        else
            return false;
    }

    private void CheckFinish()
    {

        for (int i = 0; i < game.tokes.Length; i++)
        {
            if (game.tokes[i].token == gameObject)
            {
                for (int a = 0; a < game.tokes[i].onPathFinish.Length; a++)
                {
                    game.tokes[i].onPathFinish[a].InvokeEvents();
                }
                break;
            }
        }

        if (Finished())
            game.FinishedGame();
    }

    /// <summary>
    /// Compares current with game.final by index, slot and token by reference, so final has to list
    /// slots in the same order as the game's start list.
    /// </summary>
    bool Finished()
    {
        for (int i = 0; i < current.Count - 1; i++)
        {
            if (current[i].slot != game.final[i].slot || current[i].token != game.final[i].token)
            {
                Debug.Log("Not same on pos " + i);
                return false;
            }
        }
        return true;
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
                // Uses the game's finish events, since this controller has no finish event of its
                // own.
                game.FinishedGame();
            }
            MinigameController.instance.Finish();
        }
    }
}
