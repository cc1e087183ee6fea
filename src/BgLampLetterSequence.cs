/*
 * Runs a staged lamp puzzle in which each press toggles one lamp, and a stage is solved when
 * exactly the lamps listed for that stage are lit. ToggleLamp flips the pressed lamp, keeps
 * clickNumber as the count of lit lamps, and hands off to WinCheck. WinCheck either lets play
 * continue, or fires the stage's onCorrect and advances currentSequnce. Between stages
 * DeactivateAllLamps turns every lamp off after a short delay while InputManager inputs are
 * disabled. After the last stage MinigameController finishes the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MyBox;

public class BgLampLetterSequence : MiniGameInputController
{
    [Header("BG Lamp Letter Sequence")]
    public bool canPlay;

    [Space]
    public LampSequence[] sequence;

    [Space]
    public Lamp[] lamp;

    [Space]
    public BgEventSystem onClick;

    public BgEventSystem onLampToggle;

    [System.Serializable]
    public struct Lamp
    {
        public GameObject lamp;
        public bool active;

        [Space]
        public BgEventSystem onActivate;

        public BgEventSystem onDeactivate;
    }

    [System.Serializable]
    public struct LampSequence
    {
        public int[] correctLampId;
        public BgEventSystem onCorrect;
    }

    /// <summary>
    /// Stops a second press from being handled until WinCheck is done with the first. It stays
    /// false once the last stage calls Finish.
    /// </summary>
    bool canClick = true;

    int currentSequnce;
    /// <summary>
    /// Rises when a lamp turns on and falls when one turns off, so it equals the number of lit
    /// lamps only if every lamp starts with active false.
    /// </summary>
    int clickNumber;

    public bool CanPlay
    {
        get
        {
            return canPlay;
        }

        set
        {
            canPlay = value;
        }
    }

    /// <summary>
    /// Toggle a lamp given by id.
    /// </summary>
    /// <param name="go">Game Object that you pressed.</param>
    public void ToggleLamp(GameObject go)
    {
        if(!canPlay || !canClick)
        {
            return;
        }
        canClick = false;
        onClick.InvokeEvents();

        int lampID = 0;

        for (int i = 0; i < lamp.Length; i++)
        {
            if(lamp[i].lamp == go)
            {
                lampID = i;
                break;
            }
        }

        lamp[lampID].active = !lamp[lampID].active;

        if (lamp[lampID].active)
        {
            clickNumber++;
        }
        else
        {
            clickNumber--;
        }

        if (lamp[lampID].active)
        {
            lamp[lampID].onActivate.InvokeEvents();
        }
        else
        {
            lamp[lampID].onDeactivate.InvokeEvents();
        }

        WinCheck();
    }

    void WinCheck()
    {
        onLampToggle.InvokeEvents();

        // The count test comes first. With correctLampId {1, 3}, lamps 1, 2 and 3 lit give
        // clickNumber 3, not 2, so the stage fails even though both listed lamps are on.
        if (clickNumber != sequence[currentSequnce].correctLampId.Length)
        {
            canClick = true;
            return;
        }
        // The count already matches, so every listed lamp being lit means no other lamp is lit, as
        // long as the listed ids are distinct.
        for (int i = 0; i < sequence[currentSequnce].correctLampId.Length; i++)
        {
            if (!lamp[sequence[currentSequnce].correctLampId[i]].active)
            {
                canClick = true;
                return;
            }
        }

        // Reset to 0 here because DeactivateAllLamps will turn every lamp off.
        clickNumber = 0;
        sequence[currentSequnce].onCorrect.InvokeEvents();

        currentSequnce++;

        if(currentSequnce < sequence.Length)
        {
            InputManager.instance.DisableInputs();
            DeactivateAllLamps();
            // canClick reopens at once, but presses still wait for LateDeactivateAllLamps to
            // re-enable inputs.
            canClick = true;
        }
        else
        {
            MinigameController.instance.Finish();
        }
    }

    void DeactivateAllLamps()
    {
        // Started by name, so the coroutine method must keep exactly this name.
        StartCoroutine("LateDeactivateAllLamps");
    }

    IEnumerator LateDeactivateAllLamps()
    {
        // Inputs disabled in WinCheck stay off during this 0.2 second wait and until every lit
        // lamp has been turned off.
        yield return new WaitForSeconds(0.2f);

        for (int i = 0; i < lamp.Length; i++)
        {
            if (lamp[i].active)
            {
                lamp[i].onDeactivate.InvokeEvents();
                lamp[i].active = false;
            }
        }

        InputManager.instance.EnableInputs();
    }


    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);

        MinigameController.instance.IsMiniGameActive();
    }

    /// <summary>
    /// Event to finish the minigame. DO NOT USE IN INSPECTOR!
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        // Acts only while MinigameController reports an active minigame; includeEvents only adds a
        // log message here.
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
