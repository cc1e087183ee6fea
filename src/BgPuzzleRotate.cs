/*
 * Runs a rotation puzzle: each listed part turns by a fixed step about z when selected, and the
 * minigame finishes once every part's local z angle rounds to a multiple of 360. InitializeGame
 * works out the step and gives each part's ReactionObject two BgEvent reactions that call
 * SelectPart with that part's index. SelectPart fires onSelect and starts RotateAnimation, which
 * fires onSwap, eases the part to its target and then checks for a win. The static blocking flag
 * is shared by every instance of this class, and it rejects new selections while a rotation runs
 * or after DisableMinigame.
 */
using Interfaces.Interactable;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgPuzzleRotate : MiniGameInputController {
    [Header("Puzzle Rotate:")]
    [Range(0.1f, 1f)]
    public float rotationDuration = 0.25f;
    public bool enableOnStart;
        
    public List<ClickEventObject> parts;
    private float angle;
    private static bool blocking;

    public int rotationSegments = 8;

    [Header("Visual Anchor:")]

    public List<GameObject> partsVA;

    public BgEventSystem onSelect;
    public BgEventSystem onSwap;
    void Awake() {
        if (enableOnStart)
            InitializeGame();
    }
    void InitializeGame() {
        // Integer division: 8 segments give 45 degrees, 7 give 51, and 0 throws
        // DivideByZeroException.
        angle = 360 / rotationSegments;
        // Clearing the flag lets EnableMinigame accept clicks again after DisableMinigame.
        blocking = false;

        for (int i = 0; i < parts.Count; i++) {
            // Stops at the first part without a ReactionObject, so earlier parts stay wired and
            // later ones are not.
            if (parts[i].GetComponent<ReactionObject>() == null)
            {
                Debug.LogError("BG: Every part of puzzle must have reaction object attached. Please check " + parts[i].name);
                return;
            }
            // Each call appends a new pair of reactions to every part it reaches.
            CreateEventSelected(i);
        }
    }

    public void EnableMinigame() {
        InitializeGame();
    }

    public void DisableMinigame() {
        blocking = true;
    }

    void CreateEventSelected(int index) {

        ReactionObject react = parts[index].GetComponent<ReactionObject>();
        UnityEngine.Events.UnityEvent newClick = new UnityEngine.Events.UnityEvent();
        // index is a parameter, so each part's listener keeps its own value.
        newClick.AddListener(() => {
            SelectPart(index);
        });

        // Ids are one-based and zero-padded below ten: index 0 gives "part01", index 9 gives
        // "part10".
        string reactID = "part" + ToString(index);

        ReactionObject.ReactionEvent reactUndone = new ReactionObject.ReactionEvent();
        {
            reactUndone.completionType = ReactionObject.CompletionType.Undone;
            reactUndone.reactionType = ReactionObject.ReactionType.BgEvent;
            reactUndone.reactionId = reactID;
            reactUndone.bgEvent = new BgEvent();
            reactUndone.bgEvent.eventToInvoke = newClick;
        }
        react.reactionEvents.Add(reactUndone);
        
        // This reaction carries the same id and listener as the first one but leaves
        // completionType at its default.
        ReactionObject.ReactionEvent reactDone = new ReactionObject.ReactionEvent();
        {
            reactDone.reactionType = ReactionObject.ReactionType.BgEvent;
            reactDone.reactionId = reactID;
            reactDone.bgEvent = new BgEvent();
            reactDone.bgEvent.eventToInvoke = newClick;
        }
        react.reactionEvents.Add(reactDone);
    }

    public void SelectPart(GameObject go) {
        if (blocking)
            return;
        onSelect.InvokeEvents();
        StartCoroutine(RotateAnimation(go));
        CheckWin();
    }

    IEnumerator RotateAnimation(GameObject go) {
        blocking = true;

        // The target adds one step and is rounded: z 44.9 plus 45 gives 90.
        Vector3 init = go.transform.eulerAngles, start = go.transform.eulerAngles, target = new Vector3(init.x, init.y, Mathf.Round(init.z + angle));
        float curr_time = 0;
        onSwap.InvokeEvents();
        while (curr_time < rotationDuration) {
            curr_time += Time.deltaTime;
            // Lerp clamps its factor at 1, so the last frame does not overshoot; the exact target
            // is then set afterwards.
            go.transform.eulerAngles = Vector3.Lerp(start, target, curr_time / rotationDuration);

            yield return null;
        }
        go.transform.eulerAngles = target;

        // Runs after the snap, so the final pose is the one tested.
        CheckWin();

        blocking = false;
    }

    string ToString(int index)
    {
        if (index < 9)
            return "0" + (index + 1);
        return "" + (index + 1);
    }

    public void SelectPart(int index) {
        Debug.Log("1");
        if (blocking)
            return;
        onSelect.InvokeEvents();
        StartCoroutine(RotateAnimation(index));
        CheckWin();
    }

    IEnumerator RotateAnimation(int index)
    {
        Debug.Log("2");
        blocking = true;

        Vector3 init = parts[index].transform.eulerAngles, start = parts[index].transform.eulerAngles, target = new Vector3(init.x, init.y, Mathf.Round(init.z + angle));
        float curr_time = 0;
        onSwap.InvokeEvents();
        while (curr_time < rotationDuration)
        {
            curr_time += Time.deltaTime;
            parts[index].transform.eulerAngles = Vector3.Lerp(start, target, curr_time / rotationDuration);

            yield return null;
        }
        parts[index].transform.eulerAngles = target;
        CheckWin();

        blocking = false;
    }

    void CheckWin() {
        if (Won())
        {
            CompleteMinigame();
        }
    }

    bool Won() {
        foreach(ClickEventObject obj in parts)
            if (Mathf.Round(obj.transform.localEulerAngles.z % 360) != 0)
                return false;
        return true;
    }

    public void CompleteMinigame() {
        Debug.Log("BG: Finished minigame puzzle rotate.");
        // Calls Finish without checking whether the minigame is active, unlike FinishMinigame.
        MinigameController.instance.Finish();
    }

    /// <summary>
    /// Skip attempt overriden method
    /// </summary>
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);

        MinigameController.instance.IsMiniGameActive();
    }
    /// <summary>
    /// Finish minigame, this function is needed for static bg event system
    /// </summary>
    /// <param name="includeEvents">Include event system invocation</param>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
                Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
            MinigameController.instance.Finish();
        }
    }
}
