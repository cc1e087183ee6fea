/*
 * Runs the inventory bar. It keeps a list of every InventoryObjectCollection under this object and
 * reacts to the select, drag-start and successful-drop events raised by InteractableObjectEvents.
 * It also tells collected items which world position to fly to. Entries are matched to scene
 * objects by interactableName, not by reference. Awake publishes the singleton, and Start wires
 * the listeners, builds the asset list and caches the scroll metrics. Update then eases the
 * content panel toward the scroll target set by MoveAssetbarUp and MoveAssetbarDown.
 */
using System.Collections;
using System.Collections.Generic;
using Interfaces;
using Interfaces.Inventory;
using Interfaces.Interactable;
using UnityEngine;
using UnityEngine.UI;

public class AssetBar : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can read it only after this object has woken; with several
    /// instances, the last one to wake wins.
    /// </summary>
    public static AssetBar instance;
    /// <summary>
    /// The slot currently highlighted, or null; Select compares against it to toggle the highlight
    /// off.
    /// </summary>
    [ReadOnly] public GameObject selected;

    /// <summary>
    /// When true and BgContentObj is assigned, Start uses BgContentObj as ContentObj before any
    /// layout value is read from it.
    /// </summary>
    public bool useBgAssetbar;
    
    public GameObject ContentObj;

    public GameObject BgContentObj;
    /// <summary>
    /// Its children are world-space anchors for slots; returnPos reads children 0 to 3, so it needs
    /// at least four.
    /// </summary>
    public GameObject assetPositions;
    public GameObject slotPrefab;

    /// <summary>
    /// Highlight that is parented under the selected slot, so it follows the slot while the bar
    /// scrolls.
    /// </summary>
    public ImageFade select;
    public ImageFade fadePanel;
    /// <summary>
    /// Rebuilt from scratch by GetAssetsInAssetbarOnStart, inactive children included; every lookup
    /// and free-slot count walks this list in order.
    /// </summary>
    public List<InventoryObjectCollection> listOfAssets = new List<InventoryObjectCollection>();
    private InventoryObjectCollection assetInAssetBar;
    public float assetbarMovementSpeed = 800;
    /// <summary>
    /// Seconds LateFadeBlackPanel waits before showing the exit zoom zone button.
    /// </summary>
    public float closeButtonDelay;

    public GameObject closeZoomZone;

    [Header("------Robin-------")] 
    public bool forBuild = false;

    public Button maskingButton;
    public Button completeMaskingButton;
    
    #region Unity Lifecycle

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // The swap must come first, because defaultAssetbarY and spacing below are measured on
        // ContentObj.
        if(useBgAssetbar && BgContentObj != null)
            ContentObj = BgContentObj;
        
        InteractableObjectEvents.instance.inventorySelect.AddListener(SelectAsset);
        InteractableObjectEvents.instance.inventoryDragStarted.AddListener(DragStarted);
        InteractableObjectEvents.instance.dropIsGood.AddListener(DroppedOn);
        GetAssetsInAssetbarOnStart();

        defaultAssetbarY = ContentObj.GetComponent<RectTransform>().anchoredPosition.y;
        assetbarY = defaultAssetbarY;
        // One scroll step is a slot's height plus the layout gap; for example, a 100-unit slot
        // with 10 spacing moves the bar 110 per press.
        spacing = slotPrefab.GetComponent<RectTransform>().rect.height + ContentObj.GetComponent<VerticalLayoutGroup>().spacing;
    }

    /// <summary>
    /// Rebuilds the asset list on demand, for when slots change after Start.
    /// </summary>
    public void Setup()
    {
        GetAssetsInAssetbarOnStart();
    }

    private void OnDestroy()
    {
        // Unhooks the same three handlers Start added, so the events no longer call into a
        // destroyed bar.
        InteractableObjectEvents.instance.inventorySelect.RemoveListener(SelectAsset);
        InteractableObjectEvents.instance.inventoryDragStarted.RemoveListener(DragStarted);
        InteractableObjectEvents.instance.dropIsGood.RemoveListener(DroppedOn);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Tapping an item toggles it: a second tap on the selected slot deselects it.
    /// </summary>
    public void SelectAsset(InventoryObjectCollection arg0)
    {
        Select(arg0.gameObject, true);
    }

    /// <summary>
    /// Dragging selects the item but never toggles it off.
    /// </summary>
    public void DragStarted(InventoryObjectCollection arg0)
    {
        Select(arg0.gameObject, false);
    }

    /// <summary>
    /// Only drops of a DroppableObject count. First, the asset named after the open zoom zone has
    /// its completeIndex reset to -1, which lets Select accept it again. An amount of -1 or less
    /// returns before any decrement, so such an item is never used up. Otherwise one use is
    /// consumed: 2 becomes 1 and stays, while 1 becomes 0, the slot is removed and the highlight is
    /// hidden instantly.
    /// </summary>
    public void DroppedOn(InteractableObject arg0, InteractableObject arg1)
    {
        if (arg0.gameObject.GetComponent<DroppableObject>() != null)
        {
            if (GetAssetInAssetbar(ZoomZoneController.instance.GetOpenedZoomZoneId()))
                GetAssetInAssetbar(ZoomZoneController.instance.GetOpenedZoomZoneId()).SetCompleteIndex(-1);
            
            if (arg0.gameObject.GetComponent<DroppableObject>().amount <= -1)
                return;
            
            arg0.gameObject.GetComponent<DroppableObject>().amount -= 1;

            if (arg0.gameObject.GetComponent<DroppableObject>().amount <= 0)
            {
                RemoveAsset(GetAssetInAssetbar(arg0.gameObject).gameObject);
                Deselect(false);
            }
        }
    }

    public void Select(GameObject obj, bool deselectIfSelected)
    {
        // Entries with a positive completeIndex cannot be selected at all.
        if (obj.GetComponent<InventoryObjectCollection>().completeIndex > 0)
            return;

        if (selected != null && selected == obj)
        {
            if (deselectIfSelected)
                Deselect();
            return;
        }

        // Reparenting and then snapping the position puts the highlight exactly on the slot.
        selected = obj;
        select.transform.parent = obj.transform;
        select.transform.position = obj.transform.position;
        select.FadeIn();
    }
    
    public void Deselect(bool fadeIn = true)
    {
        // Passing false hides the highlight at once; DroppedOn does this when the slot itself is
        // being removed.
        if (fadeIn)
            select.FadeOut();
        else
            select.SetImageAlpha(0);

        // Moving the highlight out from under the slot stops it following a slot that is hidden or
        // reordered.
        select.transform.parent = ContentObj.transform.parent;
        selected = null;
    }

    public void MoveToAssetbar(InteractableObject obj)
    {
        obj.GetComponent<CollectableObject>().MoveToAssetbar();
    }

    #endregion

    /// <summary>
    /// Accepts either an inventory entry directly or a scene object, which is resolved to its bar
    /// entry by interactableName. The entry is collected if needed. It then gains 1, or 0 when its
    /// name is one of the level's zoom zone names.
    /// </summary>
    public void AddAsset(GameObject obj)
    {
        if (obj.GetComponent<InventoryObjectCollection>())
            assetInAssetBar = obj.GetComponent<InventoryObjectCollection>();
        else
            assetInAssetBar = GetAssetInAssetbar(obj).GetComponent<InventoryObjectCollection>();

        if(!assetInAssetBar.isCollected())
            assetInAssetBar.Collect();

        if (assetInAssetBar)
        {
            assetInAssetBar.AddAmount(
                SingleLevelController.instance.level.zoomZoneNames.Contains(assetInAssetBar.interactableName) ? 0 : 1);
        }
    }

    public void RemoveAsset(GameObject obj)
    {
        // Hiding the slot, marking it uncollected and moving it to the end keeps the remaining
        // active slots first in layout order.
        obj.gameObject.SetActive(false);
        obj.GetComponent<InventoryObjectCollection>().Collect(false);
        obj.transform.SetAsLastSibling();
    }

    //call on start
    public void GetAssetsInAssetbarOnStart()
    {
        // Clearing first keeps repeated calls through Setup from duplicating entries.
        listOfAssets.Clear();
        foreach (var objA in GetComponentsInChildren<InventoryObjectCollection>(true))
        {
            listOfAssets.Add(objA);
            objA.CheckParent();
        }
    }

    //gets position in assetbar
    public Vector3 GetPos(GameObject obj)

    {
        //number of occupied slots
        var number = 0;

        //find asset in assetbar
        var assetInBar = GetAssetInAssetbar(obj)
            .GetComponent<InventoryObjectCollection>();
        
        // GetPos picks a slot index and marks the entry collected. An entry with a parent is
        // placed by that parent: a parent that is already collected keeps its own sibling index,
        // otherwise the parent is moved to the next free index. A top-level entry follows the same
        // two cases for itself. Entries that were already collected get Collect(true), new ones
        // Collect().
        if (assetInBar.hasParent())
        {
            if (assetInBar.GetParent().isCollected())
            {
                //get next free slot
                number = GetAssetbarPositionID(assetInBar.GetParent().gameObject);

                assetInBar.Collect(true);
                return returnPos(number);
            }

            //get next free slot
            number = GetAssetbarPositionID();

            //set serial number
            assetInBar.GetParent().transform.SetSiblingIndex(number);
            assetInBar.Collect();

            return returnPos(number);
        }

        if (assetInBar.isCollected())
        {
            //get next free slot
            number = GetAssetbarPositionID(assetInBar.gameObject);
            
            assetInBar.Collect(true);

            return returnPos(number);
        }
        else
        {
            //get next free slot
            number = GetAssetbarPositionID();

            //set serial number
            assetInBar.transform.SetSiblingIndex(number);
            assetInBar.Collect();

            return returnPos(number);
        }
    }

    //get next free slot
    public int GetAssetbarPositionID(GameObject obj = null)
    {
        // When obj is given and found in the list, this returns its current sibling index.
        // Otherwise it counts the collected top-level entries, which is the next free index. For
        // example, two collected entries with no parent plus one collected child give 2, the third
        // slot.
        int num = 0;
        for (int i = 0; i < listOfAssets.Count; i++)
        {
            if (obj != null && listOfAssets[i].gameObject == obj)
                return listOfAssets[i].gameObject.transform.GetSiblingIndex();
            
            if(listOfAssets[i].isCollected() && !listOfAssets[i].hasParent())
                num++;
        }
        return num;
    }

    //get position for assetbar slot
    public Vector3 returnPos(int pos)
    {
        // Indexes above 3 all map to the fourth anchor; for example, index 6 returns the position
        // of child 3.
        if (pos > 3)
            return new Vector3(assetPositions.transform.GetChild(3).transform.position.x, assetPositions.transform.GetChild(3).transform.position.y, assetPositions.transform.GetChild(3).transform.position.z);

        return new Vector3(assetPositions.transform.GetChild(pos).transform.position.x, assetPositions.transform.GetChild(pos).transform.position.y, assetPositions.transform.GetChild(pos).transform.position.z);
    }

    //find asset in assetbar
    public InventoryObjectCollection GetAssetInAssetbar(GameObject obj)
    {
        // Returns the first entry whose interactableName equals the object's
        // InteractableCollection name, or null when none matches.
        for (int i = 0; i < listOfAssets.Count; i++)
        {
            if (listOfAssets[i].interactableName.Equals(obj.GetComponent<InteractableCollection>().interactableName))
                return listOfAssets[i];
        }
        return null;
    }

    /// <summary>
    /// Same lookup keyed directly by name; DroppedOn passes the opened zoom zone id here.
    /// </summary>
    public InventoryObjectCollection GetAssetInAssetbar(string interactableName)
    {
        for (int i = 0; i < listOfAssets.Count; i++)
        {
            if (listOfAssets[i].interactableName.Equals(interactableName))
                return listOfAssets[i];
        }
        return null;
    }

    public InteractableCollection GetAssetInInteractables(string interactableName)
    {
        // Searches every InteractableCollection under InteractionController, inactive ones
        // included, and returns the first with that name, or null.
        foreach (var objA in InteractionController.instance.transform.GetComponentsInChildren<InteractableCollection>(true))
        {
            if (objA.interactableName.Equals(interactableName))
                return objA;
        }

        return null;
    }

    public InteractableCollection GetAssetInInteractables(GameObject obj)
    {
        foreach (var objA in InteractionController.instance.transform.GetComponentsInChildren<InteractableCollection>(true))
        {
            if (objA.interactableName.Equals(obj.GetComponent<InventoryObjectCollection>().interactableName))
                return objA;
        }

        return null;
    }

    /// <summary>
    /// The panel fades at once. The exit zoom zone button follows through LateFadeBlackPanel: it is
    /// shown closeButtonDelay seconds later or hidden one frame later.
    /// </summary>
    public void FadeBlackPanel(bool fade)
    {
        if (fade)
            fadePanel.FadeIn();
        else
            fadePanel.FadeOut();
        
        StartCoroutine(LateFadeBlackPanel(fade));
    }

    private IEnumerator LateFadeBlackPanel(bool fade)
    {
        if (fade)
        {
            yield return new WaitForSeconds(closeButtonDelay);
            // The button is left alone when GameplayScreen or its button is missing.
            if (GameplayScreen.instance && GameplayScreen.instance.exitZoomZoneButton != null)
                GameplayScreen.instance.exitZoomZoneButton.transform.gameObject.SetActive(fade);
        }
        else
        {
            yield return null;
            if (GameplayScreen.instance && GameplayScreen.instance.exitZoomZoneButton != null)
                GameplayScreen.instance.exitZoomZoneButton.transform.gameObject.SetActive(fade);
        }
    }

    #region NAVIGATION

    private int getNumberOfCollectedAssets()
    {
        // Counts the active children of ContentObj; RemoveAsset hides removed slots, so this is
        // the number of occupied slots.
        counter = 0;
        for (int i = 0; i < ContentObj.transform.childCount; i++)
        {
            if (ContentObj.transform.GetChild(i).gameObject.activeSelf)
                counter++;
        }

        return counter;
    }
    
    private float assetbarY;
    private float spacing;
    /// <summary>
    /// How many slots fit in view; scrolling down is allowed only past this count.
    /// </summary>
    private int numberOfAssetsSeen = 4;
    private bool moveAssetbar;
    float defaultAssetbarY;
    private int counter;
    public void MoveAssetbarUp()
    {
        // The test reduces to assetbarY <= defaultAssetbarY, so the bar never scrolls above its
        // starting position.
        if (assetbarY - spacing <= defaultAssetbarY - spacing)
            return;
        assetbarY -= spacing;
        moveAssetbar = true;
    }
    
    public void MoveAssetbarDown()
    {
        // Scrolling is allowed only when more slots are active than fit, and only up to the
        // default position plus one step per slot out of view. For example, with default 0,
        // spacing 110 and 6 active slots the limit is 220, so from 220 the next press is refused.
        if (getNumberOfCollectedAssets() <= numberOfAssetsSeen || assetbarY + spacing > defaultAssetbarY + spacing * (getNumberOfCollectedAssets() - numberOfAssetsSeen))
            return;
        assetbarY += spacing;
        moveAssetbar = true;
    }

    private void Update()
    {
        if (moveAssetbar)
        {
            Vector2 pos = ContentObj.GetComponent<RectTransform>().anchoredPosition;
            // MoveTowards advances at assetbarMovementSpeed units per second and returns the
            // target exactly once it is within one step, so the equality check below ends the
            // move.
            pos.y = Mathf.MoveTowards(pos.y, assetbarY, assetbarMovementSpeed * Time.deltaTime);
            ContentObj.GetComponent<RectTransform>().anchoredPosition = pos;

            if (pos.y == assetbarY)
            {
                pos.y = assetbarY;
                ContentObj.GetComponent<RectTransform>().anchoredPosition = pos;
                moveAssetbar = false;
            }
        }
    }

    #endregion
}
