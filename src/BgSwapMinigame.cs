/*
 * Parts are swapped by selecting one and then another until the arrangement matches a target
 * order. values maps each part number to a fixed object, startPosition holds the current order,
 * and finalPosition holds the target order. Setup adds reaction events to each part's
 * ReactionObject that call SelectPart with that part's number. A second selection waits 0.25 s,
 * swaps the two objects in startPosition, slides them between their world positions and then
 * compares the order with finalPosition. blocking and selected are static, so every instance of
 * this component shares them.
 */
using Interfaces.Interactable;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgSwapMinigame : MiniGameInputController
{
    [Header("Minigame Swap:")]
    public bool enableOnStart;

    public List<ClickEventObject> startPosition;
    public List<ClickEventObject> finalPosition;
    public List<ClickEventObject> values;

    /// <summary>
    /// Static, so a swap running in any instance refuses selections in all of them.
    /// </summary>
    private static bool blocking;

    /// <summary>
    /// Part number of the first selection, or -1 when none is pending; static like blocking.
    /// </summary>
    private static int selected;

    public float swapAnimationDuration = 0.25f;

    public BgEventSystem onSelect;
    public BgEventSystem onSwap;

    private void Awake()
    {
        // When this is off, EnableMinigame must be called before parts react to selection.
        if (enableOnStart)
            InitializeGame();
    }

    private void InitializeGame()
    {
        blocking = false;
        selected = -1;

        /********* PROVJERI JEL IMA DOVOLJNO OBJEKATA U LISTAMA ************/
        if (startPosition.Count != finalPosition.Count)
        {
            Debug.LogError("BG: Please assign parts for both start and final positions");
            return;
        }
        else
        {
            for (int i = 0; i < finalPosition.Count; i++)
            {
                // Stops at the first part without a ReactionObject, leaving the earlier parts
                // already wired.
                if (finalPosition[i].GetComponent<ReactionObject>() == null)
                {
                    Debug.LogError("BG: Every part of minigame must have reaction object attached. Please check " + finalPosition[i].name);
                    return;
                }
                else CreateEventSelected(i);
            }
        }
    }

    public void EnableMinigame()
    {
        InitializeGame();
    }

    private void CreateEventSelected(int index)
    {
        // The handlers go on values[index], while the check above looks at finalPosition[index].
        ReactionObject curr = values[index].GetComponent<ReactionObject>();

        UnityEngine.Events.UnityEvent unityEvent = new UnityEngine.Events.UnityEvent();
        unityEvent.AddListener(delegate
        {
            SelectPart(index);
        });

        // Gives ids such as "part01" for part 0 and "part10" for part 9.
        string eventidSERIES = "part" + ToString(index);


        ReactionObject.ReactionEvent R_E = new ReactionObject.ReactionEvent();

        // The first event is marked Undone; the second shares its id and handler but keeps the
        // default completion type.
        R_E.completionType = ReactionObject.CompletionType.Undone;
        R_E.reactionType = ReactionObject.ReactionType.BgEvent;
        R_E.reactionId = eventidSERIES;

        R_E.bgEvent = new BgEvent();
        R_E.bgEvent.eventToInvoke = unityEvent;


        ReactionObject.ReactionEvent R_E_SERIES = new ReactionObject.ReactionEvent();
        R_E_SERIES.reactionType = ReactionObject.ReactionType.BgEvent;
        R_E_SERIES.reactionId = eventidSERIES;

        R_E_SERIES.bgEvent = new BgEvent();
        R_E_SERIES.bgEvent.eventToInvoke = unityEvent;


        curr.reactionEvents.Add(R_E);
        curr.reactionEvents.Add(R_E_SERIES);
    }

    private string ToString(int index)
    {
        // Pads numbers below 10 to two digits, so index 8 gives "09" and index 9 gives "10".
        if (index < 9)
            return "0" + (index + 1).ToString();

        return (index + 1).ToString();
    }
    public void SelectPart(int index)
    {
        if (blocking) return;

        onSelect.InvokeEvents();

        // Looks up where this part currently sits, which is the object that pulses.
        var obj = startPosition[GetIndex(index)];
        if (selected == -1)
        {
            Debug.LogError("BG: SELECTED " + index);
            selected = index;
            StartCoroutine(SelectAnimation(obj.gameObject));
        }

        else if (selected == index)
        {
            // Picking the same part again cancels it: the pulse stops and its scale goes back to
            // 1.
            StopAllCoroutines();
            obj.transform.localScale = Vector3.one;
            selected = -1;
        }

        else
        {
            Debug.LogError("BG: SWAP " + index);
            // Both parts pulse during the fixed 0.25 s wait before the swap, which does not follow
            // swapAnimationDuration.
            StartCoroutine(SelectAnimation(obj.gameObject));
            StartCoroutine(SwapCor(index));
        }
    }

    private IEnumerator SwapCor(int index)
    {
        yield return new WaitForSeconds(0.25f);
        Swap(index);
    }

    private void Swap(int index)
    {
        // Stops every pulse, so both parts stop growing and shrinking before they move.
        StopAllCoroutines();
        StartCoroutine(SwapAnimation(selected, index));
        selected = -1;

        onSwap.InvokeEvents();

    }

    private IEnumerator SelectAnimation(GameObject obj)
    {
        float curr_time = 0;

        Vector3 start = Vector3.one;
        Vector3 end = new Vector3(1.2f, 1.2f, 1.2f);

        while (curr_time < swapAnimationDuration)
        {
            obj.transform.localScale = Vector3.Lerp(start, end, curr_time / swapAnimationDuration);
            curr_time += Time.deltaTime;
            yield return null;
        }

        curr_time = 0;
        while (curr_time < swapAnimationDuration)
        {
            obj.transform.localScale = Vector3.Lerp(end, start, curr_time / swapAnimationDuration);
            curr_time += Time.deltaTime;
            yield return null;
        }

        // Restarts itself after each grow and shrink, so the pulse repeats until
        // StopAllCoroutines.
        StartCoroutine(SelectAnimation(obj));
    }

    private IEnumerator SwapAnimation(int a, int b)
    {
        blocking = true;

        // The list is updated first; GetIndex then finds each part at its new place. For order
        // [P,Q,R], selecting 0 then 2 gives [R,Q,P], and P and R then exchange world positions.
        SwapPositions(a, b);

        ClickEventObject obj01 = startPosition[GetIndex(a)];
        ClickEventObject obj02 = startPosition[GetIndex(b)];

        if (obj01 == null || obj02 == null) yield break;

        // Resets any pulse scale before moving.
        obj01.transform.localScale = Vector3.one;
        obj02.transform.localScale = Vector3.one;

        float curr_time = 0;
        float animation_length = swapAnimationDuration;

        Vector3 pos01 = obj01.transform.position;
        Vector3 pos02 = obj02.transform.position;


        while (curr_time < animation_length)
        {
            obj01.transform.position = Vector3.Lerp(pos01, pos02, curr_time / animation_length);
            obj02.transform.position = Vector3.Lerp(pos02, pos01, curr_time / animation_length);

            curr_time += Time.deltaTime;
            yield return null;
        }

        // Sets the exact end positions after the loop.
        obj01.transform.position = pos02;
        obj02.transform.position = pos01;

        // blocking stays set until the win check is done.
        CheckWin();

        blocking = false;
    }

    private int GetIndex(int index)
    {

        // Returns the current place of the part at values[index], or -1 when it is not in
        // startPosition.
        ClickEventObject obj = values[index];
        for (int i = 0; i < startPosition.Count; i++)
            if (startPosition[i] == obj)
                return i;

        return -1;
    }

    private void SwapPositions(int a, int b)
    {
        int a_ind = GetIndex(a);
        int b_ind = GetIndex(b);

        ClickEventObject A = values[a];
        ClickEventObject B = values[b];

        startPosition[a_ind] = B;
        startPosition[b_ind] = A;
        return;
    }

    /// <summary>
    /// True only when every place holds the same object as finalPosition.
    /// </summary>
    private bool Won()
    {
        for (int i = 0; i < startPosition.Count; i++)
        {
            if (startPosition[i] != finalPosition[i])
            {
                return false;
            }
        }
        return true;
    }

    private void CheckWin()
    {
        if (Won())
        {
            CompleteMinigame();
        }
    }

    public void CompleteMinigame()
    {
        Debug.Log("BG: Finished minigame swap.");
        // Calls Finish directly without firing any event of this component.
        MinigameController.instance.Finish();
    }

    /********** MINIGAME INIT ***********/
    /// <summary>
    /// IF MINIGAME USES ANY TYPE OF REACTION OBJECT IT NEEDS THIS
    /// </summary>
    /// <param name="miniGameId">id of MINIGAME invoking event (NOT REACTION OBJECT)</param>
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    public void FinishMinigame(bool includeEvents)
    {
        // Acts only while a minigame is active; with includeEvents it only logs a message, since
        // this component has no completion event to fire.
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
            }
            MinigameController.instance.Finish();
        }
    }
    /******** END OF MINIGAME INIT *********/
}
