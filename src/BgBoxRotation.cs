/*
 * Runs a rotating-view placement puzzle. Arrow presses step an active slot index around a ring of
 * slots and swap which views are shown. Pressing any slot's correct object picks it up so it
 * follows the pointer. On release over dropSpot, the object is placed if it matches the active
 * slot's correctObject; otherwise it goes back to where it was picked up. CheckWin runs after each
 * drop on dropSpot and ends the minigame once every slot is placed. canClick, isHolding and
 * selectedObject carry state from Pressed through Holding to Released.
 */
using System.Collections;
using UnityEngine;

public class BgBoxRotation : MiniGameInputController
{
    public bool canPlay;

    public Transform dropSpot;
    public Transform leftArrow;
    public Transform rightArrow;
    public Slots[] slots;
    /// <summary>
    /// Index of the slot shown in front; MoveLeft and MoveRight keep it in 0..slots.Length-1 with
    /// wraparound.
    /// </summary>
    private int activeSlotIndex=0;
    public int spriteOrderOnDrag;

    public BgEventSystem leftButtonClick;
    public BgEventSystem rightButtonClick;
    public float ArrowClickEventDuration;

   

    private Transform selectedObject;
    private Vector3 selectObjectStartPos;
    private int selectedObjectRenderOrder;

    private bool isHolding;
    
    private Camera cam;
    private Vector3 pos;
    private bool canClick = true;

    public BgEventSystem complete;

    public bool CanPlay
    {
        get => canPlay;
        set => canPlay = value;
    }

    private void Start()
    {
        cam = Camera.main;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canPlay || !canClick || hitObject.collider == null)
            return;
        // canClick stays cleared while the press is handled; MoveLeft and MoveRight set it back
        // themselves, and the end of this method sets it true again.
        canClick = false;

        if (hitObject.collider.transform == leftArrow)
        {
           MoveLeft();
            // BlockClickFor runs up to its first yield right here, so InputManager inputs are
            // disabled before the arrow events fire and come back after ArrowClickEventDuration
            // seconds.
            StartCoroutine(BlockClickFor(ArrowClickEventDuration));
            leftButtonClick.InvokeEvents();
        }

        if (hitObject.collider.transform == rightArrow)
        {
            MoveRight();

            StartCoroutine(BlockClickFor(ArrowClickEventDuration));
            rightButtonClick.InvokeEvents();
        }


        // Also runs for arrow hits, but it only picks something up when the hit transform is some
        // slot's correctObject.
        CheckObject(hitObject.collider.transform);
        canClick = true;
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (isHolding == true)
        {
            MoveObjectToPoint(position);
        }

        
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (!isHolding)
            return;


        if (releasedObject)
            Debug.Log("Released object je" + releasedObject.collider.transform.name);

