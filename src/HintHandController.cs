/*
 * Drives an on-screen hand that shows the player what to do with an object. ShowHint replaces any
 * running hint and picks a coroutine by condition event. Each coroutine looks up object positions
 * through FindInteractablePosition, places the hand there and steps the animator's integer
 * parameter through its states, then parks the hand far away. Positions come from inventory and
 * interactable collections that other code registers through the Add and Remove methods. Drag
 * motions are tweened by Update, using the start point, end point and easing stored by
 * MoveTransform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Interfaces.Inventory;
using Interfaces.Tasks;
using UnityEngine;
using Interfaces.Interactable;


public class HintHandController : MonoBehaviour 
{
    /// <summary>
    /// Singleton set in Awake; the last instance to wake is the one stored.
    /// </summary>
    public static HintHandController instance;

    Animator animator;
    Transform myTransform;
    /// <summary>
    /// A second hand with its own Animator, used when the target matched an inventory item. It is
    /// parked and reset together with the main hand.
    /// </summary>
    public Transform assetBarHand;
    public GameObject spriteMask;
    public SpriteRenderer hand;
    public SpriteRenderer tap;
    
    /// <summary>
    /// True from ShowHint until a sequence ends or StopHint runs; other code reads it through
    /// isHintActive.
    /// </summary>
    bool hintActive;
    /// <summary>
    /// While this is true, Update moves the hand along the tween set up by MoveTransform.
    /// </summary>
    bool moveToTarget;
    /// <summary>
    /// Hands are hidden by moving them to this far-off point rather than by disabling them.
    /// </summary>
    Vector3 inactivePosition = new Vector3(1000.0f, 1000.0f, 0.0f);
    Vector3 startPoint;
    Vector3 endPoint;
    float timeToMove = 1.0f;
    float currentTime;
    EasingFunction.Ease typeOfMove = EasingFunction.Ease.Linear;
    EasingFunction.Function function;
    /// <summary>
    /// Handle of the running hand coroutine, kept so StopHint can stop it. PointerClickOnPosition
    /// replaces it each time it loops.
    /// </summary>
    Coroutine currentHintHandCoroutine;

    public List<InteractableCollection> interactableCollections;
    public List<InventoryObjectCollection> inventoryCollections;
    /// <summary>
    /// The coroutines set -1 whenever the hand is parked and 0 for single-point hints. Two-point
    /// hints use 1, then 3 and 2.
    /// </summary>
    string animatorParameter = "animIndex";
    
    void Awake () 
    {
        instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        
        myTransform = GetComponent<Transform>();
        animator = GetComponent<Animator>();
    }
    
    /// <summary>
    /// Reacquires the component references so it can run before Start, stops every coroutine on
    /// this object and parks the hand.
    /// </summary>
    public void Setup()
    {
        myTransform = GetComponent<Transform>();
        animator = GetComponent<Animator>();

        StopAllCoroutines();
        myTransform.position = inactivePosition;
        StopHint();
    }

    public bool isHintActive()
    {
        return hintActive;
    }

    /// <summary>
    /// Stores a tween for Update to play. Calling it again restarts from time zero with the new
    /// endpoints.
    /// </summary>
    void MoveTransform(Vector3 startPosition, Vector3 endPosition, float time, EasingFunction.Ease type)
    {
        startPoint = startPosition;
        endPoint = endPosition;
        timeToMove = time;
        typeOfMove = type;

        function = EasingFunction.GetEasingFunction(typeOfMove);
        currentTime = 0.0f;
        moveToTarget = true;
    }

    void Update () 
    {
        if (moveToTarget)
        {
            currentTime += Time.deltaTime;
            // The easing maps the elapsed fraction to progress. With timeToMove 1 and Linear
            // easing, 0.5 s in gives t = 0.5, halfway between the points. Motion stops on the
            // first frame after the time has passed.
            float t = function(0, 1, currentTime / timeToMove);
            myTransform.position = Vector3.Lerp(startPoint, endPoint, t);
            if (currentTime > timeToMove)
            {
                moveToTarget = false;
            }
        }
    }
    
    /// <summary>
    /// interactableNames needs one name for single-point events. For DroppedOn, StayInTime and
    /// StayOnMove it needs two: the start object, then the target. When HintManager exists, the
    /// first name is read before the switch, so the list must not be empty then.
    /// </summary>
    public void ShowHint(ConditionEvent conditionEvent, List<string> interactableNames)
    {
        // Stops the previous sequence and parks both hands before the new one starts.
        StopHint();
        
        hintActive = true;
        
        if (HintManager.instance)
        {
            HintManager.instance.hintedObject = interactableNames[0];
        }

        switch (conditionEvent)
        {
            case ConditionEvent.Clicked:
                currentHintHandCoroutine = StartCoroutine(HandClickAnimation(interactableNames[0]));
                break;
            case ConditionEvent.Collected:
                currentHintHandCoroutine = StartCoroutine(HandCollectedAnimation(interactableNames[0]));
                break;
            case ConditionEvent.Selected:
                currentHintHandCoroutine = StartCoroutine(HandSelectedAnimation(interactableNames[0]));
                break;
            case ConditionEvent.Deselected:
                currentHintHandCoroutine = StartCoroutine(HandDeselectedAnimation(interactableNames[0]));
                break;
            case ConditionEvent.DroppedOn:
                currentHintHandCoroutine = StartCoroutine(HandDroppedOnAnimation(interactableNames[0], interactableNames[1]));
                break;
            case ConditionEvent.StayInTime:
                currentHintHandCoroutine = StartCoroutine(HandStayInTimeAnimation(interactableNames[0], interactableNames[1]));
                break;
            case ConditionEvent.StayOnMove:
                currentHintHandCoroutine = StartCoroutine(HandStayOnMoveAnimation(interactableNames[0], interactableNames[1]));
                break;
            case ConditionEvent.CompleteMiniGame:
                // Minigame and keypad hints are handed to those objects, so no hand coroutine
                // starts for them.
                if (MinigameController.instance != null && MinigameController.instance.currentMinigame != null)
                {
                    MinigameController.instance.currentMinigame.ShowHint();
                }
                break;
            case ConditionEvent.CompleteKeypad:
                StartKeypadHint(interactableNames[0]);
                break;
            case ConditionEvent.OpenZoomZone:
                currentHintHandCoroutine = StartCoroutine(PointerZoomZoneOpen(interactableNames[0]));
                break;
            case ConditionEvent.MiniGameSkipped:
                Debug.LogError("There should not be a hint for skip");
                break;
            default:
                // Clears the flag before throwing, so an unknown event does not leave the hint
                // marked active.
                hintActive = false;
                throw new ArgumentOutOfRangeException("conditionEvent", conditionEvent, null);
        }
    }

    /// <summary>
    /// With loop true, the tap repeats until StopHint or Setup stops it.
    /// </summary>
    public void ShowPointerClickOnPosition(GameObject posObject, bool loop = false)
    {
        StopHint();
        currentHintHandCoroutine = StartCoroutine(PointerClickOnPosition(posObject, loop));
    }

    /// <summary>
    /// One cycle waits 0.7 s, taps for 2 s and parks the hand, so a looping hint repeats every 2.7
    /// s. Each loop starts a new coroutine and stores its handle, so StopHint stops the latest one.
    /// </summary>
    IEnumerator PointerClickOnPosition(GameObject posObject, bool loop = false)
    {
        yield return new WaitForSeconds(0.7f);
        myTransform.position = posObject.transform.position;
        
        animator.SetInteger(animatorParameter, 0);
        yield return new WaitForSeconds(2.0f);
        
        animator.SetInteger(animatorParameter, -1);
        myTransform.position = inactivePosition;
        
        if (loop)
        {
            currentHintHandCoroutine = StartCoroutine(PointerClickOnPosition(posObject, loop));
        }
        else
        {
            hintActive = false;
        }
    }

    /// <summary>
    /// Unlike PointerClickOnPosition, the hand is placed before the 0.7 s wait, so it sits at the
    /// object during the wait as well as during the 2 s tap.
    /// </summary>
    IEnumerator HandClickAnimation(string interactableName)
    {
        myTransform.position = FindInteractablePosition(interactableName);
        yield return new WaitForSeconds(0.7f);
        
        animator.SetInteger(animatorParameter, 0);
        yield return new WaitForSeconds(2.0f);
        
        animator.SetInteger(animatorParameter, -1);
        myTransform.position = inactivePosition;
        hintActive = false;
    }
    
    IEnumerator HandCollectedAnimation(string interactableName)
    {
        Debug.Log("COLLECT ANIM");
        
        myTransform.position = FindInteractablePosition(interactableName);
        yield return new WaitForSeconds(0.7f);
        
        animator.SetInteger(animatorParameter, 0);
        yield return new WaitForSeconds(2.0f);
        
        animator.SetInteger(animatorParameter, -1);
        myTransform.position = inactivePosition;
        hintActive = false;
    }
    
    /// <summary>
    /// Overload that takes a world position directly and uses a shorter 0.2 s lead-in. ShowHint
    /// calls the string overload, so this one is only reached when a caller starts it.
    /// </summary>
    public IEnumerator HandCollectedAnimation(Vector3 newPos)
    {
        myTransform.position = newPos;
        yield return new WaitForSeconds(0.2f);
        
        animator.SetInteger(animatorParameter, 0);
        yield return new WaitForSeconds(2.0f);
        
        animator.SetInteger(animatorParameter, -1);
        myTransform.position = inactivePosition;
        hintActive = false;
    }

    /// <summary>
    /// Selected and Deselected tap at once, with no lead-in wait.
    /// </summary>
    IEnumerator HandSelectedAnimation(string interactableName)
    {
        myTransform.position = FindInteractablePosition(interactableName);
        
        animator.SetInteger(animatorParameter, 0);
        yield return new WaitForSeconds(2.0f);
        
        animator.SetInteger(animatorParameter, -1);
        myTransform.position = inactivePosition;
        hintActive = false;
    }

    IEnumerator HandDeselectedAnimation(string interactableName)
    {
        myTransform.position = FindInteractablePosition(interactableName);
        
        animator.SetInteger(animatorParameter, 0);
        yield return new WaitForSeconds(2.0f);
        
        animator.SetInteger(animatorParameter, -1);
        myTransform.position = inactivePosition;
        hintActive = false;
    }

    /// <summary>
    /// After a 1.2 s delay, waits until the camera stops moving. It then starts at the source
    /// object, plays state 1 for 1 s and eases to the target. It plays state 2 for 1 s and parks,
    /// at least 4.4 s in all. The 1.2 s wait after the 1 s move gives the tween time to finish
    /// before state 2.
    /// </summary>
    IEnumerator HandDroppedOnAnimation(string interactableName0, string interactableName1)
    {
        // The target is searched among interactable collections only, skipping inventory items.
        // Its position is taken before the delay and the camera wait.
        Vector3 targetPosition = FindInteractablePosition(interactableName1, false);
        
        yield return new WaitForSeconds(1.2f);
        
        while (CameraMoveController.instance.isCameraMoving())
        {
            yield return null;
        }

        myTransform.position = FindInteractablePosition(interactableName0);
        
        animator.SetInteger(animatorParameter, 1);
        yield return new WaitForSeconds(1f);
        
        MoveTransform(myTransform.position, targetPosition, 1f, EasingFunction.Ease.EaseInCubic);
        // The extra 0.2 s over the 1 s tween lets Update finish the move before the release state
        // plays.
        yield return new WaitForSeconds(1.2f);
        
        animator.SetInteger(animatorParameter, 2);
        yield return new WaitForSeconds(1f);
        
        animator.SetInteger(animatorParameter, -1);
        myTransform.position = inactivePosition;
        hintActive = false;
    }
    
     /// <summary>
     /// Same opening as the drop hint, but with no camera wait and with inventory items included in
     /// the target search. After the 1 s move it holds state 3 for 2 s before state 2, about 6.2 s
     /// in total.
     /// </summary>
     IEnumerator HandStayInTimeAnimation(string interactableName0, string interactableName1)
    {
        Vector3 targetPosition = FindInteractablePosition(interactableName1);
        
        yield return new WaitForSeconds(1.2f);

        myTransform.position = FindInteractablePosition(interactableName0);
        
        animator.SetInteger(animatorParameter, 1);
        yield return new WaitForSeconds(1f);
        
        MoveTransform(myTransform.position, targetPosition, 1f, EasingFunction.Ease.EaseInCubic);
        yield return new WaitForSeconds(1f);
        
        animator.SetInteger(animatorParameter, 3);
        yield return new WaitForSeconds(2f);
        
        animator.SetInteger(animatorParameter, 2);
        yield return new WaitForSeconds(1f);
        
        animator.SetInteger(animatorParameter, -1);
        myTransform.position = inactivePosition;
        hintActive = false;
    }
     
     /// <summary>
     /// Runs the same sequence and timings as HandStayInTimeAnimation.
     /// </summary>
     IEnumerator HandStayOnMoveAnimation(string interactableName0, string interactableName1)
    {
        Vector3 targetPosition = FindInteractablePosition(interactableName1);
        
        yield return new WaitForSeconds(1.2f);

        myTransform.position = FindInteractablePosition(interactableName0);
        
        animator.SetInteger(animatorParameter, 1);
        yield return new WaitForSeconds(1f);
        
        MoveTransform(myTransform.position, targetPosition, 1f, EasingFunction.Ease.EaseInCubic);
        yield return new WaitForSeconds(1f);
        
        animator.SetInteger(animatorParameter, 3);
        yield return new WaitForSeconds(2f);
        
        animator.SetInteger(animatorParameter, 2);
        yield return new WaitForSeconds(1f);
        
        animator.SetInteger(animatorParameter, -1);
        myTransform.position = inactivePosition;
        hintActive = false;
    }

     /// <summary>
     /// Uses the out overload only to learn whether the name matched an inventory item. Any such
     /// match moves the separate asset-bar hand, whether or not the item sits on the bar; otherwise
     /// the main hand taps. Both branches wait 0.7 s first, then tap for 2 s.
     /// </summary>
     IEnumerator PointerZoomZoneOpen(string interactableName)
     {
         Debug.Log("PointerZoomZoneOpen");
         yield return new WaitForSeconds(0.7f);
         bool isAssetBar = false;
         FindInteractablePosition(interactableName, out isAssetBar);
         
         if (isAssetBar)
         {
             assetBarHand.position = FindInteractablePosition(interactableName);
             assetBarHand.GetComponent<Animator>().SetInteger(animatorParameter, 0);
            
             yield return new WaitForSeconds(2.0f);
            
             assetBarHand.GetComponent<Animator>().SetInteger(animatorParameter, -1);
             assetBarHand.position = inactivePosition;
             hintActive = false;
         }
         else
         {
             myTransform.position = FindInteractablePosition(interactableName);
             animator.SetInteger(animatorParameter, 0);
            
             yield return new WaitForSeconds(2.0f);
            
             animator.SetInteger(animatorParameter, -1);
             myTransform.position = inactivePosition;
             hintActive = false;
         }
     }
    
    /// <summary>
    /// Can be called whether or not a hint is running. It needs animator and assetBarHand assigned,
    /// which Start or Setup provides.
    /// </summary>
    public void StopHint()
    {
        if (currentHintHandCoroutine != null)
        {
            StopCoroutine(currentHintHandCoroutine);
        }
        
        hintActive = false;
        moveToTarget = false;
        animator.SetInteger(animatorParameter, -1);
        assetBarHand.GetComponent<Animator>().SetInteger(animatorParameter, -1);
        assetBarHand.position = inactivePosition;
        myTransform.position = inactivePosition;
    }
    
    /// <summary>
    /// The lists are created on first registration, so they may be null until something registers.
    /// </summary>
    public void AddInteractableCollection(InteractableCollection coll)
    {
        if (interactableCollections == null)
        {
            interactableCollections = new List<InteractableCollection>();
        }
        interactableCollections.Add(coll);
    }
    
    public void RemoveInteractableCollection(InteractableCollection coll)
    {
        if (interactableCollections != null)
        {
            interactableCollections.Remove(coll);
        }
    }
    
    public void AddInventoryCollection(InventoryObjectCollection coll)
    {
        if (inventoryCollections == null)
        {
            inventoryCollections = new List<InventoryObjectCollection>();
        }
        inventoryCollections.Add(coll);
    }
    
    public void RemoveInventoryCollection(InventoryObjectCollection coll)
    {
        if (inventoryCollections != null)
        {
            inventoryCollections.Remove(coll);
        }
    }

    /// <summary>
    /// True only for a drag when a parentless inventory collection has that name and none checked
    /// before it with that name has completeIndex above zero. For example, an item already on the
    /// asset bar gives false, and any non-drag call gives false after the scan.
    /// </summary>
    public bool isZoomable(string interactableName, bool isDrag)
    {
        bool result = false;
        
        if (inventoryCollections != null)
        {
            foreach (var inventoryCollection in inventoryCollections)
            {
                if (!inventoryCollection.hasParent())
                {
                    if (inventoryCollection.interactableName == interactableName)
                    {
                        result = true;
                    }

                    if (inventoryCollection.interactableName == interactableName && inventoryCollection.completeIndex > 0)
                    {
                        return false;
                    }
                }
            }
        }

        if (isDrag)
        {
            return result;
        }
        
        return false;
    }

    /// <summary>
    /// Searches parentless inventory collections first. It then searches interactable collections,
    /// matching by name or by a ZoomZoneClickObject's zoomZoneId, and the first match wins.
    /// isAssetBar is true for any inventory match. If nothing matches, the result is Vector3.zero
    /// and isAssetBar is false.
    /// </summary>
    public Vector3 FindInteractablePosition(string interactableName, out bool isAssetBar, bool InventoryCollections = true)
    {
        // Passing false for InventoryCollections skips the inventory pass, as the drop hint does
        // for its target.
        if (inventoryCollections != null && InventoryCollections)
        {
            foreach (var inventoryCollection in inventoryCollections)
            {
                if (!inventoryCollection.hasParent())
                {
                    if (inventoryCollection.interactableName == interactableName)
                    {
                        // The optional InteractablePivotOffset shifts the point away from the
                        // object's pivot. It is not added to asset bar positions.
                        Vector3 offset = Vector3.zero;
                        if (inventoryCollection.GetComponent<InteractablePivotOffset>() != null)
                        {
                            offset = inventoryCollection.GetComponent<InteractablePivotOffset>().pivotOffset;
                        }
                        
                        // An inventory item with completeIndex above zero answers with its asset
                        // bar slot position rather than its own transform.
                        if (inventoryCollection.completeIndex > 0)
                        {
                            isAssetBar = true;
                            return AssetBar.instance.returnPos(AssetBar.instance.GetAssetbarPositionID(inventoryCollection.gameObject));
                        }
                        
                        isAssetBar = true;
                        return inventoryCollection.transform.position + offset;
                    }
                }
            }
        }
        

        if (interactableCollections != null)
        {
            foreach (var interactableCollection in interactableCollections)
            {
                // The GetComponent result is tested as a bool through Unity's object conversion,
                // so objects without a ZoomZoneClickObject match only by name.
                if (interactableCollection.interactableName == interactableName || (interactableCollection.GetComponent<ZoomZoneClickObject>() && interactableCollection.GetComponent<ZoomZoneClickObject>().zoomZoneId.Equals(interactableName)))
                {
                    Vector3 offset = Vector3.zero;
                    if (interactableCollection.GetComponent<InteractablePivotOffset>() != null)
                    {
                        offset = interactableCollection.GetComponent<InteractablePivotOffset>().pivotOffset;
                    }
                    isAssetBar = false;
                    return interactableCollection.transform.position + offset;
                }
            }
        }
        
        Debug.Log("nije nasao interactable: " + interactableName);
        isAssetBar = false;
        return Vector3.zero;
        
    }
    
    /// <summary>
    /// Same search and results as the out overload, but without reporting whether the match was an
    /// inventory item; the two bodies must be kept in step.
    /// </summary>
    public Vector3 FindInteractablePosition(string interactableName, bool InventoryCollections = true)
    {
        if (inventoryCollections != null && InventoryCollections)
        {
            foreach (var inventoryCollection in inventoryCollections)
            {
                if (!inventoryCollection.hasParent())
                {
                    if (inventoryCollection.interactableName == interactableName)
                    {
                        Vector3 offset = Vector3.zero;
                        if (inventoryCollection.GetComponent<InteractablePivotOffset>() != null)
                        {
                            offset = inventoryCollection.GetComponent<InteractablePivotOffset>().pivotOffset;
                        }
                        
                        if (inventoryCollection.completeIndex > 0)
                        {
                            return AssetBar.instance.returnPos(AssetBar.instance.GetAssetbarPositionID(inventoryCollection.gameObject));
                        }
                        
                        Debug.Log(inventoryCollection.transform.position + offset);
                        return inventoryCollection.transform.position + offset;
                    }
                }
            }
        }

        if (interactableCollections != null)
        {
            foreach (var interactableCollection in interactableCollections)
            {
                if (interactableCollection.interactableName == interactableName || (interactableCollection.GetComponent<ZoomZoneClickObject>() && interactableCollection.GetComponent<ZoomZoneClickObject>().zoomZoneId.Equals(interactableName)))
                {
                    Vector3 offset = Vector3.zero;
                    if (interactableCollection.GetComponent<InteractablePivotOffset>() != null)
                    {
                        offset = interactableCollection.GetComponent<InteractablePivotOffset>().pivotOffset;
                    }

                    return interactableCollection.transform.position + offset;
                }
            }
        }
        
        Debug.Log("nije nasao interactable: " + interactableName);
        return Vector3.zero;
        
    }

    /// <summary>
    /// Asks the Keypad on every interactable collection with that name to show its hint. Each match
    /// is expected to carry a Keypad component.
    /// </summary>
    void StartKeypadHint(string interactableName)
    {
        if (interactableCollections != null)
        {
            foreach (var interactableCollection in interactableCollections)
            {
                if (interactableCollection.interactableName == interactableName)
                {
                    interactableCollection.GetComponent<Keypad>().ShowHint();
                }
            }
        }
    }

    /// <summary>
    /// Matches only on interactableName in the interactable list, unlike FindInteractablePosition,
    /// which also accepts zoom zone ids and inventory items. It reads the list directly, so the
    /// list must already exist.
    /// </summary>
    public bool canShowHintOnIt(string interactableName)
    {
        for (int i = 0; i < interactableCollections.Count; i++)
        {
            if (interactableCollections[i].interactableName.Equals(interactableName))
            {
                return true;
            }
        }

        return false;
    }
}
