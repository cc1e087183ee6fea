/*
 * Manages nested zoom zones as a stack in zoomZones, whose last entry is the active zone. Add and
 * Remove push and drop entries, then update tags, the blocking collider, camera locks, z
 * positions, sorting layers, materials and the minigame. Closing is asynchronous:
 * CloseLastZoomZone starts a fade-out, and only when that fade ends does the controller close the
 * next zone (closeAll) or open a queued openAfter zone. GetZoomZoneTree builds a ZoomZoneLinking
 * tree from the contentObj hierarchy, which the hint code searches depth-first for the path to a
 * zone. A crafted-asset listener waits the active zone's delay, adjusts the AssetBar and closes
 * that zone.
 */
using System.Collections;
using System.Collections.Generic;
using Interfaces.Inventory;
using Interfaces.Tasks;
using UnityEngine;
using UnityEngine.Events;
using Interfaces.Interactable;

public class ZoomZoneController : Background
{
    /// <summary>
    /// Assigned in Awake; other scripts, and this class itself in a few places, reach the
    /// controller through it.
    /// </summary>
    public static ZoomZoneController instance;

    /// <summary>
    /// Roots of the zoom zone tree, rebuilt by GetZoomZoneTree; each link's own zoomZones list
    /// holds the zones found inside that zone's first child.
    /// </summary>
    [HideInInspector]
    public List<ZoomZoneLinking> zoomZonesLinks = new List<ZoomZoneLinking>();

    /// <summary>
    /// Open zones in opening order. Most methods treat the last element as the active zone and
    /// index Count - 1 without further checks once Count &gt; 0 is known.
    /// </summary>
    [HideInInspector]
    public List<ZoomZoneClickObject> zoomZones = new List<ZoomZoneClickObject>();

    /// <summary>
    /// CheckZoomZoneSpriteLayer picks materials[depth], with depth = zoomZones.Count - 1, so the
    /// array needs an entry for every nesting depth that can be reached. The fades then change the
    /// color alpha of these same material assets.
    /// </summary>
    public Material[] materials; //Materials my fix pass on new zoom zone, try not to use property block

    public Material defaultMaterial;

    /// <summary>
    /// Used as the fade duration in seconds by both fade coroutines; for example, 0.2 means a full
    /// fade over 0.2 s.
    /// </summary>
    public float fadeSpeed = 0.2f; //Zoom zones fade speed

    /// <summary>
    /// GetZoomZone searches only the direct children of this object, so every zone, nested or not,
    /// must be a direct child here to be found by id.
    /// </summary>
    public GameObject
        contentObj; //Prefabs are put into this content object for faster building, due to tree building it needs to be always active

    public float closeButtonDelay;

    public bool useCustomPositionForCloseButton;

    /// <summary>
    /// Set by GoToZoomZone and cleared by FoundZoomZone. While it is set, each completed fade
    /// re-checks hint progress.
    /// </summary>
    private bool goToZoomZoneHint;

    /// <summary>
    /// Recomputed on each CheckCurrentZoomZone pass. It stays true when the active zone is not on
    /// the destination path.
    /// </summary>
    private bool needToClose = true;

    /// <summary>
    /// While true, each completed fade-out closes the next zone until the stack is empty, then
    /// opens openAfter.
    /// </summary>
    private bool closeAll;

    /// <summary>
    /// Z distance from this object: with the controller at z = 0, the active zone's content sits at
    /// z = -4 and every other open zone's content at z = 4.
    /// </summary>
    private float offset = 4;

    /// <summary>
    /// Shared by both fade coroutines. Only one fade is meant to run at a time, tracked by
    /// currentCoroutine and stopped before a new one starts.
    /// </summary>
    private float lerpValue;

    /// <summary>
    /// Changed only through SetMoving. While true, CloseLastZoomZone ignores close requests.
    /// </summary>
    private bool moving;

    private MinigameObject minigameObject;

    private Coroutine currentCoroutine;

    /// <summary>
    /// A BoxCollider2D on this object, enabled only while at least one zone is open (see
    /// CheckCollider).
    /// </summary>
    private BoxCollider2D blocker;

    private Color alphaChannel;

    private Material savedMat; //Saving material from array, to reuse it as local variable

    /// <summary>
    /// Path from a tree root to the target zone, built by FindZoomZoneDestination. Entry k is the
    /// zone expected at stack depth k, so entry 0 is the root.
    /// </summary>
    private List<ZoomZoneClickObject> zoomZoneDestinationList = new List<ZoomZoneClickObject>();

    private bool foundDestination;