        // Only a drop onto dropSpot itself counts; the held object's collider was turned off in
        // CheckObject, so the release raycast can reach what lies beneath it.
        if (releasedObject && releasedObject.collider.transform == dropSpot)
        {
            CheckIfCorrectObject();
            
           
            Debug.Log("U dropspotu je");

        }
        else 
        {
            // Not on dropSpot: the position and sorting order saved in CheckObject are put back
            // and the object is released.
            selectedObject.position = selectObjectStartPos;
            selectedObject.GetComponent<SpriteRenderer>().sortingOrder = selectedObjectRenderOrder;
            // this.enabled is this component's enabled flag, so the collider comes back on
            // whenever the component is enabled.
            selectedObject.GetComponent<BoxCollider2D>().enabled = this.enabled;
            selectedObject = null;
            Debug.Log("Nije u dropspotu");

        }
        isHolding = false;


    }

    public void CheckIfCorrectObject()
    {
      
        // Only the front slot's correctObject counts. For example, with activeSlotIndex 2,
        // dropping slots[0].correctObject sends it back to its start.
        if (selectedObject == slots[activeSlotIndex].correctObject)
        {
            slots[activeSlotIndex].isPlaced = true;
            slots[activeSlotIndex].placedEvent.InvokeEvents();
            // Input stays blocked for placeEventDuration seconds while placedEvent plays.
            StartCoroutine(BlockClickFor(slots[activeSlotIndex].placeEventDuration));

            // The placed object is hidden; selectedObject keeps pointing at it until the next
            // pick-up.
            selectedObject.gameObject.SetActive(false);
            Debug.Log("Dropovan objekat je " + selectedObject.name + " a potreban je " + slots[activeSlotIndex].correctObject.name);

        }
        else
        {
            selectedObject.position = selectObjectStartPos;
            selectedObject.GetComponent<SpriteRenderer>().sortingOrder = selectedObjectRenderOrder;
            selectedObject.GetComponent<BoxCollider2D>().enabled = this.enabled;
            selectedObject = null;

        }

        // Runs after both a correct and a wrong drop.
        CheckWin();
    }


    /// <summary>
    /// Returns at the first unplaced slot. When all are placed, it clears canClick and canPlay so
    /// later presses are ignored, fires complete and reports to MinigameController when a
    /// MinigameObject is on this GameObject.
    /// </summary>
    public void CheckWin()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (!slots[i].isPlaced)
            {
                return;
            }

        }

        canClick = false;
        canPlay = false;

        complete.InvokeEvents();
        
        if (GetComponent<MinigameObject>())
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());

        
    }


    public void MoveObjectToPoint(Vector3 mousePos)
    {
        
        // The pointer comes in screen space; only x and y are taken from the world point, and z
        // stays the object's own, so it keeps its depth while following.
        pos = cam.ScreenToWorldPoint(mousePos);
        pos.z = selectedObject.transform.position.z;
        selectedObject.position = pos;
    }


    /// <summary>
    /// Scans all slots, not only the active one, so any slot's correct object can be picked up. The
    /// saved start position and sorting order let Released or a wrong drop restore it.
    /// </summary>
    public void CheckObject(Transform objectItem)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (objectItem == slots[i].correctObject)
            {
                selectedObject = objectItem;
                selectObjectStartPos = selectedObject.position;
                selectedObjectRenderOrder = selectedObject.GetComponent<SpriteRenderer>().sortingOrder;
                selectedObject.GetComponent<SpriteRenderer>().sortingOrder = spriteOrderOnDrag;
                isHolding = true;
                // The collider is off while the object is held and comes back on when the object
                // is returned.
                selectedObject.GetComponent<BoxCollider2D>().enabled = false;

            }

           
        }
    }


    /// <summary>
    /// Steps the index down with wraparound: with 4 slots, 0 goes to 3 and 3 goes to 2.
    /// TurnOffSlots must run before the index changes so it hides the views shown for the old
    /// index.
    /// </summary>
    public void MoveRight()
    {
        TurnOffSlots();
        if (activeSlotIndex == 0)
        {
            activeSlotIndex = slots.Length-1;
        }
        else
        {
            activeSlotIndex--;
        }

        TurnOnSlots();
        canClick = true;
    }


    /// <summary>
    /// Steps the index up with wraparound: with 4 slots, 3 goes to 0 and 0 goes to 1.
    /// </summary>
    public void MoveLeft()
    {
        TurnOffSlots();
        if (activeSlotIndex == slots.Length-1)
        {
            activeSlotIndex = 0;
        }
        else
        {
            activeSlotIndex++;
        }
        TurnOnSlots();
        
        canClick = true;
    }

    /// <summary>
    /// Shows the active frontView, the previous slot's leftView and the next slot's rightView, with
    /// neighbours wrapping at both ends. For example, with 4 slots and index 0 it shows
    /// slots[0].frontView, slots[1].rightView and slots[3].leftView. It needs at least two slots,
    /// because index-1 or index+1 is read.
    /// </summary>
    public void TurnOnSlots()
    {
        slots[activeSlotIndex].frontView.gameObject.SetActive(true);
        
        if (activeSlotIndex == slots.Length - 1 )
        {
            slots[0].rightView.gameObject.SetActive(true);
            slots[activeSlotIndex - 1].leftView.gameObject.SetActive(true);
        }
        else if (activeSlotIndex == 0)
        {
            slots[activeSlotIndex + 1].rightView.gameObject.SetActive(true);
            slots[slots.Length - 1].leftView.gameObject.SetActive(true);

        }
        else 
        {
            slots[activeSlotIndex - 1].leftView.gameObject.SetActive(true);
            slots[activeSlotIndex + 1].rightView.gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// Hides exactly the views TurnOnSlots shows for the same index.
    /// </summary>
    public void TurnOffSlots()
    {
        slots[activeSlotIndex].frontView.gameObject.SetActive(false);

        if (activeSlotIndex == slots.Length - 1)
        {
            slots[0].rightView.gameObject.SetActive(false);
            slots[activeSlotIndex - 1].leftView.gameObject.SetActive(false);
        }
        else if (activeSlotIndex == 0)
        {
            slots[activeSlotIndex + 1].rightView.gameObject.SetActive(false);
            slots[slots.Length - 1].leftView.gameObject.SetActive(false);

        }
        else
        {
            slots[activeSlotIndex - 1].leftView.gameObject.SetActive(false);
            slots[activeSlotIndex + 1].rightView.gameObject.SetActive(false);
        }
    }
    

    /// <summary>
    /// Clears canClick and disables InputManager inputs for the given number of seconds, then turns
    /// both back on.
    /// </summary>
    IEnumerator BlockClickFor(float seconds)
    {
        canClick = false;
        InputManager.instance.DisableInputs();
        yield return new WaitForSeconds(seconds);
        InputManager.instance.EnableInputs();
        canClick = true;
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    /// <summary>
    /// Does nothing unless MinigameController reports an active minigame; includeEvents decides
    /// whether complete fires before Finish.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if(MinigameController.instance.IsMiniGameActive())
        {
            if(includeEvents) complete.InvokeEvents();
            MinigameController.instance.Finish();
        }
    }

    /// <summary>
    /// One place on the ring: the object that belongs there, its three views and its placement
    /// state. isPlaced is set in place through slots[index], so the array element itself changes.
    /// </summary>
    [System.Serializable]
    public struct Slots
    {
        public Transform correctObject;
        public Transform leftView;
        public Transform frontView;
        public Transform rightView;
        public bool isPlaced;
        public BgEventSystem placedEvent;
        public float placeEventDuration;
            
        
        
    }
    


}
