/*
 * Gives a scene object an action that runs when the player clicks it, then reports completion to
 * the shared managers. OnInteractableClick plays sound and particles and removes the collider if
 * set, then fires the collection's click callbacks. Immediate actions then mark the object done;
 * tool actions instead pass it to a tool's BgOnClickObjectAnimation. InteractableObjectDone marks
 * the object done once, updates the progress bar and collection state, and disables or switches
 * toolbar tools when no unfinished objects remain for the current action. OnEnable subscribes to
 * the collection's click callback once the collection exists, and OnDisable unsubscribes.
 */
using UnityEngine;
using MyBox;
using System.Collections;
using System;

public class BgInteractableObject : MonoBehaviour
{
    /// <summary>
    /// Chooses which branch of OnInteractableClick runs and which inspector fields are shown.
    /// </summary>
    public InteractableAction action;
    [ConditionalField(nameof(action), false, InteractableAction.PAINT)]
    public Color paintColor;
    [ConditionalField(nameof(action), false, InteractableAction.VACUUM)]
    public CleaningSize size;
    [Space(10)]
    [Header("----------PARTICLE-----------")]
    public bool playOnClick;
    [ConditionalField("playOnClickParticle")]
    public float particleDelay;
    [Header("-------COLLIDER & SPRITE-------")]
    public bool disableOnClick;
    [ConditionalField("destroyOnClick")]
    public float destroyDelay;
    [ReadOnly]
	public bool allowAction = true;
	[ReadOnly]
    public bool isDone = false;
    [ConditionalField(nameof(action), false, InteractableAction.WEBSTER)]
    public WebPosition webPosition = WebPosition.DOWN;
    [ConditionalField(nameof(size), false, CleaningSize.CHUNK)]
    public bool inScene = true;

    //Event
    public delegate void AchievementIncrement(GoalType goalType, int amount);
    /// <summary>
    /// Raised with amount 1 and the goal type matching the action; being static, each listener
    /// hears clicks from all interactable objects.
    /// </summary>
    public static event AchievementIncrement OnAchievementIncrement;

    // Start is called before the first frame update
    void Start()
    {

    }
    private void OnEnable()
    {
        // A coroutine is used because the collection singleton may not be set yet when this object
        // is enabled; it waits frame by frame before subscribing.
        StartCoroutine(LateOnInteractableClickAddAction());
    }

    IEnumerator LateOnInteractableClickAddAction()
    {
        yield return new WaitUntil(() => BgInteractableCollection.instance != null);
        BgInteractableCollection.instance.onInteractableClickAction += OnInteractableClickActionCall;
    }