    /// <summary>
    /// Index in zoomZoneDestinationList of the node currently being visited during CheckBranch; the
    /// root is at 0.
    /// </summary>
    private int branchIndex;

    /// <summary>
    /// One entry per still-open split in the search: how many of that node's child branches remain
    /// unexplored.
    /// </summary>
    private List<int> branchesCounter = new List<int>();

    /// <summary>
    /// Parallel to branchesCounter: the path index at which each open split happened, so
    /// backtracking can trim the path back to it.
    /// </summary>
    private List<int> splitAtList = new List<int>();

    /// <summary>
    /// One slot per GoThroughZoomZones call, counting zones added so far at that level. It is only
    /// emptied by GetZoomZoneTree.
    /// </summary>
    private List<int> splitBranchesIndex = new List<int>();

    /// <summary>
    /// Zone queued to open once the current closing work finishes. It is consumed by OpenAfter or
    /// NeedToCloseAgain.
    /// </summary>
    private ZoomZoneClickObject openAfter;

    /// <summary>
    /// While true, CloseLastZoomZone does nothing. It is set for a timed period by
    /// DisableCloseZoomZoneForDuration.
    /// </summary>
    private bool blockClosingZoomZone;

    private void Awake()
    {
        instance = this;
        moving = false;
    }

    /***************
    * SET UP STUFF *
    ***************/

    private void Start()
    {
        // The blocker starts disabled because nothing is open yet. The tree is built once here,
        // and the crafted-asset listener added here is removed in OnDestroy.
        blocker = GetComponent<BoxCollider2D>();
        if (blocker)
            blocker.enabled = false;

        GetZoomZoneTree();
        // InteractableObjectEvents.instance must already be assigned when Start runs, because
        // AddListener is called on it without a check.
        var temp = InteractableObjectEvents.instance;
        temp.assetCrafted.AddListener(AssetCrafted);
    }

    /// <summary>
    /// Resets the controller to idle: black panel faded, blocker off, camera move and zoom
    /// unlocked, and the tree rebuilt. Unlike Start, it uses the BoxCollider2D without a null
    /// check, so the component must be present.
    /// </summary>
    public void Setup()
    {
        Debug.Log("Zoom Zone Controller Setup");
        moving = false;
        AssetBar.instance.FadeBlackPanel(false);
        blocker = GetComponent<BoxCollider2D>();
        blocker.enabled = false;
        CameraMoveController.moveEnabled = true;
        CameraMoveController.zoomEnabled = true;
        // GetZoomZoneTree also clears zoomZones, so any zones still open drop off the stack
        // without being closed.
        GetZoomZoneTree();
    }

    private void OnDestroy()
    {
        var temp = InteractableObjectEvents.instance;
        temp.assetCrafted.RemoveListener(AssetCrafted);
    }

    private void AssetCrafted(InventoryObjectCollection arg0)
    {
        // Input stays disabled for the whole wait in WaitForAssetCraftedDelay and is re-enabled
        // just before the active zone is closed.
        InputManager.instance.DisableInputs();
        StartCoroutine(WaitForAssetCraftedDelay(GetOpenedZoomZoneCraftsIntoDelay(), arg0));
    }

    private IEnumerator WaitForAssetCraftedDelay(float delay, InventoryObjectCollection arg0)
    {
        yield return new WaitForSeconds(delay);
        // The delay was read before waiting, but the crafting id is read afterwards, so it
        // reflects whichever zone is on top when the wait ends. With no zone open, the id is
        // "default" and the delay is 0.
        if (GetOpenedZoomZoneCraftingId() != arg0.name)
        {
            //there is a gameObject in AssetBar with the same name, other wise it closes zoom zone and that gameObject will not return into AssetBar        
            if (AssetBar.instance.GetAssetInAssetbar(GetOpenedZoomZoneCraftingId()) != null)
            {
                // The asset named by the zone's craftsInto is added, collected and moved to the
                // AssetBar's current position index, and then the asset named by the crafted
                // collection's interactableName is removed.
                AssetBar.instance.AddAsset(AssetBar.instance.GetAssetInAssetbar(GetOpenedZoomZoneCraftingId()).gameObject);
                AssetBar.instance.GetAssetInAssetbar(GetOpenedZoomZoneCraftingId()).Collect();
                AssetBar.instance.GetAssetInAssetbar(GetOpenedZoomZoneCraftingId()).transform
                    .SetSiblingIndex(AssetBar.instance.GetAssetbarPositionID());
                AssetBar.instance.RemoveAsset(AssetBar.instance.GetAssetInAssetbar(arg0.interactableName).gameObject);
            }
        }
        InputManager.instance.EnableInputs();
        // CloseLastZoomZone skips the close if nothing is open, a move is in progress, or closing
        // is blocked.
        instance.CloseLastZoomZone();
    }


