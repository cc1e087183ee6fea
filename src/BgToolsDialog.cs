/*
 * Runs the cleaning-tools panel. ActivateTollsGraphic hides all four tools and then shows the one
 * for the given action. ActivateToolEraser and the Deactivate methods switch a CleaningTools value
 * on or off in BgInteractableController and update isDraggingTool. The Play…Sounds methods drive
 * each tool's audio through SoundManager. For the vacuum and leaf blower, a start sound plays and
 * a coroutine starts a looping sound after a delay. Stopping cancels that coroutine, stops the
 * loop and plays an end sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BgToolsDialog : MonoBehaviour
{
    public static BgToolsDialog instance;

    public GameObject brushTool;
    public Transform brushToolHintTarget;
    public GameObject vacuum;
    public GameObject paintBrush;
    public GameObject leafblower;

    /// <summary>
    /// Refilled with three suction sound items on every enable.
    /// </summary>
    [HideInInspector] public List<SoundItem> vacuumSounds;

    [ReadOnly] public bool isDraggingTool;

    /// <summary>
    /// Handles to the pending delayed-loop coroutines, so the stop branch can cancel a loop that
    /// has not started yet.
    /// </summary>
    IEnumerator vacumSoundCO;
    IEnumerator leafblowerSoundCoroutine;

    [Space(10)]
    public GameObject rootTarget;
    public GameObject hoseRoot;
    public GameObject vacumHead;
    public GameObject resetPositionObject;

    public GameObject toolsBlocker;

    

    void Awake()
    {
        instance = this;
        isDraggingTool = false;
    }

    public void ActivateTollsGraphic(InteractableAction ia)
    {
        // Each case also plays the same appear sound. Actions outside these four leave the tools
        // unchanged.
        switch (ia)
        {
            case InteractableAction.BRUSH:
                ActivateTool(brushTool);
                if (SoundManager.instance)
                    SoundManager.instance.PlaySound(SoundItem.brush_appear_whoosh);
                break;

            case InteractableAction.VACUUM:
                ActivateTool(vacuum);
                if (SoundManager.instance)
                    SoundManager.instance.PlaySound(SoundItem.brush_appear_whoosh);
                break;

            case InteractableAction.PAINT:
                ActivateTool(paintBrush);
                if (SoundManager.instance)
                    SoundManager.instance.PlaySound(SoundItem.brush_appear_whoosh);
                break;

            case InteractableAction.LEAFBLOWER:
                ActivateTool(leafblower);
                if (SoundManager.instance)
                    SoundManager.instance.PlaySound(SoundItem.brush_appear_whoosh);
                break;
        }
    }

    void ActivateTool(GameObject tool)
    {
        // Hiding every tool first keeps at most one tool visible at a time.
        DeactivateAllTools();
        tool.SetActive(true);
    }

    public void DeactivateAllTools()
    {
        DeatviateTool(brushTool);
        DeatviateTool(vacuum);
        DeatviateTool(paintBrush);
        DeatviateTool(leafblower);
    }

    void DeatviateTool(GameObject go)
    {
        if(go != null)
            go.SetActive(false);
    }

    public void ActivateToolEraser(GameObject go)
    {
        // The passed object is matched to a CleaningTools value by reference, so an object that is
        // none of the four tool fields sends NONE.
        BgInteractableController.instance.SetTool(GetTool(go), true);
        isDraggingTool = true;
        SetResetVacumPosition();
        // Whichever tool was chosen, the vacuum head is then moved back to its reset anchor.
        ResetVacuumPosition();
    }

    CleaningTools GetTool(GameObject go)
    {
        if(go == brushTool)
            return CleaningTools.BRUSH;

        if (go == vacuum)
            return CleaningTools.VACUUM;

        if (go == paintBrush)
            return CleaningTools.PAINT;

        if (go == leafblower)
            return CleaningTools.LEAFBLOWER;
        else
            return CleaningTools.NONE;
    }

    public void ResetVacuumPosition()
    {
        vacumHead.transform.position = resetPositionObject.transform.position;
    }

    public void SetResetVacumPosition()
    {
    }

    void OnEnable()
    {
        // The blocker is turned on whenever the panel is enabled and off when it is disabled.
        if (toolsBlocker != null)
        {
            toolsBlocker.SetActive(true);
        }

        // The vacuum head and hose root snap back to their anchors each time the panel opens.
        vacumHead.transform.position = resetPositionObject.transform.position;
        hoseRoot.transform.position = rootTarget.transform.position;

        // Clearing before adding keeps exactly three entries across repeated enables.
        vacuumSounds.Clear();
        vacuumSounds.Add(SoundItem.vaccum_suck_01);
        vacuumSounds.Add(SoundItem.vaccum_suck_02);
        vacuumSounds.Add(SoundItem.vaccum_suck_03);

        

    }

    void OnDisable()
    {
        if (toolsBlocker != null)
        {
            toolsBlocker.SetActive(false);
        }
    }

    public void EnableToolBlocker(float delay)
    {
        StartCoroutine(LateSetBlockerState(delay, true));
    }

    public void DisableToolBlocker(float delay)
    {
        StartCoroutine(LateSetBlockerState(delay, false));
    }

    /// <summary>
    /// Waits delay seconds before setting the blocker; with 0.5 it changes half a second later. A
    /// missing or destroyed blocker is skipped.
    /// </summary>
    IEnumerator LateSetBlockerState(float delay, bool state)
    {
        yield return new WaitForSeconds(delay);
        if (toolsBlocker)
        {
            toolsBlocker.SetActive(state);
        }
    }

    //Brush 
    public void PlayBrushSounds(bool state)
    {
        // Brush and paint sounds are started and stopped directly, without a delayed coroutine.
        if (state)
        {
            if (SoundManager.instance)
            {
                SoundManager.instance.PlaySound(SoundItem.brush_clean, true);
            }
        }
        else
        {
            if (SoundManager.instance)
            {
                SoundManager.instance.StopSound(SoundItem.brush_clean);
            }
        }
    }

    //Vacuum
    public void PlayVacuumSounds(bool state)
    {
        if (state)
        {
            if (SoundManager.instance)
            {
                // The turn-on sound plays at once, and LateVacuumSound starts the running loop
                // through FadeInSound after a 0.5-second wait.
                SoundManager.instance.PlaySound(SoundItem.vaccum_turn_on);
                vacumSoundCO = LateVacuumSound();
                StartCoroutine(vacumSoundCO);
            }
        }
        else
        {
            if (SoundManager.instance)
            {
                // Stopping cancels the delayed start, so turning off within 0.5 seconds keeps the
                // loop from starting. The turn-off sound plays afterwards.
                SoundManager.instance.StopSound(SoundItem.vaccum_runing_loop);
                StopCoroutine(vacumSoundCO);
                vacumSoundCO = null;
                SoundManager.instance.PlaySound(SoundItem.vaccum_turn_off);
            }
        }
    }

    IEnumerator LateVacuumSound()
    {
        yield return new WaitForSeconds(0.5f);
        if (SoundManager.instance)
        {
            SoundManager.instance.FadeInSound(SoundItem.vaccum_runing_loop, 0.3f, true);
        }
    }

    //Leafblower
    public void PlayLeafblowerSounds(bool state)
    {
        if (state)
        {
            if (SoundManager.instance)
            {
                // Follows the same pattern as the vacuum, with a 0.3-second delay before the loop
                // starts.
                SoundManager.instance.PlaySound(SoundItem.leaf_blower_start);
                leafblowerSoundCoroutine = LateLeafblowerSound();
                StartCoroutine(leafblowerSoundCoroutine);
            }
        }
        else
        {
            if (SoundManager.instance)
            {
                SoundManager.instance.StopSound(SoundItem.leaf_blower_loop);
                StopCoroutine(leafblowerSoundCoroutine);
                leafblowerSoundCoroutine = null;
                SoundManager.instance.PlaySound(SoundItem.leaf_blower_stop);
            }
        }
    }

    IEnumerator LateLeafblowerSound()
    {
        yield return new WaitForSeconds(0.3f);
        if (SoundManager.instance)
        {
            SoundManager.instance.FadeInSound(SoundItem.leaf_blower_loop, 0.3f, true);
        }
    }

    //Paint
    public void PlayPaintSounds(bool state)
    {
        if (state)
        {
            if (SoundManager.instance)
            {
                SoundManager.instance.PlaySound(SoundItem.white_roler_on, true);
            }
        }
        else
        {
            if (SoundManager.instance)
            {
                SoundManager.instance.StopSound(SoundItem.white_roler_on);
            }
        }
    }

    public void DeactivateBrushTool()
    {
        // Each Deactivate method switches its tool off in BgInteractableController and clears
        // isDraggingTool, reversing ActivateToolEraser.
        BgInteractableController.instance.SetTool(CleaningTools.BRUSH, false);
        isDraggingTool = false;
    }

    public void DeactivatePaintTool()
    {
        BgInteractableController.instance.SetTool(CleaningTools.PAINT, false);
        isDraggingTool = false;
    }

    public void DeactivateVacuumTool()
    {
        BgInteractableController.instance.SetTool(CleaningTools.VACUUM, false);
        isDraggingTool = false;
    }

    public void DeactivateLeafblowerTool()
    {
        //Debug.Log("Deactivate Blower");
        BgInteractableController.instance.SetTool(CleaningTools.LEAFBLOWER, false);
        isDraggingTool = false;
    }
}
