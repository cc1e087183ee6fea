/*
 * Sliding-token puzzle. Each slot's Transform holds token children, and clicking a slot moves its
 * active token into the first neighbouring slot that is empty, animating it there. A slot counts
 * as empty when it has no children or a single inactive one. Tokens may be mirrored in a mini
 * display whose tokens are reparented alongside. After each move, WinCheck compares every slot's
 * first child with its correctToken by name. ResetTokens puts the tokens recorded by InitStart
 * back; canClick blocks presses during an animation, and canSwitch blocks a new move until the
 * last one is resolved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgSwapTokens : MiniGameInputController
{
    public bool canPlay;
    public float speed;
    public AudioClip swapSound;
    public Slot[] slots;

    [Header("Events")]
    public BgEventSystem onReset;
    public BgEventSystem onFinish;

    private bool started;

    private bool canClick = true;
    /// <summary>
    /// Cleared when a move starts; set again by WinCheck when the puzzle is unsolved, by
    /// ResetTokens, or at once when no move happened.
    /// </summary>
    private bool canSwitch;
    /// <summary>
    /// Local target of the token being moved, taken from the clicked slot's recorded localPos.
    /// </summary>
    private Vector3 localPosition;
    private Vector3 minidisplayLocalPosition;

    public Transform resetButton;

    private int slotIndex;


    public bool CanPlay
    {
        get => canPlay;
        set => canPlay = value;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        minidisplayLocalPosition = Vector3.zero;
        localPosition = Vector3.zero;
        canSwitch = true;
    }
    void Start()
    {
        // InitStart runs here only if canPlay is already true. Otherwise it must be called before
        // ResetTokens has anything to restore, since slots with null startingTokens are skipped.
        if (!canPlay)
            return;
        InitStart();
        canSwitch = true;
        minidisplayLocalPosition = Vector3.zero;
        localPosition = Vector3.zero;

    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canClick || !canPlay || hitObject.transform == null) return;

  

        Debug.Log("Clicked object is " + hitObject.transform.gameObject.name);
        // The reset button is checked before the slot lookup and ends the press.
        if (hitObject.transform == resetButton)
        {
            ResetTokens();
            return;
        }

        slotIndex = GetSlotIndex(hitObject.transform);
            
        if (slotIndex != -1)
        {
            OnTokenClick(slotIndex);
        }


      
    }


    /// <summary>
    /// Matches by reference against each Slot.slot; returns -1 for anything else.
    /// </summary>
    public int GetSlotIndex(Transform slot)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slot == slots[i].slot)
                return i;
        }

        return -1;
    }


    /// <summary>
    /// Runs once, guarded by started. For each occupied slot it records child 0, and child 1 too
    /// when there are exactly two, plus child 0's local offset as localPos. Both arrays are sized
    /// by childCount. Empty slots get null arrays and a zero offset.
    /// </summary>
    public void InitStart()
    {
        if (started) return;
        started = true;
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].slot.childCount > 0)
            {
                slots[i].startingTokens = new GameObject[slots[i].slot.childCount];
                slots[i].minidisplayStartingTokens = new GameObject[slots[i].slot.childCount];
               
                slots[i].startingTokens[0] = slots[i].slot.GetChild(0).gameObject;
                slots[i].localPos = slots[i].startingTokens[0].transform.localPosition;
                if (slots[i].minidisplaySlot != null && slots[i].minidisplaySlot.childCount > 0)
                {
                    slots[i].minidisplayStartingTokens[0] = slots[i].minidisplaySlot.GetChild(0).gameObject;

                }

                if (slots[i].slot.childCount == 2)
                {
                    slots[i].startingTokens[1] = slots[i].slot.GetChild(1).gameObject;
                    if (slots[i].minidisplaySlot != null)
                    {
                        slots[i].minidisplayStartingTokens[1] = slots[i].minidisplaySlot.GetChild(1).gameObject;
                    }
                   
                }
                    
                    
            }
            else
            {
                slots[i].startingTokens = null;
                slots[i].minidisplayStartingTokens = null;
                slots[i].localPos = Vector3.zero;
            }
        }
    }
    void OnTokenClick(int index)
    {

        if (!canSwitch)
            return;
        // Nothing happens when the clicked slot is empty by the same rule used for neighbours.
        if (slots[index].slot.childCount == 0 ||
            slots[index].slot.childCount == 1 && !slots[index].slot.GetChild(0).gameObject.activeSelf)
            return;
        canSwitch = false;
        // moved stays true only when no empty neighbour was found, and then canSwitch is restored
        // at once.
        bool moved = true;
        // Neighbours are tried in array order, and the first empty one receives the token.
        for (int i = 0; i < slots[index].neighbor.Length; i++)
        {
            if (slots[index].neighbor[i].neighborSlot.childCount == 0 ||
                slots[index].neighbor[i].neighborSlot.childCount == 1 && !slots[index].neighbor[i].neighborSlot.GetChild(0).gameObject.activeSelf)
            {
                moved = false;
                localPosition = slots[index].localPos;
                // Moves the active child: child 0 if active, otherwise child 1. Reparenting keeps
                // the world position, so the token's localPosition is now relative to the
                // neighbour, and GoToNewPos slides it from there.
                if (slots[index].slot.GetChild(0).gameObject.activeSelf)
                {

                    slots[index].slot.GetChild(0).parent = slots[index].neighbor[i].neighborSlot;

                    if (slots[index].minidisplaySlot != null)
                    {
                        slots[index].minidisplaySlot.GetChild(0).parent = slots[index].neighbor[i].minidisplayNeighborSlot;
                    }
                   

                }
                else
                {
                     slots[index].slot.GetChild(1).parent = slots[index].neighbor[i].neighborSlot;

                    if (slots[index].minidisplaySlot != null)
                    {
                        slots[index].minidisplaySlot.GetChild(1).parent = slots[index].neighbor[i].minidisplayNeighborSlot;
                    }
                }

                slots[index].onTokenExit.InvokeEvents();
                StartCoroutine(GoToNewPos(index, i));
                break;

            }
        }

        

        if (moved) 
        {
            canSwitch = true;
        }
    }


    /// <summary>
    /// Disables input during the slide. A reparented token becomes the last child, so the same rule
    /// finds it again: child 0 if active, otherwise child 1. In a neighbour that held one inactive
    /// token, that means child 1.
    /// </summary>
    IEnumerator GoToNewPos(int slotIndex, int neighbourIndex)
    {

        InputManager.instance.DisableInputs();
        canClick = false;
        float elapsed = 0;

        Transform objToMove;
        Transform minidisplayObjToMove = null;
        if (slots[slotIndex].neighbor[neighbourIndex].neighborSlot.GetChild(0).gameObject.activeSelf)
        {
            objToMove = slots[slotIndex].neighbor[neighbourIndex].neighborSlot.GetChild(0);
            if (slots[slotIndex].minidisplaySlot != null)
                minidisplayObjToMove = slots[slotIndex].neighbor[neighbourIndex].minidisplayNeighborSlot.GetChild(0);
        }
        else
        {
            objToMove = slots[slotIndex].neighbor[neighbourIndex].neighborSlot.GetChild(1);
            if (slots[slotIndex].minidisplaySlot != null)
                minidisplayObjToMove = slots[slotIndex].neighbor[neighbourIndex].minidisplayNeighborSlot.GetChild(1);
        }
        // Duration is distance divided by speed; for example, a distance of 2 at speed 4 gives 0.5
        // seconds.
        float time = (1 / speed) * Vector3.Distance(objToMove.localPosition, localPosition);

        var startLocPos = objToMove.localPosition;
        
        var minidisplayStartLocPos = objToMove.localPosition;


        while (elapsed < time)
        {
            elapsed += Time.deltaTime;
            // Lerp clamps t at 1, so the last frame lands exactly on the target even when elapsed
            // overshoots.
            objToMove.localPosition = Vector3.Lerp(startLocPos, localPosition, elapsed / time);
            if (minidisplayObjToMove != null)
                minidisplayObjToMove.localPosition = Vector3.Lerp(minidisplayStartLocPos, minidisplayLocalPosition, elapsed / time);

            yield return new WaitForEndOfFrame();
        }

        // Only the destination slot is checked, and its event fires when its first child's name
        // equals its correctToken's name.
        for (int i = 0; i < slots.Length; i++)
        {
            if(slots[i].slot == slots[slotIndex].neighbor[neighbourIndex].neighborSlot)
            {
                if (slots[i].correctToken == null || 
                    !slots[i].slot.GetChild(0).gameObject.name.Equals(slots[i].correctToken.name))
                    break;

                slots[i].onTokenCorrectEnter.InvokeEvents();
                break;
            }
        }
        InputManager.instance.EnableInputs();
        canClick = true;
        WinCheck();
    }

    /// <summary>
    /// A slot fails when it is empty but expects a token, holds a token but expects none, or holds
    /// a first child whose name differs from correctToken. The first failure re-enables switching
    /// and returns; if none fails, canSwitch stays false and onFinish fires.
    /// </summary>
    void WinCheck()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if(slots[i].slot.childCount == 0 && slots[i].correctToken != null ||
                slots[i].slot.childCount > 0 && slots[i].correctToken == null ||
                slots[i].slot.childCount > 0 && 
                !slots[i].slot.GetChild(0).gameObject.name.Equals(slots[i].correctToken.name))
            {
                canSwitch = true;
                return;
            }
            
        }

        onFinish.InvokeEvents();
        if (GetComponent<MinigameObject>()) MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());

    }

    public void ResetTokens()
    {
        onReset.InvokeEvents();
        canSwitch = false;
        // Stopping coroutines cancels any animation in progress, so its EnableInputs call is made
        // here instead.
        StopAllCoroutines();
        // canClick is false only while GoToNewPos runs, so input is restored here only when a
        // slide was cut off.
        if (!canClick)
        {
            canClick = true;
            InputManager.instance.EnableInputs();
        }
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].startingTokens != null)
            {
                for (int j = 0; j < slots[i].startingTokens.Length; j++)
                {
                    // Each recorded token goes back under its original slot at the offset
                    // InitStart saved.
                    slots[i].startingTokens[j].transform.parent = slots[i].slot;
                    slots[i].startingTokens[j].transform.localPosition = slots[i].localPos;
                    if (slots[i].minidisplaySlot)
                    {
                        slots[i].minidisplayStartingTokens[j].transform.parent = slots[i].minidisplaySlot;
                        // Mini display tokens go back to their own slot and reuse the main slot's
                        // recorded offset.
                        slots[i].minidisplayStartingTokens[j].transform.localPosition = slots[i].localPos;
                    }
                   
                }
               
            }
        }
        canSwitch = true;
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    public void FinishMinigame(bool includeEvents)
    {
        if(MinigameController.instance.IsMiniGameActive())
        {
            if(includeEvents) onFinish.InvokeEvents();
            MinigameController.instance.Finish();
        }
    }

    /// <summary>
    /// A slot that a token may move into, with its mini display counterpart.
    /// </summary>
    [System.Serializable]
    public struct Neighbor
    {
        public Transform neighborSlot;
        public Transform minidisplayNeighborSlot;
    }


    /// <summary>
    /// A token holder with its expected token, its neighbours and the starting state captured by
    /// InitStart.
    /// </summary>
    [System.Serializable]
    public struct Slot
    {
        public Transform slot;
        public GameObject correctToken;
        public Transform minidisplaySlot;

        [HideInInspector]
        public GameObject[] startingTokens;
        [HideInInspector]
        public GameObject[] minidisplayStartingTokens;
        [HideInInspector]
        public Vector3 localPos;
        public Neighbor[] neighbor;

        [Header("Events")]
        public BgEventSystem onTokenCorrectEnter;
        public BgEventSystem onTokenExit;

        
    }
}
