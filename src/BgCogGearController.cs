/*
 * Controls a drag-and-drop gear puzzle. Pressed picks up a gear: it saves the gear's pose,
 * detaches it, stops the gears it drove and enables the screw colliders. Holding drags it inside
 * boundaries. Released either slides it onto a screw (MoveAndTry, then CheckIfCanPlace, which
 * places it or starts MoveBack) or leaves it loose. After each step CheckForTime reruns every
 * gear's ChekStats several times so rotation settles along chains. gearsScript, colliders and
 * spriteRenderer are filled only once InvokeStartCoroutine passes its wait, and the other methods
 * index into them. A win comes from a rotateWinCondition gear or from CheckWin, and a skip places
 * each gear on its target screw in turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BgCogGearController : MiniGameInputController
{
    public bool canPlay;
    /// <summary>
    /// Index i in gears, gearsScript and spriteRenderer refers to the same gear; colliders shares
    /// its indices with screws.
    /// </summary>
    public BgCogGear[] gears;
    public Transform[] screws;
    CircleCollider2D[] colliders;
    private BgCogGear[] gearsScript;
    /// <summary>
    /// Overwritten at start with each gear's staticGraphic renderer, whatever was assigned in the
    /// inspector.
    /// </summary>
    public SpriteRenderer[] spriteRenderer;

    [HideInInspector]        public bool isHolding;
    /// <summary>
    /// The gear being handled. MoveAndTry, MoveBack, CheckIfCanPlace and FakePlaceCog read it
    /// instead of taking a parameter, so it must not change while they run; inputs are disabled
    /// during the moves.
    /// </summary>
    int activeGearIndex;

    Camera cam;

    /// <summary>
    /// startPosition, startSortingOrder, isTakenFromScrew and takenParent are saved on pick-up so
    /// MoveBack can restore a refused gear.
    /// </summary>
    Vector3 startPosition;
    int startSortingOrder;
    bool isTakenFromScrew;
    Transform takenParent;

    [Space]
    public int movingSpriteOrder;
    [Space]
    public int placedSpriteOrder;
    [Space]
    public int notPlacedSpriteOrder;
    [Space]
    public Transform nonPlacedCogsHolder;


    [Space]
    [Header("Winning Conditions")]
    public bool allGearsMustRotate;
    public BgCogGear startGear;

    public BgEventSystem pickCog;
    public BgEventSystem dropCog;

    /// <summary>
    /// Overlap counts at pick-up, restored after a slide back because triggers fire again during
    /// the drag.
    /// </summary>
    int startInnerTouch;
    int startOuterTouch;

    [Space]
    public BoxCollider2D boundaries;
    Transform rotationGiverSaver;
    BgCogGear rotationGiverSaverScript;

    public bool CanPlay { get { return canPlay; } set { canPlay = value; } }

    Vector3 dragPos;
    int activeDropSpot;
    float elapsed;
    /// <summary>
    /// Duration in seconds of each slide in MoveAndTry and MoveBack.
    /// </summary>
    const float moveDur = 0.3f;

    [HideInInspector]
    public bool canCheckNeigh;
    /// <summary>
    /// While true, CheckIfCanPlace places gears even onto blocked or occupied screws.
    /// </summary>
    public bool skipping;
    /// <summary>
    /// Cleared by GameWon, after which Pressed, Holding and Released do nothing beyond their base
    /// calls.
    /// </summary>
    private bool canClick = true;

    void Start()
    {
        InvokeStart();        
    }

    public void CheckForAll()
    {
        for (int i = 0; i < gears.Length; i++)
        {
            // alwaysRotates gears are skipped, so ChekStats never turns off their rotation.
            if (!gearsScript[i].alwaysRotates)
            {
                gearsScript[i].ChekStats();
            }
        }
    }


    /// <summary>
    /// Screw colliders are switched on at pick-up and off after release, so the release raycast can
    /// land on a screw only while a gear is held.
    /// </summary>
    public void ChangeScrewState(bool state)
    {
        for (int i = 0; i < screws.Length; i++)
        {
            colliders[i].enabled = state;
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canClick)
            return;
        if (!canPlay)
            return;

        activeGearIndex = GetGearIndex(hitObject.transform);
        // A press that hits no gear, or hits a neverMoves gear, leaves activeGearIndex at -1 and
        // isHolding false.
        if (activeGearIndex != -1)
        {
            if (gears[activeGearIndex].neverMoves)
            {
                activeGearIndex = -1;
                return;
            }

            if (gears[activeGearIndex].isPlaced)
            {
                isTakenFromScrew = true;
            }
            else
            { 
                isTakenFromScrew = false;
            }

            if (gearsScript[activeGearIndex].rotationGiver != null)
            {
                rotationGiverSaver = gearsScript[activeGearIndex].rotationGiver;
                rotationGiverSaverScript = gearsScript[activeGearIndex].rotationGiverScript;
            }

            // The gear at index 0 keeps its sorting order; every sorting change in this class
            // skips it.
            if (activeGearIndex != 0)
            {
                startSortingOrder = spriteRenderer[activeGearIndex].sortingOrder;
                spriteRenderer[activeGearIndex].sortingOrder = movingSpriteOrder;
            }
            gears[activeGearIndex].isPlaced = false;

            takenParent = gears[activeGearIndex].transform.parent;

            startPosition = gears[activeGearIndex].gameObject.transform.position;


            startInnerTouch = gearsScript[activeGearIndex].innerA;

            startOuterTouch = gearsScript[activeGearIndex].outerA;


            gears[activeGearIndex].isPlaced = false;
            gears[activeGearIndex].transform.SetParent(nonPlacedCogsHolder);
            isHolding = true;
            pickCog.InvokeEvents();

            // Gears driven by the lifted gear are stopped before it moves away.
            gearsScript[activeGearIndex].TellNeighboursRemoveObject();

            gears[activeGearIndex].isMoving = true;

            ChangeScrewState(true);
            StartCoroutine(CheckForTime());

            // Without any outer overlap, a leftover inner count would wrongly block the drop.
            if (gears[activeGearIndex].outerA <= 0)
            {
                gears[activeGearIndex].innerA = 0;
            }
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (!canClick)
            return;
        if (!canPlay)
            return;

        if (isHolding)
        {
            FollowCursor(position);
        }
    }

    /// <summary>
    /// Moves only when the point is strictly inside boundaries. Outside, the gear stays at its last
    /// valid spot rather than clamping to the edge. z is fixed at 1.
    /// </summary>
    public void FollowCursor(Vector3 mousePos)
    {
        dragPos = cam.ScreenToWorldPoint(mousePos);
        if (dragPos.x > boundaries.bounds.min.x)
        {
            if(dragPos.x < boundaries.bounds.max.x)
            {
                if (dragPos.y > boundaries.bounds.min.y)
                {
                    if (dragPos.y < boundaries.bounds.max.y)
                    {
                        dragPos.z = 1;
                        gears[activeGearIndex].gameObject.transform.position = dragPos;
                    }
                }
            }
        }
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (!canClick)
            return;
        if (!canPlay)
            return;
        // A release that hits nothing is treated as a drop away from any screw.
        if (!releasedObject)
            activeDropSpot = -1;
        else
            activeDropSpot = GetScrewIndex(releasedObject.transform);
        if (!isHolding)
            return;

        isHolding = false;

        if (activeDropSpot != -1)
        {
            StartCoroutine(MoveAndTry(gears[activeGearIndex].gameObject.transform, screws[activeDropSpot].transform.position));
        }
        else
        {
            // Loose drop: the gear goes back under nonPlacedCogsHolder at local z -2 and counts as
            // unplaced.
            gears[activeGearIndex].transform.parent = nonPlacedCogsHolder;
            gears[activeGearIndex].isPlaced = false;
            gears[activeGearIndex].isMoving = false;
            gears[activeGearIndex].transform.localPosition = new Vector3(gears[activeGearIndex].transform.localPosition.x, gears[activeGearIndex].transform.localPosition.y, -2);
            if (activeGearIndex != 0)
            {
                spriteRenderer[activeGearIndex].sortingOrder = notPlacedSpriteOrder;
            }
            if (gears[activeGearIndex].outerA <= 0)
            {
                gears[activeGearIndex].innerA = 0;
            }

            CheckWin();
        }

        ChangeScrewState(false);
        StartCoroutine(CheckForTime());
    }

    /// <summary>
    /// Mirrors the drop branch of Released, with the screw supplied directly instead of taken from
    /// a raycast; the skip path uses it.
    /// </summary>
    public void FakePlaceCog(Vector3 faceDropPosition, Transform fakeScrewTransform) 
    {
        activeDropSpot = GetScrewIndex(fakeScrewTransform);
        isHolding = false;

        if (activeDropSpot != -1)
        {
            Debug.Log("Going to call Move and Try");
            StartCoroutine(MoveAndTry(gears[activeGearIndex].gameObject.transform, screws[activeDropSpot].transform.position));
        }
        else
        {
            Debug.Log("Not calling Move and Try");
            gears[activeGearIndex].transform.parent = nonPlacedCogsHolder;
            gears[activeGearIndex].isPlaced = false;
            gears[activeGearIndex].isMoving = false;
            gears[activeGearIndex].transform.localPosition = new Vector3(gears[activeGearIndex].transform.localPosition.x, gears[activeGearIndex].transform.localPosition.y, -2);
            if (activeGearIndex != 0)
            {
                spriteRenderer[activeGearIndex].sortingOrder = notPlacedSpriteOrder;
            }

            if (gears[activeGearIndex].outerA <= 0)
            {
                gears[activeGearIndex].innerA = 0;
            }

            CheckWin();
        }

        ChangeScrewState(false);
        StartCoroutine(CheckForTime());
    }

    public void CheckIfCanPlace() 
    {
        // Refused when the gear overlaps a placed gear's helper or the screw already has a child,
        // such as a gear parented there earlier. Example: an occupied screw has childCount 1, so
        // the gear slides back unless skipping.
        if (gears[activeGearIndex].isTouchingInner || screws[activeDropSpot].transform.childCount > 0)
        {
            if(!skipping)
            {
                if (activeGearIndex != 0)
                {
                    spriteRenderer[activeGearIndex].sortingOrder = startSortingOrder;
                }
                StartCoroutine(MoveBack(gears[activeGearIndex].gameObject.transform, startPosition, takenParent));
                return;
            }
        }

        Debug.Log("Cog is placed");
        gears[activeGearIndex].PlaceCogOnScrew(screws[activeDropSpot].transform);
        gears[activeGearIndex].isPlaced = true;
        gears[activeGearIndex].currentScrew = screws[activeDropSpot].transform;
        dropCog.InvokeEvents();

        if (activeGearIndex != 0)
        {
            spriteRenderer[activeGearIndex].sortingOrder = placedSpriteOrder;
        }
    }

    /// <summary>
    /// Linear slide over 0.3 s, one step per frame. The final frame stops short of t = 1, and
    /// PlaceCogOnScrew then sets the exact local position.
    /// </summary>
    IEnumerator MoveAndTry(Transform cog, Vector3 endPos)
    {
        InputManager.instance.DisableInputs();

        Vector3 currentPos = cog.position;

        elapsed = 0.0f;
        while (elapsed < moveDur)
        {
            cog.transform.position = Vector3.Lerp(currentPos, endPos, elapsed /moveDur);
            elapsed += Time.deltaTime;
            yield return null;
        }

        gears[activeGearIndex].isMoving = false;
        CheckIfCanPlace();
        // A refused gear is sliding back; MoveBack re-enables inputs when it finishes.
        if (!gears[activeGearIndex].isMoving)
            InputManager.instance.EnableInputs();
        CheckWin();

        StartCoroutine(CheckForTime());
    }

    /// <summary>
    /// screw is the parent saved at pick-up; it is used only when the gear came off a screw. A gear
    /// taken from the loose area just slides back and has its counts restored.
    /// </summary>
    IEnumerator MoveBack(Transform cog, Vector3 endPos, Transform screw)
    {
        InputManager.instance.DisableInputs();

        Vector3 currentPos = cog.position;

        gears[activeGearIndex].isMoving = true;
        elapsed = 0.0f;
        StartCoroutine(CheckForTime());
        while (elapsed < moveDur)
        {
            cog.transform.position = Vector3.Lerp(currentPos, endPos, elapsed / moveDur);
            elapsed += Time.deltaTime;
            yield return null;
        }

        gears[activeGearIndex].isMoving = false;

        if (isTakenFromScrew)
        {
            gears[activeGearIndex].PlaceCogOnScrew(screw);
            gearsScript[activeGearIndex].innerA = startInnerTouch;
            if (gears[activeGearIndex].outerA <= 0)
            {
                gears[activeGearIndex].innerA = 0;
            }

            if (activeGearIndex != 0)
            {
                spriteRenderer[activeGearIndex].sortingOrder = placedSpriteOrder;
            }
            gears[activeGearIndex].isPlaced = true;

            gears[activeGearIndex].currentScrew = screw.transform;

            // Each neighbour check can drop a giver again inside ChekStats; repeating it retries
            // adoption in neighbour order before rotation is passed on.
            gears[activeGearIndex].CheckIfNeighbourRotating();
            gears[activeGearIndex].CheckIfNeighbourRotating();
            gears[activeGearIndex].CheckIfNeighbourRotating();
            gears[activeGearIndex].TellNeighboursRotationObject();

            rotationGiverSaver = null;
        }
        else
        {
            gearsScript[activeGearIndex].innerA = startInnerTouch;
            if (gears[activeGearIndex].outerA <= 0)
            {
                gears[activeGearIndex].innerA = 0;
            }
        }
        InputManager.instance.EnableInputs();
        StartCoroutine(CheckForTime());
    }


    /// <summary>
    /// Both lookups compare transform references and return -1 on no match.
    /// </summary>
    public int GetGearIndex(Transform gear)
    {
        for (int i = 0; i < gears.Length; i++)
        {
            if (gear == gears[i].gameObject.transform)
            {
                return i;
            }
        }
        return -1;
    }
    public int GetScrewIndex(Transform screw)
    {
        for (int i = 0; i < screws.Length; i++)
        {
            if (screw == screws[i].transform)
            {
                return i;
            }
        }
        return -1;
    }


    // Special check and win stufs
    public void CheckWin()
    {
        if(allGearsMustRotate)
        {
            for(int i = 0; i < gearsScript.Length; i++)
            {
                if(gearsScript[i].isRotating == false || gearsScript[i].isPlaced == false)
                {
                    return;
                }

                // Compares BgCog component references, so each gear must sit on exactly its target
                // screw, not just one with the same CogType as isOnCorrectScrew checks.
                if(gearsScript[i].currentScrew.GetComponent<BgCog>() != gearsScript[i].targetScrew.GetComponent<BgCog>())
                {
                    return;
                }
            }

            GameWon();
        }
    }

    public void GameWon()
    {
        canClick = false;
        // SetEndFinish is called only when a MinigameObject is on this object; otherwise the win
        // only blocks input.
        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    public void CheckAllCogStats()
    {
        for (int i = 0; i < gearsScript.Length; i++)
        {
            if (!gearsScript[i].alwaysRotates)
            {
                gearsScript[i].ChekStats();
            }
        }
    }

    /// <summary>
    /// Ten passes of CheckAllCogStats, 0.1 s apart, about 0.9 s in all. A gear copies isRotating
    /// from its giver, which may change later in the same pass, so each pass carries changes one
    /// step further along a chain. Several of these can run at once, since most actions start one.
    /// </summary>
    IEnumerator CheckForTime()
    {
        canCheckNeigh = true;

        CheckAllCogStats();
        startGear.TellNeighboursRotationObject();

        yield return new WaitForSeconds(0.1f);

        CheckAllCogStats();

        yield return new WaitForSeconds(0.1f);

        CheckAllCogStats();

        yield return new WaitForSeconds(0.1f);

        CheckAllCogStats();

        yield return new WaitForSeconds(0.1f);

        CheckAllCogStats();

        yield return new WaitForSeconds(0.1f);

        CheckAllCogStats();


        yield return new WaitForSeconds(0.1f);

        CheckAllCogStats();

        yield return new WaitForSeconds(0.1f);

        CheckAllCogStats();

        yield return new WaitForSeconds(0.1f);

        CheckAllCogStats();

        yield return new WaitForSeconds(0.1f);

        CheckAllCogStats();

        startGear.TellNeighboursRotationObject();
    }

    public void InvokeStart()
    {
        StartCoroutine(InvokeStartCoroutine());
    }

    IEnumerator InvokeStartCoroutine()
    {
        // Waits for BgInteractableCollection to report collection before caching anything.
        yield return new WaitUntil(() => BgInteractableCollection.instance.collectedInteractableObjects == true);

        colliders = new CircleCollider2D[screws.Length];
        gearsScript = new BgCogGear[gears.Length];
        spriteRenderer = new SpriteRenderer[gearsScript.Length];
        cam = Camera.main;
        for (int i = 0; i < screws.Length; i++)
        {
            colliders[i] = screws[i].GetComponent<CircleCollider2D>();
        }

        for (int i = 0; i < gears.Length; i++)
        {
            gearsScript[i] = gears[i].transform.GetComponent<BgCogGear>();
            spriteRenderer[i] = gearsScript[i].staticGraphic.transform.GetComponent<SpriteRenderer>();
        }

        StartCoroutine(CheckForTime());
        

        // Gears that always rotate, then startGear, seed rotation before the settling passes.
        for (int i = 0; i < gearsScript.Length; i++)
        {
            if (gearsScript[i].alwaysRotates)
            {
                gearsScript[i].TellNeighboursRotationObject();
            }
        }

        startGear.TellNeighboursRotationObject();
        startGear.TellNeighboursRotationObject();

        StartCoroutine(CheckForTime());

    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);

        // Ignored unless MinigameController reports an active minigame.
        if (MinigameController.instance.IsMiniGameActive())
        {
            StartCoroutine(SkipMGCo());
        }
    }


    IEnumerator SkipMGCo()
    {
        skipping = true;
        for (int i = 0; i < gears.Length; i++)
        {            
            gears[i].isPlaced = false;
            gears[i].Skip();
            // The 0.4 s wait is longer than the 0.3 s slide, so each gear finishes MoveAndTry
            // before the next one changes activeGearIndex.
            yield return new WaitForSeconds(0.4f);
        }

        skipping = false;
    }


    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            // includeEvents only produces a log message here; no completion event is fired.
            if (includeEvents)
            {
                Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
            }
            MinigameController.instance.Finish();
        }
    }

    public void PositionGearsOnSkip(BgCogGear cog, Transform targetScrew) 
    {
        // Setting activeGearIndex makes FakePlaceCog act on this gear. The screw index is used
        // only in the log line.
        int gear = GetGearIndex(cog.gameObject.transform);

        activeGearIndex = gear;

        int screw = GetScrewIndex(targetScrew);

        Debug.Log("Position gear " + gear.ToString() + " on screw " + screw.ToString());
        FakePlaceCog(targetScrew.position, targetScrew); 
    }
}
