/*
 * Opens and closes a zoom zone held in this object's first child. A click is first tested against
 * a background UI blocker and then handed to ZoomZoneController by zone id. Open and Close require
 * the controller's moving flag to be clear, set it, and start a coroutine that clears it at the
 * end, so only one transition runs at a time. Opening grows the child from near-zero scale while
 * moving it from its resting place to the camera's clamped centre, and closing reverses this. A
 * child named "xPosition" marks where the shared exit button is placed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using Interfaces.Interactable;
using UnityEngine.EventSystems;

public class ZoomZoneClickObject : Interfaces.Interactable.ClickableObject
{
    [ReadOnly]
    public string zoomZoneId = "default";

    [HideInInspector]
    public bool craftingObject;
    [HideInInspector]
    public string craftsInto;
    [HideInInspector]
    public float craftsIntoDelay;
    /// <summary>
    /// Seconds into the current transition; it runs from 0.01 up to minigameSpeed when opening and
    /// back down when closing.
    /// </summary>
    float lerpValue;
    bool isOpened = false;
    /// <summary>
    /// Really the transition length in seconds, replaced in Start by the controller's fadeSpeed.
    /// </summary>
    private float minigameSpeed = 0.2f;
    private Vector3 zeroFix = new Vector3(0.01f, 0.01f, 0.01f);
    /// <summary>
    /// World position of the xPosition marker at Start, the base that close-button offsets are
    /// added to.
    /// </summary>
    private Vector3 xPosOriginalPosition = Vector3.zero;
    /// <summary>
    /// The running open or close coroutine, kept so a new transition can stop it first.
    /// </summary>
    Coroutine tempCor;
    Vector3 startPos;
    private UnityEngine.UI.GraphicRaycaster graphicRaycaster;
    private EventSystem eventSystem;
    private PointerEventData eventPointerData;
    List<RaycastResult> results;
    /// <summary>
    /// Held as an IEnumerator so Close can stop it, and the null check in Open keeps a second copy
    /// from starting.
    /// </summary>
    private IEnumerator updateCloseButtonPositionCO;

    public bool overrideOpenSound;

    public SoundItem openSound;

    public bool overrideCloseSound;

    public SoundItem closeSound;

    public override void InteractableClicked()
    {
        PointerEventData pointerEventData = new PointerEventData(eventSystem);
        pointerEventData.position = InputManager.instance.pressedPosition;
        results = new List<RaycastResult>();
        graphicRaycaster.Raycast(pointerEventData, results);

        foreach (RaycastResult item in results)
        {
            // A hit on the blocker graphic cancels the click before any zone opens.
            if (item.gameObject == BgGraphicRaycasterHelper.Instance.target)
            {
                Debug.Log("Skip button blocker hit");
                return;
            }
        }

        ZoomZoneController.instance.FindZoomZoneAndOpen(zoomZoneId, transform.position, false);
    }

    public void SetIsActive(bool b)
    {
        isActive = b;
    }

    void Start()
    {
        if(transform.childCount > 0)
        {
            // Puts the child on this object's pivot, so startPos records that world point as the
            // resting place.
            transform.GetChild(0).transform.localPosition = Vector3.zero;
            startPos = transform.GetChild(0).transform.position;
        }
        minigameSpeed = ZoomZoneController.instance.fadeSpeed;

        // Start needs a child named xPosition; without one the next line throws.
        var positioner = transform.Find("xPosition");
        xPosOriginalPosition = positioner.transform.position;
        
        graphicRaycaster = BgGraphicRaycasterHelper.Instance.raycaster;
        eventSystem = EventSystem.current;
    }

    void SetCustomClosePosition()
    {
        StartCoroutine(LateSetCustomClosePosition());
    }

    System.Collections.IEnumerator LateSetCustomClosePosition()
    {
        yield return new WaitForSeconds(0.2f);
        Transform tempTrans = transform.Find("xPosition");

        yield return new WaitUntil(() => tempTrans != null);

        // Example: child local x 0.5 and object x 2 give an offset of 2.5, so the marker moves 2.5
        // units right of its original spot.
        float xOffset = transform.GetChild(0).transform.localPosition.x + transform.position.x;
        
        tempTrans.transform.position = xPosOriginalPosition;
        tempTrans.transform.position += new Vector3(xOffset, 0, 0);

        yield return new WaitForSeconds(ZoomZoneController.instance.closeButtonDelay);

        GameplayScreen.instance.exitZoomZoneButton.gameObject.transform.position = tempTrans.position;
        // The marker is hidden once it has placed the button.
        tempTrans.gameObject.SetActive(false);

        tempTrans = null;
    }

    public void Refresh()
    {
        if (ZoomZoneController.instance.useCustomPositionForCloseButton)
        {
            SetCustomClosePosition();
        }
    }

    IEnumerator UpdateCloseButtonPosition()
    {
        Transform tempTrans = transform.Find("xPosition");
        // Seven passes half a second apart re-place the exit button for about 3.5 s.
        int count = 7;

        do
        {
            count--;
            yield return new WaitForSeconds(0.5f);
            GameplayScreen.instance.exitZoomZoneButton.gameObject.transform.position = tempTrans.position;

        } while (count > 0);
    }

    public void Open()
    {
        if (!isOpened && ZoomZoneController.instance && !ZoomZoneController.instance.isMoving())
        {
            if (ZoomZoneController.instance.useCustomPositionForCloseButton)
            {
                SetCustomClosePosition();

                if (updateCloseButtonPositionCO == null)
                {
                    updateCloseButtonPositionCO = UpdateCloseButtonPosition();

                    StartCoroutine(updateCloseButtonPositionCO);
                }
            }

            ZoomZoneController.instance.SetMoving(true);
            ZoomZoneController.instance.Add(this);
            // Recaptured on each open, so a moved object returns to its current resting place.
            startPos = transform.GetChild(0).transform.position;

            if (tempCor != null)
                StopCoroutine(tempCor);

            tempCor = StartCoroutine("OpenMinigame");

            foreach (var item in gameObject.GetComponentsInChildren<SkipAddingZoomZoneMaterial>(true))
            {
                item.onOpen.Invoke();
            }

            // Checked after Add(this), so the black panel fades in only when the controller holds
            // fewer than two zones.
            if (ZoomZoneController.instance.zoomZones.Count < 2)
            {
                AssetBar.instance.FadeBlackPanel(true);
            }
            StartCoroutine(ZoomZoneController.instance.ZoomZoneEvent(true));
        }
    }

    public void Close(bool isActiveZoomZone = true)
    {
        if (isOpened && ZoomZoneController.instance && !ZoomZoneController.instance.isMoving())
        {
            if(!isActiveZoomZone)
                isActive = false;
            HintHandController.instance.StopHint();
            ZoomZoneController.instance.SetMoving(true);
            ZoomZoneController.instance.Remove(this);
            // Matching the child's current z keeps depth constant while closing, since both ends
            // of the return lerp then share it.
            startPos.z = transform.GetChild(0).transform.position.z;
            if (tempCor != null)
                StopCoroutine(tempCor);

            tempCor = StartCoroutine("CloseMinigame");

            foreach (var item in gameObject.GetComponentsInChildren<SkipAddingZoomZoneMaterial>(true))
            {
                item.onClose.Invoke();
            }

            if (!ZoomZoneController.instance.isSomethingOpened())
            {
                AssetBar.instance.FadeBlackPanel(false);
            }

            StartCoroutine(ZoomZoneController.instance.ZoomZoneEvent(false));

            if (updateCloseButtonPositionCO != null)
            {
                StopCoroutine(updateCloseButtonPositionCO);
                updateCloseButtonPositionCO = null;
            }
        }
    }

    IEnumerator OpenMinigame()
    {
        if(SoundManager.instance != null)
        {
            if (overrideOpenSound)
            {
                SoundManager.instance.PlaySound(openSound);
            }
            else
            {
                SoundManager.instance.PlaySound(SoundItem.ZoomZoneOpen);
            }
        }
        lerpValue = 0.01f;
        transform.GetChild(0).gameObject.SetActive(true);
        transform.GetChild(0).localScale = zeroFix;
        Vector3 centerPosition = CameraMoveController.instance.GetMainCamPos();
        // The camera x is clamped to plus or minus the larger of 0 and the limit: camera x 5 with
        // limit 3 gives 3, and a negative limit pins it to 0.
        centerPosition.x = Mathf.Clamp(centerPosition.x, -Mathf.Max(0f, CameraMoveController.instance.getMaxXAtZero(CameraMoveController.instance.GetStartOrtographicSize())), Mathf.Max(0f, CameraMoveController.instance.getMaxXAtZero(CameraMoveController.instance.GetStartOrtographicSize())));
        centerPosition.y = 0;
        centerPosition.z = transform.GetChild(0).transform.position.z;
        // Set before the first yield, so isOpened is already true when Open returns.
        isOpened = true;

        while (lerpValue < minigameSpeed)
        {
            // Scale and path share one ratio: with minigameSpeed 0.2 and lerpValue 0.1 the child
            // is at half size, halfway to the centre.
            transform.GetChild(0).localScale = new Vector3(lerpValue / minigameSpeed, lerpValue / minigameSpeed, lerpValue / minigameSpeed);
            transform.GetChild(0).transform.position = Vector3.Lerp(startPos, centerPosition, lerpValue / minigameSpeed);
            lerpValue += Time.deltaTime;
            yield return null;
        }
        // The end values are snapped, because the loop stops short of a ratio of 1.
        transform.GetChild(0).transform.position = centerPosition;
        transform.GetChild(0).localScale = Vector3.one;
        transform.GetChild(0).gameObject.SetActive(true);
        if (ZoomZoneController.instance)
        {
            ZoomZoneController.instance.SetMoving(false);
        }
    }

    IEnumerator CloseMinigame()
    {
        if (SoundManager.instance != null)
        {
            if (overrideCloseSound)
            {
                SoundManager.instance.PlaySound(closeSound);
            }
            else
            {
                SoundManager.instance.PlaySound(SoundItem.ZoomZoneClose);
            }
        }
        transform.GetChild(0).gameObject.SetActive(true);
        transform.GetChild(0).localScale = Vector3.one;
        lerpValue = minigameSpeed;
        isOpened = false;
        Vector3 zoomZonePos = transform.GetChild(0).transform.position;

        while (lerpValue >= 0.01f)
        {
            transform.GetChild(0).localScale = new Vector3(lerpValue / minigameSpeed, lerpValue / minigameSpeed, lerpValue / minigameSpeed);
            // The ratio falls from 1, so the child starts at the zone position and moves back
            // toward startPos as it shrinks.
            transform.GetChild(0).transform.position = Vector3.Lerp(startPos, zoomZonePos, lerpValue / minigameSpeed);
            lerpValue -= Time.deltaTime;
            yield return null;
        }
        transform.GetChild(0).transform.position = startPos;
        transform.GetChild(0).localScale = zeroFix;
        // The child ends hidden at near-zero scale and at its resting place, ready for the next
        // open.
        transform.GetChild(0).gameObject.SetActive(false);

        if (ZoomZoneController.instance)
        {
            ZoomZoneController.instance.SetMoving(false);
        }
    }

    public void CompleteMinigame()
    {
        InteractableObjectEvents.instance.completeMinigame.Invoke(this);
    }
}
