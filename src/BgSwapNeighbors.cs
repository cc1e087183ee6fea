/*
 * Runs a swap puzzle: pressing a button moves the child of each listed slot into that slot's
 * neighbor, then checks every solution slot against its expected child. Swap reparents the
 * children and starts SwapCo, which eases them to their new slot origins and then calls WinCheck.
 * canClick stays false from a press until WinCheck finds a wrong slot, so presses made during an
 * animation or after the win are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgSwapNeighbors : MiniGameInputController
{
    [Header("BG Swap Neighbors")]
    public bool canPlay = false;

    [Serializable]
    public struct SlotConnection
    {
        public Transform slot;
        public Transform neighborSlot;
        /// <summary>
        /// Read at call time, so after reparenting it returns the piece that is now first in the
        /// slot; null when the slot is empty.
        /// </summary>
        public Transform Child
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
    }
    [Serializable]
    public struct SlotSolution
    {
        public Transform slot;
        public Transform correctChild;
        public Transform Child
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

        [Space]
        public BgEventSystem onCorrect;
        public BgEventSystem onWrong;


        /// <summary>
        /// Holds the last reported state, so WinCheck fires onCorrect or onWrong only when that
        /// state changes.
        /// </summary>
        [HideInInspector]
        public bool isCorrect;
    }
    
    [Serializable]
    public struct Button
    {
        public Transform button;
        /// <summary>
        /// Each connection moves its slot's child into neighborSlot, so a two-way swap needs one
        /// entry in each direction, such as A→B and B→A.
        /// </summary>
        public SlotConnection[] slot;
    }
    [Space]
    public SlotSolution[] solution;
    public Button[] button;


    [Space]
    public BgEventSystem onClick;
    public BgEventSystem onSwapStart;
    public BgEventSystem onSwapEnd;
    [Space]
    public float swapTime = .25f;

    private bool canClick = false;

    public bool CanPlay
    {
        get { return canPlay; }
        set { canPlay = value; }
    }

    /// <summary>
    /// Marks slots that already hold their correct piece without firing onCorrect, so WinCheck does
    /// not announce them on the first swap.
    /// </summary>
    void Start()
    {
        for(int i = 0; i < solution.Length; i++)
        {
            //Allow first solution to be correct if it is actually correct
            if (solution[i].correctChild == solution[i].Child)
            {
                solution[i].isCorrect = true;
                continue;
            }
        }
        canClick = true;
    }
    public void Swap(Transform btn)
    {
        if (!canPlay || !canClick)
        {
            return;
        }
        canClick = false;
        onClick.InvokeEvents();
        onSwapStart.InvokeEvents();

        // Stays 0 when btn matches no entry, so an unknown button drives the first button's
        // connections.
        int currentButtonIndex = 0;
        for(int i = 0; i < button.Length; i++)
        {
            if (button[i].button == btn)
            {
                currentButtonIndex = i;
                break;
            }
        }

        // All pieces move before any animation starts. For A→B and B→A, A's piece becomes B's
        // second child, so B's Child is still B's own piece, which then goes to A. Setting parent
        // keeps the world position, which leaves a local offset for SwapCo to ease out.
        for (int i = 0; i < button[currentButtonIndex].slot.Length; i++)
        {
            button[currentButtonIndex].slot[i].Child.parent = button[currentButtonIndex].slot[i].neighborSlot;
        }
        StartCoroutine(SwapCo(button[currentButtonIndex].slot));
    }

    /// <summary>
    /// Lerp clamps t at 1, so the last frame lands exactly on the origin even when elapsed passes
    /// swapTime.
    /// </summary>
    IEnumerator SwapCo(SlotConnection[] slot)
    {
        float elapsed = 0f;
        Vector3[] startPos = new Vector3[slot.Length];
        for (int i = 0; i < slot.Length; i++)
        {
            startPos[i] = slot[i].Child.localPosition;
        }
        while (elapsed < swapTime)
        {
            elapsed += Time.deltaTime;
            for (int i = 0; i < slot.Length; i++)
            {
                slot[i].Child.localPosition = Vector3.Lerp(startPos[i], Vector3.zero, elapsed / swapTime);
            }
            yield return null;
        }
        
        WinCheck();
    }

    /// <summary>
    /// Every slot is checked so that all their events stay in step. Finish runs only when no slot
    /// is wrong, and canClick then stays false.
    /// </summary>
    private void WinCheck()
    {
        onSwapEnd.InvokeEvents();
        bool wrong = false;
        for (int i = 0; i < solution.Length; i++)
        {
            if (solution[i].Child != solution[i].correctChild)
            {
                wrong = true;
                if (solution[i].isCorrect)
                {
                    solution[i].isCorrect = false;
                    solution[i].onWrong.InvokeEvents();
                }
                continue;
            }
            
            if (!solution[i].isCorrect)
            {
                solution[i].isCorrect = true;
                solution[i].onCorrect.InvokeEvents();
            }
        }
        if (wrong)
        {
            canClick = true;
            return;
        }
        MinigameController.instance.Finish();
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
                Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
            }
            MinigameController.instance.Finish();
        }
    }
}
