/*
 * Runs a gem-rotation puzzle: clicking a slot turns the six gems around it one 60-degree step
 * about that slot. On Awake the board is scrambled by randomRotateTimes instant rotations around
 * random slots from allowedToRotate, and that layout is saved so ResetGems can return to it. Swap
 * gathers the slots within neighborDistance of the clicked one and detaches their gems; SLerpSwap
 * reparents each gem to the neighbor slot nearest its rotated position and slides it there over
 * half a second. After each move the win check compares every slot's first child with its assigned
 * gem. pairsToRotate and objectsToRotate are shared by Randomize, Swap and SLerpSwap, and canSwap
 * allows one move at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgGemSwap : MiniGameInputController
{
    [System.Serializable]
    private struct GemOrder
    {
        /// <summary>
        /// The slot and the gem that belongs in it; the slot's first child is taken as the gem it
        /// currently holds.
        /// </summary>
        public GameObject slot;
        public GameObject gem;

        /// <summary>
        /// Captured after scrambling in InitializeGame, so a reset restores the scrambled start,
        /// not the solved layout.
        /// </summary>
        [HideInInspector]
        public Transform originalGem;
        [HideInInspector]
        public Vector3 originalGemLocPos;
    }

    /// <summary>
    /// Slots whose centers lie within this world distance of the center slot count as its
    /// neighbors.
    /// </summary>
    [SerializeField]
    private float neighborDistance = 2f;
    [SerializeField]
    private int randomRotateTimes = 6;

    [Space]
    [SerializeField]
    private GemOrder[] pairs;
    /// <summary>
    /// Only these slots are used as centers while scrambling.
    /// </summary>
    [SerializeField]
    private List<Collider2D> allowedToRotate;

    public BgEventSystem onClick, onSwap, completedEvents, onResetEvents;

    private GameObject[] objectsToRotate;
    private GemOrder[] pairsToRotate;

    private void Awake()
    {
        InitializeGame();
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (hitObject.transform == null)
            return;
        for (int i = 0; i < pairs.Length; i++)
        {
            // onClick and onSwap fire for a matching slot even when Swap then declines the move.
            if (pairs[i].slot == hitObject.transform.gameObject)
            {
                onClick.InvokeEvents();
                onSwap.InvokeEvents();
                int temp = i;
                Swap(temp);
            }
        }
    }

    private bool canSwap = true;
    private bool canReset = true;

    private void InitializeGame()
    {
        // Scrambling runs before the original gems are recorded.
        for (int i = 0; i < randomRotateTimes; i++)
        {
            Randomize();
        }

        for (int i = 0; i < pairs.Length; i++)
        {
            pairs[i].originalGem = pairs[i].slot.transform.GetChild(0);
            pairs[i].originalGemLocPos = pairs[i].originalGem.localPosition;
        }
    }

    private void Randomize()
    {
        // Neighbors of a random center are gathered as in Swap, but without the six-neighbor
        // check, and gems snap at once instead of animating.
        Collider2D mid = allowedToRotate[Random.Range(0, allowedToRotate.Count)];
        pairsToRotate = new GemOrder[6];

        int rotate = 0;
        for (int i = 0; i < pairs.Length; i++)
        {
            // Collecting stops once the sixth entry is filled.
            if (pairsToRotate[5].slot != null)
                break;
            if (pairs[i].slot == mid.gameObject)
                continue;
            if (Vector3.Distance(mid.transform.position, pairs[i].slot.transform.position) <= neighborDistance)
            {
                pairsToRotate[rotate] = pairs[i];
                rotate += 1;
            }
        }

        objectsToRotate = new GameObject[pairsToRotate.Length];
        for (int i = 0; i < pairsToRotate.Length; i++)
        {
            objectsToRotate[i] = pairsToRotate[i].slot.transform.GetChild(0).gameObject;
            objectsToRotate[i].transform.parent = null;
        }

        List<Vector3> endPos = new List<Vector3>();
        for (int i = 0; i < objectsToRotate.Length; i++)
        {
            float dist = Vector3.Distance(mid.transform.position, objectsToRotate[i].transform.position);
            var dir = objectsToRotate[i].transform.position - mid.transform.position;
            // The offset is turned 60 degrees about z and rescaled to its old length, so an offset
            // of (1, 0) becomes about (0.5, 0.866).
            var rotation = Quaternion.Euler(0, 0, 60) * dir;
            endPos.Add(mid.transform.position + (rotation.normalized * dist));
        }

        // Each gem goes under whichever of the six neighbor slots lies nearest its target point;
        // the center slot's own gem stays put.
        for (int i = 0; i < objectsToRotate.Length; i++)
        {
            float minDist = float.PositiveInfinity;
            for (int j = 0; j < pairsToRotate.Length; j++)
            {
                float tempDist = Vector3.Distance(endPos[i], pairsToRotate[j].slot.transform.position);
                if (tempDist < minDist)
                {
                    minDist = tempDist;
                    objectsToRotate[i].transform.parent = pairsToRotate[j].slot.transform;
                }
            }
        }

        for (int i = 0; i < objectsToRotate.Length; i++)
        {
            // Places each gem on its new slot's center at local z -0.1.
            objectsToRotate[i].transform.localPosition = new Vector3(0, 0, -0.1f);
        }
    }

    private void Swap(int index)
    {
        if (!canSwap)
            return;

        canSwap = false;
        pairsToRotate = new GemOrder[6];

        int rotate = 0;
        for (int i = 0; i < pairs.Length; i++)
        {
            if (pairsToRotate[5].slot != null)
                break;
            if (pairs[i].slot == pairs[index].slot)
                continue;
            if (Vector3.Distance(pairs[index].slot.transform.position, pairs[i].slot.transform.position) <= neighborDistance)
            {
                pairsToRotate[rotate] = pairs[i];
                rotate += 1;
            }
        }

        // Only a slot with six neighbors found can rotate; otherwise the lock is released and
        // nothing moves.
        if (rotate < pairsToRotate.Length)
        {
            canSwap = true;
            return;
        }

        objectsToRotate = new GameObject[pairsToRotate.Length];
        for (int i = 0; i < pairsToRotate.Length; i++)
        {
            objectsToRotate[i] = pairsToRotate[i].slot.transform.GetChild(0).gameObject;
            objectsToRotate[i].transform.parent = null;
        }

        StartCoroutine(SLerpSwap(pairs[index].slot.transform.position));
    }

    private IEnumerator SLerpSwap(Vector3 centerPos)
    {
        // startPos is taken after reparenting, so each gem's local offset from its new slot slides
        // to zero along a Slerp path.
        List<Vector3> startPos = new List<Vector3>();
        List<Vector3> endPos = new List<Vector3>();
        for (int i = 0; i < objectsToRotate.Length; i++)
        {
            float dist = Vector3.Distance(centerPos, objectsToRotate[i].transform.position);
            var dir = objectsToRotate[i].transform.position - centerPos;
            var rotation = Quaternion.Euler(0, 0, 60) * dir;

            endPos.Add(centerPos + (rotation.normalized * dist));
        }
        for (int i = 0; i < objectsToRotate.Length; i++)
        {
            float minDist = float.PositiveInfinity;
            for (int j = 0; j < pairsToRotate.Length; j++)
            {
                float tempDist = Vector3.Distance(endPos[i], pairsToRotate[j].slot.transform.position);
                if (tempDist < minDist)
                {
                    minDist = tempDist;
                    objectsToRotate[i].transform.parent = pairsToRotate[j].slot.transform;
                }
            }

            startPos.Add(objectsToRotate[i].transform.localPosition);
        }

        float elapsed = 0;
        float time = .5f;
        while (elapsed < time)
        {
            elapsed += Time.deltaTime;
            for (int i = 0; i < objectsToRotate.Length; i++)
            {
                objectsToRotate[i].transform.localPosition = Vector3.Slerp(startPos[i], Vector3.zero, elapsed / time);
            }
            // Progress follows Time.deltaTime, so the move lasts about 0.5 seconds whatever the
            // frame rate.
            yield return new WaitForEndOfFrame();
        }

        WinCheck();
        canSwap = true;
    }

    /// <summary>
    /// Every slot must hold its own gem as first child; on a match fires completedEvents and
    /// reports the end to MinigameController when a MinigameObject is attached. Nothing here stops
    /// further moves, so later moves can trigger it again.
    /// </summary>
    private void WinCheck()
    {
        for (int i = 0; i < pairs.Length; i++)
        {
            if (pairs[i].slot.transform.GetChild(0).gameObject != pairs[i].gem)
                return;
        }
        completedEvents.InvokeEvents();
        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    /// <summary>
    /// Puts each recorded gem back under its slot at its saved local position; canReset blocks
    /// reentry during the call.
    /// </summary>
    public void ResetGems()
    {
        if (!canReset)
        {
            return;
        }
        canReset = false;
        onResetEvents.InvokeEvents();

        for (int i = 0; i < pairs.Length; i++)
        {
            pairs[i].originalGem.parent = pairs[i].slot.transform;
            pairs[i].originalGem.localPosition = pairs[i].originalGemLocPos;
        }
        canReset = true;
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    /// <summary>
    /// Acts only while MinigameController reports a minigame active; fires completedEvents first
    /// when includeEvents is true, then calls Finish.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents == true)
            {
                completedEvents.InvokeEvents();
            }
            MinigameController.instance.Finish();
        }
    }
}
