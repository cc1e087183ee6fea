/*
 * Runs a grid puzzle in which the player drags a rope from a special wheel through orthogonally
 * adjacent wheels, building a chain linked through each wheel's previousWheel and nextWheel.
 * Pressed finds the chain head by walking previousWheel back to a special wheel, calls
 * DestroyConnection on the pressed wheel and starts a drag. Holding redraws the loose rope and
 * offers the drag to wheels under the pointer through OnMouseEnterThis, and Released drops the
 * loose rope and clears the drag state. Spin rotates a chain in a per-special coroutine that runs
 * until StopSpin or ResetMG empties its list. GenerateGrid lays out the wheels in the editor, and
 * the skip path rebuilds the chains from preset lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using EasyButtons;
using System.Collections;

public class BgWheelsAndRopes : MiniGameInputController
{
    public bool canPlay = true;

    [Serializable]
    public class SpecialWheel
    {
        /// <summary>
        /// Kept equal to this entry's list position by OnValidate. Wheels store it as specialID,
        /// and every lookup here matches on it.
        /// </summary>
        [ReadOnly] public int index;
        public GameObject tokenToSpawn;
        public Sprite tokenSprite;
        public Color ropeColor = Color.white;
        public RopeColor ropeColorActual;
        /// <summary>
        /// Pressed and ResetMG fire onDeconnect only while this is true, so the event is not
        /// repeated for a chain that is already down.
        /// </summary>
        [ReadOnly] public bool isConnected;
        [Space]
        public BgEventSystem onConnect;
        public BgEventSystem onDeconnect;

        /// <summary>
        /// SpinCo keeps rotating these transforms only while this list is non-empty, so clearing it
        /// is how Spin, StopSpin and ResetMG end the coroutine.
        /// </summary>
        [HideInInspector]
        public List<Transform> spin;
        public List<Animator> ropeAnim;
        [HideInInspector]
        public float spinDegree;
        /// <summary>
        /// Grid cells as (row, column) where GenerateGrid places tokenToSpawn instead of the
        /// default token.
        /// </summary>
        public List<Vector2> spawnCells = new List<Vector2>();
        /// <summary>
        /// Creates any missing lists, starts the rope animators, then rotates each listed transform
        /// by spinDegree about z once per frame. For example, a spinDegree of 5 at 60 frames per
        /// second gives 300 degrees per second.
        /// </summary>
        public IEnumerator SpinCo()
        {
            if (ropeAnim == null)
            {
                ropeAnim = new List<Animator>();
            }
            if (spin == null)
            {
                spin = new List<Transform>();
            }
            for (int i = 0; i < ropeAnim.Count; i++)
            {
                if (ropeAnim[i] != null)
                {

                    ropeAnim[i].SetBool("Play", true);
                }
            }
            while (spin.Count > 0)
            {
                for(int i = 0; i < spin.Count; i++)
                {
                    spin[i].Rotate(0f, 0f, spinDegree);
                }
                yield return new WaitForEndOfFrame();
            }
        }
    }

    [Serializable]
    class RegularWheel
    {
        [ReadOnly] public Vector2 gridPosition;
        public GameObject wheel;
    }

    /// <summary>
    /// GenerateGrid uses the absolute value of each side, so signs entered here are ignored.
    /// </summary>
    [Serializable]
    public class Padding
    {
        public float left;
        public float right;
        public float top;
        public float bottom;
    }

    //Variables for object spawn
    [Header("Grid Settings")]
    [Tooltip("x - rows, y - columns")]
    public Vector2 gridSize;
    public Padding padding;
    public Transform gridParent;

    [Header("Spawn Settings")]
    public Transform ropeContainer;
    public GameObject rope;
    public int ropeOrder = 50;
    public int ropePlacedOrder = 15;
    public List<SpecialWheel> specialsToSpawn = new List<SpecialWheel>();
    [Space]
    public GameObject defaultTokenToSpawn;
    public GameObject resetButton;
    public GameObject resetPressed;

    [Space]
    public float spinDegree = 5f;

    [Space]
    public BgEventSystem onFinish;
    public BgEventSystem onClick;

    /// <summary>
    /// Set to -1 while no drag is active. Otherwise it holds the specialID of the chain being
    /// dragged, and Pressed rejects new presses.
    /// </summary>
    [ReadOnly]
    public int selectedSpecialWheel = -1;
    /// <summary>
    /// Grid cell of the last wheel added to the drag, which CanConnect compares against.
    /// </summary>
    [ReadOnly]
    public Vector2 lastSelectedGridID = Vector2.zero;
    /// <summary>
    /// Special wheel at the head of the dragged chain. Spin walks nextWheel from here.
    /// </summary>
    [ReadOnly]
    public BgWheelsAndRopesWheel startWheel = null;
    [ReadOnly]
    public BgWheelsAndRopesWheel lastSelectedWheel = null;
    /// <summary>
    /// Wheel that holds the loose rope end during a drag. Released passes it to ReleasedOn.
    /// </summary>
    [ReadOnly]
    public BgWheelsAndRopesWheel currentWheel = null;
    [ReadOnly]
    public float originalDistance;
    [ReadOnly]
    public float originalRopeWidth;

    [HideInInspector]
    public SpriteRenderer ropeRenderer;
    [HideInInspector]
    public int ropeint;

    bool canReset;
    public bool isDragging;

    /// <summary>
    /// Preset chains in connection order, used only by the skip path. Each list is expected to
    /// start at a special wheel and needs at least two entries.
    /// </summary>
    public List<BgWheelsAndRopesWheel> greenWheels;
    public List<BgWheelsAndRopesWheel> blueWheels;
    public List<BgWheelsAndRopesWheel> yellowWheels;
    public List<BgWheelsAndRopesWheel> pinkWheels;
    public List<BgWheelsAndRopesWheel> redWheels;


    private bool isFinished = false;


    private Camera mainCam;
    private List<BgWheelsAndRopesWheel> wheels = new List<BgWheelsAndRopesWheel>();
    private List<BgWheelsAndRopesWheel> specialWheels = new List<BgWheelsAndRopesWheel>();

    public bool CanPlay
    {
        get { return canPlay; }
        set { canPlay = value; }
    }


    /// <summary>
    /// Counts calls to OnWheelesConnected minus calls to OnWheelsDisconnected.
    /// </summary>
    private int currentConnected = 0;

    public BgEventSystem bigGearConnect;
    public BgEventSystem gearLoop;

    /// <summary>
    /// Reports to MinigameController only when set to true on an object that has a MinigameObject.
    /// Writing the field directly skips that report.
    /// </summary>
    public bool IsFinished
    {
        get { return isFinished; }
        set 
        {
            isFinished = value; 

            if(IsFinished)
            {
                if (GetComponent<MinigameObject>())
                    MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
            }
        }
    }

    /// <summary>
    /// Unity stops coroutines when the object is disabled, so spinning is restarted here for every
    /// special still marked connected.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        for (int i = 0; i < specialsToSpawn.Count; i++)
        {
            if(specialsToSpawn[i].isConnected)
            {
                StartCoroutine(specialsToSpawn[i].SpinCo());
            }
        }
    }

    /// <summary>
    /// originalRopeWidth is half the rope sprite's width. originalDistance is a default token's
    /// width plus padding.right, for example 1.2 + 0.3 = 1.5, which is the center-to-center spacing
    /// GenerateGrid gives adjacent default tokens.
    /// </summary>
    private void Awake()
    {
        mainCam = Camera.main;
        canReset = true;
        PopulateWheelsList();
        originalRopeWidth = (rope.GetComponent<SpriteRenderer>().bounds.size.x) / 2;
        originalDistance = ((defaultTokenToSpawn.GetComponent<SpriteRenderer>()).bounds.size.x) + padding.right;
    }

    /// <summary>
    /// Runs in the editor to keep each entry's index equal to its list position and to copy
    /// spinDegree into every SpecialWheel.
    /// </summary>
    private void OnValidate()
    {
        if (specialsToSpawn != null)
        {
            for (int i = 0; i < specialsToSpawn.Count; i++)
            {
                specialsToSpawn[i].index = i;
                specialsToSpawn[i].spinDegree = spinDegree;
            }
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canPlay)
            return;
        if (isFinished)
        {
            return;
        }
        if (selectedSpecialWheel != -1)
        {
            return;
        }
        if (hitObject == true)
        {
            // The reset button is matched by object name. After resetting, the flow still
            // continues to the wheel lookup below.
            if (hitObject.transform.gameObject.name.Equals(resetButton.gameObject.name))
            {
                ResetMG();
                StartCoroutine(ResetPressed());
            }
            BgWheelsAndRopesWheel actualSelected = hitObject.transform.GetComponent<BgWheelsAndRopesWheel>();
            // Only a special wheel, or a wheel already marked into a chain, can start a drag.
            if (actualSelected == null || (actualSelected.isSpecial == false && actualSelected.markedID == -1))
            {
                return;
            }
            
            onClick.InvokeEvents();
            // Walks back to the chain's special head. A chain with a broken link ends the press
            // here, after onClick has already fired.
            while (actualSelected.isSpecial == false)
            {
                actualSelected = actualSelected.previousWheel;
                if (actualSelected == null) return;
            }
            for (int i = 0; i < specialsToSpawn.Count; i++)
            {
                if (specialsToSpawn[i].index == actualSelected.specialID)
                {
                    if(!specialsToSpawn[i].isConnected)
                    {
                        break;
                    }
                    specialsToSpawn[i].isConnected = false;
                    specialsToSpawn[i].onDeconnect.InvokeEvents();
                    break;
                }
            }
            // The drag resumes from the pressed wheel, which can sit in the middle of a chain,
            // while startWheel keeps the head. StopSpin runs before DestroyConnection, so the
            // chain stops rotating first.
            currentWheel = hitObject.transform.GetComponent<BgWheelsAndRopesWheel>();
            StopSpin(actualSelected.specialID);
            currentWheel.DestroyConnection(currentWheel.isSpecial);
            selectedSpecialWheel = actualSelected.specialID;
            lastSelectedGridID = currentWheel.gridPosition;
            startWheel = actualSelected;
            lastSelectedWheel = currentWheel;
            currentWheel.CreateRope();
            currentWheel.DrawRope(currentWheel.transform.position, mainCam.ScreenToWorldPoint(position));
            isDragging = true;
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (!isDragging || currentWheel == null) return;

        // A zero direction makes this a point query for the collider under the pointer.
        RaycastHit2D hitObject = Physics2D.Raycast(mainCam.ScreenToWorldPoint(position), Vector2.zero);
        if (hitObject)
        {
            BgWheelsAndRopesWheel hitSpecial = null;
            if (hitObject.collider.GetComponent<BgWheelsAndRopesWheel>())
            {
                hitSpecial = hitObject.collider.GetComponent<BgWheelsAndRopesWheel>();
                // Called on every Holding frame for whatever wheel is under the pointer, so it can
                // run many times for the same wheel.
                hitSpecial.OnMouseEnterThis();
            }
        }
        // Checked again because currentWheel is public and the OnMouseEnterThis call above runs in
        // between.
        if (currentWheel != null)
        {
            currentWheel.DrawRope(currentWheel.transform.position, mainCam.ScreenToWorldPoint(position));
        }
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        ReleasedOn(currentWheel);
    }

    /// <summary>
    /// Does nothing when no drag is active. Otherwise it removes the loose rope and clears the drag
    /// fields, and resetting selectedSpecialWheel to -1 lets Pressed accept a new drag.
    /// </summary>
    public void ReleasedOn(BgWheelsAndRopesWheel wheel)
    {
        if (wheel == null) 
            return;
        wheel.DestroyRope();
        isDragging = false;
        selectedSpecialWheel = -1;
        startWheel = null;
        lastSelectedWheel = null;
        currentWheel = null;
    }

    public bool CanConnect(Vector2 selectedGridID)
    {
        // True when both cells share a row or a column and differ by at most one in the other
        // coordinate. From (2,3), the cells (2,4), (3,3) and (2,3) itself pass, and (3,4) fails.
        if ((selectedGridID.x == lastSelectedGridID.x && Mathf.Abs(selectedGridID.y - lastSelectedGridID.y) <= 1) || (
            selectedGridID.y == lastSelectedGridID.y && Mathf.Abs(selectedGridID.x - lastSelectedGridID.x) <= 1))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Requires startWheel. Rebuilds the head special's animator and transform lists by walking
    /// nextWheel, skips any animator that is already listed, then starts SpinCo.
    /// </summary>
    public void Spin()
    {
        BgWheelsAndRopesWheel wheel = startWheel;
        for (int u = 0; u < specialsToSpawn.Count; u++)
        {
            if (specialsToSpawn[u].index == wheel.specialID)
            {
                specialsToSpawn[u].ropeAnim.Clear();
                specialsToSpawn[u].spin.Clear();
                BgWheelsAndRopesWheel chainWheel = wheel;
                while (chainWheel != null)
                {
                    if (chainWheel.rope != null)
                    {
                        Animator anim = chainWheel.rope.GetComponent<Animator>();
                        if (specialsToSpawn[u].ropeAnim.Contains(anim) == false)
                        {
                            specialsToSpawn[u].ropeAnim.Add(anim);
                        }
                    }
                    specialsToSpawn[u].spin.Add(chainWheel.transform);
                    chainWheel = chainWheel.nextWheel;
                }
                StartCoroutine(specialsToSpawn[u].SpinCo());

                break;
            }
        }
        // Every child of ropeContainer needs a BgWheelsAndRopeColor. Children whose color equals
        // the head's RopeColor have their animator's Play flag set.
        for (int i = 0; i < ropeContainer.transform.childCount; i++)
        {
            if (ropeContainer.transform.GetChild(i).GetComponent<BgWheelsAndRopeColor>().ropeColor == GetRopeColor(wheel.specialID))
            {
                ropeContainer.transform.GetChild(i).GetComponentInChildren<Animator>().SetBool("Play", true);
            }
        }
        
        
    }

    /// <summary>
    /// Stops the animators before their list is cleared. Clearing spin ends the matching SpinCo at
    /// its next check.
    /// </summary>
    public void StopSpin(int specialID)
    {
        for (int q = 0; q < specialsToSpawn.Count; q++)
        {
            if (specialsToSpawn[q].index == specialID)
            {
                foreach (var item in specialsToSpawn[q].ropeAnim)
                {
                    if (item != null)
                    {
                        item.SetBool("Play", false);
                    }
                }
                specialsToSpawn[q].ropeAnim.Clear();
                specialsToSpawn[q].spin.Clear();
                break;
            }
        }
    }

    /// <summary>
    /// In these three getters, an out-of-range index such as -1 falls back to null, white or RED.
    /// </summary>
    public Sprite GetSpecialMarkedSprite(int index)
    {
        if (specialsToSpawn.Count > index && index >= 0)
        {
            return specialsToSpawn[index].tokenSprite;
        }
        return null;
    }

    public Color GetSpecialColor(int index)
    {
        if (specialsToSpawn.Count > index && index >= 0)
        {
            return specialsToSpawn[index].ropeColor;
        }
        return Color.white;
    }

    public RopeColor GetRopeColor(int index)
    {
        if (specialsToSpawn.Count > index && index >= 0)
        {
            return specialsToSpawn[index].ropeColorActual;
        }
        return RopeColor.RED;
    }

    /// <summary>
    /// canReset guards against re-entry while a reset is running, and a finished game cannot be
    /// reset.
    /// </summary>
    public void ResetMG()
    {
        if (!canReset) return;
        if (isFinished) return;
        canReset = false;

        for (int i = 0; i < specialsToSpawn.Count; i++)
        {
            if(specialsToSpawn[i].isConnected)
            {
                specialsToSpawn[i].onDeconnect.InvokeEvents();
            }
            specialsToSpawn[i].isConnected = false;
            specialsToSpawn[i].spin.Clear();
            specialsToSpawn[i].spin.Clear();
        }
        // Walks each special wheel's chain through nextWheel up to the next special wheel,
        // resetting every wheel on the way.
        for (int i = 0; i < specialWheels.Count; i++)
        {
            if (specialWheels[i].ropeParent != null)
            {
                Destroy(specialWheels[i].ropeParent.gameObject);
            }
            // Read before ResetToDefault, so the walk does not depend on the links left after the
            // reset.
            BgWheelsAndRopesWheel nextwheel = specialWheels[i].nextWheel;
            specialWheels[i].ResetToDefault();
            while (nextwheel != null && nextwheel.isSpecial == false)
            {
                BgWheelsAndRopesWheel temp = nextwheel;
                nextwheel = nextwheel.nextWheel;
                // Consecutive wheels can share a ropeParent. It is destroyed only where it differs
                // from the previous wheel's, so no object is destroyed twice.
                if (temp.ropeParent != temp.previousWheel.ropeParent)
                {
                    Destroy(temp.ropeParent.gameObject);
                }
                temp.ResetToDefault();
            }
        }
        canReset = true;
    }

    /// <summary>
    /// Editor button that rebuilds the grid under gridParent. Rows run downward and columns run to
    /// the right.
    /// </summary>
    [Button]
    void GenerateGrid()
    {
        //Clear existing children
        List<GameObject> childs = new List<GameObject>();

        // Children are collected first because destroying them while iterating gridParent would
        // change the enumeration.
        foreach (Transform child in gridParent)
        {
            childs.Add(child.gameObject);
        }

        childs.ForEach(child => DestroyImmediate(child));

        // The casts truncate, so a gridSize of (3.7, 4) gives 3 rows and 4 columns.
        int rows = (int)gridSize.x;
        int columns = (int)gridSize.y;

        Vector2 current = Vector2.zero;
        Vector2 firstStart = Vector2.zero;

        //Generate grid
        for (int i = 0; i < rows; i++)
        {
            // current holds the next token's top-left corner. Row 0 starts at (padding.left,
            // -padding.top). Later rows start from the bottom-left corner of the previous row's
            // first token, lowered by top plus bottom.
            current = firstStart;
            current = new Vector2(current.x, current.y - Mathf.Abs(padding.top));
            if (i != 0)
            {
                current = new Vector2(current.x, current.y - Mathf.Abs(padding.bottom));
            }
            else
            {
                current = new Vector2(current.x + Mathf.Abs(padding.left), current.y);
            }

            for (int j = 0; j < columns; j++)
            {
                if (j != 0)
                {
                    current = new Vector2(current.x + Mathf.Abs(padding.right), current.y);
                }

                //Game object setup
                GameObject objectToSpawn = CheckSpecials(new Vector2(i, j));
                // Cells that no spawnCells list names get the default token. Without a default
                // token, the layout stops and already spawned cells stay in place.
                if (objectToSpawn == null)
                {
                    if(defaultTokenToSpawn != null)
                    {
                        objectToSpawn = defaultTokenToSpawn;
                    }    
                    else
                    {
                        Debug.Log("ObjectToSpawn is null!");
                        return;
                    }    
                    
                }

                if (objectToSpawn.GetComponent<SpriteRenderer>() != null)
                {
                    GameObject spawnedObj = Instantiate(objectToSpawn, gridParent);
                    SpriteRenderer spriteRenderer = spawnedObj.GetComponent<SpriteRenderer>();

                    // Only half-extents (max minus center) are used, so the instance's current
                    // position does not affect placement. Example: a 1×1 token with left 0.5, top
                    // 0.2 and right 0.3 lands at (1.0, -0.7). current becomes (1.5, -0.2), and the
                    // next column's center is (2.3, -0.7).
                    spawnedObj.transform.localPosition = CalculateSpawnPosition(current, spriteRenderer);
                    current = new Vector2(spawnedObj.transform.localPosition.x + (spriteRenderer.bounds.max.x - spriteRenderer.bounds.center.x), spawnedObj.transform.localPosition.y + (spriteRenderer.bounds.max.y - spriteRenderer.bounds.center.y));

                    if (j == 0)
                    {
                        // Bottom-left corner of the row's first token, which anchors the next row.
                        // Continuing the example, bottom 0.1 starts the row below at y -1.5 and
                        // centers it at -2.0.
                        firstStart = new Vector2(spawnedObj.transform.localPosition.x - (spriteRenderer.bounds.center.x - spriteRenderer.bounds.min.x), spawnedObj.transform.localPosition.y - (spriteRenderer.bounds.center.y - spriteRenderer.bounds.min.y));
                    }
                    if (spawnedObj.GetComponent<Collider2D>() == null)
                    {
                        spawnedObj.AddComponent<BoxCollider2D>();
                    }
                    if (spawnedObj.GetComponent<BgWheelsAndRopesWheel>() == null)
                    {
                        spawnedObj.AddComponent<BgWheelsAndRopesWheel>();
                    }
                    // Only non-default tokens become special. Their specialID is the list
                    // position, the same value OnValidate writes to index.
                    if (objectToSpawn != defaultTokenToSpawn)
                    {
                        spawnedObj.GetComponent<BgWheelsAndRopesWheel>().isSpecial = true;
                        spawnedObj.GetComponent<BgWheelsAndRopesWheel>().specialID = GetSpecialIndex(objectToSpawn);
                    }
                    spawnedObj.GetComponent<BgWheelsAndRopesWheel>().gridPosition = new Vector2(i, j);
                    spawnedObj.GetComponent<BgWheelsAndRopesWheel>().wheelsMgController = this;
                }
                else
                {
                    Debug.LogError("GameObject " + objectToSpawn.name + " doesn't have SpriteRenderer component attached!");
                }
            }
        }
    }

    /// <summary>
    /// wheels collects every wheel component under gridParent, and specialWheels keeps the special
    /// subset that ResetMG walks from.
    /// </summary>
    void PopulateWheelsList()
    {
        specialWheels = new List<BgWheelsAndRopesWheel>();
        if (gridParent != null)
        {
            foreach (Transform child in gridParent)
            {
                if (child.gameObject.GetComponent<BgWheelsAndRopesWheel>() != null)
                {
                    wheels.Add(child.gameObject.GetComponent<BgWheelsAndRopesWheel>());
                }
            }
        }

        foreach (BgWheelsAndRopesWheel item in wheels)
        {
            if (item.isSpecial)
            {
                specialWheels.Add(item);
            }
        }
    }

    /// <summary>
    /// Converts a top-left corner to the sprite's center by moving right by half the width and down
    /// by half the height.
    /// </summary>
    Vector2 CalculateSpawnPosition(Vector2 point, SpriteRenderer renderer)
    {
        return new Vector2(point.x + renderer.bounds.max.x - renderer.bounds.center.x, point.y - (renderer.bounds.max.y - renderer.bounds.center.y));
    }

    /// <summary>
    /// When several entries claim the same cell, the first SpecialWheel listing it wins.
    /// </summary>
    GameObject CheckSpecials(Vector2 cell)
    {
        foreach (SpecialWheel item in specialsToSpawn)
        {
            foreach (Vector2 spotMarking in item.spawnCells)
            {
                if (spotMarking == cell)
                {
                    return item.tokenToSpawn;
                }
            }
        }
        return null;
    }

    int GetSpecialIndex(GameObject go)
    {
        for (int i = 0; i < specialsToSpawn.Count; i++)
        {
            if (specialsToSpawn[i].tokenToSpawn == go)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Acts only while the controller reports an active game: it blocks input, fires onFinish and
    /// plays the scripted connections.
    /// </summary>
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        if (MinigameController.instance.IsMiniGameActive())
        {
            canPlay = false;
            onFinish.InvokeEvents();
            StartCoroutine(SkipMgCo());
        }
    }

    /// <summary>
    /// includeEvents controls only whether onFinish fires. Finish runs whenever the game is active.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        Debug.Log("Finish mini game wheels and rope");
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                onFinish.InvokeEvents();
            }
            MinigameController.instance.Finish();
        }
    }

    /// <summary>
    /// Hides the reset button for 0.3 s as press feedback.
    /// </summary>
    IEnumerator ResetPressed()
    {
        resetButton.SetActive(false);
        yield return new WaitForSeconds(0.3f);
        resetButton.SetActive(true);
    }

    public void CompleteMinigame()
    {
        Debug.Log("BG: Finished minigame pairs.");
        MinigameController.instance.Finish();
        BgInteractableCollection.instance.SetLevelFinished();
        BgInteractableCollection.instance.LateFinishLevelCo();
    }

    /// <summary>
    /// Each ConnectWheels run is started but not awaited, so the waits are the only spacing between
    /// them and runs can overlap. Each run takes 0.15 s per wheel.
    /// </summary>
    IEnumerator SkipMgCo()
    {
        
        ResetMG();
        StartCoroutine(ConnectWheels(greenWheels));
        yield return new WaitForSeconds(1.1f);
        StartCoroutine(ConnectWheels(blueWheels));
        yield return new WaitForSeconds(0.65f);
        StartCoroutine(ConnectWheels(yellowWheels));
        yield return new WaitForSeconds(1.4f);
        StartCoroutine(ConnectWheels(pinkWheels));
        yield return new WaitForSeconds(1.7f);
        StartCoroutine(ConnectWheels(redWheels));
    }

    /// <summary>
    /// Replays a drag. The first wheel starts it the way Pressed does, middle wheels join through
    /// OnMouseEnterThis with the rope drawn on to the next wheel, and the last wheel only joins.
    /// Needs at least two wheels, since step 0 reads list[1].
    /// </summary>
    IEnumerator ConnectWheels(List<BgWheelsAndRopesWheel> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            yield return new WaitForSeconds(0.15f);
            Debug.Log("Current step of skiping: " + i);
            currentWheel = list[i];
            if (i == 0)
            {
                StopSpin(currentWheel.specialID);
                currentWheel.DestroyConnection(currentWheel.isSpecial);
                selectedSpecialWheel = currentWheel.specialID;
                lastSelectedGridID = currentWheel.gridPosition;
                startWheel = currentWheel;
                lastSelectedWheel = currentWheel;
                currentWheel.CreateRope();
                currentWheel.DrawRope(currentWheel.transform.position, (list[i + 1]).transform.position); 
            }
            else if(i > 0 && i < list.Count - 1)
            {
                list[i].OnMouseEnterThis();
                currentWheel.DrawRope(currentWheel.transform.position, (list[i+1]).transform.position);
            }
            else if(i == list.Count-1)
            {
                list[i].OnMouseEnterThis();
            }
        }
    }

    /// <summary>
    /// Counts a connected chain, plays bigGearConnect, then plays gearLoop half a second later.
    /// </summary>
    public void OnWheelesConnected()
    {
        currentConnected++;
        StartCoroutine(OnWheelsConnectedCo());
    }

    IEnumerator OnWheelsConnectedCo()
    {
        bigGearConnect.InvokeEvents();
        yield return new WaitForSeconds(0.5f);
        gearLoop.InvokeEvents();
    }

    /// <summary>
    /// gearLoop is invoked again only when the count drops to zero or below.
    /// </summary>
    public void OnWheelsDisconnected()
    {
        currentConnected--;
        if (currentConnected <= 0)
        {
            gearLoop.InvokeEvents();
        }
    }
}
