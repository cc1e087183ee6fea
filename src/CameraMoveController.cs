/*
 * Drives the orthographic main camera: panning and zooming with momentum, limited to a registered
 * background collider's bounds. MoveBy and ChangeOrtographicSizeBy each keep a rolling window of
 * the last three changes. On release, StopMove and StopZoom sum that window, scale it and hand it
 * to the Scrolling or ZoomVelocity coroutine, which eases the camera further. MoveCameraToPosition
 * runs a separate eased move in two phases: zoom out to the widest size, then zoom in on the
 * target. Static moveEnabled and zoomEnabled gate user input, and the constructor publishes the
 * instance other scripts call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CameraMoveController : MonoBehaviour
{
	/// <summary>
	/// Assigns the singleton at construction, in edit mode too because of ExecuteInEditMode; the
	/// last constructed instance wins.
	/// </summary>
	public CameraMoveController()
	{
		CameraMoveController.instance = this;
	}

	private void Start()
	{
		// Most methods read mainCamTransform, so they need Start to have run first.
		this.mainCamTransform = this.mainCam.transform;
		this.SetupForZoom();
	}

	private void OnEnable()
	{
		base.StartCoroutine(this.LateOnEnable());
	}

	/// <summary>
	/// Subscribes IsHinted only after 0.3 s; if HintManager.instance is still unset by then, no
	/// subscription is made.
	/// </summary>
	private IEnumerator LateOnEnable()
	{
		yield return new WaitForSeconds(0.3f);
		if (HintManager.instance)
		{
			HintManager hintManager = HintManager.instance;
			hintManager.onHintAction = (UnityEngine.Events.UnityAction)Delegate.Combine(hintManager.onHintAction, new UnityEngine.Events.UnityAction(this.IsHinted));
		}
		yield break;
	}

	private void OnDisable()
	{
		if (HintManager.instance)
		{
			HintManager hintManager = HintManager.instance;
			// Delegate.Remove matches a new delegate with the same target and method, so this
			// detaches the handler added in LateOnEnable.
			hintManager.onHintAction = (UnityEngine.Events.UnityAction)Delegate.Remove(hintManager.onHintAction, new UnityEngine.Events.UnityAction(this.IsHinted));
		}
	}

	private void ModeChanged()
	{
	}

	/// <summary>
	/// On a hint, ends the current pan and halts inertial scrolling so momentum no longer moves the
	/// camera.
	/// </summary>
	private void IsHinted()
	{
		this.startMove = false;
		if (this.velocityScrolling > 0f && CameraMoveController.moveEnabled)
		{
			Vector3 vector = Vector3.zero;
			foreach (Vector3 b in this.deltaCamPosition)
			{
				vector += b;
			}
			Vector3 vector2 = this.mainCamTransform.position + vector * this.velocityScrolling;
			base.StopCoroutine("Scrolling");
		}
	}

	public void Setup()
	{
		CameraMoveController.moveEnabled = true;
		CameraMoveController.zoomEnabled = true;
	}

	public Vector3 GetMainCamPos()
	{
		// Reuses the tempVector field and forces z to -5 on the returned copy.
		this.tempVector = this.mainCam.transform.localPosition;
		this.tempVector.z = -5f;
		return this.tempVector;
	}

	public void ResetCameraPostionAndZoomWithEvent()
	{
		// zoomIn is false, so only the first phase runs: zoom to start size, centred at x 0, y 0.
		this.MoveCameraToPosition(new Vector3(0f, 0f, 0f), false);
	}

	public void SetCameraPosition(Vector3 position)
	{
		// Every direct position write goes through the clamp, so the view never leaves the
		// background bounds.
		this.mainCamTransform.position = this.ClampBaseOnViewport(position);
	}

	public void SetCameraOrtographicSize(float size)
	{
		// Size is held between minOrtographicSize and startOrtographicSize, e.g. 7 becomes 6.21.
		// The position is then re-clamped because a wider view shrinks the allowed pan range.
		this.mainCam.orthographicSize = Mathf.Clamp(size, this.minOrtographicSize, this.startOrtographicSize);
		this.SetCameraPosition(this.mainCamTransform.position);
	}

	public Vector3 GetCenterOfTheScreenWorldPoint()
	{
		// Depth is measured from the camera to the backgroundZ plane; with the camera at z -10 and
		// backgroundZ 0, the point is 10 units in front.
		return this.mainCam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, this.backgroundZ - this.mainCamTransform.position.z));
	}

	public void ZoomOutLearp()
	{
		CameraMoveController.zoomOutLearping = true;
		this.MoveCameraToPosition(new Vector3(this.mainCam.transform.position.x, 0f, -10f), false);
	}

	/// <summary>
	/// Cancels any running inertia and reseeds the window with three zeros; MoveBy keeps it at
	/// exactly three entries.
	/// </summary>
	private void StartMove()
	{
		base.StopCoroutine("Scrolling");
		base.StopCoroutine("ZoomVelocity");
		this.deltaCamPosition = new Queue<Vector3>();
		this.deltaCamPosition.Enqueue(Vector3.zero);
		this.deltaCamPosition.Enqueue(Vector3.zero);
		this.deltaCamPosition.Enqueue(Vector3.zero);
		this.startMove = true;
	}

	public void MoveBy(Vector3 movement)
	{
		if (!CameraMoveController.moveEnabled)
		{
			return;
		}
		if (!this.startMove)
		{
			this.StartMove();
		}
		// Divides movement by start/current size, so zoomed-in pans cover less world distance. At
		// size 3.9 the ratio is about 1.592, so 10 units becomes about 6.28.
		movement.y /= this.startOrtographicSize / this.mainCam.orthographicSize;
		movement.x /= this.startOrtographicSize / this.mainCam.orthographicSize;
		movement.z = 0f;
		// The camera moves opposite to the input, so dragging right shifts the view left.
		Vector3 vector = this.mainCamTransform.position - movement;
		// The recorded delta is taken before clamping, so pushing against an edge still builds
		// momentum.
		this.deltaCamPosition.Enqueue(vector - this.mainCamTransform.position);
		this.deltaCamPosition.Dequeue();
		this.SetCameraPosition(vector);
	}

	/// <summary>
	/// Releases with inertia; StopMoveOnly ends the pan without any follow-through.
	/// </summary>
	public void StopMove()
	{
		this.startMove = false;
		this.VelocityRelese();
	}

	public void StopMoveOnly()
	{
		this.startMove = false;
	}

	public bool GetStartMove()
	{
		return this.startMove;
	}

	private void VelocityRelese()
	{
		// Three recorded deltas of (0.1, 0, 0) sum to 0.3, which times 1.8 adds 0.54 to x. A
		// velocityScrolling of 0 disables inertia.
		if (this.velocityScrolling > 0f && CameraMoveController.moveEnabled)
		{
			Vector3 vector = Vector3.zero;
			foreach (Vector3 b in this.deltaCamPosition)
			{
				vector += b;
			}
			Vector3 finalPosition = this.mainCamTransform.position + vector * this.velocityScrolling;
			// Started by name so that StopCoroutine("Scrolling") elsewhere can cancel it; the
			// method name must not change.
			base.StartCoroutine("Scrolling", finalPosition);
		}
	}

	private IEnumerator Scrolling(Vector3 finalPosition)
	{
		Vector3 endPosition = this.ClampBaseOnViewport(finalPosition);
		// Each frame closes 10% of the remaining gap toward the unclamped target. It stops within
		// 0.05 of the clamped end.
		while (Vector3.Distance(this.mainCamTransform.position, endPosition) > 0.05f)
		{
			Vector3 position = Vector3.Lerp(this.mainCamTransform.position, finalPosition, 0.1f);
			this.SetCameraPosition(position);
			yield return null;
		}
		yield return null;
		yield break;
	}

	public void SetScrollVelocity(float v)
	{
		this.velocityScrolling = v;
	}

	public float GetScrollVelocity()
	{
		return this.velocityScrolling;
	}

	private void SetupForZoom()
	{
		// Fixes the widest zoom at 6.21 whatever size the camera started with, and caches the
		// hint-move duration for later restores.
		this.startOrtographicSize = 6.21f;
		this.tempCameraToHintPointSpeed = this.cameraToHintPointSpeed;
		CameraMoveController.zoomEnabled = true;
		// Seeds the zoom window with three zeros, mirroring the pan window.
		this.deltaZoom.Enqueue(0f);
		this.deltaZoom.Enqueue(0f);
		this.deltaZoom.Enqueue(0f);
	}

	public float GetStartOrtographicSize()
	{
		return this.startOrtographicSize;
	}

	public void SetZoomEnabled(bool enabled)
	{
		// Ignored while a minigame is current, so zoom state stays as it was.
		if (MinigameController.instance.currentMinigame != null)
		{
			return;
		}
		CameraMoveController.zoomEnabled = enabled;
	}

	public bool IsZoomEnabled()
	{
		return CameraMoveController.zoomEnabled;
	}

	/// <summary>
	/// Stores the pivot that zooming moves toward and cancels both pan and inertia.
	/// </summary>
	public void SetZoomDirection(Vector3 zoomDirection)
	{
		this.startMove = false;
		this.zoomInPosition = zoomDirection;
		base.StopCoroutine("Scrolling");
		base.StopCoroutine("ZoomVelocity");
	}

	public void ChangeOrtographicSizeBy(float ortographicChange)
	{
		// Skipped while panning, during a cutscene or when zoom is disabled. A positive change
		// zooms in.
		if (CameraMoveController.zoomEnabled && !this.startMove && !BgDayController.instance.isCutscenePlaying)
		{
			ortographicChange *= this.zoomSpeed;
			// Weight uses the size before the change. Input 2 becomes 0.1; at size 6.21 the weight
			// is about 0.016, so the camera moves 1.6% toward the pivot.
			float weight = 1f / this.mainCam.orthographicSize * ortographicChange;
			float newSize = this.mainCam.orthographicSize - ortographicChange;
			this.SetCameraOrtographicSize(newSize);
			// The pivot shift applies only strictly between the bounds, so a clamped size does not
			// drift the view.
			if (this.mainCam.orthographicSize > this.minOrtographicSize && this.mainCam.orthographicSize < this.startOrtographicSize)
			{
				Vector3 position = this.mainCamTransform.position;
				position += (this.zoomInPosition - this.mainCamTransform.position) * weight;
				position.z = -10f;
				this.SetCameraPosition(position);
			}
			// The delta is recorded even when the size was clamped.
			this.deltaZoom.Enqueue(ortographicChange);
			this.deltaZoom.Dequeue();
		}
	}

	public void StopZoom()
	{
		float zoomVelocity = 0f;
		foreach (float delta in this.deltaZoom)
		{
			zoomVelocity += delta;
		}
		// Three changes of 0.1 give 0.3, times 8.18 is 2.454. ChangeOrtographicSizeBy then scales
		// this by zoomSpeed, so the first frame changes size by about 0.12.
		zoomVelocity *= this.velocityZoom;
		base.StartCoroutine("ZoomVelocity", zoomVelocity);
	}

	private IEnumerator ZoomVelocity(float zoomToSize)
	{
		yield return null;
		// Decays by zoomPen each frame and stops once the magnitude falls below 0.1 or either size
		// bound is reached. From 2.454 that takes about 45 frames.
		while (Mathf.Abs(zoomToSize) > 0.1f && this.mainCam.orthographicSize > this.minOrtographicSize && this.mainCam.orthographicSize < this.startOrtographicSize)
		{
			this.ChangeOrtographicSizeBy(zoomToSize);
			yield return null;
			zoomToSize *= this.zoomPen;
		}
		yield break;
	}

	public void CheckCameraMoveWithAssetDrag()
	{
		if (ZoomZoneController.instance && !ZoomZoneController.instance.isSomethingOpened())
		{
			Vector3 vector = this.mainCam.ScreenToViewportPoint(Input.mousePosition);
			// Only the outer 10% band of the viewport on any side pans the camera.
			if (vector.x > 0.9f || vector.x < 0.1f || vector.y > 0.9f || vector.y < 0.1f)
			{
				// Hold time grows by frame time until it passes 3 s, then freezes; leaving the
				// band resets it.
				this.timeHoldingInDragZone += ((this.timeHoldingInDragZone < 3f) ? Time.deltaTime : 0f);
				Vector3 vector2 = new Vector3(vector.x - 0.5f, vector.y - 0.5f, vector.z);
				// Pans toward the edge the pointer is at. At x 0.95 held 1 s, the offset 0.45 ×
				// 0.1 moves the camera 0.045 units right per call.
				vector2 *= this.timeHoldingInDragZone * -0.1f;
				this.SetCameraPosition(this.mainCamTransform.position - vector2);
			}
			else
			{
				this.timeHoldingInDragZone = 0f;
			}
		}
	}

	public Vector3 ClampBaseOnViewport(Vector3 position)
	{
		// Half-height is the orthographic size; half-width scales it by the screen aspect.
		float halfHeight = this.mainCam.orthographicSize;
		float halfWidth = halfHeight * Screen.width / Screen.height;
		if (this.backgroundCollider != null)
		{
			// The limit is the background half-width minus the view half-width. A 20-unit
			// background against a 16:9 view at size 6.21 gives 10 − 11.04, so x is held at 0.
			this.maxX = this.backgroundCollider.transform.lossyScale.x * this.backgroundCollider.size.x / 2f - halfWidth;
			this.maxY = this.backgroundCollider.transform.lossyScale.y * this.backgroundCollider.size.y / 2f - halfHeight;
		}
		if (this.maxX < 0f)
		{
			this.maxX = 0f;
		}
		// Until a background is registered, the stored limits are used; they start at 0, which
		// pins the camera to the origin.
		position.x = Mathf.Clamp(position.x, -this.maxX, this.maxX);
		position.y = Mathf.Clamp(position.y, -this.maxY, this.maxY);
		return position;
	}

	public void SetupCameraForBackground(BoxCollider2D background)
	{
		this.backgroundCollider = background;
		this.SetClampBaseOnBackground();
	}

	private void SetClampBaseOnBackground()
	{
		float halfHeight = this.mainCam.orthographicSize;
		float halfWidth = halfHeight * Screen.width / Screen.height;
		this.maxX = this.backgroundCollider.transform.lossyScale.x * this.backgroundCollider.size.x / 2f - halfWidth;
		this.maxY = this.backgroundCollider.transform.lossyScale.y * this.backgroundCollider.size.y / 2f - halfHeight;
		// When the background is narrower than the view, the two fill objects are placed at the
		// view's left and right world edges and shown. The left one takes the right one's y and z.
		if (this.maxX < 0f)
		{
			float x = this.mainCam.ViewportToWorldPoint(new Vector3(1f, 1f, 1f)).x;
			Vector3 localScale = new Vector3(this.maxX / 2f, 4f, 1f);
			this.leftFillScreen.position = new Vector3(-x, this.rightFillScreen.position.y, this.rightFillScreen.position.z);
			this.leftFillScreen.localScale = localScale;
			this.leftFillScreen.gameObject.SetActive(true);
			this.rightFillScreen.position = new Vector3(x, this.rightFillScreen.position.y, this.rightFillScreen.position.z);
			this.rightFillScreen.localScale = localScale;
			this.rightFillScreen.gameObject.SetActive(true);
			this.maxX = 0f;
			return;
		}
		this.leftFillScreen.gameObject.SetActive(false);
		this.rightFillScreen.gameObject.SetActive(false);
	}

	/// <summary>
	/// Computes the limit for any size without touching the camera. It can be negative, and needs
	/// SetupCameraForBackground to have run.
	/// </summary>
	public float getMaxXAtZero(float ortographicSize)
	{
		float halfWidth = ortographicSize * Screen.width / Screen.height;
		return this.backgroundCollider.transform.lossyScale.x * this.backgroundCollider.size.x / 2f - halfWidth;
	}

	private float getMaxYAtZero(float ortographicSize)
	{
		return this.backgroundCollider.transform.lossyScale.y * this.backgroundCollider.size.y / 2f - ortographicSize;
	}

	public void MoveCameraToPosition(Vector3 pos, bool zoomIn = true)
	{
		// Only one eased move runs at a time; a new call stops the previous one.
		if (this.moveCamToHintPointTempCor != null)
		{
			base.StopCoroutine(this.moveCamToHintPointTempCor);
		}
		this.moveCamToHintPointTempCor = base.StartCoroutine(this.MoveCameraToPosCor(pos, zoomIn));
	}

	public bool isCameraMoving()
	{
		return this.movingCamera;
	}

	private IEnumerator MoveCameraToPosCor(Vector3 pos, bool zoomIn)
	{
		this.movingCamera = true;
		this.lerpValue = 0f;
		this.currentVector = this.mainCam.transform.position;
		// The phase-one target: x clamped for the widest size, y 0, z -10.
		this.newVector = new Vector3(Mathf.Clamp(pos.x, -Mathf.Max(0f, this.getMaxXAtZero(this.startOrtographicSize)), Mathf.Max(0f, this.getMaxXAtZero(this.startOrtographicSize))), 0f, -10f);
		this.mynewFloat = this.mainCam.orthographicSize;
		// The phase-two target: x and y clamped for the tightest zoom.
		this.zoomOutPosition = new Vector3(Mathf.Clamp(pos.x, -Mathf.Max(0f, this.getMaxXAtZero(this.minOrtographicSize)), Mathf.Max(0f, this.getMaxXAtZero(this.minOrtographicSize))), Mathf.Clamp(pos.y, -this.getMaxYAtZero(this.minOrtographicSize), this.getMaxYAtZero(this.minOrtographicSize)), -10f);
		this.distance = Vector3.Distance(this.currentVector, this.zoomOutPosition);
		// Zooming out first happens when the target is over 8.5 units away, or when zoomIn is
		// false. From (0,0,-10) to (5,3,-10) the distance is about 5.83, so the camera zooms
		// straight in.
		if (this.distance > 8.5f || !zoomIn)
		{
			while (this.lerpValue <= this.cameraToHintPointSpeed)
			{
				this.easingValue = EasingFunction.EaseOutCubic(0f, 1f, this.lerpValue / this.cameraToHintPointSpeed);
				this.mainCam.orthographicSize = Mathf.Lerp(this.mynewFloat, this.startOrtographicSize, this.easingValue);
				// Writes the transform directly, bypassing ClampBaseOnViewport; the targets were
				// clamped above instead.
				this.mainCam.transform.position = Vector3.Lerp(this.currentVector, this.newVector, this.easingValue);
				this.lerpValue += Time.deltaTime;
				yield return null;
			}
			// Restores the duration cached in SetupForZoom, so any change to
			// cameraToHintPointSpeed lasts for one phase only.
			this.cameraToHintPointSpeed = this.tempCameraToHintPointSpeed;
		}
		if (!ZoomZoneController.instance.isSomethingOpened() && zoomIn)
		{
			this.lerpValue = 0f;
			this.mynewFloat = this.mainCam.orthographicSize;
			this.currentVector = this.mainCam.transform.position;
			while (this.lerpValue <= this.cameraToHintPointSpeed)
			{
				this.easingValue = EasingFunction.EaseOutCubic(0f, 1f, this.lerpValue / this.cameraToHintPointSpeed);
				this.mainCam.orthographicSize = Mathf.Lerp(this.mynewFloat, this.minOrtographicSize, this.easingValue);
				this.mainCam.transform.position = Vector3.Lerp(this.currentVector, this.zoomOutPosition, this.easingValue);
				this.lerpValue += Time.deltaTime;
				yield return null;
			}
			this.cameraToHintPointSpeed = this.tempCameraToHintPointSpeed;
		}
		this.movingCamera = false;
		yield break;
	}

	public void ReturnToDefault()
	{
		this.mainCam.transform.localPosition = new Vector3(0f, 0f, -10f);
		// Size is left alone while startOrtographicSize is 0, which holds until SetupForZoom has
		// run.
		if (this.startOrtographicSize != 0f)
		{
			this.mainCam.orthographicSize = this.startOrtographicSize;
		}
	}

	public static CameraMoveController instance;

	public Camera mainCam;

	private Transform mainCamTransform;

	/// <summary>
	/// Pan limits kept symmetric around the origin, recomputed whenever a background is registered.
	/// </summary>
	private float maxX;

	private float maxY;

	private float backgroundZ;

	private Vector3 tempVector;

	private bool startMove;

	public static bool zoomEnabled;

	private Vector3 zoomInPosition;

	private Vector3 myMousePos;

	/// <summary>
	/// The widest zoom, and the size against which MoveBy scales movement.
	/// </summary>
	private float startOrtographicSize;

	public static bool zoomOutLearping = false;

	private float timeHoldingInDragZone;

	private BoxCollider2D backgroundCollider;

	public Transform leftFillScreen;

	public Transform rightFillScreen;

	private Coroutine moveCamToHintPointTempCor;

	private float lerpValue;

	private float tempCameraToHintPointSpeed;

	private float easingValue;

	private float mynewFloat;

	private float distance;

	private Vector3 currentVector;

	private Vector3 newVector;

	/// <summary>
	/// The tightest zoom allowed.
	/// </summary>
	public float minOrtographicSize = 3.9f;

	private float zoomSpeed = 0.05f;

	/// <summary>
	/// Per-frame decay factor applied by ZoomVelocity.
	/// </summary>
	private float zoomPen = 0.93f;

	private float velocityScrolling = 1.8f;

	private float velocityZoom = 8.18f;

	public static bool moveEnabled = true;

	/// <summary>
	/// Duration in seconds of each phase of MoveCameraToPosition.
	/// </summary>
	public float cameraToHintPointSpeed = 0.75f;

	private Vector3 zoomOutPosition;

	private bool movingCamera;

	/// <summary>
	/// The last three pan deltas, replaced with a new queue by StartMove.
	/// </summary>
	private Queue<Vector3> deltaCamPosition = new Queue<Vector3>();

	private Queue<float> deltaZoom = new Queue<float>();
}
