/*
 * Runs a toggle puzzle. A press on a listed button updates its selected flag, flips the active
 * state of its objects and checks for a win. A press on the reset button deselects every button
 * and hides every toggled object. The win test either matches each listed object's active state to
 * isCorrect, or requires every button marked correct to be selected. A win reports to
 * MinigameController when a MinigameObject sits on the same object, then fires finishEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using MyBox;

public class BgToggleObjects : MiniGameInputController
{
    public bool canPlay = false;

    [Space(5)]
    public List<ToggleButton> toggleButtons;

    public bool checkToggledObjectsInstedOfButtons;
    public List<ToggledObject> correctObjects;

    [Space(5)]
    public ResetButton resetButton;

    [Space(5)]
    public BgEventSystem finishEvent;

    public BgEventSystem onClick;

    void Start()
    {

    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (canPlay)
        {
            // onClick fires for every press while playing, before the hit test, so it also fires
            // on presses that hit nothing.
            onClick.InvokeEvents();
            if (!hitObject)
                return;

            // The reset button is checked first and ends the press, so it never counts as a toggle
            // button.
            if (resetButton.resetButton != null && hitObject.transform.gameObject == resetButton.resetButton)
            {
                ResetMG();
                resetButton.resetEvent.InvokeEvents();
                return;
            }

            for (int i = 0; i < toggleButtons.Count; i++)
            {
                if (hitObject.transform.gameObject == toggleButtons[i].toggleButton)
                {
                    Toggle(toggleButtons[i]);
                    break;
                }
            }
        }
    }

    void WinCheck()
    {

        if (checkToggledObjectsInstedOfButtons)
        {
            // In object mode each listed object must be active exactly when isCorrect is true. A
            // correct object that is hidden, or an incorrect one that is shown, stops the check.
            foreach(ToggledObject ta in correctObjects)
            {
                if (ta.toggledObject.activeSelf && !ta.isCorrect)
                    return;
                if (ta.isCorrect && !ta.toggledObject.activeSelf)
                    return;
            }
        }
        else
        {
            if (toggleButtons != null)
            {
                // In button mode only buttons marked correct are checked, so selecting other
                // buttons as well does not block the win.
                foreach (ToggleButton a in toggleButtons)
                {
                    if (a.isCorrectButton && !a.selected)
                        return;
                }
            }
        }

        if (GetComponent<MinigameObject>())
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        
        finishEvent.InvokeEvents();
    }

    /// <summary>
    /// Sets a fixed state rather than undoing presses. Every button is deselected and every toggled
    /// object hidden, without select or deselect events and without a win check.
    /// </summary>
    public void ResetMG()
    {
        foreach (ToggleButton a in toggleButtons)
        {
            a.selected = false;
            foreach (GameObject b in a.objectsToToggle)
            {
                b.SetActive(false);
            }
        }
    }

    void Toggle(ToggleButton to)
    {
        if (toggleButtons.Contains(to))
        {
            // Without useDeselectEvent, each press flips selected and fires selectEvent in both
            // directions. With it, an unselected button is selected through selectEvent and a
            // selected one is deselected through deselectEvent. selected stays as it is when the
            // event for that step is not assigned.
            if (to.selectEvent != null && !to.useDeselectEvent)
            {
                to.selected = !to.selected;
                to.selectEvent.InvokeEvents();
            }
            else if ((to.selectEvent != null) && (!to.selected) && to.useDeselectEvent)
            {
                to.selected = true;
                to.selectEvent.InvokeEvents();
            }
            else if ((to.deselectEvent != null) && (to.selected) && to.useDeselectEvent)
            {
                to.selected = false;
                to.deselectEvent.InvokeEvents();
            }

            // Objects are flipped whichever branch ran above, so they follow every press even when
            // selected did not change.
            SetActiveToggleButtons(to);

            WinCheck();
        }
    }

    void SetActiveToggleButtons(ToggleButton to)
    {
        foreach (GameObject a in to.objectsToToggle)
        {
            a.SetActive(!a.activeSelf);
        }
    }

    public void CanPlay(bool state)
    {
        canPlay = state;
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
                finishEvent.InvokeEvents();
            }
            MinigameController.instance.Finish();
        }
    }
}

[Serializable]
public class ToggleButton
{

    [ReadOnly]
    public bool selected;
    [Tooltip("Correct if SELECTED = true")]
    public bool isCorrectButton;
    public GameObject toggleButton;
    public List<GameObject> objectsToToggle;

    [Space(10)]
    public BgEventSystem selectEvent;

    public bool useDeselectEvent;

    [ConditionalField("useDeselectEvent",false)]
    public BgEventSystem deselectEvent;

}

[Serializable]
public class ResetButton
{
    public GameObject resetButton;
    public BgEventSystem resetEvent;
}

[Serializable]
public class ToggledObject
{
    public bool isCorrect;
    public GameObject toggledObject;
}
