using System.Collections;
using System.Collections.Generic;
using MyBox;
using UnityEngine;

public class BgMoveRotateObjectPuzzle : MiniGameInputController
{
    //proverava da li moze da radi
    public bool canPlay = false;
    public bool CanPlay { get { return canPlay; } set { canPlay = value; } }

    //svi slotovi
    [Header("Slots Info")]
    public Slots[] slots;
    private Slots activeSlot;
    private Slots moveToSlot;

    //ovai transorm cuva sve slotove
    public Transform slotsParent;
    //ovaj transform je prvi slot
    public Transform circleObject;
    //ovo su sve rotacije kada se circle object rotira
    public float[] lockRotations;
    //ovaj offset je za rotaciju circle objecta
    public float circleLockOffset;
    /// <summary>
    /// Only the last slot flagged isInsideRotateCircle is kept; with none flagged this stays 0 and
    /// slot 0 is treated as the circle slot.
    /// </summary>
    private int indexOfCircleSlot;

    //svi pieces(kocke)
    [Header("Puzzle Pieces Info")]
    public Pieces[] pieces;
    private bool isHolding;
    private bool isHoldingCircle;

    public Transform restartButton;

    //ovo je rotacija clicka kocke
    public float circleRotateDegree;
    public float circleRotationTime;

    //eventi koji se izvrsavaju
    [Header("Events")]
    public BgEventSystem completed;
    [Header("Events")]
    public BgEventSystem pieceClicked;
    [Header("Events")]
    public BgEventSystem pieceMoved;
    [Header("Events")]
    public BgEventSystem startDragRotation;
    [Header("Events")]
    public BgEventSystem endDragRotation;

    public BgEventSystem restart;

    Camera cam;
    Vector3 startPos;
    Quaternion startRot;
    Ray ray;
    Vector3 direction;
    private float offsetAngle;
    private float camZ;
    private bool canClick = true;

