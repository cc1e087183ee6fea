/*
 * Invokes one randomly chosen BgEventSystem from actions, optionally on enable, and by default
 * never picks the same index twice in a row.
 */
using System.Collections.Generic;
using UnityEngine;

public class BgRandomAction : MonoBehaviour
{
    public bool AllowSameConsecutiveRandomValues = false;
    [Space(5)] public List<BgEventSystem> actions;
    public bool onenable;

    private int oldVal = -1;

    private int randomNum = -1;

    private void OnEnable()
    {
        if (onenable)
        {
            RandomAction();
        }
    }

    public void RandomAction()
    {
        // Integer Random.Range excludes its upper bound, so indices run from 0 to Count - 1; an
        // empty list gives 0, which has no element.
        randomNum = Random.Range(0, actions.Count);

        // With a single action a repeat cannot be avoided, so the check is skipped.
        if (AllowSameConsecutiveRandomValues || actions.Count <= 1)
        {
            actions[randomNum].InvokeEvents();
        }
        else
        {
            if (randomNum != oldVal)
            {
                oldVal = randomNum;
                actions[randomNum].InvokeEvents();
            }
            else
            {
                // A repeated index is rerolled by recursion until a different one comes up; with
                // two actions, each try repeats with probability one half.
                RandomAction();
            }
        }
    }
}
