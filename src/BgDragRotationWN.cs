/*
 * Lets the player rotate objects freely by dragging around their centres, turns linked neighbours
 * by the same amount, and finishes once every object lies within its allowed offset of the correct
 * angle. Pressed picks the object under the pointer and records the pointer's angle and the
 * object's rotation. Each Holding call, through Drag, sets the object to its press rotation plus
 * the angle the pointer has swept since, and passes the change to the neighbours. Released runs
 * WinCheck, which on success locks rotation, snaps objects to their correct angles and raises the
 * finish events after the longest snap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class BgDragRotationWN : MiniGameInputController
{

    #region Variables

    public bool canPlay = true;
    public bool CanPlay
    {
        get { return canPlay; }
        set { canPlay = value; }
    }

    /// <summary>
    /// Per-object setup; unless allNeighborsSameRot is set, the win test compares the world z angle
    /// against correctAngle plus or minus allowedAngleOffset.
    /// </summary>
    [System.Serializable]
    public struct ObjRotation
    {
        public GameObject obj;

        /// <summary>
        /// When set, minipanelObj is given the same world rotation as obj on every drag step.
        /// </summary>
        public GameObject minipanelObj;

        [Header("Win condition")]
        [Range(0, 180)]
        public float allowedAngleOffset;

        [Range(0, 360)]
        public float correctAngle;

        [Header("Rotation")]
        public float rotationTime;

        [Header("Neighbors optional")]
        public bool allNeighborsSameRot; //if true -> checks whether all has the same rot.

        [Space]
        public Neighbor[] neighbor;

        /// <summary>
        /// currentAngle is set from the transform at Start and is afterwards changed only by
        /// neighbour turns; the win tests read the transform directly.
        /// </summary>
        [HideInInspector]
        public float currentAngle;
        [HideInInspector]
        public float originalAngle;
        /// <summary>
        /// World z Euler angle, which Unity reports in the range 0..360.
        /// </summary>
        public float GetCurrentRot()
        {
            return obj.transform.rotation.eulerAngles.z;
        }
    }

    [System.Serializable]
    public struct Neighbor
    {
        /// <summary>
        /// goReverse negates the turn passed to this neighbour.
        /// </summary>
        public Transform neighbor; //object that is rotated with param obj in same instance number
        public bool goReverse;
    }

    [Space]
    public ObjRotation[] obj;
    public BgEventSystem onClick;
    public BgEventSystem onStartDrag;
    public BgEventSystem onEndDrag;
    public BgEventSystem onFinish;

    /// <summary>
    /// Stays -1 until the first press; Drag and RotateNeighbours index obj with it.
    /// </summary>
    private int selectedObjIndex = -1;
    private Transform selectedObj; //transform
    
    private Camera cam;
    private float camZ;

    private bool canRotate;
    private bool isRotating;    
    private Vector3 startPos;
    private Quaternion startRot;
    private Quaternion toMouseRot;
    private Ray ray;
    private Vector3 direction;

    #endregion
    void Start()
    {
        for (int i = 0; i < obj.Length; i++)
        {
            // A correctAngle of 370 becomes 10; a negative value stays negative.
            obj[i].correctAngle = obj[i].correctAngle % 360;
            obj[i].allowedAngleOffset = obj[i].allowedAngleOffset % 360;

            obj[i].currentAngle = obj[i].obj.transform.rotation.eulerAngles.z;
            obj[i].originalAngle = obj[i].currentAngle;
        }

        cam = Camera.main;
        camZ = cam.transform.position.z;
        canRotate = true;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        // canRotate is false after a win, so presses then do nothing.
        if (!canPlay || !canRotate || !hitObject) return;

        int index = -1;
        for (int i = 0; i < obj.Length; i++)
        {
            if (obj[i].obj == hitObject.collider.gameObject)
            {
                index = i; break;
            }
        }
        // The hit collider must belong to one of the obj entries itself; other hits are ignored.
        if (index == -1) return;
        isRotating = true;

        onClick.InvokeEvents();

        SetRotationObject(index, position);

        onStartDrag.InvokeEvents();
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);

        if (!isRotating) return;

        Drag(position);
    }
    
    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);

        // Only a release that ends a drag started on an object triggers the win check.
        if (!isRotating) return;

        isRotating = false;
      
        onEndDrag.InvokeEvents();
    
        WinCheck();
    }

    private void SetRotationObject(int index,Vector3 mousePos)
    {
        if (!canRotate) return;

        selectedObjIndex = index;
        selectedObj = obj[index].obj.transform;
        startPos = mousePos;
        startRot = selectedObj.transform.rotation;

        // ray.GetPoint(-camZ) takes the point -camZ units along the pointer ray, which lies on the
        // z = 0 plane for a camera at negative z looking straight along +z.
        ray = cam.ScreenPointToRay(mousePos);
        direction = ray.GetPoint(-camZ) - selectedObj.position;
        direction.z = selectedObj.position.z;
       
        // Turning the pointer direction by 90 degrees and using it as the up axis of LookRotation
        // encodes the pointer's angle around the object as a rotation about z.
        Vector3 newDir = Quaternion.Euler(0,0,90) * direction;

        toMouseRot = Quaternion.LookRotation(Vector3.forward, newDir);
    }
    
    private bool AllHaveSameRot(int index)
    {
        float current = obj[index].GetCurrentRot();
        // The tolerance window is centred on this object's own angle; 350 with an offset of 20
        // gives 330..370.
        float min = current - obj[index].allowedAngleOffset;
        float max = current + obj[index].allowedAngleOffset;

        // Every entry in obj is tested, not only the listed neighbours, and the object itself
        // always passes.
        for (int i = 0; i < obj.Length; i++)
        {
            if (min < 0)
            {
                // A window below 0 wraps: a min of -10 accepts angles from 350 to 360, or from 0
                // up to max.
                if (!(obj[i].GetCurrentRot() >= 360 - Mathf.Abs(min) || (obj[i].GetCurrentRot() >= 0 && obj[i].GetCurrentRot() <= max)))
                {
                    return false;
                }
            }
            else if (max > 360)
            {
                // A window above 360 wraps: a max of 370 accepts angles up to 10, or from min to
                // 360.
                if (!(obj[i].GetCurrentRot() <= max - 360 || (obj[i].GetCurrentRot() <= 360 && obj[i].GetCurrentRot() >= min)))
                {
                    return false;
                }
            }
            else
            {
                if (!(obj[i].GetCurrentRot() >= min && obj[i].GetCurrentRot() <= max))
                {
                    return false;
                }
            }
        }

        return true;
    }

    private void WinCheck()
    {
        // canRotate is false once solved, so a repeated release cannot start the finish twice.
        if (!canRotate) return;
        //provjera da su svi u checku                   
        InputManager.instance.DisableInputs(); //enable input tek na osetup prelasku u winScene
        // Each failing branch re-enables input and returns; success leaves input disabled until
        // WaitToFinish.
        for (int i = 0; i < obj.Length; i++)
        {
            if (obj[i].allNeighborsSameRot)
            {
                if (!AllHaveSameRot(i))
                {
                    InputManager.instance.EnableInputs();
                    return;
                }
            }
            else
            {
                float current = obj[i].obj.transform.rotation.eulerAngles.z;
                float min = obj[i].correctAngle - obj[i].allowedAngleOffset;
                float max = obj[i].correctAngle + obj[i].allowedAngleOffset;

                // Uses the same wrap rule as AllHaveSameRot; a correctAngle of 10 with an offset
                // of 20 accepts 350..360 and 0..30.
                if (min < 0)
                {
                    if (!(current >= 360 - Mathf.Abs(min) || (current >= 0 && current <= max)))
                    {
                        InputManager.instance.EnableInputs();
                        return;
                    }
                }
                else if (max > 360)
                {
                    if (!(current <= max - 360 || (current <= 360 && current >= min)))
                    {
                        InputManager.instance.EnableInputs();
                        return;
                    }
                }
                else
                {
                    if (!(current >= min && current <= max))
                    {
                        InputManager.instance.EnableInputs();
                        return;
                    }
                }
            }
        }

        // Locks further drags and win checks.
        canRotate = false;

        //ukoliko su svi u checku pokrece se rot animacija u tocan poziciju ukoliko je min jedan objekt iz isAllNeighborSame skupine false
        selectedObj = null;

        //animacija pri namjearstavanju tocno pozicije svih
        float maxRotTime = 0f;
        // Objects in a same-rotation group keep their angle, and only the others are eased onto
        // correctAngle; the longest of their times decides when the finish events fire, which is
        // zero if every object is in such a group.
        for (int i = 0; i < obj.Length; i++)
        {
            if (obj[i].allNeighborsSameRot)
                continue;

            if (obj[i].rotationTime > maxRotTime)
                maxRotTime = obj[i].rotationTime;

            // rotationTime must be above zero for the snap to move the object, because
            // RotateFinish skips its loop otherwise.
            StartCoroutine(RotateFinish(obj[i].obj.transform, Quaternion.Euler(0, 0, obj[i].correctAngle), obj[i].rotationTime));
        }
        StartCoroutine(WaitToFinish(maxRotTime));
    }

    private IEnumerator WaitToFinish(float time)
    {
        yield return new WaitForSeconds(time);
        InputManager.instance.EnableInputs();
        onFinish.InvokeEvents();
        if (GetComponent<MinigameObject>())
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }    

    private IEnumerator RotateFinish(Transform obj, Quaternion newAngle, float time)
    {
        Quaternion startAngle = obj.rotation;
        float elapsed = 0f;
        while (elapsed < time)
        {
            elapsed += Time.deltaTime;
            // Lerp clamps t at 1, so the last frame reaches newAngle exactly.
            obj.rotation = Quaternion.Lerp(startAngle, newAngle, elapsed / time);
            yield return new WaitForEndOfFrame();
        }
    }
    
    /// <summary>
    /// zAngle is the previous z minus the new z of the dragged object, so an unreversed neighbour
    /// turns the opposite way to it and goReverse makes it follow. Neighbours that are not also obj
    /// entries are skipped.
    /// </summary>
    private void RotateNeighbours(float zAngle)
    {
        for (int i = 0; i < obj[selectedObjIndex].neighbor.Length; i++)
        {
            for (int j = 0; j < obj.Length; j++)
            {
                if (obj[j].obj == obj[selectedObjIndex].neighbor[i].neighbor.gameObject)
                {
                    float rotation = zAngle;
                    if (obj[selectedObjIndex].neighbor[i].goReverse)
                        rotation *= -1;
                    //ukoliko je child obj onda je promijena rot samo lokalna ili isti kut
                    obj[j].obj.transform.Rotate(0,0,rotation);
                    // Across the 0/360 seam the difference can be off by 360, so going from 350 to
                    // 5 gives 345; the transform ends at the same orientation, but currentAngle
                    // accumulates the raw value.
                    obj[j].currentAngle += rotation;

                    if (obj[j].minipanelObj != null)
                        obj[j].minipanelObj.transform.rotation = obj[j].obj.transform.rotation;

                    break;
                }
            }
        }
    }

    private void Drag(Vector3 mousePos)
    {
        // Nothing moves until the pointer leaves the exact press position.
        if (!canRotate || startPos == mousePos) return;

        ray = cam.ScreenPointToRay(mousePos);
        direction = ray.GetPoint(-camZ) - selectedObj.position;
        direction.z = selectedObj.position.z;
       
        Vector3 newDir = Quaternion.Euler(0,0,90) * direction;

        Quaternion mouseRot = Quaternion.LookRotation(Vector3.forward, newDir);

        float startRotAngle = selectedObj.rotation.eulerAngles.z; 

        // The inverse of the press-time pointer rotation cancels the starting pointer angle and
        // leaves only the swept angle on top of startRot; pressing at the object's right and
        // dragging to its top turns it by +90 degrees.
        selectedObj.rotation = startRot * (mouseRot * Quaternion.Inverse(toMouseRot)); //selected object manual rotation

        if (obj[selectedObjIndex].minipanelObj != null) //rot also its minipanelObj
            obj[selectedObjIndex].minipanelObj.transform.rotation = selectedObj.rotation;

        startRotAngle = startRotAngle - selectedObj.rotation.eulerAngles.z; //find rotation diff

        //rotate neighbors
        RotateNeighbours(startRotAngle);
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }


    /// <summary>
    /// Ends the minigame from outside without the angle test; onFinish fires only when
    /// includeEvents is set.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
                onFinish.InvokeEvents();

            MinigameController.instance.Finish();
        }
    }
}
