/*
 * Builds the level's list of interactable objects and tracks completion.
 * CollectInteractableObjects clears state and starts ILateCollection, which after a delay scans
 * child BgInteractableObject components. It hides and pre-completes those with BgAndroidActions
 * and records the rest as BgInteractable entries before enabling matching toolbar buttons and
 * selecting the pick tool. CurrentProgress compares done objects with a total; once they match, it
 * raises onLevelFinishAction and runs LateFinishLevel, which locks input, resets the camera, shows
 * the shine dialog and finishes the house-cleaning level if levelFinished is still set. Only
 * CollectInteractableObjects assigns interactables, so it must run before CurrentProgress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using MyBox;

public class BgInteractableCollection : MonoBehaviour
{
    /// <summary>
    /// Static handle set by each Awake, so the latest instance wins.
    /// </summary>
    public static BgInteractableCollection instance;

    /// <summary>
    /// Seconds the shine dialog stays up in LateFinishLevel before input returns and the dialog is
    /// closed.
    /// </summary>
    public float finishShineDuration = 0.5f;

    /// <summary>
    /// Every BgInteractableObject found under this object, including inactive ones and those with
    /// BgAndroidActions; CurrentProgress counts over this array.
    /// </summary>
    BgInteractableObject[] interactables;

    /// <summary>
    /// Holds entries only for objects without BgAndroidActions; toolbar buttons and IsActiveAction
    /// are derived from this list.
    /// </summary>
    public List<BgInteractable> interactablsObjects;
    [HideInInspector]
    public bool levelLoaded;

    /// <summary>
    /// Set when a finish is detected or requested; LateFinishLevel clears it before calling
    /// HouseCleaningFinishLevel, so that call happens once per set.
    /// </summary>
    private bool levelFinished = false;

    public UnityAction onInteractableClickAction;
    public UnityAction onLevelFinishAction;
    public UnityAction<BgInteractableObject> onInteractableObjectClickAction;

    /// <summary>
    /// False while ILateCollection waits and scans, and true once it has built the lists.
    /// </summary>
    public bool collectedInteractableObjects = false;


    private void OnEnable()
    {
        // The empty handlers keep these delegates non-null while enabled, so the direct
        // onLevelFinishAction() call in CurrentProgress does not fail on an empty delegate.
        onInteractableClickAction += OnInteractableClick;
        onInteractableObjectClickAction += OnInteractableObjectClick;
        onLevelFinishAction += OnLevelFinish;

        // A level finish raised by NewToolsDialog goes straight to FinishLevel, bypassing the
        // progress count.
        NewToolsDialog.OnLevelFinish += FinishLevel;
    }

    private void OnDisable()
    {
        onInteractableClickAction -= OnInteractableClick;
        onInteractableObjectClickAction -= OnInteractableObjectClick;
        onLevelFinishAction -= OnLevelFinish;

        NewToolsDialog.OnLevelFinish -= FinishLevel;
    }

    private void OnInteractableClick()
    {
    }

    private void OnInteractableObjectClick(BgInteractableObject bgio)
    {

    }

    public void OnLevelFinish()
    {
    }

    private void Awake()
    {
        instance = this;
    }


    public Vector2 CurrentProgress()
    {
        int collectedObjects = 0;
        int totalInteractableObjects = 0;
        int totalInteractableObjectsWithAndroidActions = 0;
        if (interactables.Length != 0)
        {
            totalInteractableObjects = interactables.Length;
            for (int i = 0; i < interactables.Length; i++)
            {
                // On hidden-object levels only objects carrying HOObjectData are counted; both
                // branches below add one, so any done object counts whether or not it is always
                // active.
                if (HOLevelOrder.instance.GetLevelHoType() != HO_Type.NONE)
                {
                    if (interactables[i].gameObject.GetComponent<HOObjectData>() == null)
                        continue;


                    if (interactables[i].isDone &&
                        interactables[i].GetComponent<HOObjectData>().isAlwaysActive)
                        collectedObjects++;
                    else if (interactables[i].isDone)
                        collectedObjects++;
                }
                else
                {
                    if (interactables[i].isDone) collectedObjects++;
                }
            }
        }

        // Objects with BgAndroidActions are hidden and pre-completed in ILateCollection, so they
        // are taken out of the total below.
        for (int i = 0; i < interactables.Length; i++)
        {
            if (interactables[i].gameObject.GetComponent<BgAndroidActions>() != null)
                totalInteractableObjectsWithAndroidActions++;
        }

        // Hidden-object levels use a different total: always-active items plus the level's random
        // item amount. Example: 3 always-active items and 4 random items give 7, and one
        // BgAndroidActions object brings it to 6.
        if (HOLevelOrder.instance.GetLevelHoType() != HO_Type.NONE)
        {
            int alwaysActiveItemsCounter = 0;

            for (int i = 0; i < interactables.Length; i++)
            {
                if (interactables[i].gameObject.GetComponent<HOObjectData>() == null)
                    continue;

                if (interactables[i].gameObject.GetComponent<HOObjectData>().isAlwaysActive)
                    alwaysActiveItemsCounter++;
            }

            alwaysActiveItemsCounter += HOLevelOrder.instance.GetLevelRandomItemsAmount();
            totalInteractableObjects = alwaysActiveItemsCounter;
        }

        totalInteractableObjects -= totalInteractableObjectsWithAndroidActions;

        // Finishing needs a non-zero total, at least one collected object and an exact match.
        // Example: 10 objects, 2 of them with BgAndroidActions, give a total of 8, so 8 done
        // objects trigger the finish; with 0 of 0 nothing fires.
        if (totalInteractableObjects != 0 && collectedObjects != 0)
        {
            if (collectedObjects == totalInteractableObjects)
            {
                levelFinished = true;
                onLevelFinishAction();
                // Started by name, this runs the same LateFinishLevel coroutine as
                // LateFinishLevelCo; each later call that still matches starts another run.
                StartCoroutine("LateFinishLevel");
            }
        }


        // x is the collected count and y the total, both as floats.
        return new Vector2(collectedObjects, totalInteractableObjects);
    }

    public void CollectInteractableObjects(float delay)
    {
        levelFinished = false;
        if (GameplayScreen.instance != null)
        {
            GameplayScreen.instance.ResetProgressBar();
        }
        // Emptying the array is what makes ILateCollection rescan; a non-empty array there skips
        // the scan.
        interactables = new BgInteractableObject[0];
        interactablsObjects.Clear();
        StartCoroutine(ILateCollection(delay));
    }

    public BgInteractableObject[] GetInteractables()
    {
        return interactables;
    }

    public void LateFinishLevelCo()
    {
        StartCoroutine(LateFinishLevel());
    }

    private IEnumerator LateFinishLevel()
    {
        Debug.Log("Late finish level");

        InputManager.instance.DisableInputs();

        // The camera reset waits until no zoom zone is open, and input stays disabled meanwhile.
        yield return new WaitUntil(() => !ZoomZoneController.instance.isSomethingOpened());

        // The speed is set before the reset so the reset movement uses it.
        CameraMoveController.instance.cameraToHintPointSpeed = 1.5f;

        CameraMoveController.instance.ResetCameraPostionAndZoomWithEvent();

        yield return new WaitForSeconds(1.5f);

        // These checks skip re-showing a dialog that was last opened and re-closing one that was
        // last closed.
        if (UIManager.instance.lastOpenedDialog != DialogIDs.ShineDialog)
        {
            UIManager.instance.showDialog.Invoke(DialogIDs.ShineDialog);
        }
        if (UIManager.instance.lastClosedDialog != DialogIDs.GamePlayMenu)
        {
            UIManager.instance.closeDialog.Invoke(DialogIDs.GamePlayMenu);
        }

        yield return new WaitForSeconds(finishShineDuration);

        InputManager.instance.EnableInputs();

        // The shine dialog is closed only if its instance exists and is still active.
        if (BgShineDialog.instance && BgShineDialog.instance.gameObject.activeInHierarchy)
        {
            UIManager.instance.closeDialog.Invoke(DialogIDs.ShineDialog);
        }

        // A run of this coroutine without levelFinished set only plays the camera and shine
        // sequence.
        if (levelFinished)
        {
            levelFinished = false;
            if (LevelOrder.instance != null)
            { LevelOrder.instance.HouseCleaningFinishLevel(); }
        }
    }

    private IEnumerator ILateCollection(float delay)
    {
        collectedInteractableObjects = false;
        Debug.Log("Late Collect interactable objects");

        yield return new WaitForSeconds(delay);


        if (interactables.Length == 0)
        {
            // Passing true includes inactive children.
            interactables = GetComponentsInChildren<BgInteractableObject>(true);

            for (int i = 0; i < interactables.Length; i++)
            {
                BgInteractable bgio;

                // Objects with BgAndroidActions are hidden, made unclickable, marked done in their
                // task, and left out of interactablsObjects.
                if (interactables[i].gameObject.GetComponent<BgAndroidActions>() != null)
                {
                    DisableGraphics(interactables[i].gameObject);
                    // Only the first collider type found is disabled, checking box, circle and
                    // then polygon.
                    if (interactables[i].GetComponent<BoxCollider2D>() != null)
                        interactables[i].GetComponent<BoxCollider2D>().enabled = false;
                    else if (interactables[i].GetComponent<CircleCollider2D>() != null)
                        interactables[i].GetComponent<CircleCollider2D>().enabled = false;
                    else if (interactables[i].GetComponent<PolygonCollider2D>() != null)
                        interactables[i].GetComponent<PolygonCollider2D>().enabled = false;

                    foreach (Interfaces.Tasks.TaskCollection item in LevelManager.instance.singleLevel.taskCollection)
                    {
                        // A task matches when its first condition's first interactable name equals
                        // this object's name; every matching task collection is marked finished
                        // with its pointer hint off.
                        if (item.tasks[0].conditions[0].interactableNames[0].Equals(interactables[i].gameObject.name.ToString()))
                        {
                            item.tasks[0].conditions[0].completed = true;
                            item.tasks[0].conditions[0].showPointerHint = false;
                            item.isFinished = true;
                        }
                    }

                    continue;
                }
                else
                {
                    bgio = new BgInteractable();
                    bgio.interactable = interactables[i].gameObject;
                    bgio.action = interactables[i].action;
                    // Actions start blocked both on the scene component and in the record.
                    bgio.interactable.GetComponent<BgInteractableObject>().allowAction = false;
                    if (interactables[i].GetComponent<HOObjectData>() != null)
                    {
                        HOObjectData hoobjData = interactables[i].gameObject.GetComponent<HOObjectData>();
                        // Regular and scrabble levels use the localized name when one is set; other
                        // HO types use the raw regular name.
                        if (hoobjData.itemNameRegularLoc != null && (HOLevelOrder.instance.GetLevelHoType() == HO_Type.CLASSIC ||
                            HOLevelOrder.instance.GetLevelHoType() == HO_Type.SCRABBLE))
                        {
                            bgio.itemName = LanguageManager.instance.GetLocalizedTextById(hoobjData.itemNameRegularLoc.numberInXML);
                        }
                        else
                        {
                            bgio.itemName = hoobjData.itemName_Regular;
                        }

                        // itemNameLoc is filled whenever a localized id exists, whatever the HO
                        // type.
                        if (hoobjData.itemNameRegularLoc != null)
                            bgio.itemNameLoc = LanguageManager.instance.GetLocalizedTextById(hoobjData.itemNameRegularLoc.numberInXML);

                        bgio.itemName_Scramble = hoobjData.itemName_Scramble;
                        bgio.item_Silhouette = hoobjData.item_Silhouette;
                        bgio.groupName = hoobjData.groupName;
                        bgio.isAlwaysActive = hoobjData.isAlwaysActive;
                        bgio.allowAction = false;
                        bgio.additionalGraphicsToRemove = hoobjData.additionalGraphicsToRemove;
                        bgio.objectName = hoobjData.objectName;
                    }
                    interactablsObjects.Add(bgio);
                }
            }
        }

        Debug.Log("Done collecting interactablsObject list");
        collectedInteractableObjects = true;
        // These run even when the scan was skipped, refreshing toolbar state from the existing
        // list.
        ActivateToolbarButtons();
        AutomaticSelectTool(InteractableAction.PICK);

        if (BgToolbar.instance != null)
        {
            BgToolbar.instance.UpdateActiveActions();
        }
    }

    /// <summary>
    /// Recursively turns off SpriteRenderers on the object and all its descendants; other renderer
    /// types and the GameObjects themselves stay active.
    /// </summary>
    public void DisableGraphics(GameObject obj)
    {
        if (obj.GetComponent<SpriteRenderer>() != null)
        {
            obj.GetComponent<SpriteRenderer>().enabled = false;
        }

        for (int i = 0; i < obj.transform.childCount; i++)
        {
            DisableGraphics(obj.transform.GetChild(i).gameObject);
        }
    }

    public void ActivateToolbarButtons()
    {
        // Collects distinct actions in first-seen order. Example: entries with PICK, MOVE and PICK
        // activate the PICK and MOVE buttons after all buttons are switched off.
        List<InteractableAction> iaList = new List<InteractableAction>();

        if (interactablsObjects.Count > 0)
        {
            for (int i = 0; i < interactablsObjects.Count; i++)
            {
                if (!iaList.Contains(interactablsObjects[i].action))
                {
                    iaList.Add(interactablsObjects[i].action);
                }
            }
        }

        if (BgToolbar.instance != null)
        {
            BgToolbar.instance.DeactivateAllButtons();
            foreach (var item in iaList)
            {
                BgToolbar.instance.ActivateButton(item);
                BgToolbar.instance.InteractableButtonState(item, true);
            }
        }
    }

    /// <summary>
    /// Does nothing without a BgInteractableController instance or for an action with no branch
    /// here; otherwise it activates that tool's objects and, if a toolbar exists, selects its
    /// button.
    /// </summary>
    public void AutomaticSelectTool(InteractableAction ia)
    {
        if (BgInteractableController.instance != null)
        {
            if (ia == InteractableAction.PICK)
            {
                BgInteractableController.instance.ActivatePickableObjects();
                if (BgToolbar.instance != null) BgToolbar.instance.SelectButton(ia);
            }
            else if (ia == InteractableAction.MOVE)
            {
                BgInteractableController.instance.ActivateMoveableObjects();
                if (BgToolbar.instance != null) BgToolbar.instance.SelectButton(ia);
            }
            else if (ia == InteractableAction.DRAG)
            {
                BgInteractableController.instance.ActivateDragableObjects();
                if (BgToolbar.instance != null) BgToolbar.instance.SelectButton(ia);
            }
            else if (ia == InteractableAction.BRUSH)
            {
                BgInteractableController.instance.ActivateBrushObject();
                if (BgToolbar.instance != null) BgToolbar.instance.SelectButton(ia);
            }
            else if (ia == InteractableAction.LEAFBLOWER)
            {
                BgInteractableController.instance.ActivateLeafblowerObjects();
                if (BgToolbar.instance != null) BgToolbar.instance.SelectButton(ia);
            }
            else if (ia == InteractableAction.WEBSTER)
            {
                BgInteractableController.instance.ActivateWebsterObjects();
                if (BgToolbar.instance != null) BgToolbar.instance.SelectButton(ia);
            }
            else if (ia == InteractableAction.VACUUM)
            {
                BgInteractableController.instance.ActivateVacuumObjects();
                if (BgToolbar.instance != null) BgToolbar.instance.SelectButton(ia);
            }
            else if (ia == InteractableAction.CLOTHSPRAY)
            {
                BgInteractableController.instance.ActivateClothAndSpray();
                if (BgToolbar.instance != null) BgToolbar.instance.SelectButton(ia);
            }
            else if (ia == InteractableAction.BUGSPRAY)
            {
                BgInteractableController.instance.ActivateBugSpay();
                if (BgToolbar.instance != null) BgToolbar.instance.SelectButton(ia);
            }
            else if (ia == InteractableAction.AIRFRESHENER)
            {
                BgInteractableController.instance.ActivateAirFreshener();
                if (BgToolbar.instance != null) BgToolbar.instance.SelectButton(ia);
            }
            else if (ia == InteractableAction.PAINT)
            {
                BgInteractableController.instance.ActivatePaint();
                if (BgToolbar.instance != null) BgToolbar.instance.SelectButton(ia);
            }
            else if (ia == InteractableAction.FIX)
            {
                BgInteractableController.instance.ActivateFix();
                if (BgToolbar.instance != null) BgToolbar.instance.SelectButton(ia);
            }
            else if (ia == InteractableAction.TROWEL)
            {
                BgInteractableController.instance.ActivateTrowel();
                if (BgToolbar.instance != null) BgToolbar.instance.SelectButton(ia);
            }
        }
    }

    /// <summary>
    /// Marks only the first entry for this GameObject as done; objects left out of the list are
    /// ignored. This flag is separate from the BgInteractableObject isDone that CurrentProgress
    /// reads.
    /// </summary>
    public void UpdateIntreractableobjectState(GameObject go)
    {
        for (int i = 0; i < interactablsObjects.Count; i++)
        {
            if (go == interactablsObjects[i].interactable)
            {
                interactablsObjects[i].isDone = true;
                break;
            }
        }
    }

    /// <summary>
    /// True while any object with this action is not done yet; an empty list gives false.
    /// </summary>
    public bool IsActiveAction(InteractableAction ia)
    {
        bool result = false;

        foreach (BgInteractable item in interactablsObjects)
        {
            if (item.action == ia)
            {
                if (!item.isDone)
                {
                    result = true;
                    break;
                }
            }
            else
            {
                continue;
            }
        }

        return result;
    }

    /// <summary>
    /// Only raises the flag; the finish call happens when a LateFinishLevel run reaches its end.
    /// </summary>
    public void SetLevelFinished()
    {
        levelFinished = true;
    }

    /// <summary>
    /// Raising the flag before starting the coroutine makes that run call HouseCleaningFinishLevel.
    /// </summary>
    public void FinishLevel()
    {
        levelFinished = true;
        LateFinishLevelCo();
    }
}

/// <summary>
/// Per-object record built in ILateCollection; the HO fields are filled only when the object has
/// HOObjectData, and isDone changes through UpdateIntreractableobjectState.
/// </summary>
[Serializable]
public class BgInteractable
{
    public GameObject interactable;
    [ReadOnly]
    public InteractableAction action;
    [ReadOnly]
    public bool isDone = false;
    [Header("HO SYSTEM")]
    [ReadOnly]
    public string itemName = "";
    [ReadOnly]
    public string itemName_Scramble = "";
    [ReadOnly]
    public string itemNameLoc = "";
    [ReadOnly]
    public string itemName_ScrambleLoc = "";
    [ReadOnly]
    public bool allowAction = false;
    [ReadOnly]
    public Sprite item_Silhouette;
    [ReadOnly]
    public string groupName = "";
    [ReadOnly]
    public bool isAlwaysActive = false;
    [ReadOnly]
    public string objectName = "";

    public List<GameObject> additionalGraphicsToRemove;
}