    private void OnDisable()
    {
        // Checked because the collection may already be gone when this object is disabled.
        if (BgInteractableCollection.instance)
            BgInteractableCollection.instance.onInteractableClickAction -= OnInteractableClickActionCall;
    }
    private void OnInteractableClickActionCall()
    {

    }
    /// <summary>
    /// Calling when clicking on obj via finger
    /// </summary>
    public void OnInteractableClick()
    {
        // Called on every click, before any action-specific handling.
        BgInteractableController.instance.DisableZoomZoneCloseButon();
        if (action == InteractableAction.PICK)
        {
            if(SoundManager.instance)
                SoundManager.instance.PlaySound(SoundItem.item_collect);
        }
        if (playOnClick)
        {
            // Runs separately so the particle waits particleDelay seconds without delaying the
            // rest of this click.
            StartCoroutine(nameof(ILateParticlePlay));
        }
        if (disableOnClick)
        {
            // The collider is destroyed at once inside the coroutine, so the object cannot be
            // clicked again while destroyDelay runs before its sprite is hidden.
            StartCoroutine(nameof(DisableInteractableObject));
        }
        if (BgInteractableCollection.instance)
        {
            // The general callback reaches every subscribed interactable, this one included; the
            // second callback receives this object.
            BgInteractableCollection.instance.onInteractableClickAction();
            BgInteractableCollection.instance.onInteractableObjectClickAction(this);
        }
        // PICK, MOVE, DRAG, BRUSH, VACUUM, PAINT and LEAFBLOWER complete the object here; the
        // other actions only start a tool animation given this object. The achievement event fires
        // even when InteractableObjectDone ignores the call because the object is already done or
        // not allowed.
        switch (action)
        {
            case InteractableAction.PICK:
                InteractableObjectDone();
                OnAchievementIncrement?.Invoke(GoalType.PICK, 1);
                break;

            case InteractableAction.MOVE:
                InteractableObjectDone();
                OnAchievementIncrement?.Invoke(GoalType.MOVE, 1);
                break;

            case InteractableAction.DRAG:
                InteractableObjectDone();
                OnAchievementIncrement?.Invoke(GoalType.DRAG, 1);
                break;

            case InteractableAction.BRUSH:
                InteractableObjectDone();
                OnAchievementIncrement?.Invoke(GoalType.BRUSH, 1);
                break;

            case InteractableAction.VACUUM:
                InteractableObjectDone();
                OnAchievementIncrement?.Invoke(GoalType.VACUUM, 1);
                break;

            case InteractableAction.PAINT:
                InteractableObjectDone();
                OnAchievementIncrement?.Invoke(GoalType.PAINT, 1);
                break;
            case InteractableAction.LEAFBLOWER:
                InteractableObjectDone();
                OnAchievementIncrement?.Invoke(GoalType.LEAFBLOWER, 1);
                break;

            case InteractableAction.AIRFRESHENER:
                BgInteractableController.instance.GetTool(CleaningTools.AIRFRESHNER).GetComponent<BgOnClickObjectAnimation>().PlayAnimation(gameObject.transform, this);
                OnAchievementIncrement?.Invoke(GoalType.AIRFRESHENER, 1);
                break;

            case InteractableAction.BUGSPRAY:
                BgInteractableController.instance.GetTool(CleaningTools.BUGSPRAY).GetComponent<BgOnClickObjectAnimation>().PlayAnimation(gameObject.transform, this);
                OnAchievementIncrement?.Invoke(GoalType.BUGSPRAY, 1);
                break;

            case InteractableAction.CLOTHSPRAY:
                BgInteractableController.instance.GetTool(CleaningTools.CLOTH_AND_SPRAY).GetComponent<BgOnClickObjectAnimation>().PlayAnimation(gameObject.transform, this);
                OnAchievementIncrement?.Invoke(GoalType.CLOTHSPRAY, 1);
                break;

            case InteractableAction.FIX:
                BgInteractableController.instance.GetTool(CleaningTools.FIX).GetComponent<BgOnClickObjectAnimation>().PlayAnimation(gameObject.transform, this);
                OnAchievementIncrement?.Invoke(GoalType.FIX, 1);
                break;

            case InteractableAction.TROWEL:
                BgInteractableController.instance.GetTool(CleaningTools.TROWEL).GetComponent<BgOnClickObjectAnimation>().PlayAnimation(gameObject.transform, this);
                OnAchievementIncrement?.Invoke(GoalType.TROWEL, 1);
                break;

            case InteractableAction.WEBSTER:
                // Any webPosition other than DOWN or UP plays no animation, but the achievement is
                // still counted.
                if (webPosition == WebPosition.DOWN)
                    BgInteractableController.instance.GetTool(CleaningTools.WEBSTER).GetComponent<BgOnClickObjectAnimation>().PlayAnimation(gameObject.transform, this, -1);
                else if (webPosition == WebPosition.UP)
                    BgInteractableController.instance.GetTool(CleaningTools.WEBSTER).GetComponent<BgOnClickObjectAnimation>().PlayAnimation(gameObject.transform, this, 0);
                OnAchievementIncrement?.Invoke(GoalType.WEBSTER, 1);
                break;
        }
    }
    /// <summary>
    /// Only DRAG objects with allowAction react: the first child whose name contains "glow" is
    /// shown and moved onto DragLayer.
    /// </summary>
    private void OnMouseDown()//interactable objects should have circle collider component 
    {
        if (action != InteractableAction.DRAG)
            return;
		if(!allowAction)
			return;
		for(int i = 0; i < transform.childCount; i++)
		{
			// Case-insensitive match, e.g. "Glow_Left" matches; only the first matching child is
			// handled.
			if(transform.GetChild(i).name.ToLower().Contains("glow"))
			{
				transform.GetChild(i).gameObject.SetActive(true);
				// A glow child without a SpriteRenderer is still shown; only its sorting is left
				// unchanged.
				if(!transform.GetChild(i).GetComponent<SpriteRenderer>())
					break;
				if(GetComponent<BgTransform>())
				{
					// One above the BgTransform's mouseDownSortingOrder, so the glow sorts just
					// over that order on the same DragLayer.
					transform.GetChild(i).GetComponent<SpriteRenderer>().sortingOrder = GetComponent<BgTransform>().mouseDownSortingOrder + 1;
					transform.GetChild(i).GetComponent<SpriteRenderer>().sortingLayerName = "DragLayer";	
					
				}
				else
				{
					// Without a BgTransform, a fixed order of 16 is used on the same layer.
					transform.GetChild(i).GetComponent<SpriteRenderer>().sortingOrder = 16;
					transform.GetChild(i).GetComponent<SpriteRenderer>().sortingLayerName = "DragLayer";
				}
				break;
			}
		}
    }
    private void OnMouseUp()
    {
        // Hides the same first glow child; unlike OnMouseDown this does not check allowAction.
        if (action != InteractableAction.DRAG)
            return;
		for(int i = 0; i < transform.childCount; i++)
		{
			if(transform.GetChild(i).name.ToLower().Contains("glow"))
			{
				transform.GetChild(i).gameObject.SetActive(false);
				break;
			}
		}
    }

