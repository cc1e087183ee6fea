/*
 * Runs a chain-of-lights puzzle. Clicking a mirror's collider moves that mirror to its next state,
 * and the light is then passed down the chain again from that index. Each link lights only when
 * the link before it is lit and set to its correct state. Pressed locks input and canClick, and
 * the NextLightState coroutine does the work. The coroutine then either unlocks input, or, when
 * the last light ends lit and correct, fires onFinish and reports the end to MinigameController.
 * The Light entries are structs kept in the array and are changed in place through light[i].
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgLightState : MiniGameInputController
{
	public bool canPlay = true;

    public Light[] light;

    [Space]
    public BgEventSystem onFinish;
    public BgEventSystem onMirrorClick;

    private bool canClick = true;

    public bool CanPlay { get => canPlay; set => canPlay = value; }

    public void LightFirst()
    {
        light[0].ActivateLight();
    }
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject); 
        
        if (!canPlay || !canClick)
            return;
        InputManager.instance.DisableInputs();
        canClick = false;
        int id;
        // A miss, or a collider that is no light's lightButton, releases the lock taken just above
        // so the next click still works.
        if (!hitObject || (id = LightID(hitObject.collider)) == -1)
        {
            InputManager.instance.EnableInputs();
            canClick = true;
            return;
        }
        onMirrorClick.InvokeEvents();
        StartCoroutine(NextLightState(id));
    }
    IEnumerator NextLightState(int id)
    {
        // Every light from the clicked one onward goes dark first, because changing this mirror
        // can break every link after it.
        for (int i = id; i < light.Length; i++)
        {
            light[i].ActivateLight(false);
        }

        // The old mirror sprite fades out and the state index moves on, wrapping to 0; with 3
        // states, 2 becomes 3 and then 0.
        light[id].ActivateMirror(false);
        light[id].currentState++;
        if (light[id].state.Length == light[id].currentState)
            light[id].currentState = 0;
        light[id].ActivateMirror();
        // The first light has no predecessor, so it always relights; any later one relights only
        // if the light before it is lit and correct.
        if (id == 0)
            light[id].ActivateLight();
        else if (light[id - 1].isActive && light[id - 1].IsCorrect())
            light[id].ActivateLight();

        for (int i = id+1; i < light.Length; i++)
        {
            // Each step waits for the previous light's fade-in time in its current state, which
            // makes the cascade. The loop stops at the first dark or incorrect link and leaves the
            // rest dark.
            yield return new WaitForSeconds(light[i-1].state[light[i-1].currentState].light.fadeInDuration);
            if (!light[i-1].isActive || !light[i-1].IsCorrect())
                break;
                light[i].ActivateLight();
        }
        // Only a lit and correct last light counts as solved, and the cascade reaches it only if
        // every earlier link is lit and correct.
        if (light[light.Length-1].isActive && light[light.Length - 1].IsCorrect())
        {
            InputManager.instance.EnableInputs();
            onFinish.InvokeEvents();
            if (GetComponent<MinigameObject>())
            {
                MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
            }
        }
        else
        {
            InputManager.instance.EnableInputs();
            canClick = true;
        }
    }
    /// <summary>
    /// Linear search over lightButton colliders; returns -1 when none matches.
    /// </summary>
    int LightID(Collider2D hit)
    {
        for (int i = 0; i < light.Length; i++)
        {
            if (light[i].lightButton == hit)
                return i;
        }
        return -1;
    }
    [System.Serializable]
    public struct Light
    {
        public Collider2D lightButton;
        public int correctState;
        public int currentState;
        public bool isActive;
        public State[] state;

        /// <summary>
        /// Returns early when already in the requested state, so a fade is not replayed; otherwise
        /// fades the sprite of the current state.
        /// </summary>
        public void ActivateLight(bool activate=true)
        {
            if (isActive == activate)
                return;
            isActive = activate;
            if (activate)
            {
                state[currentState].light.FadeIn();
            }
            else
            {
                state[currentState].light.FadeOut();
            }
           
        }
        public void ActivateMirror(bool fadeIn=true)
        {
            if (fadeIn)
            {
                state[currentState].mirror.FadeIn();
            }
            else
            {
                state[currentState].mirror.FadeOut();
            }
        }
        public bool IsCorrect()
        {
            return currentState == correctState;
        }
    }
    [System.Serializable]
    public struct State
    {
        public BgSpriteFader mirror;
        public BgSpriteFader light;
    }
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }
    /// <summary>
    /// Acts only while the controller reports the minigame active; includeEvents decides whether
    /// onFinish fires before Finish.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                onFinish.InvokeEvents();
            }
            MinigameController.instance.Finish();
        }
    }
}