    /***************************
    * ZOOM ZONE ADDING/REMOVAL *
    ***************************/

    public void Add(ZoomZoneClickObject zzco)
    {
        // Camera move and zoom are locked only when the first zone opens; opening nested zones
        // keeps them locked.
        if (!isSomethingOpened())
        {
            Debug.Log("Zoom Zone Controller Add");
            CameraMoveController.moveEnabled = false;
            CameraMoveController.zoomEnabled = false;
            CameraMoveController.instance.ZoomOutLearp();
        }

        // The Contains guard stops the same zone being pushed twice, but the collider, layer, z
        // and minigame updates below still run for the current top.
        if (!zoomZones.Contains(zzco))
        {
            zoomZones.Add(zzco);
            SetOpenedZoomZoneTag();
        }

        CheckCollider();
        // This reads the top entry, so it relies on the stack being non-empty, which the push
        // above ensures.
        CheckZoomZoneSpriteLayer();


        FixZoomZonesZPosition();
        CheckIfMinigame();
    }

    //Remove latest ZoomZone, called after closing current zone
    public void Remove(ZoomZoneClickObject zzco)
    {
        // This runs while zzco is still in the list, so index Count - 2 is the zone that becomes
        // active afterwards. For example, removing C from [A, B, C] puts B at -offset and A and C
        // at +offset.
        FixZoomZonesZPosition(false);
        if (zoomZones.Contains(zzco))
        {
            zoomZones.Remove(zzco);
            // The removed zone's descendants are reset to Untagged, and SetOpenedZoomZoneTag then
            // re-tags the new top.
            SetChildTag(zzco.gameObject, "Untagged");
            SetOpenedZoomZoneTag();
        }

        CheckCollider();
        CheckIfMinigame();

        // Camera control is returned only once the last open zone is gone.
        if (!isSomethingOpened())
        {
            Debug.Log("Zoom Zone controller remove");
            CameraMoveController.moveEnabled = true;
            CameraMoveController.zoomEnabled = true;
        }
    }

    private void SetOpenedZoomZoneTag()
    {
        // Only the top zone's descendants get the default "colliderTag"; all lower zones are set
        // to Untagged. For example, with [A, B], A's children are untagged and B's are tagged. An
        // empty list changes nothing.
        for (int i = 0; i < zoomZones.Count; i++)
        {
            if (i == zoomZones.Count - 1)
            {
                SetChildTag(zoomZones[i].gameObject);
            }
            else
            {
                SetChildTag(zoomZones[i].gameObject, "Untagged");
            }
        }
    }

    //If there is something opened give that zone a collider for when user clicks on EMPTY space while zoomzone is open it will close all zone
    private void CheckCollider()
    {
        if (blocker)
        {
            blocker.enabled = isSomethingOpened();
        }
    }

    /*********************************
    * CLOSING ZOOM ZONES AND OTHERS  *
    *********************************/

    //ZoomZone needs to be the one that called this method
    public void CloseLastZoomZone(bool isActiveZoomZone = true)
    {
        //without first condition crafting menus are regenerating i think because of zone dim
        if (isSomethingOpened() && !moving && !blockClosingZoomZone)
        {
            // The fade-out is started on the top zone's material index before Close runs, so the
            // index still refers to the zone being closed.
            StopFadeCoroutine();
            currentCoroutine = StartCoroutine(FadeOutSprites(zoomZones.Count - 1));
            zoomZones[zoomZones.Count - 1].Close(isActiveZoomZone);
            // Count is read again after Close, so the zone refreshed is whatever is on top at that
            // moment, and nothing is refreshed if the stack is now empty.
            if (zoomZones.Count > 0)
            {
                //Refresh zoom zones to prevent clitching layers
                zoomZones[zoomZones.Count - 1].Refresh();
            }

            // The close event fires at the end of the frame, after this frame's stack changes.
            StartCoroutine(ZoomZoneEvent(false));
        }
    }

    public string GetOpenedZoomZoneId()
    {
        if (zoomZones.Count > 0)
        {
            return zoomZones[zoomZones.Count - 1].zoomZoneId;
        }
        else
        {
            // "default" stands for no open zone. GoToZoomZone treats the same value as a request
            // to close everything.
            return "default";
        }
    }

    //Figure out when to open new zone
    private string GetOpenedZoomZoneCraftingId()
    {
        if (zoomZones.Count > 0)
        {
            // Compared against the crafted collection's name in WaitForAssetCraftedDelay.
            return zoomZones[zoomZones.Count - 1].craftsInto;
        }
        else
        {
            return "default";
        }
    }

