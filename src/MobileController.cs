/*
 * Turns touch input into InputManager calls each frame: one finger becomes Pressed, Holding and
 * Relesed, two fingers a pinch zoom, and Escape SystemBackButton. A pinch starts with
 * TakeZoomDirection, which records the midpoint and finger distance, then Zoom passes the
 * per-frame change in distance. Once a finger lifts, zoomStoped blocks more zooming and isZooming
 * holds off single-finger input until every touch is gone, when ZoomEnded is sent. PanMove, the
 * Controller override, drags the camera by the world-space movement of the first touch, with a
 * zero oldFingerPosition meaning no anchor yet.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class MobileController : Controller
{
    public delegate void DoubleTouch();
    public static event DoubleTouch OnDoubleTouch;

    /// <summary>
    /// Cached in Update and read later by PanMove, TakeZoomDirection and Zoom.
    /// </summary>
    private Touch touch_1;
    private Touch touch_2;
    private bool isZooming = false;
    private bool zoomStoped = false;

    private bool fingerPressed = false;
    private Vector3 oldFingerPosition;

    /// <summary>
    /// Screen-pixel distance between the two fingers on the previous zoom frame.
    /// </summary>
    private float distance;

    private void Start()
    {
        SetupForCameraMove();
    }

    /// <summary>
    /// Releases a held finger when the component is disabled, so InputManager does not stay in a
    /// pressed state.
    /// </summary>
    private void OnDisable()
    {
        if (fingerPressed)
        {
            fingerPressed = false;
            oldFingerPosition = Vector3.zero;
            InputManager.instance.Relesed(touch_1.position);
        }
    }

    private void Update()
    {
        // Zoom needs exactly two touches, zoom enabled, no earlier lift in this gesture and
        // nothing held; an open tutorial, a tool drag or open settings return before any zoom
        // work.
        if (Input.touchCount == 2 && InputManager.instance.IsZoomEnabled() && !zoomStoped && !InputManager.instance.isHoldingSomething())
        {
            
            if (BG_TutorialDialog.instance)
            {
                Debug.Log("zoom try 1");
                if (BG_TutorialDialog.instance.gameObject.activeInHierarchy)
                {
                    return;
                }
                else if (BG_TutorialObject.instance)
                {
                    Debug.Log("zoom try 2");
                    // An unfinished tutorial blocks zoom everywhere except on the hub level.
                    if (!BG_TutorialObject.instance.GetIsDone() 
                        && LevelManager.instance.singleLevel != BgLevelChoseMainHub.instance.mainHubLevel)
                    {
                        return;
                    }
                }
            }
            if (BgToolsDialog.instance)
            {
                Debug.Log("zoom try 3");
                if (BgToolsDialog.instance.isDraggingTool)
                {
                    return;
                }
            }
            if (SettingsDialog.instance)
            {
                Debug.Log("zoom try 4");
                if (SettingsDialog.instance.gameObject.activeInHierarchy)
                {
                    return;
                }
            }
            // Raised before the layer check, so subscribers hear of two-finger touches even when
            // zoom is then refused.
            OnDoubleTouch?.Invoke();
            touch_1 = Input.GetTouch(0);
            touch_2 = Input.GetTouch(1);
            // Mask 1 << 9 tests only layer 9; a zero-direction ray checks the point under the
            // first finger, and a hit there cancels zooming for this frame.
            if (Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touch_1.position),Vector2.zero,Mathf.Infinity,1 << 9).collider != null)
            {
                Debug.Log("zoom try 5");
                return;
            }
            if (!isZooming)
            {
                isZooming = true;
                TakeZoomDirection();
            }
            Debug.Log("zoom done");
            Zoom();
            // After either finger lifts, the first branch is skipped until all touches end.
            if (touch_1.phase == TouchPhase.Ended || touch_2.phase == TouchPhase.Ended)
            {
                zoomStoped = true;
                oldFingerPosition = Vector3.zero;
            }
        }
        else if (Input.touchCount == 2 && InputManager.instance.isHoldingSomething())
        {
            // While something is held, the second finger is ignored; only the first finger lifting
            // releases the hold.
            OnDoubleTouch?.Invoke();
            touch_1 = Input.GetTouch(0);

            if (touch_1.phase == TouchPhase.Ended)
            {
                fingerPressed = false;
                oldFingerPosition = Vector3.zero;
                InputManager.instance.Relesed(touch_1.position);
            }
        }
        else
        {
            if (isZooming)
            {
                // Returning while any finger remains stops a leftover finger of the pinch from
                // being read as a new press.
                if (Input.touchCount != 0) return;
                else
                {
                    isZooming = false;
                    zoomStoped = false;
                    InputManager.instance.ZoomEnded();
                }
            }
            if (Input.touchCount == 1)
            {
                touch_1 = Input.GetTouch(0);
                if (touch_1.phase == TouchPhase.Began)
                {
                    fingerPressed = true;
                    oldFingerPosition = Vector3.zero;
                    InputManager.instance.Pressed(touch_1.position);
                }
                else if (touch_1.phase == TouchPhase.Ended)
                {
                    fingerPressed = false;
                    oldFingerPosition = Vector3.zero;
                    InputManager.instance.Relesed(touch_1.position);
                }
                else
                {
                    // Phases other than Began and Ended go to Holding.
                    InputManager.instance.Holding(touch_1.position);
                }
            }

        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            InputManager.instance.SystemBackButton();
        }
    }

    private void SetupForCameraMove()
    {
        oldFingerPosition = Vector3.zero;
    }

    public override void PanMove()
    {
        // The first call only stores the anchor, projecting the touch to the depth of levelZ in
        // front of the camera; later calls move the camera by the change. Example: anchor x 2.0,
        // new x 2.5 moves the camera by 0.5 on x.
        if (oldFingerPosition.x != 0 || oldFingerPosition.y != 0)
        {
            Vector3 tmpVector1CamPlane = new Vector3(touch_1.position.x, touch_1.position.y, InputManager.instance.levelZ - InputManager.mainCamTransform.position.z);
            Vector3 newFingerPosition = InputManager.instance.staticCamera.ScreenToWorldPoint(tmpVector1CamPlane);
            Vector3 fingerDiff = newFingerPosition - oldFingerPosition;
            InputManager.instance.MoveCameraBy(fingerDiff);
            oldFingerPosition = newFingerPosition;
        }
        else if (Input.touchCount == 1)
        {
            Vector3 tmpVector1CamPlane = new Vector3(touch_1.position.x, touch_1.position.y, InputManager.instance.levelZ - InputManager.mainCamTransform.position.z);
            oldFingerPosition = InputManager.instance.staticCamera.ScreenToWorldPoint(tmpVector1CamPlane);
        }

    }

    private void TakeZoomDirection()
    {
        Vector3 tmpVector1 = new Vector3(touch_1.position.x, touch_1.position.y, 0f);
        Vector3 touch1CamPlane = InputManager.mainCam.ScreenToWorldPoint(tmpVector1);

        Vector3 tmpVector2 = new Vector3(touch_2.position.x, touch_2.position.y, 0f);
        Vector3 touch2CamPlane = InputManager.mainCam.ScreenToWorldPoint(tmpVector2);

        // The midpoint becomes the zoom centre; distance is measured in screen pixels, not world
        // units.
        Vector3 pinchPosistion = Vector3.Lerp(touch1CamPlane, touch2CamPlane, 0.5f);

        distance = Vector3.Distance(tmpVector1, tmpVector2);
        InputManager.instance.StartZooming(pinchPosistion);
    }

    private void Zoom()
    {
        Vector3 tmpVector1 = new Vector3(touch_1.position.x, touch_1.position.y, 0f);
        Vector3 tmpVector2 = new Vector3(touch_2.position.x, touch_2.position.y, 0f);
        float newdistance = Vector3.Distance(tmpVector1, tmpVector2);
        // Spreading fingers gives a positive delta: 200 to 230 pixels calls ZoomBy(30). Resetting
        // oldFingerPosition makes the next pan re-anchor instead of jumping.
        InputManager.instance.ZoomBy(newdistance - distance);
        oldFingerPosition = Vector3.zero;
        distance = newdistance;
    }
}
