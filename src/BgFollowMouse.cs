/*
 * Moves a tool object after the pointer while it is held, then hides the object on release or a
 * double touch. It follows only after a press whose raycast hits its own collider, or after
 * SetCanFollow. While enabled it listens to zoom-zone changes to pick its depth and layer, and to
 * dialog show and close events to switch its collider off and back on. During the vacuum action it
 * also drags the tools dialog's vacuum head along at followOffset.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class BgFollowMouse : MiniGameInputController
{
    public float moveSpeed = 0.1f;

    private Vector3 mousePosition;

    [HideInInspector]
    public Vector3 resetPosition;

    private bool canFollow;

    /// <summary>
    /// Overwritten by SetDepthAndMask on enable and on each zoom-zone change, so the initial value
    /// does not last.
    /// </summary>
    [ReadOnly]
    public float depth = -0.1f;
    
    public Vector3 followOffset;
    
    public override void OnEnable()
    {
        base.OnEnable();
        
        if (BgInteractableController.instance != null)
        {
            BgInteractableController.instance.onZoomZoneOpen += SetDepthAndMask;
            BgInteractableController.instance.onZoomZoneClose += SetDepthAndMask;
        }
        
        if (UIManager.instance != null)
        {
            UIManager.instance.showDialog.AddListener(ShowDialog);
            UIManager.instance.closeDialog.AddListener(CloseDialog);
        }
        
        SetDepthAndMask();

        MobileController.OnDoubleTouch += DisableObjectOnSecondTouch;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        
        if (BgInteractableController.instance != null)
        {
            BgInteractableController.instance.onZoomZoneOpen -= SetDepthAndMask;
            BgInteractableController.instance.onZoomZoneClose -= SetDepthAndMask;
        }
        
        if (UIManager.instance != null)
        {
            UIManager.instance.showDialog.RemoveListener(ShowDialog);
            UIManager.instance.closeDialog.RemoveListener(CloseDialog);
        }

        MobileController.OnDoubleTouch -= DisableObjectOnSecondTouch;
    }

    void CloseDialog(DialogIDs arg0)
    {
        // The collider comes back only when the gameplay blocker is inactive, so closing one
        // dialog while gameplay stays blocked keeps it off.
        if (!UIManager.instance.gameplayBlocker.activeInHierarchy && GetComponent<Collider2D>())
        {
            GetComponent<Collider2D>().enabled = true;
        }
    }

    void ShowDialog(DialogIDs arg0)
    {
        if (GetComponent<Collider2D>())
        {
            GetComponent<Collider2D>().enabled = false;
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (RaycastCollider2d(Input.mousePosition))
        {
            if (RaycastCollider2d(Input.mousePosition).transform.gameObject == gameObject)
            {
                canFollow = true;
            }
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);

        if (canFollow)
        {
            mousePosition = CameraMoveController.instance.mainCam.ScreenToWorldPoint(Input.mousePosition);
            
            // Lerping by moveSpeed covers that fraction of the remaining gap per hold update, e.g.
            // 0.1 closes 10% per call, so the object trails the pointer; z is reset next because
            // the 2D lerp result carries z as 0.
            transform.position = Vector2.Lerp(transform.position, mousePosition, moveSpeed);

            transform.position = new Vector3(transform.position.x, transform.position.y, depth);
            
            if (BgInteractableController.instance != null && 
                BgInteractableController.instance.currentAction == InteractableAction.VACUUM && 
                BgToolsDialog.instance != null)
            {
                BgToolsDialog.instance.vacumHead.transform.position = transform.position + followOffset;
                
            }
        }
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);

        Debug.Log("BgFollowMouse released");
        
        canFollow = false;
        
        gameObject.SetActive(false);
    }
    
    public void DisableObjectOnSecondTouch()
    {
        canFollow = false;
        
        gameObject.SetActive(false);
    }

    void SetDepthAndMask()
    {
        // Inside an open zoom zone the tool uses z -5.1 on the zoom-zone erase-mask layer;
        // otherwise it uses z -1 on the scene layer.
        if (ZoomZoneController.instance.isSomethingOpened())
        {
            depth = -5.1f;
            gameObject.layer = LayerMask.NameToLayer("EraseMask_ZZ_Tool");
        }
        else
        {
            depth = -1f;
            gameObject.layer = LayerMask.NameToLayer("EraseMask_Scene_Tool");
        }

        transform.position = new Vector3(transform.position.x, transform.position.y, depth);
    }

    RaycastHit2D RaycastCollider2d(Vector3 pos)
    {
        // A zero-direction ray returns the collider under the point itself.
        return Physics2D.Raycast(Camera.main.ScreenToWorldPoint(pos), Vector2.zero);
    }

    /// <summary>
    /// Snaps straight to the pointer with no lerp, so following can start without a press on the
    /// object.
    /// </summary>
    public void SetCanFollow(bool state)
    {
        canFollow = state;
        
        mousePosition = CameraMoveController.instance.mainCam.ScreenToWorldPoint(Input.mousePosition);
        
        transform.position = new Vector3(mousePosition.x, mousePosition.y, depth);
    }
}
