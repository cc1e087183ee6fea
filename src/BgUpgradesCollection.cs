/*
 * Detects a press-and-hold on upgradeable scenery and keeps the registry of BgUpgradeable objects.
 * Each frame, a press raycasts the pointer; if it lands on a registered upgradeable and not on UI,
 * the hub's indicator arrow appears at the pointer. Holding fills the arrow over holdDuration,
 * then stops camera scrolling, centers the camera on the pointer and opens the upgrade dialog.
 * Release resets the timer and hides the arrow. The registry also serves name lookups for
 * cutscenes and restores default materials.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class BgUpgradesCollection : MonoBehaviour
{
    public static BgUpgradesCollection instance;

    /// <summary>
    /// Seconds the press must be held before the upgrade dialog opens.
    /// </summary>
    public float holdDuration = 1f;
    private float timer;
    public float startTime = 0;

    private BgUpgradeable clickedObject;
    /// <summary>
    /// True only when the press began on a registered upgradeable; holding anything else keeps the
    /// timer at 0.
    /// </summary>
    private bool isCorrectClick;

    [ReadOnly]
    public List<BgUpgradeable> upgreadables;

    void Awake()
    {
        instance = this;
        timer = 0f;
    }

    void Update()
    {
        UpgradeDirect();
    }

    public void UpgradeDirect()
    {
        // A raycast hit converts to true only when it hit a collider.
        if (Input.GetMouseButtonDown(0) && RaycastCollider2d(Input.mousePosition))
        {
            if (RaycastCollider2d(Input.mousePosition).transform.gameObject != null)
            {
                if (RaycastCollider2d(Input.mousePosition).transform.gameObject.GetComponent<BgUpgradeable>())
                {
                    // A press over a UI element clears clickedObject, so UI taps do not
                    // pick scenery.
                    if (EventSystem.current.IsPointerOverGameObject())
                    {
                        Debug.Log("UI Element is over");
                        clickedObject = null;
                    }
                    else
                        clickedObject = RaycastCollider2d(Input.mousePosition).transform.gameObject.GetComponent<BgUpgradeable>();
                }
                else
                {
                    clickedObject = null;
                }
            }
            else
            {
                clickedObject = null;
            }

            if (clickedObject != null)
            {
                isCorrectClick = false;
                // Objects that are not registered in upgreadables are ignored even if they carry
                // BgUpgradeable.
                foreach (BgUpgradeable upgradeable in upgreadables)
                {
                    if (clickedObject == upgradeable)
                    {
                        isCorrectClick = true;

                        if (BgMainHubDialog.instance && upgradeable.isActive)
                        {
                            if (BgMainHubDialog.instance.upgradeIndicatorArrow)
                            {
                                BgMainHubDialog.instance.upgradeIndicatorArrow.gameObject.SetActive(true);
                                // The arrow is placed at the pointer's world position plus the
                                // configured offset, and its fill starts empty.
                                BgMainHubDialog.instance.upgradeIndicatorArrow.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                                BgMainHubDialog.instance.upgradeIndicatorArrow.transform.position += new Vector3(BgMainHubDialog.instance.upgradeIndicatorArrowOffset.x, BgMainHubDialog.instance.upgradeIndicatorArrowOffset.y, 0);


                                BgMainHubDialog.instance.upgradeIndicatorArrow.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().fillAmount = 0;
                            }
                        }
                        

                        break;
                    }
                }
            }
            else
                isCorrectClick = false;

        }
        

        if (Input.GetMouseButton(0))
        {
            if (isCorrectClick)
            {
                // An inactive upgradeable ends the whole update for this frame.
                if (!clickedObject.isActive)
                {
                    return;
                }
                if (UIManager.instance.lastOpenedDialog != DialogIDs.UpgradeDialogue)
                {
                    if (BgMainHubDialog.instance && BgMainHubDialog.instance.upgradeIndicatorArrow)
                    {
                        // The fill is set before the timer advances, so it lags one frame.
                        // Example: with holdDuration 1 at 60 frames a second, timer passes 1 after
                        // about 61 frames and the dialog opens.
                        BgMainHubDialog.instance.upgradeIndicatorArrow.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().fillAmount = timer / holdDuration;
                    }

                    timer += Time.deltaTime;
                    if (timer > holdDuration)
                    {
                        // Stops the camera coroutines by name so that a scroll or zoom does not
                        // compete with the move to the pointer.
                        CameraMoveController.instance.StopCoroutine("Scrolling");
                        CameraMoveController.instance.StopCoroutine("ZoomVelocity");
                        CameraMoveController.instance.MoveCameraToPosition(Camera.main.ScreenToWorldPoint(Input.mousePosition), true);
                        clickedObject.UpgradeDirect(false);
                        // Reset after opening; holding longer does nothing while the upgrade
                        // dialog is the last one opened.
                        timer = 0;
                    }
                }
            }
            else
                timer = 0;
        }

        if (Input.GetMouseButtonUp(0))
        {
            timer = 0;

            if (BgMainHubDialog.instance && BgMainHubDialog.instance.upgradeIndicatorArrow)
            {
                BgMainHubDialog.instance.upgradeIndicatorArrow.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Names match by substring and the first registered match wins; for example, bench matches
    /// bench_01. With no match, the main hub is shown instead.
    /// </summary>
    public void UpgradeObjectFromCutscene(string objName)
    {
        if (GetUpgradeableObject(objName) != null)
        {
            CameraMoveController.instance.StopCoroutine("Scrolling");
            CameraMoveController.instance.StopCoroutine("ZoomVelocity");
            // The camera targets the object's position shifted by its collider's offset.
            CameraMoveController.instance.MoveCameraToPosition(GetUpgradeableObject(objName).gameObject.transform.position + new Vector3(GetUpgradeableObject(objName).gameObject.GetComponent<Collider2D>().offset.x, GetUpgradeableObject(objName).gameObject.GetComponent<Collider2D>().offset.y, 0), true);
            GetUpgradeableObject(objName).UpgradeFromCutscene();
        }
        else
            UIManager.instance.showDialog.Invoke(DialogIDs.MainHub);
    }

    IEnumerator LateClickedObject()
    {
        yield return new WaitForSeconds(startTime);
        clickedObject = RaycastCollider2d(Input.mousePosition).transform.gameObject.GetComponent<BgUpgradeable>();
    }

    RaycastHit2D RaycastCollider2d(Vector3 pos)
    {
        // A zero direction makes this a point test: it hits a collider that contains the pointer's
        // world position.
        return Physics2D.Raycast(Camera.main.ScreenToWorldPoint(pos), Vector2.zero);
    }

    BgUpgradeable GetUpgradeableObject(string objName)
    {
        BgUpgradeable u = null;
        foreach(BgUpgradeable upgrade in upgreadables)
        {
            if (upgrade != null)
            {
                if (upgrade.gameObject.name.Contains(objName))
                {
                    u = upgrade;
                    break;
                }
            }
        }
        return u;
    }

    /// <summary>
    /// Null entries left by destroyed objects are skipped, as are objects that never recorded a
    /// default material.
    /// </summary>
    public void ResetMaterial()
    {
        foreach (BgUpgradeable upgrade in upgreadables)
        {
            if(upgrade != null)
            {
                foreach(SpriteRenderer spr in upgrade.GetComponentsInChildren<SpriteRenderer>())
                {
                    if (upgrade.defaultMaterial != null)
                    {
                        spr.material = upgrade.defaultMaterial;
                    }
                }
            }
        }
    }
}