    /// <summary>
    /// Finds this object's entry in the collection by GameObject name; if several entries share the
    /// name, only the first is used. An unfinished object first gets a pointer on the brush tool,
    /// then, two seconds later, a pointer on the spot to brush.
    /// </summary>
    public void BrushHint()
    {
		Debug.Log("Brush_Hint_0");
        foreach (var item in BgInteractableCollection.instance.interactablsObjects)
        {
            if (item.interactable.name.Equals(gameObject.name))
            {
				Debug.Log("Brush_Hint_1");
                // An already finished object gets no hint at all.
                if (item.isDone)
                    break;
				Debug.Log("Brush_Hint_2");
				// With no configured hint target, the pointer goes to child 0 of the brush tool's
				// child 1.
				if(BgToolsDialog.instance.brushToolHintTarget == null)
				{
					HintHandController.instance.ShowPointerClickOnPosition(BgToolsDialog.instance.brushTool.transform.GetChild(1).GetChild(0).gameObject);
				}
				else
				{
					HintHandController.instance.ShowPointerClickOnPosition(BgToolsDialog.instance.brushToolHintTarget.gameObject);
				}
               	// With a BgCreateMask but no maskHolder, only the tool pointer is shown.
               	if(GetComponent<BgCreateMask>())
				{
					Debug.Log("Brush_Hint_3");
					if(GetComponent<BgCreateMask>().maskHolder == null)
						break;
					// Fewer mask children than neededToBeRemoved / 1.3 (rounded) sends the hint to
					// the first remaining child. E.g. neededToBeRemoved 13 gives 10, so with 8
					// children left it points at child 0, and with 12 left it points at the object
					// itself.
					if(GetComponent<BgCreateMask>().maskHolder.transform.childCount < Mathf.RoundToInt(GetComponent<BgCreateMask>().neededToBeRemoved / 1.3f))
					{
						StartCoroutine(LateBrushHint(GetComponent<BgCreateMask>().maskHolder.transform.GetChild(0).gameObject));
						// Returning here ends the search just as the break below does, since
						// nothing follows the loop.
						return;
					}
					StartCoroutine(LateBrushHint(gameObject));
				}
				else
					StartCoroutine(LateBrushHint(gameObject));
				break;
            }
        }

    }
	IEnumerator LateBrushHint(GameObject go)
	{
		// Two seconds after the tool pointer appears, the pointer is moved to go.
		yield return new WaitForSeconds(2);
		HintHandController.instance.ShowPointerClickOnPosition(go);
	}
    /// <summary>
    /// Setting the state of object update on Interactable Manager
    /// </summary>
    public void SetActionState(bool state)
    {
        // Same effect as SetAllowState.
        allowAction = state;
    }

