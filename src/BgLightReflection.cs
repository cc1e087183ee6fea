/*
 * Runs a pointing puzzle. Each RotatableObject steps through its list of target objects when
 * tapped and is turned so its up axis faces the current target. After every turn, CheckPosition
 * fires the turned object's correct or wrong event. CheckDependencies then recounts, for every
 * object, how many of its dependants face their correct target and fires events to match.
 * CheckIFinished ends the game once every object faces its correctLookAt, and all events run
 * through InvokeEvent after their own delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
/// <summary>
/// Settings and live state for one turnable object. lookAtCount indexes lookAtPositions,
/// currentlyLookingAt holds that entry, and correctDepenencies holds the count from the latest
/// CheckDependencies run.
/// </summary>
[System.Serializable]
public class RotatableObject
{
    public GameObject rotatableObject;
    public List<GameObject> lookAtPositions;
    [Space(10)]
    public GameObject correctLookAt;
    [Space(10)]
    [ReadOnly]
    public GameObject currentlyLookingAt;
    [ReadOnly]
    public int correctDepenencies;
    [HideInInspector]
    public int lookAtCount;
    public EventToInvoke onCorrectPlacement;
    public EventToInvoke onWronfPlacement;
    public List<GameObject> dependants;
}

public class BgLightReflection : MiniGameInputController
{
    public List<RotatableObject> objectsToRotate;
    public List<EventToInvoke> finishEvents;
    public BgEventSystem onClick;
    public BgEventSystem onRotate;

    /// <summary>
    /// Places each object on its first target, so every lookAtPositions list needs at least one
    /// entry. CheckDependencies runs once per object here, which fires placement events at startup.
    /// </summary>
    void Start()
    {
        for(int a = 0; a < objectsToRotate.Count; a++)
        {
            objectsToRotate[a].lookAtCount = 0;
            objectsToRotate[a].correctDepenencies = 0;
            CheckDependencies();
            objectsToRotate[a].currentlyLookingAt = objectsToRotate[a].lookAtPositions[objectsToRotate[a].lookAtCount];
            SetRotation(objectsToRotate[a].rotatableObject, objectsToRotate[a].currentlyLookingAt);

        }
    }



    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        // RaycastHit2D converts to false when nothing was hit, so taps on empty space are ignored.
        if (!hitObject)
            return;
        for (int a= 0; a < objectsToRotate.Count; a++)
        {
            if(hitObject.transform.gameObject == objectsToRotate[a].rotatableObject)
            {
                onClick.InvokeEvents();
                onRotate.InvokeEvents();
                RotateObject(objectsToRotate[a]);
                return;
            }
        }
    }



    private void RotateObject(RotatableObject ro)
    {
        // Advances to the next target and wraps to index 0 after the last. With three targets,
        // lookAtCount runs 0, 1, 2, 0.
        if(ro.lookAtCount < ro.lookAtPositions.Count - 1)
        {
            
            ro.lookAtCount++;
            ro.currentlyLookingAt = ro.lookAtPositions[ro.lookAtCount];
            SetRotation(ro.rotatableObject, ro.lookAtPositions[ro.lookAtCount]);

            // CheckPosition reads correctDepenencies before CheckDependencies refreshes it, so it
            // uses the counts from the previous check.
            CheckPosition(ro);
            CheckDependencies();
            CheckIFinished();
        }
        else
        {
            ro.lookAtCount = 0;
            ro.currentlyLookingAt = ro.lookAtPositions[ro.lookAtCount];
            SetRotation(ro.rotatableObject, ro.lookAtPositions[ro.lookAtCount]);
            CheckPosition(ro);
            CheckDependencies();
            CheckIFinished();
        }
    }


    private void CheckDependencies()
    {
        for (int a=0; a< objectsToRotate.Count; a++)
        {
            objectsToRotate[a].correctDepenencies = 0;
            // Objects without dependants are skipped here, so their placement events come only
            // from CheckPosition.
            if (objectsToRotate[a].dependants.Count != 0)
            {
                for (int b = 0; b < objectsToRotate[a].dependants.Count; b++)
                {
                    

                    if (CheckState(objectsToRotate[a].dependants[b]))
                    {
                        objectsToRotate[a].correctDepenencies++;
                    }

                }


                // This fires on every call, not only when the state changes, so each turn re-fires
                // the correct or wrong event of every object that has dependants.
                if(objectsToRotate[a].correctDepenencies == objectsToRotate[a].dependants.Count)
                {
                    if(objectsToRotate[a].onCorrectPlacement.eventToTrigger != null)
                    {
                        StartCoroutine(InvokeEvent(objectsToRotate[a].onCorrectPlacement.delayTime, objectsToRotate[a].onCorrectPlacement.eventToTrigger));
                    }
                   
                }
                else
                {
                    if (objectsToRotate[a].onWronfPlacement.eventToTrigger != null)
                    {
                        StartCoroutine(InvokeEvent(objectsToRotate[a].onWronfPlacement.delayTime, objectsToRotate[a].onWronfPlacement.eventToTrigger));
                    }
                }
            }
  
        }
    }


    private void CheckIFinished()
    {
        for(int a = 0; a < objectsToRotate.Count; a++)
        {
            if(objectsToRotate[a].currentlyLookingAt != objectsToRotate[a].correctLookAt)
            {
                return;
            }
        }
        for(int a = 0; a < finishEvents.Count; a++)
        {
            StartCoroutine(InvokeEvent(finishEvents[a].delayTime, finishEvents[a].eventToTrigger));
        }
        if(GetComponent<MinigameObject>() != null)
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    private void CheckPosition(RotatableObject ro)
    {
        if(ro.currentlyLookingAt == ro.correctLookAt)
        {
            if(ro.onCorrectPlacement.eventToTrigger != null)
            {
                // Facing the correct target triggers onCorrectPlacement only when all dependants
                // also face theirs; otherwise the wrong event fires.
                if(ro.dependants.Count == ro.correctDepenencies)
                {
                    StartCoroutine(InvokeEvent(ro.onCorrectPlacement.delayTime, ro.onCorrectPlacement.eventToTrigger));
                }
                else
                {
                    StartCoroutine(InvokeEvent(ro.onWronfPlacement.delayTime, ro.onWronfPlacement.eventToTrigger));
                }
                
            }
        }
        else
        {
            if (ro.onWronfPlacement.eventToTrigger != null)
            {
                StartCoroutine(InvokeEvent(ro.onWronfPlacement.delayTime, ro.onWronfPlacement.eventToTrigger));
            }
        }
    }


    /// <summary>
    /// Re-runs CheckPosition for the listed object matching go; an unlisted go does nothing.
    /// </summary>
    public void CheckOtherObjectPosition(GameObject go)
    {
        for(int a = 0; a < objectsToRotate.Count; a++)
        {
            if(go == objectsToRotate[a].rotatableObject)
            {
                CheckPosition(objectsToRotate[a]);
                return;
            }
        }
    }

    /// <summary>
    /// Re-runs CheckPosition for every listed object except go.
    /// </summary>
    public void CheckAllOtherObjectsPositions(GameObject go)
    {
        for (int a = 0; a < objectsToRotate.Count; a++)
        {
            if (objectsToRotate[a].rotatableObject != go)
            {
                CheckPosition(objectsToRotate[a]);
            }
        }
    }



    /// <summary>
    /// Returns true only when go is a listed object that faces its correctLookAt; a go that is not
    /// listed counts as false.
    /// </summary>
    private bool CheckState(GameObject go)
    {
        bool state = false;

        for(int a = 0; a < objectsToRotate.Count; a++)
        {
            if(objectsToRotate[a].rotatableObject == go)
            {
                if(objectsToRotate[a].currentlyLookingAt == objectsToRotate[a].correctLookAt)
                {
                    state = true;
                    break;
                }
                else
                {
                    state = false;
                    break;
                }    
            }
        }
        return state;
    }

    IEnumerator InvokeEvent(float delayTime, UnityEvent ue)
    {
        yield return new WaitForSeconds(delayTime);
        ue.Invoke();
    }
    /// <summary>
    /// Turns go about Z so its local up axis points at target. Atan2 gives the angle from +X, and
    /// subtracting 90 makes it an angle from +Y. Example: a target straight above gives diff (0,
    /// 1), 90 degrees, and rotation 0.
    /// </summary>
    void SetRotation(GameObject go, GameObject target)
    {
        Vector3 diff = target.transform.position - go.transform.position;
        diff.Normalize();

        float rot_z = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        go.transform.rotation = Quaternion.Euler(0f, 0f, rot_z - 90);
    }


    /// <summary>
    /// Animated turn. It runs the checks first, asks InputManager to block input with a value of 1,
    /// lerps the rotation to an minus 90 over lerpTime, and then checks for the finish.
    /// Quaternion.Lerp clamps its factor, so the last frame lands exactly on the end rotation.
    /// </summary>
    IEnumerator RotateObject(RotatableObject ro,GameObject objectToRotate, float an, float lerpTime)
    {
        CheckPosition(ro);
        CheckDependencies();
        InputManager.instance.DisableInputsForDuration(1);
        float elapsed = 0;


        Quaternion startPos = objectToRotate.transform.rotation;
        Quaternion endPos = Quaternion.Euler(0, 0, an - 90);

        while (elapsed < lerpTime)
        {
            elapsed += Time.deltaTime;

            objectToRotate.transform.rotation = Quaternion.Lerp(startPos, endPos, elapsed / lerpTime);
            yield return new WaitForEndOfFrame();
        }
        CheckIFinished();

    }



    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }


    /// <summary>
    /// Ends the game from outside when MinigameController reports it active, optionally starting
    /// every finish event with its delay first.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if(includeEvents)
            {
                for (int a = 0; a < finishEvents.Count; a++)
                {
                    StartCoroutine(InvokeEvent(finishEvents[a].delayTime, finishEvents[a].eventToTrigger));

                }
            }

            MinigameController.instance.Finish();
        }
    }
}
