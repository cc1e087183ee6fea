/*
 * Central input hub that survives scene loads. Each press raycasts the pointer, notifies
 * registered minigame listeners, and picks the InteractableCollection under it. That collection's
 * active members then get MouseDown, MouseDrag and MouseUp as the press is held and released.
 * Release classifies clicks and counts misclicks in hidden-object levels. Enabling and disabling
 * toggle the controller object, the zoom flag and a UI blocker; a timed disable blocks re-enabling
 * until its delay expires. Zoom and pan calls pass straight to CameraMoveController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Interfaces.Interactable;
using Interfaces.Inventory;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class InputManager : MonoBehaviour
{
	private Controller controller;
	public static InputManager instance;

	public Camera staticCamera;

	public GameObject UI_blocker;

	private float clickAllowedTime = 0.25f;

	public float clickDelta = 5f;

	public float levelZ;

	public bool shake;

	private Vector2 oldMouseAxis;

	private List<float> shakeTimes;

	public static Camera mainCam;
	public static Transform mainCamTransform;

	private BG_TutorialObject tempTutorialObject;

	private bool timedDisable;

	public UnityEvent systemBackButton;

	public List<MiniGameInputController> miniGameInputControllers;

	private void Start()
	{
		this.isHolding = false;
		InputManager.mainCam = Camera.main;
		InputManager.mainCamTransform = mainCam.transform;
		this.SetControllerForPlatform();
		this.shakeTimes = new List<float>();
	}

	private void Awake()
	{
		// MiniGameInputController.OnEnable adds to the list created below, so this Awake must run
		// before any such listener is enabled.
		InputManager.instance = this;
		UnityEngine.Object.DontDestroyOnLoad(this);
		this.miniGameInputControllers = new List<MiniGameInputController>();
	}

	public Controller GetController()
	{
		return this.controller;
	}

	private void SetControllerForPlatform()
	{
		// Clones a fresh empty object as a child of this one; the clone hosts the PcController.
		GameObject inputsControllersTransform = Instantiate(new GameObject(), this.transform);
		this.controller = inputsControllersTransform.AddComponent<PcController>();
		inputsControllersTransform.name = "PcController";
	}

	public void EnableInputs()
	{
		// A pending timed disable takes precedence; EnableTimedDisableInputs clears the flag
		// before calling here.
		if (this.timedDisable)
		{
			return;
		}
		this.controller.gameObject.SetActive(true);
		// The zoom flag is set only when no zoom zones are open. It stays off while the
		// achievements dialog is open.
		if (ZoomZoneController.instance.zoomZones.Count <= 0)
		{
			if (UIManager.instance.IsCurrentlyOpenDialog(DialogIDs.AchievementsDialog, false))
			{
				CameraMoveController.zoomEnabled = false;
			}
			else
			{
				CameraMoveController.zoomEnabled = true;
			}
		}
		if ((UnityEngine.Object)this.UI_blocker != null)
		{
			this.UI_blocker.SetActive(false);
		}
	}

	public void DisableInputs()
	{
		this.controller.gameObject.SetActive(false);
		CameraMoveController.zoomEnabled = false;
		if ((UnityEngine.Object)this.UI_blocker != null)
		{
			this.UI_blocker.SetActive(true);
		}
	}

	public void DisableInputs(float delay)
	{
		base.StartCoroutine(this.LateDisableInput(delay));
	}

	private IEnumerator LateDisableInput(float delay)
	{
		yield return new WaitForSeconds(delay);

		this.DisableInputs();

		yield break;
	}

	public bool isBlockerActive()
	{
		// True while the controller object is active, meaning inputs are enabled.
		return this.controller.gameObject.activeSelf;
	}

	public void DisableInputsForAnimationTime(AnimationClip animationClip)
	{
		float time = animationClip.length;
		this.DisableInputsForDuration(time);
	}

	public void DisableInputsForAnimationTime(AnimationClip animationClip, float speed)
	{
		// Playback speed shortens the wait: a 2 s clip at speed 2 blocks input for 1 s.
		float time = animationClip.length / speed;
		this.DisableInputsForDuration(time);
	}

	public void DisableInputsForDuration(float secounds)
	{
		this.timedDisable = true;
		this.DisableInputs();
		// Cancels any earlier pending re-enable on this component, so the latest duration wins. A
		// 2 s call followed by a 0.5 s call re-enables after 0.5 s.
		base.CancelInvoke();
		base.Invoke("EnableTimedDisableInputs", secounds);
	}

	public void EnableTimedDisableInputs()
	{
		this.timedDisable = false;
		this.EnableInputs();
	}

	public void SystemBackButton()
	{
		if (this.systemBackButton == null)
		{
			// Creates an empty event when none is assigned, so Invoke always has a target.
			this.systemBackButton = new UnityEvent();
		}
		this.systemBackButton.Invoke();

		if (this.controller.gameObject.activeSelf)
		{
			ZoomZoneController.instance.CloseLastZoomZone(true);
		}
	}

	// input

	public void Pressed(Vector3 position)
	{
        // Press position, time and hit are kept for the click test in Relesed.
        this.pressedPosition = position;
        this.pressedTime = Time.realtimeSinceStartup;

        this.pressedObject = this.RaycastCollider2d(position);

        // Listeners receive every press, even one that misses all interactables.
        for (int i = 0; i < this.miniGameInputControllers.Count; i++) {
	        this.miniGameInputControllers[i].Pressed(position, pressedObject);
        }

		this.activeInteractableCollection = this.RaycastInteractable(position);

		if (this.activeInteractableCollection == null) 
			return;

		foreach (InteractableObject interactableObject in this.activeInteractableCollection.interactables)
		{
			if (interactableObject.isActive)
			{
				// Exact type comparison, so subclasses of DraggableObject do not set isHolding.
				if (interactableObject.GetType() == typeof (DraggableObject)) 
					this.isHolding = true;
				interactableObject.MouseDown(position);
			}
		}
	}
	public void MiniGameSkipped(string miniGameId) {
		for (int i = 0; i < this.miniGameInputControllers.Count; i++) {
			this.miniGameInputControllers[i].MiniGameSkipped(miniGameId);
		}
	}

	public void Relesed(Vector3 position)
	{
		RaycastHit2D rch = RaycastCollider2d(position);
		if (rch.collider != null)
		{
			Debug.Log("Clicked: " + rch.collider.gameObject.name);
		}
		float timeFromPressed = Time.realtimeSinceStartup - pressedTime;
		float clickDiff = Vector3.SqrMagnitude(pressedPosition - position);
		// A click needs the same hit, under 0.25 s, and squared movement below clickDelta. A press
		// at (100,100) released at (101,102) has squared movement 5, which is not below 5, so it
		// is not a click.
		bool isClick = rch == pressedObject && timeFromPressed < clickAllowedTime && clickDiff < clickDelta;
		
		for (int i = 0; i < this.miniGameInputControllers.Count; i++) {
			this.miniGameInputControllers[i].Released(position, isClick, rch);
		}

		if (!this.isDrag) {
			// Outside a drag in a hidden-object level, a press on nothing or on a collider without
			// BgInteractableObject counts as a misclick.
			if (HOLevelOrder.instance.GetLevelHoType() != HO_Type.NONE &&
			    (this.pressedObject.collider == null || this.pressedObject.collider.GetComponent<BgInteractableObject>() == null)) {
				Debug.Log("Pressed object: " + (this.pressedObject.collider != null ? (object)this.pressedObject.collider.gameObject : "nothing") + " added to misclick count");
				BgMisclickController.instance.AddToMisclick();
			}
		} else {
			// Clearing isDrag ends the DragTimer loop on its next frame. A drag shorter than 0.21
			// s also counts as a misclick.
			isDrag = false;
			if (draggingTime < 0.21f && HOLevelOrder.instance.GetLevelHoType() != HO_Type.NONE) {
				Debug.Log("Dragging click, adding to misclick");
				BgMisclickController.instance.AddToMisclick();
			}
		}

		if (this.activeInteractableCollection == null) 
			return;

		foreach (InteractableObject interactableObject in this.activeInteractableCollection.interactables)
		{
			if (interactableObject.isActive)
			{
				// isHolding is cleared only when at least one active interactable receives
				// MouseUp.
				this.isHolding = false;
				interactableObject.MouseUp(position);
			}
		}
	}

	private RaycastHit2D RaycastCollider2d(Vector3 pos)
	{
		return Physics2D.Raycast((Vector2)mainCam.ScreenToWorldPoint(pos), Vector2.zero);
	}

	public bool isHolding;
	public Vector3 pressedPosition;
	private RaycastHit2D pressedObject;
	private bool isDrag = false;

	private float draggingTime = 0;
	private float pressedTime;
	private Coroutine draggingTimerCoroutine;
	public bool IsHolding()
	{
		return this.isHolding;
	}

	public void Holding(Vector3 position) {
		for (int i = 0; i < this.miniGameInputControllers.Count; i++) {
			this.miniGameInputControllers[i].Holding(position);
		}

		if (this.activeInteractableCollection == null) 
			return;

		//Iterate throug every interactable and try to move them
		//if they are not MovableInteractable, nothing will happen
		foreach (InteractableObject interactableObject in this.activeInteractableCollection.interactables)
		{
			if (interactableObject.isActive)
				interactableObject.MouseDrag(position);
		}

        Vector2 now_mouse_axis = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
        // A shake is a sign flip of the horizontal mouse axis between frames, with both readings
        // nonzero.
        this.shake =  Mathf.Sign(now_mouse_axis.x) != Mathf.Sign(oldMouseAxis.x) && oldMouseAxis.x!=0 && now_mouse_axis.x!=0;
        oldMouseAxis = now_mouse_axis;
        if (shake)
            OneShake();

        if (!isDrag)
        {
	        // A drag starts once the pointer is more than 1 unit from the press position;
	        // DragTimer then measures it.
	        if (Vector2.Distance(pressedPosition, position) > 1f)
	        {
		        this.isDrag = true;
		        this.draggingTimerCoroutine = StartCoroutine(DragTimer());
	        }
        }
    }

	private IEnumerator DragTimer()
	{
		this.draggingTime = 0f;
		while (this.isDrag)
		{
			this.draggingTime += Time.deltaTime;
			yield return null;
		}

		this.draggingTimerCoroutine = null;
	}

	public bool isHoldingSomething() {
		if (this.activeInteractableCollection == null) 
			return false;

		foreach (InteractableObject interactableObject in this.activeInteractableCollection.interactables)
		{
			if (interactableObject.isActive)
				if(interactableObject.GetType() == typeof (DraggableObject)) return true;
		}
        return false;
		
	}


	public static bool isZooming = false;
	/// <summary>
	/// Starts false; StartZooming does nothing until other code sets it.
	/// </summary>
	public static bool canZoom = false;
	public void StartZooming(Vector3 direction)
	{
		if (InputManager.canZoom)
		{
			InputManager.isZooming = true;
			CameraMoveController.instance.SetZoomDirection(direction);
		}
	}


	public void ZoomBy(float value)
	{
		CameraMoveController.instance.ChangeOrtographicSizeBy(value);
	}

	public void ZoomEnded()
	{
		InputManager.isZooming = false;
		CameraMoveController.instance.StopZoom();
	}

	public bool IsZoomEnabled()
	{
		return CameraMoveController.instance.IsZoomEnabled();
	}

	public void MoveCameraBy(Vector3 value)
	{
		CameraMoveController.instance.MoveBy(value);
	}

	//Shake

	void OneShake()
	{
        shakeTimes.Add(Time.realtimeSinceStartup);
		// Keeps the five most recent flip times. A sixth drops the oldest; if the five remaining
		// span under 0.7 s, a shake is reported. Flips every 0.1 s report on the sixth flip and on
		// each one after.
		if (shakeTimes.Count > 5)
		{
			shakeTimes.RemoveAt(0);
			if (this.shakeTimes[this.shakeTimes.Count - 1] - this.shakeTimes[0] < 0.7f)
			{
				InteractionController.instance.CameraShaked();
			}
		}
	}

	public void MoveWithInput()
	{
		// Reached from Background.MouseDrag; panning behaviour lives in the controller's PanMove.
		this.controller.PanMove();
	}

	private InteractableCollection activeInteractableCollection;
	/// <summary>
	/// Overrides the target collection until the next Pressed replaces it.
	/// </summary>
	public void SetActiveInteractableCollection (InteractableCollection interactableCollection) {
		this.activeInteractableCollection = interactableCollection;
	}

	private Interfaces.Interactable.InteractableCollection RaycastInteractable(Vector3 pos)
	{
		// A zero-direction ray acts as a point test at the pointer's world position.
		RaycastHit2D hit = Physics2D.Raycast((Vector2)mainCam.ScreenToWorldPoint(pos), Vector2.zero);

		if (hit.collider != null && hit.transform.GetComponent<InteractableCollection>() != null) {
			return hit.transform.GetComponent<InteractableCollection>();
		}

		return null;
	}
}
