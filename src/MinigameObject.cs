/*
 * A minigame interactable that opens and closes the gameplay minigame screen as it is enabled,
 * activated or toggled, and that registers itself with MinigameController. With keypadHint set, it
 * moves a hint hand through keypadSlots in array order, pointing at the first slot that is not yet
 * done.
 */
using System;
using Interfaces.Interactable;
using UnityEngine;

public class MinigameObject : InteractableObject
{
    /// <summary>
    /// One step of the keypad hint: the object the hand points at and whether that step is done.
    /// </summary>
    [Serializable]
    public class KeypadSlot
    {
        public GameObject position;
        [ReadOnly]
        public bool done = false;
    }

    public bool keypadHint = false;
    public bool isInScene = false;

    [SerializeField]
    public KeypadSlot[] keypadSlots;

    /// <summary>
    /// True while a keypad hint is showing, so that SetStepDone moves the pointer to the next open
    /// slot.
    /// </summary>
    bool hintPlaying = false;

    public bool registerOnEnable;
    public bool registerOnEnableIfActive;

    /// <summary>
    /// ID indexes keypadSlots directly, so an out-of-range ID throws.
    /// </summary>
    public void SetStepDone(int ID, bool b = true)
    {
        keypadSlots[ID].done = b;
        if (hintPlaying)
        {
            ShowHint();
        }
    }

    public void ShowHint()
    {
        if (keypadHint)
        {
            hintPlaying = true;
            // With slots 0 and 1 done and slot 2 open, the hand points at slot 2. Once every slot
            // is done, the hint stops and hintPlaying is cleared.
            for (int i = 0; i < keypadSlots.Length; i++)
            {
                if (!keypadSlots[i].done)
                {
                    HintHandController.instance.ShowPointerClickOnPosition(keypadSlots[i].position, true);
                    return;
                }
            }
            HintHandController.instance.StopHint();
            hintPlaying = false;
        }
    }

    /// <summary>
    /// When GameplayScreen has no instance yet, this sets its static skipOnEnable flag instead of
    /// opening the screen.
    /// </summary>
    public void EnableMiniGame()
    {
        isActive = true;
        if (!isInScene && isActive)
        {
            Debug.Log("MG nije u sceni i aktivan je i upavo je enableovan: "+ gameObject.name);
            if (GameplayScreen.instance != null)
            {
                GameplayScreen.instance.MiniGameOpen();
            }
            else
            {
                GameplayScreen.skipOnEnable = true;
            }
        }
    }

    public void DisableMiniGame()
    {
        Debug.Log("Disable mini game");
        isActive = false;
        if (!isInScene && isActive)
        {
            if (GameplayScreen.instance != null)
            {
                GameplayScreen.instance.MiniGameOpen();
            }
            else
            {
                GameplayScreen.skipOnEnable = true;
            }
        }
    }

    private void OnEnable()
    {
        if (!isInScene && isActive)
        {
            Debug.Log("MG nije u sceni i aktivan je: "+gameObject.name);
            if (GameplayScreen.instance != null)
            {
                GameplayScreen.instance.MiniGameOpen();
            }
        }
        // Either flag registers this object as current, but registerOnEnableIfActive does so only
        // while isActive is true.
        if (registerOnEnable)
        {
            MinigameController.instance.SetMinigame(this);
        }
        if (registerOnEnableIfActive && isActive)
        {
            MinigameController.instance.SetMinigame(this);
        }

        if (isInScene && isActive)
        {
            Debug.Log("MG je u sceni i aktivan je: "+gameObject.name);
            GameplayScreen.instance.MiniGameOpen();
        }
    }

    /// <summary>
    /// This setter and SetAsCurrentMG write currentMinigame directly, without SetMinigame's log.
    /// </summary>
    public void SetCurrentMG(MinigameObject mgo)
    {
        MinigameController.instance.currentMinigame = mgo;
    }

    /// <summary>
    /// Closes the screen only for a minigame that is not in the scene and is still active when
    /// disabled.
    /// </summary>
    void OnDisable()
    {
        if (!isInScene && isActive)
        {
            if (GameplayScreen.instance != null)
            {
                GameplayScreen.instance.MiniGameClose();
            }
        }
    }

    public void SetAsCurrentMG(MinigameObject mgo)
    {
        MinigameController.instance.currentMinigame = mgo;
    }

    public void ActivateSkipButton(bool state)
    {
        if (state)
        {
            Debug.Log("Aktivira se skip mg dugme "+gameObject.name);
            GameplayScreen.instance.MiniGameOpen();
        }
        else
        {
            GameplayScreen.instance.MiniGameClose();
        }
    }
}
