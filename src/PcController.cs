/*
 * Turns mouse input into InputManager calls: the left button maps to Pressed, Holding and Relesed,
 * the scroll wheel drives zoom, and Escape calls SystemBackButton. PanMove drags the camera by the
 * world-space mouse movement, with a zero oldMousePosition meaning no anchor yet.
 */
using UnityEngine;

public class PcController : Controller
{
    private Vector3 oldMousePosition;
    
    private void Start()
    {
        SetupForCameraMove();
    }

    private void Update()
    {
        float zoomDelta = Input.mouseScrollDelta.y;
        // Until InputManager reports zooming, a scrolling frame first calls TakeZoomDirection; the
        // first frame without scroll ends the zoom.
        if (zoomDelta != 0 && InputManager.instance.IsZoomEnabled())
        {
            if (!InputManager.isZooming)
                TakeZoomDirection();
            Zoom();
        }
        else if (zoomDelta == 0 && InputManager.isZooming)
        {
            InputManager.instance.ZoomEnded();
        }
        if (Input.GetMouseButtonDown(0))
        {
            oldMousePosition = Vector3.zero;
            InputManager.instance.Pressed(Input.mousePosition);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            oldMousePosition = Vector3.zero;
            InputManager.instance.Relesed(Input.mousePosition);
        }
        else if (Input.GetMouseButton(0))
        {
            InputManager.instance.Holding(Input.mousePosition);
        }
        else if (CameraMoveController.instance != null && UIManager.instance.IsCurrentlyOpenDialog(DialogIDs.MainHub, true) && CameraMoveController.instance.GetStartMove())
        {
            // With no left button activity, a camera move that has started is stopped while the
            // main hub dialog is open.
            CameraMoveController.instance.StopMoveOnly();
        }
        // Releasing the right button also clears the pan anchor.
        if (Input.GetMouseButtonUp(1))
        {
            oldMousePosition = Vector3.zero;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            InputManager.instance.SystemBackButton();
        }
    }

    private void SetupForCameraMove()
    {
        oldMousePosition = Vector3.zero;
    }

    public override void PanMove()
    {
        // The first call stores the anchor at the depth of levelZ; later calls move the camera by
        // the change since the last call.
        if (oldMousePosition.x != 0 || oldMousePosition.y != 0)
        {
            Vector3 tmpVector1CamPlane = new Vector3(Input.mousePosition.x,Input.mousePosition.y, InputManager.instance.levelZ - InputManager.mainCamTransform.position.z);
            Vector3 newMousePosition = InputManager.instance.staticCamera.ScreenToWorldPoint(tmpVector1CamPlane);

            Vector3 mouseDiff = newMousePosition - oldMousePosition;
            InputManager.instance.MoveCameraBy(mouseDiff);
            oldMousePosition = newMousePosition;
        }
        else if (Input.touchCount == 1 || Input.GetMouseButton(0))
        {
            Vector3 tmpVector1CamPlane = new Vector3(Input.mousePosition.x, Input.mousePosition.y, InputManager.instance.levelZ - InputManager.mainCamTransform.position.z);
            oldMousePosition = InputManager.instance.staticCamera.ScreenToWorldPoint(tmpVector1CamPlane);
        }
    }

    private void TakeZoomDirection()
    {
        Vector3 mousePosicijaWordl = InputManager.mainCam.ScreenToWorldPoint(Input.mousePosition);

        InputManager.instance.StartZooming(mousePosicijaWordl);
    }

    private void Zoom()
    {
        // Scroll axis scaled by 50: a reading of 0.1 calls ZoomBy(5).
        InputManager.instance.ZoomBy(Input.GetAxis("Mouse ScrollWheel") * 50);
    }
}
