/*
 * Slots turn together when either rotate button is pressed, and the player drags the child of any
 * unplaced slot onto dropSpotObject. The drop is accepted when that slot's rotation is within 1
 * degree of its correct angle, or of its alternative angle when it has one. A slot with an
 * alternative is linked to a pair slot, and the checks make sure a pair is placed either both at
 * primary or both at alternative angles. An accepted piece is hidden and its slot marked placed,
 * and once every slot is placed the completed events fire and MinigameController is told. canClick
 * and isHolding carry a drag from Pressed through Holding to Released.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgSlotRotationPuzzle : MiniGameInputController
{
    public bool CanPlay { get => canPlay; set => canPlay = value; }
    public bool canPlay;
    /// <summary>
    /// Degrees added around z by the left button; the right button uses the negative, so with 90
    /// left adds +90 and right adds -90.
    /// </summary>
    public float rotationDegree;
    public float rotationTime;

    /// <summary>
    /// Each slot's first child is the piece that gets dragged.
    /// </summary>
    public Slots[] slots;
    public float correctPlaceEventDuration;

    private Transform activeSlot;
    private Transform activeChild;
    public Transform dropSpotObject;
    private bool canClick = true;
    /// <summary>
    /// Index of the slot being dragged, or -1 when nothing is held.
    /// </summary>
    private int activeSlotIndex = -1;

    [System.Serializable]
    public struct Slots
    {
        public Transform rotationSlot;
        [Header("Correct rotation")]
        public float startRotation;
        public float correctRotation;
        public BgEventSystem correct;
        [Header("Alternative correct rotation")]
        public bool hasAlternativeCorrectRotation;
        public float alternativeCorrectRotation;
        public Transform alternativeRotationPairObject;
        public BgEventSystem alternativeCorrect;

        [Space]
        public bool isPlaced;
        public bool isPlacedAlternative;
    }

    public Transform rotateLeftButton;
    public Transform rotateRightButton;
    [Space]
    public BgEventSystem leftClickEvent;
    [Space]
    public BgEventSystem rightClickEvent;

    bool isHolding;

    [Space]
    public BgEventSystem completed;
    public BgEventSystem pieceDroppedCorrect;
    public BgEventSystem pieceDroppedIncorrect;

    Camera cam;
    Vector3 pos;
    void Start()
    {
        cam = Camera.main;
        for (int i = 0; i < slots.Length; i++)
        {
            // Sets each slot's local z angle to its configured start before any play.
            slots[i].rotationSlot.localRotation = Quaternion.Euler(0, 0, slots[i].startRotation);
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canPlay || !canClick || hitObject.collider == null)
            return;

        // Cleared at once so a second press can't act while this one is handled; rotate presses
        // get it back from BlockClickFor.
        canClick = false;

        if (hitObject.collider.transform == rotateRightButton)
        {
            // StartCoroutine runs each RotateAnimation up to its first yield right away, so endRot
            // is taken from the negated value before the next line puts it back.
            rotationDegree *= -1;
            RotateSlots();
            rotationDegree *= -1;
            rightClickEvent.InvokeEvents();
            return;
        }
        else if (hitObject.collider.transform == rotateLeftButton)
        {
            RotateSlots();
            leftClickEvent.InvokeEvents();
            return;
        }


        // A press that hits neither button may start a drag if it lands on an unplaced slot.
        CheckClickedSlot(hitObject.collider.transform);

        canClick = true;
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (isHolding)
        {
            MoveChildToPoint(position);
        }
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (!isHolding)
            return;
        // Implicit bool on the hit is true only when a collider was hit.
        if (releasedObject && releasedObject.collider.transform == dropSpotObject)
        {
            CheckIfCorrectRotation();
        }
        else
        {
            // A drop anywhere else sends the piece back to its slot's origin and clears the
            // selection.
            activeChild.localPosition = new Vector3(0, 0, 0);
            canClick = true;
            activeSlot = null;
            activeChild = null;
            activeSlotIndex = -1;
        }
        isHolding = false;
    }

    public void CheckIfCorrectRotation()
    {
        // Compares the slot's world rotation with the target z angle. Primary acceptance also
        // needs CheckAlternative, which fails when the pair slot was placed at its alternative
        // angle.
        if (Quaternion.Angle(Quaternion.Euler(0, 0, slots[activeSlotIndex].correctRotation), slots[activeSlotIndex].rotationSlot.rotation) < 1 && CheckAlternative())
        {
            slots[activeSlotIndex].isPlaced = true;
            slots[activeSlotIndex].isPlacedAlternative = false;
            slots[activeSlotIndex].correct.InvokeEvents();
            StartCoroutine(BlockClickFor(correctPlaceEventDuration));
            activeChild.gameObject.SetActive(false);
            Debug.Log("Objekat je prihvacen na PRIMARNOJ rotaciji");
            pieceDroppedCorrect.InvokeEvents();
        }
        else
        {
            // The alternative angle is accepted only when the pair slot is either unplaced or
            // already placed at its alternative angle, so a pair placed at its primary angle rules
            // this out.
            if(slots[activeSlotIndex].hasAlternativeCorrectRotation && Quaternion.Angle(Quaternion.Euler(0, 0, slots[activeSlotIndex].alternativeCorrectRotation), slots[activeSlotIndex].rotationSlot.rotation) < 1)
            {
                if (slots[GetIndex(slots[activeSlotIndex].alternativeRotationPairObject)].isPlacedAlternative || !slots[GetIndex(slots[activeSlotIndex].alternativeRotationPairObject)].isPlaced)
                {
                    slots[activeSlotIndex].isPlaced = true;
                    slots[activeSlotIndex].isPlacedAlternative = true;
                    slots[activeSlotIndex].alternativeCorrect.InvokeEvents();
                    StartCoroutine(BlockClickFor(correctPlaceEventDuration));
                    activeChild.gameObject.SetActive(false);
                    Debug.Log("Objekat je prihvacen na ALTERNATIVNOJ rotaciji");
                    pieceDroppedCorrect.InvokeEvents();
                }
                else
                {
                    // Wrong angle: the piece goes back to the slot origin and the slot stays
                    // unplaced.
                    activeChild.localPosition = new Vector3(0, 0, 0);
                    pieceDroppedIncorrect.InvokeEvents();
                }
            }
            else
            {
                activeChild.localPosition = new Vector3(0, 0, 0);
                pieceDroppedIncorrect.InvokeEvents();
            }
        }
        Debug.Log("Razlika alternativnog ugla i trenutnog je: " + Quaternion.Angle(Quaternion.Euler(0, 0, slots[activeSlotIndex].alternativeCorrectRotation), slots[activeSlotIndex].rotationSlot.rotation) + "a razlika obicnog i trenutnog je " + Quaternion.Angle(Quaternion.Euler(0, 0, slots[activeSlotIndex].correctRotation), slots[activeSlotIndex].rotationSlot.rotation));
        // The selection is cleared whatever the outcome, then CheckWin looks at every slot.
        activeSlot = null;
        activeChild = null;
        activeSlotIndex = -1;
        CheckWin();
    }

    public int GetIndex(Transform rotObject)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if(rotObject == slots[i].rotationSlot)
            {
                return i;
            }
        }
        // With no match the first slot's index is returned, so a pair object that isn't in slots
        // resolves to slot 0.
        return 0;
    }

    public bool CheckAlternative()
    {
        if (!slots[activeSlotIndex].hasAlternativeCorrectRotation)
        {
            return true;
        }

        // True unless the pair slot is flagged as placed at its alternative angle.
        if (!slots[GetIndex(slots[activeSlotIndex].alternativeRotationPairObject)].isPlacedAlternative)
        {
            return true;
        }
        return false;
    }

    public void MoveChildToPoint(Vector3 mousePos)
    {
        pos = cam.ScreenToWorldPoint(mousePos);
        // Keeps the dragged piece at its slot's depth so only x and y follow the pointer.
        pos.z = activeSlot.transform.position.z;
        activeChild.position = pos;
    }

    public void CheckClickedSlot(Transform slot)
    {
        activeSlot = null;
        activeSlotIndex = -1;
        for (int i = 0; i < slots.Length; i++)
        {
            // Placed slots can't be picked again; when one is found, the drag starts from here by
            // setting isHolding.
            if(slots[i].rotationSlot == slot && !slots[i].isPlaced)
            {
                print("aktivni odabran!");
                activeSlot = slots[i].rotationSlot;
                activeChild = activeSlot.GetChild(0);
                activeSlotIndex = i;
                isHolding = true;
            }
        }
    }


    public void RotateSlots()
    {
        // Input stays blocked for as long as the turn lasts.
        StartCoroutine(BlockClickFor(rotationTime));
        for (int i = 0; i < slots.Length; i++)
        {
            StartCoroutine(RotateAnimation(slots[i].rotationSlot));
        }
    }

    IEnumerator RotateAnimation(Transform slot)
    {
        var elapsed = 0f;
        var startRot = slot.localRotation;
        var endRot = startRot * Quaternion.Euler(0, 0, rotationDegree);
        while (elapsed < rotationTime)
        {
            elapsed += Time.deltaTime;

            slot.localRotation = Quaternion.Lerp(startRot, endRot, elapsed / rotationTime);

            yield return null;
        }

        // Sets the exact target at the end, since the last lerp step is not guaranteed to land on
        // it exactly.
        slot.localRotation = endRot;
    }

    IEnumerator BlockClickFor(float seconds)
    {
        // Also clears canClick, so presses are refused even while the input manager is active.
        canClick = false;
        InputManager.instance.DisableInputs();
        yield return new WaitForSeconds(seconds);
        InputManager.instance.EnableInputs();
        canClick = true;
    }

    public void CheckWin()
    {
        Debug.Log("WinCheck!");
        for (int i = 0; i < slots.Length; i++)
        {
            // One unplaced slot is enough to stop the check.
            if (!slots[i].isPlaced)

                return;
        }
        canClick = false;
        Debug.Log("GameWon!");
        completed.InvokeEvents();
        if (GetComponent<MinigameObject>())
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }

    /********** MINIGAME INIT ***********/
    /// <summary>
    /// IF MINIGAME USES ANY TYPE OF REACTION OBJECT IT NEEDS THIS
    /// </summary>
    /// <param name="miniGameId">id of MINIGAME invoking event (NOT REACTION OBJECT)</param>
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            // Acts only while a minigame is active; includeEvents fires completed before Finish.
            if (includeEvents) completed.InvokeEvents();
            MinigameController.instance.Finish();
        }
    }
    /******** END OF MINIGAME INIT *********/
}
