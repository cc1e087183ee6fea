/*
 * Runs an ordered unhooking puzzle in which a hook may be clicked only after every hook in its
 * lockedBy list has been clicked. Pressed matches the hit transform to a hook, and each correct
 * click marks that hook and counts toward hook.Length. Clicking a locked hook starts
 * ResetAllClicked, which unmarks every clicked hook and keeps input off while their onWrong events
 * play. canClick blocks overlapping presses and stays false after the last hook.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgHookMg : MiniGameInputController
{
    [System.Serializable]
    public struct Hook
    {
        public Transform obj;
        public Transform[] lockedBy;
        [Tooltip("Time needed to finish onWrong event")] public float resetTime;
        [Space] public BgEventSystem onCorrect;
        public BgEventSystem onWrong;
        /// <summary>
        /// Set by a correct click and cleared by ResetAllClicked; a clicked hook ignores further
        /// presses.
        /// </summary>
        [HideInInspector] public bool clicked;
    }
    [Space] public Hook[] hook;
    [Space] public BgEventSystem onClick;
    public BgEventSystem onFinish;
    public BgEventSystem onWrong;
    public bool canPlay = true;
    /// <summary>
    /// The shortest time input stays off during a reset, with the hooks' resetTime waits counted
    /// toward it.
    /// </summary>
    public float inactiveTimeOnReset = 1.2f;
    public bool CanPlay
    {
        get => canPlay;
        set => canPlay = value;
    }

    int currentClick = 0;
    bool canClick = true;

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (canPlay && canClick)
        {
            canClick = false;
            if (hitObject)
            {
                int id = HookId(hitObject.transform);

                // Hits outside the list, or on a hook already clicked, return without firing
                // onClick.
                if (id == -1 || hook[id].clicked)
                {
                    canClick = true;
                    return;
                }
                onClick.InvokeEvents();

                // canClick is released at once, since InputManager keeps input off until the
                // coroutine ends.
                if (IsLocked(id))
                {
                    InputManager.instance.DisableInputs();
                    StartCoroutine(ResetAllClicked());
                    canClick = true;
                    return;
                }

                hook[id].onCorrect.InvokeEvents();
                hook[id].clicked = true;
                currentClick++;
                if (currentClick >= hook.Length)
                {
                    Debug.Log("<color=yellow>ZAVRSIO MG</color>");
                    onFinish.InvokeEvents();
                    if (GetComponent<MinigameObject>())
                        MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
                }
                else
                    canClick = true;
            }
            else
                canClick = true;
        }
    }

    bool IsLocked(int id)
    {
        // Every lockedBy entry must be some hook's obj, because HookId's -1 would index out of
        // range.
        for (int i = 0; i < hook[id].lockedBy.Length; i++)
            if (!hook[HookId(hook[id].lockedBy[i])].clicked)
                return true;
        return false;
    }

    int HookId(Transform obj)
    {
        for (int i = 0; i < hook.Length; i++)
            if (hook[i].obj == obj)
                return i;
        return -1;

    }
    /// <summary>
    /// Hooks are unmarked from last to first, each waiting its own resetTime. For example, two
    /// clicked hooks with resetTime 0.3 make elapsed 0.6, so with 1.2 the loop waits about 0.6 more
    /// seconds, frame by frame. Longer waits skip the loop entirely.
    /// </summary>
    IEnumerator ResetAllClicked()
    {
        float elapsed = 0;
        currentClick = 0;
        InputManager.instance.DisableInputs();
        onWrong.InvokeEvents();

        for (int i = hook.Length - 1; i >= 0; i--)
        {
            if (hook[i].clicked)
            {
                hook[i].clicked = false;
                hook[i].onWrong.InvokeEvents();
                yield return new WaitForSeconds(hook[i].resetTime);
                elapsed += hook[i].resetTime;
            }
        }
        while (elapsed < inactiveTimeOnReset)
        {
            elapsed += Time.deltaTime;
            yield return null;
        }

        InputManager.instance.EnableInputs();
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
                onFinish.InvokeEvents();
            MinigameController.instance.Finish();
        }
    }
}