    /// <summary>
    /// calling when objecst action completed
    /// </summary>
    public void InteractableObjectDone()
    {
        // Acts at most once per object: later calls, or any call while allowAction is false,
        // change nothing.
        if (allowAction && !isDone)
        {
            isDone = true;
            //Updating progress bar
            if (GameplayScreen.instance != null)
            {
                GameplayScreen.instance.UpdateProgressBar();
            }

            //Updating state of object in Collection (checking if its completed or not)
            if (BgInteractableCollection.instance != null)
            {
                BgInteractableCollection.instance.UpdateIntreractableobjectState(this.gameObject);
            }

            //Checking if there is this action in level, if not turning off the tool
            if (BgToolbar.instance != null)
            {
                // PICK, MOVE and DRAG count as one shared tool. It stays enabled while any
                // unfinished object uses any of the three, and all three are removed from
                // activeActions together when none remain.
                if (BgInteractableController.instance.currentAction == InteractableAction.PICK || BgInteractableController.instance.currentAction == InteractableAction.MOVE || BgInteractableController.instance.currentAction == InteractableAction.DRAG)
                {
                    bool active = false;
                    foreach (var item in BgInteractableCollection.instance.interactablsObjects)
                    {
                        if (item.action == InteractableAction.PICK || item.action == InteractableAction.MOVE || item.action == InteractableAction.DRAG)
                        {
                            if (item.isDone == false)
                            {
                                active = true;
                                break;
                            }
                        }
                    }
                    // The button is made non-interactable, and its disabled overlay shown, exactly
                    // when no unfinished object remains for the tool.
                    BgToolbar.instance.GetToolButton(BgInteractableController.instance.currentAction).button.interactable = active;
                    BgToolbar.instance.GetToolButton(BgInteractableController.instance.currentAction).disabled.gameObject.SetActive(!active);
                    if (active == false)
                    {
                        BgToolbar.instance.activeActions.Remove(InteractableAction.PICK);
                        BgToolbar.instance.activeActions.Remove(InteractableAction.MOVE);
                        BgToolbar.instance.activeActions.Remove(InteractableAction.DRAG);
                        // If other actions remain, the first one is selected; if none remain, the
                        // current tool button's child animation is turned off without closing the
                        // tools dialog.
                        if (BgToolbar.instance.activeActions.Count > 0)
                        {
                            //select other tool
                            Debug.Log("InteractableObjectDone -> AutomaticSelectTool -> " + BgToolbar.instance.activeActions[0]);
                            BgInteractableCollection.instance.AutomaticSelectTool(BgToolbar.instance.activeActions[0]);
                        }
                        else if (BgToolbar.instance.activeActions.Count == 0)
                            BgToolbar.instance.AnimateToolButton(BgToolbar.instance.GetToolButton(BgInteractableController.instance.currentAction).button.transform.GetChild(0).gameObject, false);
                    }
                }
                else
                {
                    //Checking if object uses same action as current action at the moment
                    bool active = false;
                    foreach (var item in BgInteractableCollection.instance.interactablsObjects)
                    {
                        // For any other tool, the button stays enabled while an unfinished object
                        // uses exactly the current action.
                        if (item.action == BgInteractableController.instance.currentAction)
                        {
                            if (item.isDone == false)
                            {
                                active = true;
                                break;
                            }
                        }
                    }

                    //deactivating current tool
                    BgToolbar.instance.GetToolButton(BgInteractableController.instance.currentAction).button.interactable = active;
                    BgToolbar.instance.GetToolButton(BgInteractableController.instance.currentAction).disabled.gameObject.SetActive(!active);
                    if (active == false)
                    {
                        //deactivating tool
                        BgToolbar.instance.activeActions.Remove(BgInteractableController.instance.currentAction);
                        if (BgToolbar.instance.activeActions.Count > 0)
                        {
                            //At 2 step of leaf blower, when it destroyed before picking, leaves only leaf blower shared tool as active, should select PICK tool
                            bool picktool = false;
                            // When PICK is still active it is chosen over activeActions[0];
                            // otherwise the first remaining action is selected.
                            foreach (InteractableAction action in BgToolbar.instance.activeActions)
                            {
                                if (action == InteractableAction.PICK)
                                {
                                    picktool = true;
                                    break;
                                }
                            }
                            //select other tool
                            if (picktool)
                            {
                                Debug.Log("InteractableObjectDone -> AutomaticSelectTool -> default");
                                BgInteractableCollection.instance.AutomaticSelectTool(InteractableAction.PICK);
                            }
                            else
                            {
                                Debug.Log("InteractableObjectDone -> AutomaticSelectTool -> not default ->" + BgToolbar.instance.activeActions[0]);
                                BgInteractableCollection.instance.AutomaticSelectTool(BgToolbar.instance.activeActions[0]);
                            }
                        }
                        else if (BgToolbar.instance.activeActions.Count == 0)
                        {
                            // With no actions left at all, the button animation stops and the
                            // tools dialog is closed.
                            BgToolbar.instance.AnimateToolButton(BgToolbar.instance.GetToolButton(BgInteractableController.instance.currentAction).button.transform.GetChild(0).gameObject, false);
                            BgInteractableController.instance.DeactivateToolsDialog();
                        }
                    }
                }
            }

            //Dreactivating collider
            if (action == InteractableAction.MOVE)
            {
                // A finished MOVE object keeps its collider component, but it is disabled so the
                // object no longer receives clicks.
                if (GetComponent<Collider2D>())
                {
                    GetComponent<Collider2D>().enabled = false;
                }
            }
        }
    }
    /// <summary>
    /// Method for playing particle effect on objects click
    /// </summary>
    IEnumerator ILateParticlePlay()
    {
        // particleDelay is in seconds, counted from the click.
        yield return new WaitForSeconds(particleDelay);
        if (BgInteractableController.instance != null)
        {
            BgInteractableController.instance.ShowParticleOnLocation(this.gameObject.transform.position);
        }
    }
    IEnumerator DisableInteractableObject()
    {
        if (GetComponent<Collider2D>())
        {
            // Unity applies Destroy at the end of the current frame.
            Destroy(GetComponent<Collider2D>());
        }
        yield return new WaitForSeconds(destroyDelay);
        // Only the first SpriteRenderer found on this object or its children is hidden; the
        // GameObject itself stays active.
        if (GetComponentInChildren<SpriteRenderer>())
        {
            GetComponentInChildren<SpriteRenderer>().enabled = false;
        }
    }
    /// <summary>
    /// Same effect as SetActionState.
    /// </summary>
    public void SetAllowState(bool state)
    {
        allowAction = state;
    }
}
