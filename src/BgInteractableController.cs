/*
 * Switches the scene between handling items and using cleaning tools, through one shared instance
 * that other scripts call. Each public Activate method first does nothing while InputManager
 * reports a held item or the tools dialog is dragging a tool. It then goes through
 * SetObjectsInteraction, which locks every entry in BgInteractableCollection and hides all tools,
 * then unlocks only the objects for the chosen InteractableAction and updates the toolbar. Brush,
 * vacuum, paint and leaf blower also open the tools dialog, change sprite masks and colliders, and
 * store the tool's position after a delay so DeactivateToolsDialog can put it back.
 * ActivateMasking and CompleteMasking act on whatever currentAction an earlier activation set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BgInteractableController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so if several controllers exist, the last one to wake is the one every caller
    /// reaches.
    /// </summary>
    public static BgInteractableController instance;

    /// <summary>
    /// Marker transforms created on demand by SetStartingToolPosition; while null,
    /// DeactivateToolsDialog leaves that tool where it is.
    /// </summary>
    private Transform tempBrushToolPosition;
    private Transform tempVacuumToolPosition;
    private Transform tempPaintToolPosition;
    private Transform tempLeafblowerToolPosition;

    public event System.Action onZoomZoneOpen;
    public event System.Action onZoomZoneClose;

    /// <summary>
    /// Pool used by ShowParticleOnLocation; an inactive entry counts as free.
    /// </summary>
    public List<ParticleSystem> particles;

    [Header("Masks")]
    public GameObject erasingBrushMaksprefab;
    public GameObject erasingVacuumMaksprefab;
    public GameObject erasingPaintMaskprefab;
    public GameObject erasingLeavesMaskprefab;

    [Header("Tools")]
    public GameObject brush;
    public GameObject vacuum;
    public GameObject paint;
    public GameObject leafblower;

    [Space(10)]
    public GameObject airfreshner;
    public GameObject webster;
    public GameObject clothAndSpray;
    public GameObject fix;
    public GameObject trowel;
    public GameObject bugSpray;

    [Space(10)]
    [ReadOnly] public InteractableAction currentAction;
    [ReadOnly] public CleaningTools currentTool;
    /// <summary>
    /// Lets the toolbar skip clearing glows and replaying the button animation when the same action
    /// is chosen again.
    /// </summary>
    [ReadOnly] public InteractableAction lastSelectedAction;

    /// <summary>
    /// Set by SetTool: true only when the tool passed is VACUUM, false for any other non-null tool.
    /// </summary>
    [HideInInspector] public bool blockZoom;

    void Awake()
    {
        instance = this;

        // Clearing these makes DeactivateToolsDialog skip the restore until a tool has been
        // activated and its position recorded.
        tempBrushToolPosition = null;
        tempPaintToolPosition = null;
        tempVacuumToolPosition = null;
        tempLeafblowerToolPosition = null;
    }

    public void OnZoomZoneOpenEvent()
    {
        // With no subscribers the event is null, so the check turns the raise into a no-op.
        if (onZoomZoneOpen != null)
        {
            onZoomZoneOpen();
        }
    }

    public void OnZoomZoneCloseEvent()
    {
        if (onZoomZoneClose != null)
        {
            onZoomZoneClose();
        }
    }

    /// <summary>
    /// Reuses the first inactive particle in list order; if every particle is active, the call
    /// shows nothing.
    /// </summary>
    public void ShowParticleOnLocation(Vector3 location)
    {
        ParticleSystem available = null;

        foreach (ParticleSystem particle in particles)
        {
            if (!particle.gameObject.activeInHierarchy)
            {
                available = particle;
                break;
            }
        }

        if (available != null)
        {
            // The position is moved before SetActive(true), so the object is enabled already at
            // the new location.
            available.gameObject.transform.position = location;
            available.gameObject.SetActive(true);
        }
    }

    #region Item Interacted
    //ITEMS
    public void ActivatePickableObjects()
    {
        //Don't allow to switch if one item is being hold
        if (InputManager.instance.IsHolding())
        {
            return;
        }

        if (BgToolsDialog.instance != null)
        {
            if (BgToolsDialog.instance.isDraggingTool)
            {
                return;
            }
        }
        // All three item modes end identically, resetting the tool and unlocking PICK, MOVE and
        // DRAG objects together, because SetObjectsInteraction(bool) always records PICK.
        currentTool = CleaningTools.NONE;
        DeactivateToolsDialog();
        SetObjectsInteraction(true);
    }

    public void ActivateMoveableObjects()
    {
        //Don't allow to switch if one item is being hold
        if (InputManager.instance.IsHolding())
        {
            return;
        }

        if (BgToolsDialog.instance != null)
        {
            if (BgToolsDialog.instance.isDraggingTool)
            {
                return;
            }
        }
        currentTool = CleaningTools.NONE;
        DeactivateToolsDialog();
        SetObjectsInteraction(true);
    }

    public void ActivateDragableObjects()
    {
        //Don't allow to switch if one item is being hold
        if (InputManager.instance.IsHolding())
        {
            return;
        }

        if (BgToolsDialog.instance != null)
        {
            if (BgToolsDialog.instance.isDraggingTool)
            {
                return;
            }
        }
        currentTool = CleaningTools.NONE;
        DeactivateToolsDialog();
        SetObjectsInteraction(true);
    }
    #endregion

    #region Tools
    // TOOLS
    public void ActivateBrushObject()
    {
        //Don't allow to switch if one item is being hold
        if (InputManager.instance.IsHolding())
        {
            return;
        }

        if (BgToolsDialog.instance != null)
        {
            if (BgToolsDialog.instance.isDraggingTool)
            {
                return;
            }
        }

        // SetObjectsInteraction must run first: it hides all tools and the masking buttons, and
        // the steps below build on that cleared state.
        SetObjectsInteraction(InteractableAction.BRUSH, true);
        ActivateToolsDialog(InteractableAction.BRUSH);
        // VisibleInsideMask means the dirt sprites show only where a sprite mask covers them.
        SetObjectMaskSettings(InteractableAction.BRUSH, SpriteMaskInteraction.VisibleInsideMask);
        // Colliders of BRUSH objects are turned off, except those that have both BgCreateMask and
        // SkipChangingZoomZoneLayer.
        SetObjectCollider(InteractableAction.BRUSH, false);

        //Activate masking button
        if (AssetBar.instance.maskingButton != null && !AssetBar.instance.forBuild)
        {
            AssetBar.instance.maskingButton.gameObject.SetActive(true);
        }

        // The tool object itself stays hidden here; only its position is captured, 0.3 seconds
        // later.
        StartCoroutine(SetStartingToolPosition(CleaningTools.BRUSH));
    }

    public void ActivateWebsterObjects()
    {
        //Don't allow to switch if one item is being hold
        if (InputManager.instance.IsHolding())
        {
            return;
        }

        if (BgToolsDialog.instance != null)
        {
            if (BgToolsDialog.instance.isDraggingTool)
            {
                return;
            }
        }
        // Closing the dialog first puts any of the four dialog tools back at their recorded
        // positions before this tool is shown.
        DeactivateToolsDialog();
        SetObjectsInteraction(InteractableAction.WEBSTER, true);
        // Unlike the dialog tools, this one is made visible at once and its mouse following is
        // turned on.
        SetTool(CleaningTools.WEBSTER, true);
    }

    public void ActivateVacuumObjects()
    {
        //Don't allow to switch if one item is being hold
        if (InputManager.instance.IsHolding())
        {
            return;
        }

        if (BgToolsDialog.instance != null)
        {
            if (BgToolsDialog.instance.isDraggingTool)
            {
                return;
            }
        }
        // For VACUUM, SetObjectsInteraction then relocks CHUNK-sized vacuum objects unless they
        // are in the scene while a zoom zone is open.
        SetObjectsInteraction(InteractableAction.VACUUM, true);
        ActivateToolsDialog(InteractableAction.VACUUM);
        // Only DUST-sized vacuum objects change mask mode; SetObjectMaskSettings leaves chunks
        // untouched.
        SetObjectMaskSettings(InteractableAction.VACUUM, SpriteMaskInteraction.VisibleInsideMask);
        SetObjectCollider(InteractableAction.VACUUM, false);

        //Activate masking button
        if (AssetBar.instance.maskingButton != null && !AssetBar.instance.forBuild)
        {
            AssetBar.instance.maskingButton.gameObject.SetActive(true);
        }

        StartCoroutine(SetStartingToolPosition(CleaningTools.VACUUM));
    }

    public void ActivateLeafblowerObjects()
    {
        //Don't allow to switch if one item is being hold
        if (InputManager.instance.IsHolding())
        {
            return;
        }

        if (BgToolsDialog.instance != null)
        {
            if (BgToolsDialog.instance.isDraggingTool)
            {
                return;
            }
        }

        SetObjectsInteraction(InteractableAction.LEAFBLOWER, true);
        ActivateToolsDialog(InteractableAction.LEAFBLOWER);
        SetObjectMaskSettings(InteractableAction.LEAFBLOWER, SpriteMaskInteraction.VisibleInsideMask);
        SetObjectCollider(InteractableAction.LEAFBLOWER, false);

        //Activate masking button
        if (AssetBar.instance.maskingButton != null && !AssetBar.instance.forBuild)
        {
            AssetBar.instance.maskingButton.gameObject.SetActive(true);
        }

        StartCoroutine(SetStartingToolPosition(CleaningTools.LEAFBLOWER));
    }

    public void ActivateClothAndSpray()
    {
        //Don't allow to switch if one item is being hold
        if (InputManager.instance.IsHolding())
        {
            return;
        }

        if (BgToolsDialog.instance != null)
        {
            if (BgToolsDialog.instance.isDraggingTool)
            {
                return;
            }
        }
        DeactivateToolsDialog();
        SetObjectsInteraction(InteractableAction.CLOTHSPRAY, true);
        SetTool(CleaningTools.CLOTH_AND_SPRAY, true);
    }

    public void ActivateBugSpay()
    {
        //Don't allow to switch if one item is being hold
        if (InputManager.instance.IsHolding())
        {
            return;
        }

        if (BgToolsDialog.instance != null)
        {
            if (BgToolsDialog.instance.isDraggingTool)
            {
                return;
            }
        }
        DeactivateToolsDialog();
        SetObjectsInteraction(InteractableAction.BUGSPRAY, true);
        SetTool(CleaningTools.BUGSPRAY, true);
    }

    public void ActivateAirFreshener()
    {
        //Don't allow to switch if one item is being hold
        if (InputManager.instance.IsHolding())
        {
            return;
        }

        if (BgToolsDialog.instance != null)
        {
            if (BgToolsDialog.instance.isDraggingTool)
            {
                return;
            }
        }
        DeactivateToolsDialog();
        SetObjectsInteraction(InteractableAction.AIRFRESHENER, true);
        SetTool(CleaningTools.AIRFRESHNER, true);
    }

    public void ActivatePaint()
    {
        //Don't allow to switch if one item is being hold
        if (InputManager.instance.IsHolding())
        {
            return;
        }

        if (BgToolsDialog.instance != null)
        {
            if (BgToolsDialog.instance.isDraggingTool)
            {
                return;
            }
        }

        SetObjectsInteraction(InteractableAction.PAINT, true);
        ActivateToolsDialog(InteractableAction.PAINT);
        SetObjectMaskSettings(InteractableAction.PAINT, SpriteMaskInteraction.VisibleInsideMask);
        SetObjectCollider(InteractableAction.PAINT, false);

        //Activate masking button
        if (AssetBar.instance.maskingButton != null && !AssetBar.instance.forBuild)
        {
            AssetBar.instance.maskingButton.gameObject.SetActive(true);
        }

        StartCoroutine(SetStartingToolPosition(CleaningTools.PAINT));
    }

    public void ActivateFix()
    {
        //Don't allow to switch if one item is being hold
        if (InputManager.instance.IsHolding())
        {
            return;
        }

        if (BgToolsDialog.instance != null)
        {
            if (BgToolsDialog.instance.isDraggingTool)
            {
                return;
            }
        }
        DeactivateToolsDialog();
        SetObjectsInteraction(InteractableAction.FIX, true);
        SetTool(CleaningTools.FIX, true);
    }

    public void ActivateTrowel()
    {
        //Don't allow to switch if one item is being hold
        if (InputManager.instance.IsHolding())
        {
            return;
        }

        if (BgToolsDialog.instance != null)
        {
            if (BgToolsDialog.instance.isDraggingTool)
            {
                return;
            }
        }
        DeactivateToolsDialog();
        SetObjectsInteraction(InteractableAction.TROWEL, true);
        SetTool(CleaningTools.TROWEL, true);
    }

    /// <summary>
    /// currentTool and blockZoom are updated whatever the value of state, so a call that hides a
    /// tool still makes it the current tool.
    /// </summary>
    public void SetTool(CleaningTools tool, bool state)
    {
        if (GetTool(tool) != null)
        {
            currentTool = tool;
            GetTool(tool).SetActive(state);

            if (tool == CleaningTools.VACUUM)
            {
                blockZoom = true;
            }
            else
            {
                blockZoom = false;
            }

            // Following is turned on even when state is false.
            if (GetTool(tool).GetComponent<BgFollowMouse>())
            {
                GetTool(tool).GetComponent<BgFollowMouse>().SetCanFollow(true);
            }
        }
    }

    public void SetToolResetPosition(CleaningTools tool, Vector2 pos)
    {
        if (GetTool(tool) != null)
        {
            if (GetTool(tool).GetComponent<BgFollowMouse>())
            {
                // Only x and y come from pos; z keeps the tool's own BgFollowMouse depth, so the
                // reset does not change its draw depth.
                GetTool(tool).GetComponent<BgFollowMouse>().resetPosition = new Vector3(pos.x, pos.y, GetTool(tool).GetComponent<BgFollowMouse>().depth);
            }
        }
    }

    /// <summary>
    /// Maps each enum value to its serialized field; NONE, and any value not listed, gives null,
    /// which SetTool and SetToolResetPosition treat as "do nothing".
    /// </summary>
    public GameObject GetTool(CleaningTools tool)
    {
        if (tool == CleaningTools.NONE)
        {
            return null;
        }
        else if (tool == CleaningTools.BRUSH)
        {
            return brush;
        }
        else if (tool == CleaningTools.VACUUM)
        {
            return vacuum;
        }
        else if (tool == CleaningTools.PAINT)
        {
            return paint;
        }
        else if (tool == CleaningTools.AIRFRESHNER)
        {
            return airfreshner;
        }
        else if (tool == CleaningTools.WEBSTER)
        {
            return webster;
        }
        else if (tool == CleaningTools.CLOTH_AND_SPRAY)
        {
            return clothAndSpray;
        }
        else if (tool == CleaningTools.FIX)
        {
            return fix;
        }
        else if (tool == CleaningTools.TROWEL)
        {
            return trowel;
        }
        else if (tool == CleaningTools.BUGSPRAY)
        {
            return bugSpray;
        }
        else if (tool == CleaningTools.LEAFBLOWER)
        {
            return leafblower;
        }
        return null;
    }

    public void ActivateMasking()
    {
        // Mask drawing is enabled before the interaction reset below, which locks every object and
        // hides all tools.
        AllowMasking(true);
        SetObjectsInteraction(currentAction, true);
        // VisibleOutsideMask flips visibility, so the dirt now shows everywhere except where masks
        // are drawn.
        SetObjectMaskSettings(currentAction, SpriteMaskInteraction.VisibleOutsideMask);
        // Each of these calls also sets currentTool, so once all four fields are assigned,
        // currentTool ends as LEAFBLOWER and blockZoom as false.
        SetTool(CleaningTools.BRUSH, false);
        SetTool(CleaningTools.PAINT, false);
        SetTool(CleaningTools.VACUUM, false);
        SetTool(CleaningTools.LEAFBLOWER, false);

        if (AssetBar.instance.maskingButton != null && !AssetBar.instance.forBuild)
        {
            AssetBar.instance.maskingButton.gameObject.SetActive(true);
        }

        // Shows the complete-masking button; CompleteMasking hides it again.
        if (AssetBar.instance.completeMaskingButton != null && !AssetBar.instance.forBuild)
        {
            AssetBar.instance.completeMaskingButton.gameObject.SetActive(true);
        }
    }

    void AllowMasking(bool state)
    {
        // Only interactables with a BgCreateMask take part; SetupMask runs before every state
        // change, whichever way state goes.
        foreach (BgInteractable ia in BgInteractableCollection.instance.interactablsObjects)
        {
            if (ia.interactable.GetComponent<BgCreateMask>())
            {
                ia.interactable.GetComponent<BgCreateMask>().SetupMask();
                ia.interactable.GetComponent<BgCreateMask>().CanMask(state);
                // true starts mask creation, false calls StopMaskPrinting; CanMask(state) has
                // already stored the flag on the component.
                if (state)
                {
                    ia.interactable.GetComponent<BgCreateMask>().CreateMask();
                }
                else
                {
                    ia.interactable.GetComponent<BgCreateMask>().StopMaskPrinting();
                }

            }
        }
    }

    /// <summary>
    /// This re-shows the tool of currentAction: vacuum, paint or leaf blower, else the brush. The
    /// order matters: SetObjectsInteraction has just hidden every tool.
    /// </summary>
    public void CompleteMasking()
    {
        // Turning mask drawing off first means the interaction reset that follows works on masks
        // that are no longer printing.
        AllowMasking(false);
        SetObjectsInteraction(currentAction, true);
        // Switching back to VisibleInsideMask undoes ActivateMasking's VisibleOutsideMask for
        // objects of currentAction.
        SetObjectMaskSettings(currentAction, SpriteMaskInteraction.VisibleInsideMask);
        SetTool(currentAction == InteractableAction.VACUUM ? CleaningTools.VACUUM :
            currentAction == InteractableAction.PAINT ? CleaningTools.PAINT :
            currentAction == InteractableAction.LEAFBLOWER ? CleaningTools.LEAFBLOWER : CleaningTools.BRUSH, true);

        if (AssetBar.instance.maskingButton != null && !AssetBar.instance.forBuild)
        {
            AssetBar.instance.maskingButton.gameObject.SetActive(true);
        }

        // Only the complete button is hidden, while the masking button stays available for another
        // pass.
        if (AssetBar.instance.completeMaskingButton != null && !AssetBar.instance.forBuild)
        {
            AssetBar.instance.completeMaskingButton.gameObject.SetActive(false);
        }
    }
    #endregion

    #region Object Interactions

    /// <summary>
    /// The state argument applies only to the final loop; currentAction is set to PICK in every
    /// case.
    /// </summary>
    void SetObjectsInteraction(bool state)
    {
        Debug.Log("Set object interactions for pick, move and drag objects");
        // First make all pickable objects uninteractable
        DisableInteractableObjects();


        currentAction = InteractableAction.PICK;
        if (BgToolbar.instance != null)
        {
            // Glows are cleared and the button animated only when the action changes; reselecting
            // the same action only turns its glow back on.
            if (currentAction != lastSelectedAction)
            {
                BgToolbar.instance.DeactivateAllGlows();
                lastSelectedAction = currentAction;
                // Assumes the toolbar has an entry for the action and that its button has at least
                // one child to animate.
                BgToolbar.instance.AnimateToolButton(BgToolbar.instance.GetToolButton(currentAction).button.transform.GetChild(0).gameObject, true);
            }
            BgToolbar.instance.GetToolButton(currentAction).glow.gameObject.SetActive(true);
            BgToolbar.instance.SelectButton(currentAction);
        }


        if (BgToolbar.instance != null)
        {
            BgToolbar.instance.SelectButton(currentAction);
        }

        foreach (BgInteractable ia in BgInteractableCollection.instance.interactablsObjects)
        {
            // PICK, MOVE and DRAG objects all get the same flag, whatever item mode was requested.
            if (ia.action == InteractableAction.PICK || ia.action == InteractableAction.MOVE || ia.action == InteractableAction.DRAG)
            {
                if (ia.interactable.GetComponent<BgInteractableObject>())
                {
                    ia.interactable.GetComponent<BgInteractableObject>().allowAction = state;
                }
            }
        }
    }

    /// <summary>
    /// Locks every object first, then sets allowAction to state for objects whose action equals ia.
    /// </summary>
    void SetObjectsInteraction(InteractableAction ia, bool state)
    {
        // First make all objects uninteractable
        DisableInteractableObjects();

        currentAction = ia;
        if (BgToolbar.instance != null)
        {
            if (currentAction != lastSelectedAction)
            {
                BgToolbar.instance.DeactivateAllGlows();
                lastSelectedAction = currentAction;
                BgToolbar.instance.AnimateToolButton(BgToolbar.instance.GetToolButton(currentAction).button.transform.GetChild(0).gameObject, true);
            }
            BgToolbar.instance.GetToolButton(currentAction).glow.gameObject.SetActive(true);
            BgToolbar.instance.SelectButton(currentAction);
        }

        // A single pass both unlocks the objects for ia and applies the vacuum chunk rule below.
        foreach (BgInteractable ia2 in BgInteractableCollection.instance.interactablsObjects)
        {
            if (ia2.action == ia)
            {
                if (ia2.interactable.GetComponent<BgInteractableObject>())
                {
                    ia2.interactable.GetComponent<BgInteractableObject>().allowAction = state;
                }
            }

            // This check runs for any ia, not just VACUUM; with ia BRUSH and state true, vacuum
            // chunks get false, which DisableInteractableObjects had already set.
            if (ia2.action == InteractableAction.VACUUM)
            {
                if (ia2.interactable.GetComponent<BgInteractableObject>())
                {
                    //Do not allow chuncks to be picked with vacuum when in zoom zone
                    if (ia2.interactable.GetComponent<BgInteractableObject>().size == CleaningSize.CHUNK)
                    {
                        if (ia2.interactable.GetComponent<BgInteractableObject>().inScene)
                        {
                            // A chunk in the scene gets !state only while no zoom zone is open;
                            // with a zone open it keeps the value from the check above (true when
                            // ia is VACUUM).
                            if (!ZoomZoneController.instance.isSomethingOpened())
                            {
                                ia2.interactable.GetComponent<BgInteractableObject>().allowAction = !state;
                            }
                        }
                        else
                        {
                            // Chunks not in the scene get !state whether or not a zoom zone is
                            // open.
                            ia2.interactable.GetComponent<BgInteractableObject>().allowAction = !state;
                        }
                    }
                }
            }
        }


    }

    /// <summary>
    /// Matches on itemName among PICK, MOVE and DRAG entries only, and stops at the first match, so
    /// duplicate names beyond the first are left unchanged.
    /// </summary>
    public void SetObjectInteraction(string itemName, bool state)
    {
        foreach (BgInteractable ia in BgInteractableCollection.instance.interactablsObjects)
        {
            if (ia.action == InteractableAction.PICK || ia.action == InteractableAction.MOVE || ia.action == InteractableAction.DRAG)
            {
                if (ia.interactable.GetComponent<BgInteractableObject>())
                {
                    if (ia.itemName == itemName)
                    {
                        ia.interactable.GetComponent<BgInteractableObject>().allowAction = state;
                        // Both the component and the collection entry carry an allowAction flag,
                        // and this method keeps the two in step.
                        ia.allowAction = state;
                        break;
                    }

                }
            }
        }
    }

    /// <summary>
    /// Matches on objectName and does not stop, so every matching entry is changed.
    /// </summary>
    public void SetObjectColliders(string objectName, bool state)
    {
        foreach (BgInteractable ia in BgInteractableCollection.instance.interactablsObjects)
        {
            if (ia.interactable.GetComponent<BgInteractableObject>())
            {
                if (ia.objectName == objectName)
                {
                    BoxCollider2D check = ia.interactable.gameObject.GetComponent<BoxCollider2D>();
                    // BoxCollider2D comes first; an object without one is expected to have a
                    // PolygonCollider2D.
                    if (check != null)
                    {
                        check.enabled = state;
                    }
                    else
                    {
                        ia.interactable.gameObject.GetComponent<PolygonCollider2D>().enabled = state;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the mask interaction for objects of a specific interactable action
    /// </summary>
    void SetObjectMaskSettings(InteractableAction ia, SpriteMaskInteraction smi)
    {
        foreach (BgInteractable ia2 in BgInteractableCollection.instance.interactablsObjects)
        {
            if (ia2.action == ia)
            {
                // Vacuum entries are expected to have a BgInteractableObject, since its size is
                // read without a null check.
                if (ia2.action == InteractableAction.VACUUM)
                {
                    if (ia2.interactable.GetComponent<BgInteractableObject>().size == CleaningSize.DUST)
                    {
                        if (ia2.interactable.GetComponent<SpriteRenderer>())
                        {
                            ia2.interactable.GetComponent<SpriteRenderer>().maskInteraction = smi;
                        }

                    }
                }
                else
                {
                    if (ia2.interactable.GetComponent<SpriteRenderer>())
                    {
                        ia2.interactable.GetComponent<SpriteRenderer>().maskInteraction = smi;
                    }
                }

            }
        }
    }

    /// <summary>
    /// Activates or deactivates colliders for specific interactable action object
    /// </summary>
    void SetObjectCollider(InteractableAction ia, bool state)
    {
        foreach (BgInteractable ia2 in BgInteractableCollection.instance.interactablsObjects)
        {
            if (ia2.action == ia)
            {
                if (ia2.interactable.GetComponent<Collider2D>())
                {
                    // Objects that have both BgCreateMask and SkipChangingZoomZoneLayer keep their
                    // collider as it is.
                    if (ia2.interactable.GetComponent<BgCreateMask>())
                    {
                        if (!ia2.interactable.GetComponent<SkipChangingZoomZoneLayer>())
                        {
                            ia2.interactable.GetComponent<Collider2D>().enabled = state;
                        }
                    }
                    else
                    {
                        ia2.interactable.GetComponent<Collider2D>().enabled = state;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Objects with a BgInteractableObject are changed only while their allowAction is true;
    /// objects without that component are always changed, and in both cases
    /// SkipChangingZoomZoneLayer excludes them.
    /// </summary>
    public void SetMaskColliders(bool state)
    {
        foreach (BgInteractable ia in BgInteractableCollection.instance.interactablsObjects)
        {
            if (ia.interactable.GetComponent<BgInteractableObject>())
            {
                if (ia.interactable.GetComponent<BgInteractableObject>().allowAction)
                {
                    if (ia.interactable.GetComponent<BgCreateMask>() && !ia.interactable.GetComponent<SkipChangingZoomZoneLayer>())
                    {
                        ia.interactable.GetComponent<BgCreateMask>().SetMaskColliders(state);
                    }
                }

            }
            else
            {
                if (ia.interactable.GetComponent<BgCreateMask>() && !ia.interactable.GetComponent<SkipChangingZoomZoneLayer>())
                {
                    ia.interactable.GetComponent<BgCreateMask>().SetMaskColliders(state);
                }
            }
        }
    }

    /// <summary>
    /// Disable all interactable objects and tools
    /// </summary>
    void DisableInteractableObjects()
    {
        // Both buttons are hidden only when both exist and forBuild is false.
        if (AssetBar.instance.maskingButton != null && AssetBar.instance.completeMaskingButton != null && !AssetBar.instance.forBuild)
        {
            AssetBar.instance.maskingButton.gameObject.SetActive(false);
            AssetBar.instance.completeMaskingButton.gameObject.SetActive(false);
        }

        foreach (BgInteractable ia in BgInteractableCollection.instance.interactablsObjects)
        {
            if (ia.interactable.GetComponent<BgInteractableObject>())
            {
                ia.interactable.GetComponent<BgInteractableObject>().allowAction = false;
            }

            // Inactive objects are skipped here, so their mask colliders keep whatever state they
            // had.
            if (ia.interactable.GetComponent<BgCreateMask>() && ia.interactable.gameObject.activeInHierarchy && !ia.interactable.GetComponent<SkipChangingZoomZoneLayer>())
            {
                ia.interactable.GetComponent<BgCreateMask>().SetMaskColliders(false);

            }

        }

        // Runs after the loop, so every tool is hidden whatever action comes next.
        DisableTools();
    }

    /// <summary>
    /// Each of the ten tool fields must be assigned, because the result of GetTool is used
    /// directly.
    /// </summary>
    public void DisableTools()
    {
        GetTool(CleaningTools.BRUSH).SetActive(false);
        GetTool(CleaningTools.VACUUM).SetActive(false);
        GetTool(CleaningTools.PAINT).SetActive(false);
        GetTool(CleaningTools.AIRFRESHNER).SetActive(false);
        GetTool(CleaningTools.WEBSTER).SetActive(false);
        GetTool(CleaningTools.CLOTH_AND_SPRAY).SetActive(false);
        GetTool(CleaningTools.FIX).SetActive(false);
        GetTool(CleaningTools.TROWEL).SetActive(false);
        GetTool(CleaningTools.BUGSPRAY).SetActive(false);
        GetTool(CleaningTools.LEAFBLOWER).SetActive(false);
    }

    #endregion

    #region Tools dialog
    void ActivateToolsDialog(InteractableAction ia)
    {
        // The dialog is shown through UIManager before its graphic is chosen, so
        // BgToolsDialog.instance is used right after the dialog is requested.
        UIManager.instance.showDialog.Invoke(DialogIDs.ToolsDialog);
        BgToolsDialog.instance.ActivateTollsGraphic(ia);
    }

    /// <summary>
    /// Returns each dialog tool to the position stored by SetStartingToolPosition, then clears the
    /// dialog's tools and closes it if it is showing.
    /// </summary>
    public void DeactivateToolsDialog()
    {
        if (brush != null)
        {
            if (tempBrushToolPosition != null)
            {
                brush.transform.position = tempBrushToolPosition.position;
            }
        }
        if (paint != null)
        {
            if (tempPaintToolPosition != null)
            {
                paint.transform.position = tempPaintToolPosition.position;
            }
        }
        if (vacuum != null)
        {
            if (tempVacuumToolPosition != null)
            {
                vacuum.transform.position = tempVacuumToolPosition.position;
            }
        }
        if (leafblower != null)
        {
            if (tempLeafblowerToolPosition != null)
            {
                leafblower.transform.position = tempLeafblowerToolPosition.position;
            }
        }


        if (BgToolsDialog.instance != null)
        {
            BgToolsDialog.instance.DeactivateAllTools();
        }

        if (UIManager.instance != null)
        {
            // Close is invoked only while the dialog is active in the hierarchy.
            if (BgToolsDialog.instance && BgToolsDialog.instance.gameObject.activeInHierarchy)
            {
                UIManager.instance.closeDialog.Invoke(DialogIDs.ToolsDialog);
            }
        }

        // Unlike DisableInteractableObjects, this does not check forBuild, and it expects
        // completeMaskingButton to be assigned whenever maskingButton is.
        if (AssetBar.instance.maskingButton != null)
        {
            AssetBar.instance.maskingButton.gameObject.SetActive(false);
            AssetBar.instance.completeMaskingButton.gameObject.SetActive(false);
        }
    }

    public void DeactivateToolsGraphic()
    {
        if (AssetBar.instance.maskingButton != null)
        {
            AssetBar.instance.maskingButton.gameObject.SetActive(false);
            AssetBar.instance.completeMaskingButton.gameObject.SetActive(false);
        }
    }
    #endregion

    /// <summary>
    /// Locks the zoom exit button for half a second. Two calls 0.2 s apart each start their own
    /// coroutine, and the first one unlocks the button at 0.5 s.
    /// </summary>
    public void DisableZoomZoneCloseButon()
    {
        StartCoroutine(LateDisableZoomZoneCloseButon());
    }

    IEnumerator LateDisableZoomZoneCloseButon()
    {
        if (GameplayScreen.instance)
        {
            GameplayScreen.instance.exitZoomZoneButton.interactable = false;
        }

        // The button is read again after the wait, so an instance that no longer exists is skipped
        // instead of being used.
        yield return new WaitForSeconds(0.5f);

        if (GameplayScreen.instance)
        {
            GameplayScreen.instance.exitZoomZoneButton.interactable = true;
        }
    }

    /// <summary>
    /// The 0.3-second wait lets the tool settle before its position is captured. A later activation
    /// overwrites the stored position but keeps the same marker object.
    /// </summary>
    IEnumerator SetStartingToolPosition(CleaningTools cleaningTool)
    {
        yield return new WaitForSeconds(0.3f);

        if (cleaningTool == CleaningTools.BRUSH)
        {
            // The marker GameObject is created once per tool and reused, so repeated activations
            // do not add more scene objects.
            if (tempBrushToolPosition == null) tempBrushToolPosition = new GameObject("BrushStartPosition").transform;
            tempBrushToolPosition.position = brush.transform.position;
        }
        else if (cleaningTool == CleaningTools.PAINT)
        {
            if (tempPaintToolPosition == null) tempPaintToolPosition = new GameObject("PaintStartPosition").transform;
            tempPaintToolPosition.position = paint.transform.position;
        }
        else if (cleaningTool == CleaningTools.VACUUM)
        {
            if (tempVacuumToolPosition == null) tempVacuumToolPosition = new GameObject("VacuumStartPosition").transform;
            tempVacuumToolPosition.position = vacuum.transform.position;
        }
        else if (cleaningTool == CleaningTools.LEAFBLOWER)
        {
            if (tempLeafblowerToolPosition == null) tempLeafblowerToolPosition = new GameObject("LeafblowerStartPosition").transform;
            tempLeafblowerToolPosition.position = leafblower.transform.position;
        }
    }
}