    private float GetOpenedZoomZoneCraftsIntoDelay()
    {
        if (zoomZones.Count > 0)
        {
            return zoomZones[zoomZones.Count - 1].craftsIntoDelay;
        }
        else
        {
            // With nothing open, the crafted-asset handling adds no extra wait.
            return 0;
        }
    }

    public bool isSomethingOpened()
    {
        if (zoomZones.Count > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool isCraftingZoneOpened()
    {
        if (isSomethingOpened() && zoomZones[zoomZones.Count - 1].craftingObject)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /*************
    * UTILITIES *
    *************/

    //Change layer of currently active zone
    private void FixZoomZonesZPosition(bool state = true)
    {
        // Only the z of each zone's first child is changed; x and y are kept. With state true the
        // top zone is moved forward; with state false the second-to-top is moved forward (see
        // Remove).
        for (int i = 0; i < zoomZones.Count; i++)
        {
            if (state && i == zoomZones.Count - 1)
            {
                //When adding and it is last zone activate it, previously called zone is after it
                zoomZones[zoomZones.Count - 1].transform.GetChild(0).transform.position = new Vector3(
                    zoomZones[zoomZones.Count - 1].transform.GetChild(0).transform.position.x,
                    zoomZones[zoomZones.Count - 1].transform.GetChild(0).transform.position.y,
                    -offset + transform.position.z
                );
            }
            else if (!state && zoomZones.Count > 1 && i == zoomZones.Count - 2)
            {
                //When removing it is previous one, because the last is already destroyed
                zoomZones[zoomZones.Count - 2].transform.GetChild(0).transform.position = new Vector3(
                    zoomZones[zoomZones.Count - 2].transform.GetChild(0).transform.position.x,
                    zoomZones[zoomZones.Count - 2].transform.GetChild(0).transform.position.y,
                    -offset + transform.position.z
                );
            }
            else
            {
                //Set every other zone to positive offset
                zoomZones[i].transform.GetChild(0).transform.position = new Vector3(
                    zoomZones[i].transform.GetChild(0).transform.position.x,
                    zoomZones[i].transform.GetChild(0).transform.position.y,
                    offset + transform.position.z
                );
            }
        }
    }

    //Check for minigames or minigame templates
    private void CheckIfMinigame()
    {
        // The lookup goes through GetZoomZone by the top zone's id and searches inactive children
        // as well. Any other case clears the current minigame.
        if (zoomZones.Count > 0)
        {
            minigameObject = GetZoomZone(GetOpenedZoomZoneId()).GetComponentInChildren<MinigameObject>(true);
            if (minigameObject != null)
            {
                MinigameController.instance.SetMinigame(minigameObject);
            }
            else
            {
                MinigameController.instance.SetMinigame(null);
            }
        }
        else
        {
            MinigameController.instance.SetMinigame(null);
        }
    }

    //Set correct render layer for currently active sprites and materials
    private void CheckZoomZoneSpriteLayer()
    {
        // Sorting layer names follow depth: the first open zone uses "ZoomZone0", a zone opened
        // inside it uses "ZoomZone1", and so on.
        int index = zoomZones.Count - 1;
        string layerName = "ZoomZone" + index.ToString();


        SpriteRenderer[] childSpriteArray = zoomZones[index].transform.GetChild(0).GetComponentsInChildren<SpriteRenderer>(true);
        foreach (SpriteRenderer sr in childSpriteArray)
        {
            sr.sortingLayerName = layerName;
            SkipAddingZoomZoneMaterial skipMat = sr.GetComponent<SkipAddingZoomZoneMaterial>();
            // Sprites with SkipAddingZoomZoneMaterial keep their own material and do not take part
            // in the depth fade. Mesh renderers below only get the sorting layer.
            if (!skipMat)
            {
                sr.material = materials[index];
            }
        }

        MeshRenderer[] childtMeshArray = zoomZones[index].transform.GetChild(0).GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer sr in childtMeshArray)
        {
            sr.sortingLayerName = layerName;
        }


        //Fade mats
        StopFadeCoroutine();
        // Any running fade is stopped first, so lerpValue, savedMat and alphaChannel are driven by
        // a single coroutine.
        currentCoroutine = StartCoroutine(FadeInSprites(index));
    }

    //Find chosen zoomzone
    public void FindZoomZoneAndOpen(string zoomZoneID, Vector3 pos, bool closeOthers = false)
    {
        // Opening is refused outright while the different-tool dialog is open.
        if (BgMisclickController.instance.differentToolDialogOpen) return;

        GameObject go = GetZoomZone(zoomZoneID);
        if (go)
        {
            // When a crafting zone is on top, the target is queued and only the top zone is closed
            // (closeAllDefault false). The target then opens once that zone's fade-out ends.
            // Otherwise the target opens immediately.
            if (instance.isCraftingZoneOpened())
            {
                go.transform.position = pos;
                CloseAllZoomZones(go.GetComponent<ZoomZoneClickObject>(), true, false);
            }
            else
            {
                go.transform.position = pos;
                go.GetComponent<ZoomZoneClickObject>().Open();
            }
        }
    }

    //Event when zoom zone is opened, called after last zone closed too
    public IEnumerator ZoomZoneEvent(bool state)
    {
        // Waiting for the end of the frame lets the listeners see the stack after this frame's
        // opens and closes.
        yield return new WaitForEndOfFrame();
        if (state)
        {
            if (BgInteractableController.instance != null)
            {
                BgInteractableController.instance.OnZoomZoneOpenEvent();
            }
        }
        else
        {
            if (BgInteractableController.instance != null)
            {
                BgInteractableController.instance.OnZoomZoneCloseEvent();
            }
        }
    }

    //Find game object by ID
    public GameObject GetZoomZone(string zoomZoneId)
    {
        // A linear scan over direct children, where the first match wins and null is returned when
        // none matches. Every child's zoomZoneId is read without a null check, so each child must
        // carry a ZoomZoneClickObject.
        for (int i = 0; i < contentObj.transform.childCount; i++)
        {
            if (contentObj.transform.GetChild(i).GetComponent<ZoomZoneClickObject>().zoomZoneId.Equals(zoomZoneId))
            {
                return contentObj.transform.GetChild(i).gameObject;
            }
        }

        return null;
    }

    /****************
    * SPRITE FADING *
    ****************/

    private void StopFadeCoroutine()
    {
        // A fade stopped midway leaves its material at a partial alpha; the next fade sets its own
        // starting alpha before lerping.
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
    }

    private IEnumerator FadeInSprites(int index)
    {
        // For example, with fadeSpeed 0.2 at about 60 fps (deltaTime ≈ 0.0167), alpha climbs from
        // 0 over roughly 12 frames and is then forced to exactly 1.
        savedMat = materials[index];
        if (goToZoomZoneHint)
        {
            // During a go-to-zone hint, the hint hand is stopped as soon as a zone starts fading
            // in.
            HintHandController.instance.StopHint();
        }

        alphaChannel = savedMat.color;
        alphaChannel.a = 0;
        savedMat.color = alphaChannel;

        lerpValue = 0f;
        while (lerpValue <= fadeSpeed)
        {
            alphaChannel.a = Mathf.Lerp(0, 1, lerpValue / fadeSpeed);
            savedMat.color = alphaChannel;
            lerpValue += Time.deltaTime;
            yield return null;
        }

        CheckGoToZoomZoneHint();
        alphaChannel.a = 1;
        savedMat.color = alphaChannel;
    }

    private IEnumerator FadeOutSprites(int index)
    {
        // lerpValue counts down from fadeSpeed, so alpha = lerpValue / fadeSpeed runs from 1
        // toward 0. The loop stops once lerpValue drops below 0.01 (alpha under 0.05 when
        // fadeSpeed is 0.2), and alpha is then forced to 0.
        savedMat = materials[index];
        alphaChannel = savedMat.color;
        alphaChannel.a = 1;
        savedMat.color = alphaChannel;

        lerpValue = fadeSpeed;
        while (lerpValue >= 0.01f)
        {
            alphaChannel.a = Mathf.Lerp(0, 1, lerpValue / fadeSpeed);
            savedMat.color = alphaChannel;
            lerpValue -= Time.deltaTime;
            yield return null;
        }

        // The closing chain continues only from here. A fade-out stopped by StopFadeCoroutine
        // never reaches these calls, so neither the next close nor openAfter runs.
        CheckGoToZoomZoneHint();
        CheckNeedToCloseAgain();
        alphaChannel.a = 0;
        savedMat.color = alphaChannel;
    }

    /*************************
    * GO TO ZOOM ZONE HINTS *
    *************************/
    public void GoToZoomZone(string zoomZoneId = "")
    {
        // An empty or "default" id clears the path, and CheckIfDone then treats "no zone open" as
        // the goal.
        if (zoomZoneId.Equals("default") || zoomZoneId.Equals(""))
        {
            zoomZoneDestinationList.Clear();
        }
        else
        {
            FindZoomZoneDestination(zoomZoneId);
        }

        goToZoomZoneHint = true;
        CheckCurrentZoomZone();
    }

    //Check stored ids with the one in zoomZones list
    private void CheckGoToZoomZoneHint()
    {
        if (goToZoomZoneHint)
        {
            // Invoke is given the method name as a string, so renaming CheckCurrentZoomZone would
            // break this call silently. The check runs about 0.02 s after the fade ends.
            Invoke("CheckCurrentZoomZone", 0.02f);
        }
    }

    //Check if zone needs to be closed again for next hints
    private void CheckNeedToCloseAgain()
    {
        // With closeAll set, the chain keeps closing zones; otherwise only the queued openAfter
        // zone, if any, is opened.
        if (closeAll)
        {
            Invoke("NeedToCloseAgain", 0.02f);
        }
        else
        {
            Invoke("OpenAfter", 0.02f);
        }
    }

    private void OpenAfter()
    {
        // openAfter is cleared after opening, so a queued zone opens once.
        if (openAfter != null)
        {
            openAfter.Open();
            openAfter = null;
        }
    }

    private void CheckCurrentZoomZone()
    {
        // With a path set, the hint is finished when the top zone is the path's last entry. With
        // no path, it is finished when nothing is open.
        if (zoomZones.Count > 0 && CheckIfDone())
        {
            Debug.Log("CheckCurrentZoomZone_1");
            FoundZoomZone();
            return;
        }
        else if (zoomZones.Count == 0 && CheckIfDone())
        {
            Debug.Log("CheckCurrentZoomZone_2");
            FoundZoomZone();
            return;
        }
        else if (zoomZones.Count > 0)
        {
            // Only the top zone is checked, against every path entry. If it is not on the path,
            // the hint points at the exit button instead.
            needToClose = true;
            for (int i = 0; i < zoomZoneDestinationList.Count; i++)
            {
                if (zoomZones[zoomZones.Count - 1].zoomZoneId.Equals(zoomZoneDestinationList[i].zoomZoneId))
                {
                    needToClose = false;
                    break;
                }
            }

            if (needToClose)
            {
                HintHandController.instance.ShowPointerClickOnPosition(GameplayScreen.instance.exitZoomZoneButton.gameObject);
                return;
            }
        }

        // The next zone to hint is the path entry at the current stack depth. For example, with
        // path [A, B, C] and stack [A], B is hinted.
        if (zoomZoneDestinationList.Count > 0)
        {
            HintHandController.instance.ShowHint(ConditionEvent.OpenZoomZone,
                new List<string>() {zoomZoneDestinationList[zoomZones.Count].zoomZoneId});
        }
    }

    private void FoundZoomZone()
    {
        Debug.Log("FoundZoomZone");
        // Clearing goToZoomZoneHint stops the fade-end callbacks from re-checking progress.
        HintManager.instance.TasksChanged();
        goToZoomZoneHint = false;
    }

    private bool CheckIfDone()
    {
        if (zoomZoneDestinationList.Count > 0)
        {
            if (zoomZones.Count < 1)
            {
                return false;
            }

            if (zoomZones[zoomZones.Count - 1].zoomZoneId.Equals(
                zoomZoneDestinationList[zoomZoneDestinationList.Count - 1].zoomZoneId))
            {
                return true;
            }

            return false;
        }
        else
        {
            return zoomZones.Count == 0;
        }
    }

    public bool CheckIfCraftingAsset(string interactableName)
    {
        // Scans every ZoomZoneClickObject under this object, inactive ones included, not just the
        // open stack, and matches crafting objects by interactable name.
        ZoomZoneClickObject[] objList = transform.GetComponentsInChildren<ZoomZoneClickObject>(true);
        foreach (ZoomZoneClickObject child in objList)
        {
            if (child.craftingObject && child.GetInteractableName().Equals(interactableName))
            {
                return true;
            }
        }

        return false;
    }

    public void
        FindZoomZoneDestination(
            string zoomZoneId) //Find zoomZone click object, start node in tree then find where zoomzone is
    {
        // Each root is tried in turn with the search state reset and the path seeded with that
        // root. The loop stops at the first root whose subtree holds the id.
        for (int i = 0; i < zoomZonesLinks.Count; i++)
        {
            foundDestination = false;
            branchIndex = 0;
            zoomZoneDestinationList.Clear();
            splitAtList.Clear();
            branchesCounter.Clear();

            zoomZoneDestinationList.Add(zoomZonesLinks[i].zzco);
            CheckBranch(zoomZonesLinks[i], zoomZoneId);
            if (foundDestination) break;
        }
    }

    //Check branch in tree
    private void CheckBranch(ZoomZoneLinking zzl, string zoomZoneId)
    {
        // This is a depth-first search in which zoomZoneDestinationList is the path to the node
        // being visited. For example, with root R, leaf A and B→C (target C): R is a split
        // (counter [2], split [0]). A is added and then trimmed back to [R]. B and C are added, C
        // matches, and the path ends as [R, B, C].
        if (foundDestination) return;

        if (zzl.zzco.zoomZoneId.Equals(zoomZoneId))
        {
            foundDestination = true;
            return;
        }

        if (zzl.zoomZones.Count == 0) //Backtracking 
        {
            // At a leaf below a split, one branch of the innermost split is counted as done,
            // exhausted splits are dropped, and the path is trimmed back to the remaining split's
            // index.
            if (splitAtList.Count > 0)
            {
                branchesCounter[branchesCounter.Count - 1]--;
                CheckIfTimeForNewBranch();
                if (splitAtList.Count > 0)
                {
                    for (int i = 0; i < branchIndex - splitAtList[splitAtList.Count - 1]; i++)
                    {
                        zoomZoneDestinationList.RemoveAt(zoomZoneDestinationList.Count - 1);
                    }
                }

                branchIndex = zoomZoneDestinationList.Count - 1;

                // Splits recorded deeper than the new branchIndex no longer lie on the path and
                // are discarded.
                for (int i = splitAtList.Count - 1; i >= 0; i--)
                {
                    if (splitAtList[i] > branchIndex)
                    {
                        splitAtList.RemoveAt(i);
                    }
                }
            }
            else
            {
                // At a leaf with no open split, the path is cut back and branchIndex is reset to
                // 1.
                for (int i = 1; i < branchIndex; i++)
                {
                    zoomZoneDestinationList.RemoveAt(zoomZoneDestinationList.Count - 1);
                }

                splitAtList.Clear();
                branchIndex = 1;
            }
        }

        if (zzl.zoomZones.Count > 1) //when branch is found
        {
            // Only nodes with more than one child become splits; a single-child chain is just
            // extended.
            branchesCounter.Add(zzl.zoomZones.Count);
            splitAtList.Add(branchIndex);
        }

        for (int i = 0; i < zzl.zoomZones.Count; i++)
        {
            if (foundDestination) return;
            zoomZoneDestinationList.Add(zzl.zoomZones[i].zzco);
            branchIndex++;
            CheckBranch(zzl.zoomZones[i], zoomZoneId);
        }
    }

    private void CheckIfTimeForNewBranch()
    {
        // When the innermost split has no branches left, it is dropped and counted as one finished
        // branch of the split enclosing it, repeating outward. For example, counters [2, 0] become
        // [1] and its split entry is removed.
        if (branchesCounter.Count > 0 && branchesCounter[branchesCounter.Count - 1] <= 0)
        {
            branchesCounter.RemoveAt(branchesCounter.Count - 1);
            if (branchesCounter.Count > 0)
            {
                branchesCounter[branchesCounter.Count - 1]--;
            }

            splitAtList.RemoveAt(splitAtList.Count - 1);
            CheckIfTimeForNewBranch();
        }
    }

    /**********************
    * ZOOM ZONE TREE DATA *
    **********************/

//Get zoom zone tree data
    public void GetZoomZoneTree()
    {
        // Clearing zoomZones here empties the open stack as well as the tree.
        zoomZones.Clear();
        zoomZonesLinks.Clear();
        splitBranchesIndex.Clear();
        GoThroughZoomZones(contentObj, zoomZonesLinks);
    }

    //Add ZoomZone to a list for back action
    private void GoThroughZoomZones(GameObject obj, List<ZoomZoneLinking> zoomZoneList)
    {
        // Each call claims its own counter slot. After each Add, that counter equals the position
        // of the link just added in zoomZoneList, so the recursion fills that link's child list.
        splitBranchesIndex.Add(0);
        int index = splitBranchesIndex.Count - 1;
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            // A child counts as a zone if it has a ZoomZoneClickObject plus either a BoxCollider2D
            // or craftingObject set.
            if (
                obj.transform.GetChild(i).GetComponent<ZoomZoneClickObject>() != null &&
                obj.transform.GetChild(i).GetComponent<BoxCollider2D>() != null
                ||
                obj.transform.GetChild(i).GetComponent<ZoomZoneClickObject>() != null &&
                obj.transform.GetChild(i).GetComponent<ZoomZoneClickObject>().craftingObject
            )
            {
                ZoomZoneLinking zzl = new ZoomZoneLinking();
                zzl.zzco = obj.transform.GetChild(i).GetComponent<ZoomZoneClickObject>();
                zoomZoneList.Add(zzl);
                // The zone's content is the first child of the contentObj child with the same id,
                // so every zone id must resolve through GetZoomZone and have at least one child.
                GoThroughZoomZones(GetZoomZone(zzl.zzco.zoomZoneId).transform.GetChild(0).gameObject,
                    zoomZoneList[splitBranchesIndex[index]].zoomZones);
                splitBranchesIndex[index]++;
            }
        }
    }

    //Called when zoom zone is opened/closed. Set tag for currently opened zoom zone, so click input wont call outside 
    private void SetChildTag(GameObject obj, string tag = "colliderTag")
    {
        // Recurses through all descendants but never tags obj itself. The Default_ZZ layer is
        // applied only to descendants that have children of their own and lack
        // SkipChangingZoomZoneLayer, and it is applied whichever tag is passed.
        foreach (Transform i in obj.transform)
        {
            i.gameObject.tag = tag;
            if (i.childCount > 0)
            {
                SetChildTag(i.gameObject, tag);
                if (!i.GetComponent<SkipChangingZoomZoneLayer>())
                    i.gameObject.layer = LayerMask.NameToLayer("Default_ZZ");
            }
        }
    }

    //Called when something is crafting 
    public void CloseAllZoomZones(ZoomZoneClickObject zzco = null, bool isActiveZoomZone = true,
        bool closeAllDefault = true)
    {
        // Passing isActiveZoomZone false marks every open zone inactive before closing starts.
        if (!isActiveZoomZone)
        {
            for (int i = 0; i < zoomZones.Count; i++)
            {
                zoomZones[i].isActive = false;
            }
        }

        if (zzco != null)
        {
            Debug.Log(zzco.name);
            openAfter = zzco;
        }

        // With closeAll set, zones close one per fade-out until the stack is empty, and then
        // openAfter opens. If nothing is open, or closing is blocked, no fade starts, so openAfter
        // and closeAll stay pending until a later fade-out completes.
        closeAll = closeAllDefault;
        CloseLastZoomZone(true);
    }

    private void NeedToCloseAgain()
    {
        // For example, with [A, B, C] and closeAll set, C, B and A fade out in turn, and then the
        // queued zone opens and closeAll is reset.
        if (zoomZones.Count > 0)
        {
            CloseLastZoomZone(true);
        }
        else
        {
            if (openAfter != null)
            {
                openAfter.Open();
                openAfter = null;
            }

            closeAll = false;
        }
    }


    public void SetMoving(bool state)
    {
        // While true, all close requests through CloseLastZoomZone are ignored.
        moving = state;
    }

    public bool isMoving()
    {
        return moving;
    }

    public bool isLastZoomZoneCraftingObj()
    {
        if (zoomZones.Count > 0 && zoomZones[zoomZones.Count - 1].craftingObject)
        {
            return true;
        }

        return false;
    }

    public override void MouseDown(Vector3 mousePosition)
    {
        base.MouseDown(mousePosition);
    }

    #region zz_removing

    public void DisableCloseZoomZoneForDuration(float seconds)
    {
        // CancelInvoke with no arguments cancels every pending Invoke on this component, including
        // scheduled hint checks, close chaining and openAfter. A repeat call restarts the timer.
        CancelInvoke();
        blockClosingZoomZone = true;
        Invoke("UnblockClosingZoomZone", seconds);
    }

    private void UnblockClosingZoomZone()
    {
        blockClosingZoomZone = false;
    }

    #endregion

    public string GetParentName(string zoomZoneId)
    {
        // Matches on GetInteractableName rather than zoomZoneId, and returns the name of the tree
        // root whose own name or subtree contains the given name, or "default" when none does.
        for (int i = 0; i < zoomZonesLinks.Count; i++)
        {
            if (zoomZonesLinks[i].zzco.GetInteractableName().Equals(zoomZoneId) ||
                searchThroughChildren(zoomZonesLinks[i].zoomZones, zoomZoneId))
            {
                return zoomZonesLinks[i].zzco.GetInteractableName();
            }
        }

        return "default";
    }

    private bool searchThroughChildren(List<ZoomZoneLinking> zoomZoneList, string zoomZoneId)
    {
        // A recursive depth-first search over the children's interactable names; it returns true
        // at the first match.
        for (int i = 0; i < zoomZoneList.Count; i++)
        {
            if (zoomZoneList[i].zzco.GetInteractableName().Equals(zoomZoneId) ||
                searchThroughChildren(zoomZoneList[i].zoomZones, zoomZoneId))
            {
                return true;
            }
        }

        return false;
    }
}