    private void Start()
    {
       
       cam = Camera.main;
        //ovo je za restart gde se sve vracaju na start pos
		for (int i = 0; i < pieces.Length; i++)
		{
			// The parent and z angle are stored once so RestartGame can put each piece back in
			// place.
			pieces[i].startSlot = pieces[i].piece.parent;
			pieces[i].startRotation = pieces[i].piece.localRotation.eulerAngles.z;
		}
        for (int i = 0; i < slots.Length; i++)
        {
            // Start has to run before any input, since the circle slot index is set here.
            if (slots[i].isInsideRotateCircle)
            {
                indexOfCircleSlot = i;
            }
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        // canClick is false while the circle auto-rotates and after a win, so presses are ignored
        // then.
        if (!canPlay || !canClick || hitObject.collider == null)
            return;


        //proveravanje da li je pogodjen deo kocke 
        if (hitObject.collider.transform.IsChildOf(slotsParent) && hitObject.collider.transform.childCount > 0)
        {
            pieceClicked.InvokeEvents();
            //namesti aktivni slot
            activeSlot = slots[FindSlotIndex(hitObject.collider.transform)];
            isHolding = true;
        }
        //ako je pogodjen circ
        if (hitObject.collider.transform == circleObject && isHolding == false)
        {
            //pariraj posotilog slota sa kruzicem
            slots[indexOfCircleSlot].slot.SetParent(circleObject);
            //namesk ugao clicka
            SetToMouseRotation(position);
            isHoldingCircle = true;
            startDragRotation.InvokeEvents();
        }
        //ako je restart pogodjen
        if (hitObject.collider.transform == restartButton && isHolding == false)
        {
            RestartGame();
        }
    }

    /// <summary>
    /// Ovo se izvrsava kao prvi frejm kada se drzi kruzic
    /// </summary>
    /// <param name="mousePos"></param>
    public void SetToMouseRotation(Vector3 mousePos)
    {
        //cuvam sve startne pozicije
        startPos = mousePos;
        startRot = circleObject.transform.rotation;
        //cuvam ray
        ray = cam.ScreenPointToRay(mousePos);
        //ovo uzima direction od rastojanja od kamere
        direction = ray.GetPoint(-camZ) - circleObject.position;
        // The angle of the first click is stored so the drag turns the circle by the change in
        // angle and does not jump to the cursor.
        offsetAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Ovo se izvrsava svaki frejm kada se kruzic drzi
    /// </summary>
    /// <param name="mousePos"></param>
    public void RotatateOnDrag(Vector3 mousePos)
    {
        ray = cam.ScreenPointToRay(mousePos);
        direction = ray.GetPoint(-camZ) - circleObject.position;
        float currentAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // The rotation is the start rotation plus (current angle minus click angle); a click at
        // 30° dragged to 75° turns the circle 45°.
        circleObject.rotation = startRot * Quaternion.AngleAxis(currentAngle, Vector3.forward) * Quaternion.Inverse(Quaternion.AngleAxis(offsetAngle, Vector3.forward));
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        //na svaki frejm kada se neki opjekat drzi salje se raycast
        RaycastHit2D hitObject = Physics2D.Raycast(cam.ScreenToWorldPoint(position), Vector2.zero);
        //ako je ovo tacno onda je cpecano kolo
        if (isHoldingCircle)
        {
            RotatateOnDrag(position);
        }
        //ovo sve znaci, da se neki deo uzima, deo koji se uzima je child od slotsParenta
        //ova fja gore proverava da li je slot koji cekiras sused trenutno drzanog dela
        //druga fja proverava da se drzi neki deo uvek
        //ovo traje dok je deo pored tog slota koji cekiras
        if (isHolding && hitObject.transform != null && hitObject.transform.IsChildOf(slotsParent) && hitObject.transform.childCount == 0 && CheckIfNeighbour(hitObject.transform) && activeSlot.slot != hitObject.transform)
        {
            //proveri da li je umesto obicnog slota, kruzic
            if (activeSlot.neighbourIsCircle && slots[indexOfCircleSlot].slot == hitObject.transform)
            {
                //ako je, onda proveri da li je uz to taj slot u rotaciji po kojoj se pomera kruzic
                if (Mathf.Abs(circleObject.localRotation.eulerAngles.z - activeSlot.rotationCircleCanAccept) < 5f)
                {
                    //cak i ako su susedni elementi sama rotacija nece omoguciti mestanje
                    activeSlot.slot.GetChild(0).transform.SetParent(hitObject.transform);
                    //slot promenis
                    activeSlot = slots[FindSlotIndex(hitObject.transform)];
                    activeSlot.slot.GetChild(0).localPosition = Vector3.zero;
                    pieceMoved.InvokeEvents();
                }
            }
            else if(activeSlot.slot.IsChildOf(slots[indexOfCircleSlot].slot))
            {
                // FindSlotIndex returns 0 for an unknown transform, so every target slot must be
                // listed in slots.
                if (Mathf.Abs(circleObject.localRotation.eulerAngles.z - slots[FindSlotIndex(hitObject.transform)].rotationCircleCanAccept) < 5f)
                {
                    activeSlot.slot.GetChild(0).transform.SetParent(hitObject.transform);
                    activeSlot = slots[FindSlotIndex(hitObject.transform)];
                    activeSlot.slot.GetChild(0).localPosition = Vector3.zero;
                    pieceMoved.InvokeEvents();
                }
            }
            else
            {
                //postatvi slot da bude slot sa kojim si na i postavi da je dete tvoje
                activeSlot.slot.GetChild(0).transform.SetParent(hitObject.transform);
                activeSlot = slots[FindSlotIndex(hitObject.transform)];
                activeSlot.slot.GetChild(0).localPosition = Vector3.zero;
                pieceMoved.InvokeEvents();
            }
        }
    }

    IEnumerator RotateCircle(float degree)
    {
        //postavi tesno us slot coji oznacis da je u kruzicu
        slots[indexOfCircleSlot].slot.SetParent(circleObject);
        Quaternion startRot = circleObject.localRotation;
        // degree is added to the current local rotation, so repeated calls add up.
        Quaternion endRot = startRot * Quaternion.Euler(0, 0, degree);
        float elapsed = 0;
        // Clicks are blocked until the turn ends, so the circle slot is not reparented again
        // midway.
        canClick = false;
        //rotiraj dok je vreme setovano u rotaciji kruzica
        while (elapsed < circleRotationTime)
        {
            elapsed += Time.deltaTime;
            // elapsed can pass circleRotationTime by one frame; Lerp clamps t to 1, so the turn
            // ends exactly at endRot.
            circleObject.localRotation = Quaternion.Lerp(startRot, endRot, elapsed / circleRotationTime);

            yield return null;
        }

        //postavi slot koji treba u kruzicu da bude svoj prvobitni parent
        slots[indexOfCircleSlot].slot.SetParent(slotsParent);
        canClick = true;
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        //Ako je Released i da se drzi kruzic
        if (isHoldingCircle)
        {
            isHoldingCircle = false;
            endDragRotation.InvokeEvents();
            //proveri da li se rotira u rotaciice koje se mogu primeniti
            for (int i = 0; i < lockRotations.Length; i++)
            {
                // The first lock angle within circleLockOffset wins; with none in range the circle
                // stays at its released angle and keeps the circle slot as a child.
                if (Mathf.Abs(circleObject.localRotation.eulerAngles.z - lockRotations[i]) < circleLockOffset)
                {
                    //namisti da da se poravna sa tom rotacijom
                    circleObject.localRotation = Quaternion.Euler(0, 0, lockRotations[i]);
                    //prekini kontakt sa slotom za kruzic
                    slots[indexOfCircleSlot].slot.SetParent(slotsParent);
                    break;
                }

            }
        }
        isHolding = false;
        // The win is checked after every release, including plain clicks.
        CheckWin();
    }

    public int FindSlotIndex(Transform slot)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slot == slots[i].slot)
            {
                return i;
            }
        }
        // An unknown transform maps to slot 0 and is never reported as missing.
        return 0;
    }

    /// <summary>
    /// ovde se proverava da li se slot kog cekiras nalazi u short listi sistuod u kom se slotu trenutno nalazi
    /// </summary>
    /// <param name="slot"></param>
    /// <returns></returns>
    public bool CheckIfNeighbour(Transform slot)
    {
        for (int i = 0; i < activeSlot.neighbourSlots.Length; i++)
        {
            if (activeSlot.neighbourSlots[i] == slot)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// instant samo resetovanje
    /// </summary>
    public void RestartGame()
    {
        // Restart is immediate: the circle angle and the slot layout are not reset, only the
        // pieces.
        restart.InvokeEvents();
        for (int i = 0; i < pieces.Length; i++)
        {
            pieces[i].piece.parent = pieces[i].startSlot;
            pieces[i].piece.localRotation = Quaternion.Euler(new Vector3(0, 0, pieces[i].startRotation));
            pieces[i].piece.localPosition = Vector3.zero;
        }
    }
    public void CheckWin()
    {
        for (int i = 0; i < pieces.Length; i++)
        {
            // A piece must sit in its correct slot and be within 1° of correctRotation;
            // eulerAngles is 0 to 360, so a correctRotation of 0 does not match 359.5°.
            if (pieces[i].piece.parent != pieces[i].correctSlot || Mathf.Abs(pieces[i].correctRotation - pieces[i].piece.localRotation.eulerAngles.z) > 1)
            {
                Debug.Log("Netacan je " + pieces[i].piece.name);
                Debug.Log("Njegova razlika rotacije" + Mathf.Abs(pieces[i].correctRotation - pieces[i].piece.localRotation.eulerAngles.z));
                return;
            }
        }
        // Clicks stay blocked after a win so the finished state cannot be changed.
        canClick = false;
        completed.InvokeEvents();
        // The controller is told only when a MinigameObject is on the same object.
        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }


    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        if (!MinigameController.instance.IsMiniGameActive())
        {
            return;
        }
    }

    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                completed.InvokeEvents();
            }
            MinigameController.instance.Finish();
        }
    }

    [System.Serializable]
    public struct Pieces
    {
        public Transform piece;
        public float correctRotation;
        public Transform correctSlot;
        [HideInInspector] public Transform startSlot;
        [HideInInspector] public float startRotation;
    }
    [System.Serializable]
    public struct Slots
    {
        public Transform slot;
        public Transform[] neighbourSlots;
        public bool neighbourIsCircle;
        public float rotationCircleCanAccept;
        public bool isInsideRotateCircle;
    }
}
