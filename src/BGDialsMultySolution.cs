/*
 * Keeps one value per dial in combination, stepping it up or down with wraparound, and checks the
 * dials against a list of target numbers after every step. The check joins the dial values as
 * decimal text and parses it to an int. Each unsolved Solution whose number matches is marked and
 * fires its local event once. When every Solution is marked, input is re-enabled, the global event
 * fires and, if a MinigameObject is attached, the end is reported to MinigameController. Marks
 * persist, so the solutions can be matched one after another in any order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BGDialsMultySolution : MiniGameInputController
{
    public int numberOfSteps;
    public int[] combination;

    [Space(10)]
    public List<Solution> solutions;


    [Space(10)]
    public BgEventSystem globalFinishEvent;

    public void IncreseSelected (int elementID)
    {
        // An ID at or past the array length changes nothing, but the check below still runs.
        if (elementID < combination.Length)
        {   
            // Values run from 0 to numberOfSteps inclusive: with numberOfSteps 9, stepping up from
            // 9 gives 0, and stepping down from 0 gives 9.
            if (combination[elementID] < numberOfSteps)            
                combination[elementID]++;            
            else            
                combination[elementID] = 0;                
        }                
        // Every turn of a dial, up or down, runs the check.
        WinCheck();        
    }

    public void DecreseSelected (int elementID)
    {
        if (elementID < combination.Length)
        { if (combination[elementID] > 0)                        {
                combination[elementID]--;
            }
            else
            {
                combination[elementID] = numberOfSteps;
            }
        }        
        WinCheck();
    }
    /// <summary>
    /// Unlike the step methods, resetting runs no check.
    /// </summary>
    public void ResetSelected(int elementID )
    {
        if (elementID < combination.Length)
        {               
            combination[elementID] = 0; 
        }
    }
    public void ResetSelected()
    {
        for (int i = 0; i < combination.Length; i++)
        {
            combination[i] =0;
        }
    }
   
   
    private void WinCheck()
    {        
        bool soled = true;
        string comb="";
        foreach (var digit in combination)
        {            
            // Values are joined without separators. So {1,0,3} gives 103, a leading zero vanishes
            // ({0,4} gives 4), and a two-digit dial value shifts the rest ({12,3} gives 123).
            comb += digit.ToString();
        }
        for (int i = 0; i < solutions.Count; i++)
        {
            if (!solutions[i].isSolved)
                if (solutions[i].solution == int.Parse(comb))
                {
                    solutions[i].isSolved = true;
                    if (solutions[i].localFinishEvent != null)
                        solutions[i].localFinishEvent.InvokeEvents();                               
                }
        }
        foreach (var sol in solutions)
        {
            if (!sol.isSolved)
                soled = false;
        }
        // Runs on every check after all solutions are solved, so later turns fire the finish
        // again.
        if (soled)
        {        
            InputManager.instance.EnableInputs();
            if (globalFinishEvent != null)
                globalFinishEvent.InvokeEvents();

            if (GetComponent<MinigameObject>())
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
                globalFinishEvent.InvokeEvents();
            }

            MinigameController.instance.Finish();
        }
    }
}
[Serializable]
public class Solution
{
    public bool isSolved;
    public int solution;
    public BgEventSystem localFinishEvent;
    
}
