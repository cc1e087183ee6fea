/*
 * Runs a number minigame in which the player taps buttons two at a time, and each pair's numbers
 * are summed into its own slot of results. After pairsAmount pairs, every sum is compared with
 * additionResultNumber. If all are equal the game completes; any mismatch resets it after a delay.
 * Each tap blocks input for clickBlockDuration through InputManager, and canClick keeps taps from
 * overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class BgAdditionPairs : MiniGameInputController
{
    public bool canPlay = true;
    bool canClick = true;
    public int additionResultNumber;
    /// <summary>
    /// One running sum per pair; created in Start and recreated on every reset.
    /// </summary>
    private float[] results;
    /// <summary>
    /// currentPair is 0 or 1 within a pair; currentPairRound counts finished pairs.
    /// </summary>
    private int currentPairRound = 0, currentPair = 0;
    public int pairsAmount;

    public NumberButtons[] numberButtons;
    
    public BgEventSystem onClick;
    public BgEventSystem incorrect;
    public BgEventSystem completed;
    
    public float clickBlockDuration;
    public float incorrectBlockDuration;
    
    
    public bool CanPlay { get { return canPlay; } set { canPlay = value; } }

    [Serializable]
    public struct NumberButtons
    {
        public Transform button;
        public float number;
        public bool isSelected;
    }

    public void ButtonCheck(Transform button)
    {
        for (int i = 0; i < numberButtons.Length; i++)
        {
            if (button == numberButtons[i].button)
            {
                onClick.InvokeEvents();
                StartCoroutine(BlockClickFor(clickBlockDuration));

                // A button already used adds nothing and ends the check early, though the click
                // events still fire.
                if (numberButtons[i].isSelected)
                {
                    canClick = true;
                    return;
                }

                numberButtons[i].isSelected = true;
                // The glow holder needs one child per pair, because the marker shown is chosen by
                // the round number.
                numberButtons[i].button.GetChild(0).GetChild(currentPairRound).gameObject.SetActive(true);
                numberButtons[i].button.GetChild(0).GetComponent<BgSpriteFader>().FadeIn(false);
                results[currentPairRound] += numberButtons[i].number;
                Debug.Log("Stisnut je broj " + numberButtons[i].number);

                // For example, tapping 3 then 5 puts 8 in results[0] and moves to round 1.
                if (currentPair == 1)
                {
                    currentPair = 0;
                    currentPairRound++;
                }
                else
                {
                    currentPair++;
                }
            }

        }
        // canClick stays false when the last pair completes, so no tap lands while the win is
        // checked or the reset waits.
        if (currentPairRound == pairsAmount)
        {
            CheckWin();
        }
        else
        {
            canClick = true;
        }
    }

    public void CheckWin()
    {
        for (int i = 0; i < pairsAmount; i++)
        {
            // For example, with a target of 10, sums {10, 9} fail on the second pair and trigger a
            // reset.
            if(results[i] != additionResultNumber)
            {
                StartCoroutine(WaitToReset());
                return;
            }
        }
        completed.InvokeEvents();
        currentPairRound = 0;
        currentPair = 0;
        // After a win canClick stays false, which ends input for this minigame.
        canClick = false;

        if(GetComponent<MinigameObject>()) 
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }

    IEnumerator WaitToReset()
    {
        yield return new WaitForSeconds(clickBlockDuration);
        ResetGane();
    }

    public void FadeOutAllGlows()
    {
        for (int i = 0; i < numberButtons.Length; i++)
        {
            numberButtons[i].button.GetChild(0).GetComponent<BgSpriteFader>().FadeOut(false);
        }
        StartCoroutine(DisableGlowsAfterWait());
    }

    IEnumerator DisableGlowsAfterWait()
    {
        yield return new WaitForSeconds(clickBlockDuration);
        for (int i = 0; i < numberButtons.Length; i++)
        {
            for (int j = 0; j < numberButtons[i].button.transform.GetChild(0).childCount; j++)
            {
                numberButtons[i].button.transform.GetChild(0).transform.GetChild(j).gameObject.SetActive(false);
            }
        }
    }

    void Start()
    {
        results = new float[pairsAmount];
    }

    /// <summary>
    /// Fires incorrect, blocks input and fades the glows, hiding their markers after
    /// clickBlockDuration. It then clears all selections and sums.
    /// </summary>
    public void ResetGane()
    {
        incorrect.InvokeEvents();
        StartCoroutine(BlockClickFor(incorrectBlockDuration));
        FadeOutAllGlows();
        currentPairRound = 0;
        currentPair = 0;
        for (int i = 0; i < numberButtons.Length; i++)
        {
            numberButtons[i].isSelected = false;
        }
        results = new float[pairsAmount];
        canClick = true;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!canPlay || !canClick || hitObject.collider == null)
            return;

        canClick = false;
        
        ButtonCheck(hitObject.collider.transform);
    }

    IEnumerator BlockClickFor(float seconds)
    {
        // Disables all input through InputManager, not just this minigame's, for the given
        // seconds.
        InputManager.instance.DisableInputs();
        yield return new WaitForSeconds(seconds);
        InputManager.instance.EnableInputs();
    }
    
    
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }
    
    /// <summary>
    /// Finishes only while MinigameController reports an active minigame, optionally firing
    /// completed first.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                completed.InvokeEvents();
            }
            MinigameController.instance.Finish();
        }
    }
}
