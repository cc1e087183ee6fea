/*
 * Runs a pour-between-bars puzzle: each bar is a row of child unit objects, and arrow buttons move
 * units from one bar to another. A press on an arrow button looks up that arrow's source and
 * target bars, flashes the button and calls DistributeEnergy. That moves as many units as the
 * target can take, redraws both bars through UpdateBarGraphic and then runs CheckWin. The shared
 * fromBarIndex and toBarIndex fields carry the chosen bars between these calls, so they must be
 * set before DistributeEnergy or UpdateBarGraphic run. Each transfer blocks input for a set time,
 * and the restart button returns every bar to the amount recorded in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgEnergyBarDivision : MiniGameInputController
{
    [System.Serializable]
    public struct EnergyBar
    {
        /// <summary>
        /// Parent of the unit objects; child j stands for unit j + 1, so it needs at least
        /// maxCapacity children.
        /// </summary>
        public Transform bar;
        public int maxCapacity;
        public int currentCapacity;
        /// <summary>
        /// Filled in Start from currentCapacity and read back by RestartGame.
        /// </summary>
        [HideInInspector]
        public int startCapacity;

    }

    [System.Serializable]
    public struct ArrowKeys
    {
        /// <summary>
        /// Clicking button moves units from the bar whose transform is fromBar to the one whose
        /// transform is toBar; both are matched against energyBar by reference.
        /// </summary>
        public Transform button;
        public Transform fromBar;
        public Transform toBar;

    }

    [System.Serializable]
    public struct WinConditions
    {
        /// <summary>
        /// The game is won when every listed bar holds exactly conditionAmount units.
        /// </summary>
        public Transform conditionBar;
        public int conditionAmount;
    }

    public EnergyBar[] energyBar;
    public ArrowKeys[] arrowKeys;
    public WinConditions[] winConditions;
    public Transform restartButton;

    public BgEventSystem arrowKeyClick, complete, restartClick;
    public float BlockClickDurationOnChange;
    /// <summary>
    /// Presses count only while both canPlay and canClick are true; a win turns canPlay off.
    /// </summary>
    public bool canPlay;

    int arrowIndex;
    int fromBarIndex;
    int toBarIndex;
    int canAcceptAmount;
    int acceptAmount;

    public bool CanPlay
    {
        get { return canPlay; }
        set { canPlay = value; }
    }

    /// <summary>
    /// Records each bar's starting amount and shows units below currentCapacity; higher ones fade
    /// out if they have a BgSpriteFader, else are deactivated. With maxCapacity 5 and
    /// currentCapacity 2, children 0 and 1 are on and 2 to 4 off.
    /// </summary>
    public void Start()
    {
        for (int i = 0; i < energyBar.Length; i++)
        {
            energyBar[i].startCapacity = energyBar[i].currentCapacity;

            for (int j = 0; j < energyBar[i].maxCapacity; j++)
            {
                if (j < energyBar[i].currentCapacity)
                {
                    energyBar[i].bar.GetChild(j).gameObject.SetActive(true);
                }
                else
                {
                    if (energyBar[i].bar.GetChild(j).GetComponent<BgSpriteFader>())
                    {
                        energyBar[i].bar.GetChild(j).GetComponent<BgSpriteFader>().FadeOut(true);
                    }
                    else
                    {
                        energyBar[i].bar.GetChild(j).gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public bool canClick = true;

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        // The restart button is checked before the arrows and works only while play and clicks are
        // allowed.
        if (!canPlay || !canClick) return;
        if (hitObject.transform == restartButton)
        {
            RestartGame();
            return;
        }
        GetArrowIndex(hitObject.transform);
        // arrowIndex is -1 when the hit object is not an arrow button.
        if (arrowIndex != -1)
        {
            arrowKeyClick.InvokeEvents();
            fromBarIndex = GetBarIndex(arrowKeys[arrowIndex].fromBar);
            toBarIndex = GetBarIndex(arrowKeys[arrowIndex].toBar);
            ButtonEffect(arrowKeys[arrowIndex].button);
            DistributeEnergy();
        }
    }

    /// <summary>
    /// Leaves its result in arrowIndex instead of returning it: the first matching arrow wins, -1
    /// when none matches.
    /// </summary>
    public void GetArrowIndex(Transform button)
    {
        for (int i = 0; i < arrowKeys.Length; i++)
        {
            if (arrowKeys[i].button == button)
            {
                arrowIndex = i;
                return;
            }
        }
        arrowIndex = -1;
    }

    /// <summary>
    /// Returns the first bar whose transform matches, or -1.
    /// </summary>
    public int GetBarIndex(Transform bar)
    {
        for (int i = 0; i < energyBar.Length; i++)
        {
            if (energyBar[i].bar == bar)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Moves the target's free room, capped at what the source holds: a target of max 5 holding 2
    /// has room 3, so a source with 5 gives 3 (5 - 3 = 2 is not below 1), while a source with 3 or
    /// 2 gives all it has.
    /// </summary>
    public void DistributeEnergy()
    {
        canAcceptAmount = energyBar[toBarIndex].maxCapacity - energyBar[toBarIndex].currentCapacity;
        // A full target does nothing and does not block input.
        if (canAcceptAmount == 0)
        {
            return;
        }
        else
        {
            // Input is blocked whenever the target has room, even when the source is empty and
            // zero units move.
            StartCoroutine(BlockClickFor(BlockClickDurationOnChange));
            if (energyBar[fromBarIndex].currentCapacity - canAcceptAmount < 1)
            {
                acceptAmount = energyBar[fromBarIndex].currentCapacity;
            }
            else
            {
                acceptAmount = canAcceptAmount;
            }
            energyBar[fromBarIndex].currentCapacity -= acceptAmount;
            energyBar[toBarIndex].currentCapacity += acceptAmount;
            UpdateBarGraphic();
        }
    }

    /// <summary>
    /// Redraws only the two bars of the last transfer, then checks for a win; units below the new
    /// count are switched on and faded in, the rest faded out or deactivated.
    /// </summary>
    public void UpdateBarGraphic()
    {
        for (int j = 0; j < energyBar[fromBarIndex].maxCapacity; j++)
        {
            if (j < energyBar[fromBarIndex].currentCapacity)
            {
                energyBar[fromBarIndex].bar.GetChild(j).gameObject.SetActive(true);
                if (energyBar[fromBarIndex].bar.GetChild(j).GetComponent<BgSpriteFader>())
                {
                    energyBar[fromBarIndex].bar.GetChild(j).GetComponent<BgSpriteFader>().FadeIn(true);
                }
            }
            else
            {
                if (energyBar[fromBarIndex].bar.GetChild(j).GetComponent<BgSpriteFader>())
                {
                    energyBar[fromBarIndex].bar.GetChild(j).GetComponent<BgSpriteFader>().FadeOut(true);
                }
                else
                {
                    energyBar[fromBarIndex].bar.GetChild(j).gameObject.SetActive(false);
                }
            }

        }

        for (int j = 0; j < energyBar[toBarIndex].maxCapacity; j++)
        {
            if (j < energyBar[toBarIndex].currentCapacity)
            {
                energyBar[toBarIndex].bar.GetChild(j).gameObject.SetActive(true);
                if (energyBar[toBarIndex].bar.GetChild(j).GetComponent<BgSpriteFader>())
                {
                    energyBar[toBarIndex].bar.GetChild(j).GetComponent<BgSpriteFader>().FadeIn(true);
                }
            }
            else
            {
                if (energyBar[toBarIndex].bar.GetChild(j).GetComponent<BgSpriteFader>())
                {
                    energyBar[toBarIndex].bar.GetChild(j).GetComponent<BgSpriteFader>().FadeOut(true);
                }
                else
                {
                    energyBar[toBarIndex].bar.GetChild(j).gameObject.SetActive(false);
                }
            }
        }
        CheckWin();
    }

    /// <summary>
    /// Returns at the first bar off its target; once all match, stops play, reports the end to
    /// MinigameController when a MinigameObject is attached, then fires complete. With an empty
    /// winConditions array the first transfer wins.
    /// </summary>
    public void CheckWin()
    {
        for (int i = 0; i < winConditions.Length; i++)
        {
            int index = GetBarIndex(winConditions[i].conditionBar);
            if (energyBar[index].currentCapacity != winConditions[i].conditionAmount)
            {
                return;
            }
        }

        canPlay = false;
        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
        complete.InvokeEvents();
    }

    /// <summary>
    /// Flashes the button's first child for 0.1 seconds when that child has a BgSpriteFader.
    /// </summary>
    public void ButtonEffect(Transform button)
    {
        if (button.childCount > 0 && button.GetChild(0).GetComponent<BgSpriteFader>())
        {
            button.GetChild(0).GetComponent<BgSpriteFader>().FadeIn(true);
            StartCoroutine(ClickFadeOut(button));
        }
    }

    IEnumerator ClickFadeOut(Transform button)
    {
        yield return new WaitForSeconds(0.1f);
        button.GetChild(0).GetComponent<BgSpriteFader>().FadeOut(true);
    }

    /// <summary>
    /// Blocks both the global InputManager and this script's canClick for time seconds, then
    /// reopens both.
    /// </summary>
    IEnumerator BlockClickFor(float time)
    {
        InputManager.instance.DisableInputs();
        canClick = false;
        yield return new WaitForSeconds(time);
        canClick = true;
        InputManager.instance.EnableInputs();
    }


    /// <summary>
    /// Fires restartClick, then resets every bar to startCapacity and redraws all of them the way
    /// UpdateBarGraphic does; canPlay is left as it is, so after a win presses stay ignored.
    /// </summary>
    public void RestartGame()
    {
        restartClick.InvokeEvents();
        for (int i = 0; i < energyBar.Length; i++)
        {
            energyBar[i].currentCapacity = energyBar[i].startCapacity;

            for (int j = 0; j < energyBar[i].maxCapacity; j++)
            {
                if (j < energyBar[i].currentCapacity)
                {
                    energyBar[i].bar.GetChild(j).gameObject.SetActive(true);
                    if (energyBar[i].bar.GetChild(j).GetComponent<BgSpriteFader>())
                    {
                        energyBar[i].bar.GetChild(j).GetComponent<BgSpriteFader>().FadeIn(true);
                    }

                }
                else
                {
                    if (energyBar[i].bar.GetChild(j).GetComponent<BgSpriteFader>())
                    {
                        energyBar[i].bar.GetChild(j).GetComponent<BgSpriteFader>().FadeOut(true);
                    }
                    else
                    {
                        energyBar[i].bar.GetChild(j).gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    /// <summary>
    /// Acts only while MinigameController reports a minigame active; fires complete first when
    /// includeEvents is true, then calls Finish.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents == true)
            {
                complete.InvokeEvents();
            }
            MinigameController.instance.Finish();
        }
    }
}
