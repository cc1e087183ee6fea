/*
 * Runs a grid match-three minigame in one of two modes: Connect, where the player drags a chain of
 * same-named tokens and releases to clear three or more, and Swap, where dragging a token toward
 * an orthogonal neighbor trades their places. The trade is kept only if a line of three forms.
 * Tokens are child transforms of cell transforms, so a cell is empty exactly when it has no child,
 * and moving a token means reparenting it and lerping its local position to zero. Pressed, Holding
 * and Released drive StartDrag, PointerEnter, PointerExit and EndDrag, and every clear goes
 * through DestroyTokens, which updates collectable counts and then starts SpawnFromTop.
 * SpawnFromTop drops tokens one cell per pass and restarts itself until no cell is empty, then
 * reshuffles with RandomizeTokens when HasMatches finds no possible match. WinCheck runs on each
 * spawn pass and fires onFinish once every collectable target is met.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using MyBox;
using UnityEngine;

public class BgMatch3 : MiniGameInputController
{
    // Enums
    public enum MatchType
    {
        /// <summary>
        /// Chain mode: press a token, drag through tokens within maxConnectionDistance of the
        /// previous one, and release with three or more in the chain to clear them.
        /// </summary>
        Connect,
        /// <summary>
        /// Trade mode: drag from a token toward a neighbor to swap the two; the swap is reversed
        /// when neither cell ends up in a line of three or more.
        /// </summary>
        Swap
    }

    // Private structs
    private struct Index
    {
        /// <summary>
        /// Row i and column j of a cell in grid; row 0 is where new tokens enter, and tokens fall
        /// toward higher i.
        /// </summary>
        public int i, j;
        /// <summary>
        /// Value equality on i and j; List.Contains, Distinct and the explicit comparisons in this
        /// class all rely on it.
        /// </summary>
        public override bool Equals(System.Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            Index index = (Index)obj;
            return (index.i == i && index.j == j);
        }
        public bool Equals(Index index)
        {
            return (index.i == i && index.j == j);
        }
        public override string ToString()
        {
            return "[" + i + ", " + j + "]";
        }
    }
    /// <summary>
    /// Holds a copy of a MatchGrid. Because MatchGrid is a struct, the copy is taken while Start is
    /// still building neighbor lists, so its lists may be unset; the code reads only its index,
    /// cell and Token (which reads the live cell's child) and looks lists up through grid by index.
    /// </summary>
    private struct Neighbor
    {
        public MatchGrid neighbor;
    }
    /// <summary>
    /// One board position: the cell transform that parents the token, a fader that dims it when it
    /// cannot join the current chain, and two neighbor lists built once in Start.
    /// </summary>
    private struct MatchGrid
    {
        public Transform cell;
        public BgSpriteFader spriteFader;
        /// <summary>
        /// Orthogonal cells within neighborDistance; used for line checks and for finding specials
        /// next to cleared cells.
        /// </summary>
        public List<Neighbor> neighbor;
        /// <summary>
        /// Cells in all eight directions within maxConnectionDistance; read only by HasMatches when
        /// deciding whether Connect mode still has a chain of three.
        /// </summary>
        public List<Neighbor> neighborConnected;
        public Index index;
        [HideInInspector]
        public List<Index> checkedIndices;
        /// <summary>
        /// The cell's first child is its token; an empty cell has no children, which is how
        /// SpawnFromTop finds gaps.
        /// </summary>
        public Transform Token
        {
            get
            {
                if (cell.childCount > 0)
                    return cell.GetChild(0);
                return null;
            }
        }
    }

    // Public structs
    [Serializable]
    public struct Token
    {
        /// <summary>
        /// Prefab whose name is the token's type; all matching compares GameObject names against
        /// it.
        /// </summary>
        public GameObject token;
        /// <summary>
        /// Special tokens cannot start a chain, never form lines themselves, and are cleared only
        /// when they sit in the bottom row next to cleared tokens.
        /// </summary>
        public bool isSpecial;
        /// <summary>
        /// Sprite a special shows from spawning until it reaches the bottom row, where SpawnFromTop
        /// restores the prefab's sprite.
        /// </summary>
        [ConditionalField(nameof(isSpecial))]
        public Sprite inactiveSprite;
        /// <summary>
        /// Cap on copies of this special on the board; SpawnFromTop stops picking the type once
        /// currentOnField reaches it.
        /// </summary>
        [ConditionalField(nameof(isSpecial))]
        public int maxOnField;
        /// <summary>
        /// Raised when a special spawns and lowered in DestroyTokens; Start resets it to zero.
        /// </summary>
        [HideInInspector]
        public int currentOnField;
    }
    [Serializable]
    public struct Collectable
    {
        /// <summary>
        /// Destroyed tokens whose name equals this prefab's name count toward amount.
        /// </summary>
        public GameObject token;
        public int amount;
        /// <summary>
        /// Moved between maskMin and maskMax to show progress.
        /// </summary>
        public Transform mask;
        public Vector3 maskMax;
        public Vector3 maskMin;
        [ReadOnly]
        public int currentAmount;

        /// <summary>
        /// Places the mask currentAmount / amount of the way from maskMin to maskMax; with amount
        /// 10 and currentAmount 4 it sits 40% along. Vector3.Lerp clamps, so counts past amount
        /// stay at maskMax.
        /// </summary>
        public void MaskPlacemet()
        {
            mask.localPosition = Vector3.Lerp(maskMin, maskMax, (float)currentAmount / amount);
        }
    }
    
    // Header - Setup
    public MatchType type;
    /// <summary>
    /// Greatest distance between two cells that may be linked in a chain; Start also uses it to
    /// build neighborConnected.
    /// </summary>
    [ConditionalField(nameof(type), false, MatchType.Connect)]
    public float maxConnectionDistance = 3f;
    /// <summary>
    /// Optional; when unset no link visuals are drawn. Its sprite bounds decide which local axis
    /// counts as the long one.
    /// </summary>
    public GameObject lightningPrefab;
    /// <summary>
    /// Cells at most this far apart count as orthogonal neighbors; when it covers one cell step but
    /// not two, each neighbor list holds only adjacent cells.
    /// </summary>
    public float neighborDistance = 1f;
    public GameObject onDestroyParticle;
    [Space]
    public Transform gridHolder;
    public Token[] tokens;
    /// <summary>
    /// One child per column, in column order; its child count sets the grid's column count, and new
    /// tokens are created under these children.
    /// </summary>
    public Transform spawnPositionHolder;
    /// <summary>
    /// World units per second for swaps and falls; each move lasts distance / swapSpeed seconds.
    /// </summary>
    public float swapSpeed;
    /// <summary>
    /// Animator state played on cleared tokens, and the clip whose length DestroyTokens waits
    /// before refilling.
    /// </summary>
    public string destroyAnimationName;

    // Header - Selection
    [Header("Selection")]
    public float fadeOutTo = 0.5f;
    /// <summary>
    /// fadeOutTo and fadeTime are copied into every cell's BgSpriteFader in Start and control the
    /// dimming of tokens that cannot join the chain.
    /// </summary>
    public float fadeTime = 0.2f;

    // Header - Solution
    [Header("Solution")]
    public Collectable[] tokensToCollect;

    // Header - Events
    [Header("Events")]
    public BgEventSystem onClick;
    /// <summary>
    /// Invoked by WinCheck when all targets are met, and by FinishMinigame when asked to include
    /// events.
    /// </summary>
    public BgEventSystem onFinish;
    // Private vairables
    private Transform[] spawnPosition;
    /// <summary>
    /// Indexed [row, column]; the row count is the gridHolder child count divided by the column
    /// count.
    /// </summary>
    private MatchGrid[,] grid;
    /// <summary>
    /// Swap mode: true from StartDrag until a different cell is entered or the drag ends; gates
    /// PointerEnter.
    /// </summary>
    private bool dragging = false;
    /// <summary>
    /// Swap mode input gate; cleared while a swap animates and set again by the reverse swap or by
    /// WinCheck on the next spawn pass.
    /// </summary>
    private bool canSwap = false;
    /// <summary>
    /// Connect mode input gate; false until SpawnFromTop finds no empty cell, and false again from
    /// StartDrag until a short chain is released or a cleared chain has been refilled.
    /// </summary>
    private bool canSelect = false;
    /// <summary>
    /// Indices of the current chain in drag order; Connect compares new cells against the last and
    /// second-to-last entries.
    /// </summary>
    private List<Index> connected;
    /// <summary>
    /// Set false when WinCheck finishes the game, so new presses are ignored.
    /// </summary>
    private bool canClick=true;
    // Lightning
    private float lightningHeight;
    /// <summary>
    /// Long axis of the lightning sprite; Start switches it to right when the sprite is wider than
    /// tall.
    /// </summary>
    Vector3 lightningSide = Vector3.up;
    /// <summary>
    /// Link visuals, three objects per chain link, kept in creation order so a backtrack can remove
    /// the last three.
    /// </summary>
    List<GameObject> lightnings;
    /// <summary>
    /// Feedback objects (the first child of a chained token) shown during a chain, in chain order.
    /// </summary>
    List<GameObject> aditives;
    // Drag
    bool pressed;
    /// <summary>
    /// True between a StartDrag that passed its checks and the release; Holding and Released do
    /// nothing otherwise. pressed is set alongside it only in Connect mode.
    /// </summary>
    bool startDrag=false;
    private Camera cam;

    /// <summary>
    /// Transform under the pointer at the last Pressed or Holding call; used to notice when the
    /// pointer moves onto a different object.
    /// </summary>
    private Transform selectedObject;
    /// <summary>
    /// -1, -1 marks that no cell is set.
    /// </summary>
    private Index indexToSwitchWith = new Index() { i = -1, j = -1 };
    private Index indexOfDragged = new Index() { i = -1, j = -1 };


    #region Unity Methods
    /// <summary>
    /// Order matters: spawn points must exist before the grid size is known, and every cell must be
    /// filled in before neighbor lists copy entries; the first SpawnFromTop fills empty cells and,
    /// through WinCheck and its final pass, opens canSwap and canSelect.
    /// </summary>
    private void Start()
    {
        cam = Camera.main;
        aditives = new List<GameObject>();
        lightnings = new List<GameObject>();
        if(lightningPrefab)
        {
            // Bounds come from the prefab's renderer, so they reflect the prefab's own scale.
            lightningHeight = lightningPrefab.GetComponent<SpriteRenderer>().bounds.size.y;
            if (lightningPrefab.GetComponent<SpriteRenderer>().bounds.size.x > lightningHeight)
            {
                lightningSide = Vector3.right;
            }
        }
        connected = new List<Index>();

        // Progress starts at zero and the masks are placed to match.
        for (int i = 0; i < tokensToCollect.Length; i++)
        {
            tokensToCollect[i].currentAmount = 0;
            tokensToCollect[i].MaskPlacemet();
        }

        for (int i = 0; i < tokens.Length; i++)
        {
            tokens[i].currentOnField = 0;
        }

        spawnPosition = new Transform[spawnPositionHolder.childCount];
        for (int i = 0; i < spawnPosition.Length; i++)
        {
            spawnPosition[i] = spawnPositionHolder.GetChild(i);
        }

        // Example: 30 grid children and 6 spawn points give 5 rows by 6 columns, and cell [2, 3]
        // is child 2 * 6 + 3 = 15. Integer division drops any leftover children.
        grid = new MatchGrid[gridHolder.childCount / spawnPosition.Length, spawnPosition.Length];
        for (int i = 0; i < grid.GetLength(0); i++)
        {
            for (int j = 0; j < grid.GetLength(1); j++)
            {
                grid[i, j].checkedIndices = new List<Index>();
                grid[i, j].cell = gridHolder.GetChild(i * spawnPosition.Length + j);
                grid[i, j].spriteFader = grid[i, j].cell.GetComponent<BgSpriteFader>();
                if (grid[i, j].spriteFader == null)
                {
                    // A fader is added to any cell that lacks one, so dimming works on every cell.
                    grid[i, j].spriteFader = grid[i, j].cell.gameObject.AddComponent<BgSpriteFader>();
                }

                grid[i, j].spriteFader.fadeOutDuration = fadeTime;
                grid[i, j].spriteFader.fadeInDuration = fadeTime;
                grid[i, j].spriteFader.fadeOutAlpha = fadeOutTo;
                grid[i, j].index = new Index() { i = i, j = j };
            }
        }

        // Second pass, run only after every cell is set up, because each Neighbor stores a copy of
        // another cell's entry.
        for (int i = 0; i < grid.GetLength(0); i++)
        {
            for (int j = 0; j < grid.GetLength(1); j++)
            {
                // neighbor takes only the four orthogonal directions, while neighborConnected also
                // takes diagonals; both compare real positions, so a wide gap in the layout leaves
                // a link out.
                grid[i, j].neighbor = new List<Neighbor>();
                grid[i, j].neighborConnected = new List<Neighbor>();
                // Top
                if (i != 0)
                {
                    // Pick up nearest tokens to itslef that will determine neighbors
                    if (Vector3.Distance(grid[i, j].cell.position, grid[i - 1, j].cell.position) <= neighborDistance)
                    {
                        grid[i, j].neighbor.Add(new Neighbor() { neighbor = grid[i - 1, j] });
                    }
                    // Calculate connection
                    if (Vector3.Distance(grid[i, j].cell.position, grid[i - 1, j].cell.position) <= maxConnectionDistance)
                    {
                        grid[i, j].neighborConnected.Add(new Neighbor() { neighbor = grid[i - 1, j] });
                    }
                    // Diagonals are added only to neighborConnected.
                    if (j != 0)
                    {
                        if (Vector3.Distance(grid[i, j].cell.position, grid[i - 1, j - 1].cell.position) <= maxConnectionDistance)
                        {
                            grid[i, j].neighborConnected.Add(new Neighbor() { neighbor = grid[i - 1, j - 1] });
                        }
                    }
                    if (j != grid.GetLength(1) - 1)
                    {
                        if (Vector3.Distance(grid[i, j].cell.position, grid[i - 1, j + 1].cell.position) <= maxConnectionDistance)
                        {
                            grid[i, j].neighborConnected.Add(new Neighbor() { neighbor = grid[i - 1, j + 1] });
                        }
                    }
                }
                // Bot
                if (i != grid.GetLength(0) - 1)
                {
                    // Pick up nearest tokens to itslef that will determine neighbors
                    if (Vector3.Distance(grid[i, j].cell.position, grid[i + 1, j].cell.position) <= neighborDistance)
                    {
                        grid[i, j].neighbor.Add(new Neighbor() { neighbor = grid[i + 1, j] });
                    }
                    // Calculate connection
                    if (Vector3.Distance(grid[i, j].cell.position, grid[i + 1, j].cell.position) <= maxConnectionDistance)
                    {
                        grid[i, j].neighborConnected.Add(new Neighbor() { neighbor = grid[i + 1, j] });
                    }
                    if (j != 0)
                    {
                        if (Vector3.Distance(grid[i, j].cell.position, grid[i + 1, j - 1].cell.position) <= maxConnectionDistance)
                        {
                            grid[i, j].neighborConnected.Add(new Neighbor() { neighbor = grid[i + 1, j - 1] });
                        }
                    }
                    if (j != grid.GetLength(1) - 1)
                    {
                        if (Vector3.Distance(grid[i, j].cell.position, grid[i + 1, j + 1].cell.position) <= maxConnectionDistance)
                        {
                            grid[i, j].neighborConnected.Add(new Neighbor() { neighbor = grid[i + 1, j + 1] });
                        }
                    }
                }
                // Left
                if (j != 0)
                {
                    // Pick up nearest tokens to itslef that will determine neighbors
                    if (Vector3.Distance(grid[i, j].cell.position, grid[i, j - 1].cell.position) <= neighborDistance)
                    {
                        grid[i, j].neighbor.Add(new Neighbor() { neighbor = grid[i, j - 1] });
                    }
                    // Calculate connection
                    if (Vector3.Distance(grid[i, j].cell.position, grid[i, j - 1].cell.position) <= maxConnectionDistance)
                    {
                        grid[i, j].neighborConnected.Add(new Neighbor() { neighbor = grid[i, j - 1] });
                    }
                }
                // Right
                if (j != grid.GetLength(1) - 1)
                {
                    // Pick up nearest tokens to itslef that will determine neighbors
                    if (Vector3.Distance(grid[i, j].cell.position, grid[i, j + 1].cell.position) <= neighborDistance)
                    {
                        grid[i, j].neighbor.Add(new Neighbor() { neighbor = grid[i, j + 1] });
                    }
                    // Calculate connection
                    if (Vector3.Distance(grid[i, j].cell.position, grid[i, j + 1].cell.position) <= maxConnectionDistance)
                    {
                        grid[i, j].neighborConnected.Add(new Neighbor() { neighbor = grid[i, j + 1] });
                    }
                }
            }
        }
        // Starts the refill loop, which adds one token per column per pass until the board is
        // full.
        StartCoroutine(SpawnFromTop());
    }
    #endregion

    /// <summary>
    /// Linear scan for a transform that is itself a cell; a hit on anything else returns false with
    /// a default index.
    /// </summary>
    bool IsCell(Transform obj, out Index index)
    {
        for (int i = 0; i < grid.GetLength(0); i++)
        {
            for (int j = 0; j < grid.GetLength(1); j++)
            {
                if (grid[i, j].cell == obj)
                {
                    index = new Index() { i = i, j = j };
                    return true;
                }
            }
        }
        index = default(Index);
        return false;
    }

    #region Input Controller Methods
    
    /// <summary>
    /// Only a press on a cell's own collider begins a drag; onClick fires before the mode checks in
    /// StartDrag, so it fires even when StartDrag refuses.
    /// </summary>
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);  
        if(canClick == false)
        {
            return;
        }
        Index index;
        if (IsCell(hitObject.transform, out index))
        {
            onClick.InvokeEvents();
            selectedObject = hitObject.transform;
            StartDrag(index);
        }
    }

    /// <summary>
    /// Raycasts again at the mouse position on each call, with a zero direction so only the
    /// collider under the point is hit. During a chain, cells of other types have their colliders
    /// off and are never hit here.
    /// </summary>
    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (startDrag==false)
            return;

        var hitObject = Physics2D.Raycast(
                    cam.ScreenToWorldPoint(Input.mousePosition),
                    Vector2.zero);

        Transform obj = null;
        if(hitObject)
            obj= hitObject.transform;

        if (selectedObject != obj)
        {
            // pressed is set only in Connect mode, so leaving an object clears feedback in Swap
            // mode but keeps it during a Connect drag.
            if(!pressed)
                PointerExit();
            
            if (IsCell(obj, out Index index))
            {
                PointerEnter(index);
            }
        }
        selectedObject = obj;
    }

    /// <summary>
    /// Ignored unless a drag actually started, so a release after a refused press has no effect.
    /// </summary>
    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (startDrag==false)
            return;

        startDrag=false;
        EndDrag();
    }

    #endregion

    // Spawn lightning between two points
    void CreateLightning(Transform from, Transform to)
    {
        if(!lightningPrefab)
        {
            return;
        }
        // Created without a parent, then oriented, centred and stretched between the two cells.
        Transform lightning = Instantiate(lightningPrefab).transform;
        lightnings.Add(lightning.gameObject);
        float angel;
        // Vector3.Angle is unsigned (0 to 180), so the reference axis is flipped by the
        // direction's sign so that a positive z rotation turns the long axis onto the segment.
        // Example: long axis up and to lying 45 degrees up-left of from give an angle of 45 from
        // up, and rotating up by +45 about z points up-left.
        if (lightningSide == Vector3.up)
        {
            if (from.position.x > to.position.x)
            {
                angel = Vector3.Angle(Vector3.up, (to.position - from.position).normalized);
            }
            else
            {
                angel = Vector3.Angle(-Vector3.up, (to.position - from.position).normalized);
            }
        }
        else
        {
            if (from.position.y > to.position.y)
            {
                angel = Vector3.Angle(Vector3.right, (to.position - from.position).normalized);
            }
            else
            {
                angel = Vector3.Angle(-Vector3.right, (to.position - from.position).normalized);
            }
        }
        lightning.rotation = Quaternion.Euler(0, 0, angel);
        // Centred at the midpoint, with local y scaled by distance over the prefab's measured
        // height.
        lightning.position = Vector3.Lerp(from.position, to.position, .5f);
        float dist = Vector3.Distance(from.position, to.position);
        Vector3 scale = lightning.localScale;
        scale.y = dist / lightningHeight;
        lightning.localScale = scale;
        // Two copies, offset 0.1 to either side along the link's local right and turned 180
        // degrees, make three objects per link; Connect relies on that count when backtracking.
        GameObject lightning2 = Instantiate(lightning.gameObject);
        lightning2.transform.position += lightning.right * .1f;
        lightning2.transform.Rotate(0, 0, 180f);
        GameObject lightning3 = Instantiate(lightning.gameObject);
        lightning3.transform.position -= lightning.right * .1f;
        lightning3.transform.Rotate(0, 0, 180f);
        lightning.gameObject.SetActive(true);
        lightning2.SetActive(true);
        lightning3.SetActive(true);

        lightnings.Add(lightning2);
        lightnings.Add(lightning3);
    }

    // Start drag on specific cell;
    void StartDrag(Index index)
    {
        switch (type)
        {
            case MatchType.Connect:
                // A chain cannot start on a special token.
                for (int i = 0; i < tokens.Length; i++)
                {
                    if (tokens[i].isSpecial && tokens[i].token.name.Equals(grid[index.i, index.j].Token.name))
                    {
                        return;
                    }
                }
                // The special check runs before canSelect, so pressing a special never consumes
                // the gate.
                if(canSelect == false)
                {
                    return;
                }
                canSelect = false;
                startDrag=true;
                pressed = true;
                connected.Clear();
                // With connected just cleared, Connect always accepts this first cell.
                if (Connect(index))
                {
                    if (grid[index.i, index.j].Token.childCount > 0)
                    {
                        var tokenFeedback = grid[index.i, index.j].Token.GetChild(0);
                        tokenFeedback.gameObject.SetActive(true);
                        aditives.Add(tokenFeedback.gameObject);
                    }
                }
                // Other types are dimmed and their cell colliders turned off, so the drag can only
                // enter cells of this type; Connect itself does not compare names.
                DissableDifferentTypeTokens(grid[index.i, index.j].Token.name);
                break;
            case MatchType.Swap:
                // Swap drags are ignored while a swap or refill is running.
                if (canSwap == false)
                    return;
                startDrag=true;
                dragging = true;
                indexOfDragged = index;
                indexToSwitchWith.i = -1;
                indexToSwitchWith.j = -1;
                break;
            default:
                break;
        }
    }
    // When gets out of dragged cell;
    void PointerExit()
    {
        // Dissable Feedback
        for (int i = 0; i < aditives.Count; i++)
        {
            // Hides every feedback object shown so far; called when the pointer leaves an object
            // outside a Connect drag, and at every drag end.
            aditives[i].SetActive(false);
        }
        aditives.Clear();
    }
    // When drag is released;
    void EndDrag()
    {
        switch (type)
        {
            case MatchType.Connect:
                // All link visuals are removed before the colliders are restored.
                for (int i = 0; i < lightnings.Count; i++)
                {
                    Destroy(lightnings[i]);
                }
                lightnings.Clear();
                EnableAllDissabledTokens();
                // A chain of three or more is cleared, and canSelect then stays false until the
                // refill finishes; a shorter chain reopens selection at once.
                if (connected.Count >= 3)
                {
                    DestroyConnected();
                }
                else
                {
                    canSelect = true;
                }
                break;
            case MatchType.Swap:
                // Indices go back to the -1 marker; canSwap is left alone, since a started swap
                // resets it itself.
                dragging = false;
                indexOfDragged.i = -1;
                indexOfDragged.j = -1;
                indexToSwitchWith.i = -1;
                indexToSwitchWith.j = -1;
                break;
            default:
                break;
        }
        pressed = false;
        PointerExit();
    }
    // When pointer enters new cell
    void PointerEnter(Index index)
    {
        // The mode's own flag is checked again; in Swap mode dragging turns false once the first
        // other cell is entered, so one drag makes at most one swap.
        if ((type == MatchType.Connect && startDrag==false) || (type == MatchType.Swap && dragging == false))
        {
            return;
        }

        switch (type)
        {
            case MatchType.Connect:
                if (Connect(index))
                {
                    if (grid[index.i, index.j].Token.childCount > 0)
                    {
                        var tokenFeedback = grid[index.i, index.j].Token.GetChild(0);
                        tokenFeedback.gameObject.SetActive(true);
                        aditives.Add(tokenFeedback.gameObject);
                    }
                }
                break;
            case MatchType.Swap:
                if (dragging == false)
                {
                    break;
                }
                // Re-entering the start cell does nothing.
                if (indexOfDragged.Equals(index))
                {
                    break;
                }
                // Closes Swap input until the swap resolves.
                dragging = false;
                canSwap = false;
                // Only the direction matters: the target is the adjacent cell one step toward the
                // entered cell, and row differences win over column differences. Example: dragged
                // [2,2] and entered [3,4] give [3,2]; entered [2,0] gives [2,1].
                if (index.i > indexOfDragged.i)
                {
                    indexToSwitchWith = new Index() { i = indexOfDragged.i + 1, j = indexOfDragged.j };
                }
                else if(index.i < indexOfDragged.i)
                {
                    indexToSwitchWith = new Index() { i = indexOfDragged.i - 1, j = indexOfDragged.j };
                }
                else if (index.j > indexOfDragged.j)
                {
                    indexToSwitchWith = new Index() { i = indexOfDragged.i, j = indexOfDragged.j + 1 };
                }
                else
                {
                    indexToSwitchWith = new Index() { i = indexOfDragged.i, j = indexOfDragged.j - 1 };
                }
                StartCoroutine(Swap(indexOfDragged, indexToSwitchWith));
                break;
            default:
                break;
        }
    }

    // Create pair between two tokens if they are close enough and has the same name (type)
    bool Connect(Index index)
    {
        // The first cell is accepted with no check.
        if (connected.Count == 0)
        {
            connected.Add(index);
            return true;
        }
        else
        {
            // A new cell joins only when it is within maxConnectionDistance of the last chain
            // cell, measured in x and y only; a cell too far away is passed over and the chain
            // still ends at the last accepted cell.
            if (connected.Contains(index) == false)
            {
                Index last = connected[connected.Count - 1];
                if (Vector2.Distance(grid[index.i, index.j].cell.position, grid[last.i, last.j].cell.position) <= maxConnectionDistance)
                {
                    CreateLightning(grid[last.i, last.j].cell, grid[index.i, index.j].cell);
                    connected.Add(index);
                    return true;
                }
            }
            else if (connected.Count > 1)
            {
                // Check if token is second to last
                if (connected[connected.Count - 2].Equals(index))
                {
                    // Backtrack: entering the second-to-last cell drops the last cell, the three
                    // objects of its link and the newest feedback object. Example: with chain A,
                    // B, C, returning to B leaves A, B. Entering any other earlier cell does
                    // nothing.
                    connected.RemoveAt(connected.Count - 1);
                    Destroy(lightnings[lightnings.Count - 1]);
                    lightnings.RemoveAt(lightnings.Count - 1);
                    Destroy(lightnings[lightnings.Count - 1]);
                    lightnings.RemoveAt(lightnings.Count - 1);
                    Destroy(lightnings[lightnings.Count - 1]);
                    lightnings.RemoveAt(lightnings.Count - 1);
                    if (aditives.Count > 0)
                    {
                        aditives[aditives.Count - 1].SetActive(false);
                        aditives.RemoveAt(aditives.Count - 1);
                    }

                }
            }
        }
        // True only when a cell was added, which tells the caller to show that cell's feedback.
        return false;
    }
    // Dissable all token that are of different type then the one in a connection
    void DissableDifferentTypeTokens(string name)
    {
        for (int i = 0; i < grid.GetLength(0); i++)
        {
            for (int j = 0; j < grid.GetLength(1); j++)
            {
                if (grid[i, j].Token != null)
                {
                    if (grid[i, j].Token.name.Equals(name) == false)
                    {
                        // The collider sits on the cell rather than the token, so turning it off
                        // hides the whole cell from the Holding raycast.
                        grid[i, j].cell.GetComponent<Collider2D>().enabled = false;
                        grid[i, j].spriteFader.FadeOut(true);
                    }
                }
            }
        }
    }
    // Enable all dissabled tokens
    void EnableAllDissabledTokens()
    {
        // Reverses DissableDifferentTypeTokens for occupied cells whose collider is off.
        for (int i = 0; i < grid.GetLength(0); i++)
        {
            for (int j = 0; j < grid.GetLength(1); j++)
            {
                if (grid[i, j].Token != null)
                {
                    if (grid[i, j].cell.GetComponent<Collider2D>().enabled == false)
                    {
                        grid[i, j].cell.GetComponent<Collider2D>().enabled = true;
                        grid[i, j].spriteFader.FadeIn(true);
                    }
                }
            }
        }
    }
    // Dstroy connected tokens
    void DestroyConnected()
    {
        // Specials found next to the chain, each added once.
        List<Index> dest = new List<Index>();
        for (int index = 0; index < connected.Count; index++)
        {
            // Check for specials close
            for (int j = 0; j < grid[connected[index].i, connected[index].j].neighbor.Count; j++)
            {
                Index neighborIndex = grid[connected[index].i, connected[index].j].neighbor[j].neighbor.index;
                // Only specials in the bottom row can be cleared, and only when orthogonally next
                // to a chain cell. Example: on a 5-row board, a chain cell beside [4,1] adds [4,1]
                // when its token is special.
                if(neighborIndex.i == grid.GetLength(0)-1)
                {
                    for (int i = 0; i < tokens.Length; i++)
                    {
                        if (tokens[i].token.name.Equals(grid[neighborIndex.i,neighborIndex.j].Token.name))
                        {
                            if(tokens[i].isSpecial == false)
                            {
                                break;
                            }
                            if (dest.Contains(neighborIndex))
                            {
                                break;
                            }
                            dest.Add(neighborIndex);
                            Debug.LogWarning("Special " + grid[neighborIndex.i, neighborIndex.j].Token.name + " " + grid[neighborIndex.i, neighborIndex.j].cell.name);
                            break;
                        }
                    }
                }
            }
        }
        // The specials are appended to connected itself before it goes to DestroyTokens, which
        // works on a deduplicated copy.
        connected.AddRange(dest);
        StartCoroutine(DestroyTokens(connected));
    }

    /// <summary>
    /// Lerps a token from its offset to its cell's origin over time seconds; Token is read from the
    /// cell on each frame, so the cell must keep the same child throughout. The last frame pushes
    /// elapsed past time, and Vector3.Lerp clamps, so the token ends exactly at zero.
    /// </summary>
    IEnumerator GoToLocalZero(Index index, float time)
    {
        Vector3 tokenPos = grid[index.i, index.j].Token.localPosition;
        float elapsed = 0;
        while (elapsed < time)
        {
            elapsed += Time.deltaTime;
            grid[index.i, index.j].Token.localPosition = Vector3.Lerp(tokenPos, Vector3.zero, elapsed / time);
            yield return new WaitForEndOfFrame();
        }
    }
    /// <summary>
    /// On the first call the trade is kept only if either cell now ends a line; otherwise the
    /// method starts itself with firstSwap false to trade back, and that second run reopens canSwap
    /// when it ends.
    /// </summary>
    IEnumerator Swap(Index index1, Index index2, bool firstSwap = true)
    {
        // Swap
        Transform parentHolder = grid[index1.i, index1.j].Token.parent;
        // Setting parent keeps world positions, so each token starts offset from its new cell and
        // GoToLocalZero closes the gap.
        grid[index1.i, index1.j].Token.parent = grid[index2.i, index2.j].Token.parent;
        grid[index2.i, index2.j].Token.parent = parentHolder;

        // Measured after reparenting, which leaves world positions unchanged, so this is the gap
        // between the two cells. Example: cells 1.2 apart at swapSpeed 4 give 0.3 seconds.
        float time = Vector3.Distance(grid[index1.i, index1.j].Token.position, grid[index2.i, index2.j].Token.position) / swapSpeed;
        // Swap
        StartCoroutine(GoToLocalZero(index1, time));
        StartCoroutine(GoToLocalZero(index2, time));
        yield return new WaitForSeconds(time);

        // Check if swaped tokens do not create connections, if so reverse;
        if (firstSwap == false)
        {
            canSwap = true;
            yield break;
        }

        List<Index> toDest = new List<Index>();
        // NeighborsToDestroy returns null for a special, so both results are checked for null and
        // for emptiness.
        var dest1 = NeighborsToDestroy(index1);
        var dest2 = NeighborsToDestroy(index2);
        if (dest1 != null && dest1.Count > 0)
        {
            toDest.AddRange(dest1);
        }
        if (dest2 != null && dest2.Count > 0)
        {
            toDest.AddRange(dest2);
        }
        if(toDest.Count ==0)
        {
            // No line formed: swap back, with canSwap still false until the return swap ends.
            StartCoroutine(Swap(index1, index2, false));
        }
        else
        {
            // A line formed: clear it; the refill that follows runs WinCheck, which reopens
            // canSwap.
            StartCoroutine(DestroyTokens(toDest));
        }
    }

    // Returns connected tokens, check if given index is surrounded by at least 3 of the same kind
    List<Index> NeighborsToDestroy(Index startIndex)
    {
        // Dont need to go furhter if its special, specials should not destory nearby tokens
        if(Array.Find(tokens, token =>token.token.name.Equals(grid[startIndex.i,startIndex.j].Token.name)).isSpecial==true)
        {
            // A special start gives null rather than an empty list. Array.Find yields a default
            // Token when no prefab name matches, and its isSpecial is false, so such a token
            // counts as ordinary.
            return null;
        }
        // neighborsUp collects same-named cells in the start cell's row (same i) and
        // neighborsRight those in its column; each list begins with the start cell, so a count of
        // 3 means two others.
        List<Index> neighborsUp = new List<Index>();
        List<Index> neighborsRight = new List<Index>();
        neighborsUp.Add(startIndex);
        neighborsRight.Add(startIndex);
        // First step: same-named orthogonal neighbors, split by whether they share the start
        // cell's row.
        for (int i = 0; i < grid[startIndex.i, startIndex.j].neighbor.Count; i++)
        {
            var n = grid[startIndex.i, startIndex.j].neighbor[i];
            if (n.neighbor.Token.name.Equals(grid[startIndex.i,startIndex.j].Token.name))
            {
                if (grid[startIndex.i, startIndex.j].neighbor[i].neighbor.index.i == startIndex.i)
                {
                    neighborsUp.Add(grid[startIndex.i, startIndex.j].neighbor[i].neighbor.index);
                }
                else
                {
                    neighborsRight.Add(grid[startIndex.i, startIndex.j].neighbor[i].neighbor.index);
                }
            }
        }
        // Grows each line outward: the list is walked by index while being appended to, so every
        // added cell is itself expanded, and Contains keeps a cell from being added twice.
        // Example: in a row A A A A with the start at the second cell, the first and third are
        // found, then the fourth through the third.
        for (int i = 1; i < neighborsUp.Count; i++)
        {
            Index index = neighborsUp[i];
            for (int j = 0; j < grid[index.i, index.j].neighbor.Count; j++)
            {
                var n = grid[index.i, index.j].neighbor[j];
                // Names are compared with the current cell's own name, which equals the start's,
                // since only same-named cells enter the list.
                if (n.neighbor.Token.name.Equals(grid[index.i,index.j].Token.name) && grid[index.i,index.j].neighbor[j].neighbor.index.i == index.i)
                {
                    if(!neighborsUp.Contains(grid[index.i,index.j].neighbor[j].neighbor.index))
                    {
                        neighborsUp.Add(grid[index.i, index.j].neighbor[j].neighbor.index);
                    }
                }
            }
        }
        for (int i = 1; i < neighborsRight.Count; i++)
        {
            Index index = neighborsRight[i];
            for (int j = 0; j < grid[index.i, index.j].neighbor.Count; j++)
            {
                var n = grid[index.i, index.j].neighbor[j];
                if (n.neighbor.Token.name.Equals(grid[index.i, index.j].Token.name) && grid[index.i, index.j].neighbor[j].neighbor.index.j == index.j)
                {
                    if (!neighborsRight.Contains(grid[index.i, index.j].neighbor[j].neighbor.index))
                    {
                        neighborsRight.Add(grid[index.i, index.j].neighbor[j].neighbor.index);
                    }
                }
            }
        }
        List<Index> destroy = new List<Index>();
        // Lines shorter than three are dropped; when both lines qualify the start cell is listed
        // twice, and DestroyTokens removes the repeat.
        if (neighborsUp.Count >= 3)
        {
            destroy.AddRange(neighborsUp);
        }
        if (neighborsRight.Count >= 3)
        {
            destroy.AddRange(neighborsRight);
        }

        // As in DestroyConnected, bottom-row specials orthogonally next to any cleared cell are
        // added once each.
        List<Index> specialToAdd = new List<Index>();
        for (int j = 0; j < destroy.Count; j++)
        {
            for (int i = 0; i < grid[destroy[j].i, destroy[j].j].neighbor.Count; i++)
            {
                Index neighborIndex = grid[destroy[j].i, destroy[j].j].neighbor[i].neighbor.index;
                if (neighborIndex.i == grid.GetLength(0) - 1)
                {
                    for (int k = 0; k < tokens.Length; k++)
                    {
                        if (tokens[k].token.name.Equals(grid[neighborIndex.i, neighborIndex.j].Token.name))
                        {
                            if (tokens[k].isSpecial == false)
                            {
                                break;
                            }
                            if (specialToAdd.Contains(neighborIndex))
                            {
                                break;
                            }
                            specialToAdd.Add(neighborIndex);
                            break;
                        }
                    }
                }
            }
        }
        if (specialToAdd.Count > 0)
        {
            destroy.AddRange(specialToAdd);
        }
        return destroy;
    }
    // Destroy all tokens that create connection
    bool DestroyAllMatches()
    {
        // Scans every cell; overlapping lines add the same index several times, which
        // DestroyTokens deduplicates.
        List<Index> allToDestroy = new List<Index>();
        for (int i = 0; i < grid.GetLength(0); i++)
        {
            for (int j = 0; j < grid.GetLength(1); j++)
            {
                var toDest = NeighborsToDestroy(new Index() { i = i, j = j });
                if (toDest != null && toDest.Count > 0)
                {
                    allToDestroy.AddRange(toDest);
                }
            }
        }
        // Nothing to clear: only the win check runs, and false is returned.
        if (allToDestroy.Count == 0)
        {
            WinCheck();
            return false;
        }
        else
        {
            StartCoroutine(DestroyTokens(allToDestroy));
            return true;
        }
    }

    // Destory tokens from list
    IEnumerator DestroyTokens(List<Index> allToDestroy)
    {
        // Deduplicated first so counters, collectables and particles count each cell once; callers
        // pass a non-empty list, since entry 0 is read below.
        allToDestroy = allToDestroy.Distinct().ToList();
        // This is to identify special token 
        for (int i = 0; i < allToDestroy.Count; i++)
        {
            // A special leaving the board frees a slot under its maxOnField.
            for (int j = 0; j < tokens.Length; j++)
            {
                if (grid[allToDestroy[i].i, allToDestroy[i].j].Token.name == tokens[j].token.name)
                {
                    if (tokens[j].isSpecial == false)
                    {
                        break;
                    }
                    tokens[j].currentOnField--;
                    break;
                }
            }
        }
        // The wait before refilling is the length of the destroyAnimationName clip on the first
        // cell's Animator, or zero when there is no Animator or no clip by that name; one length
        // is used for all cleared tokens.
        float sec = 0;
        // If animator exist, get length
        if (grid[allToDestroy[0].i, allToDestroy[0].j].Token.GetComponent<Animator>() != null)
        {
            var clips = grid[allToDestroy[0].i, allToDestroy[0].j].Token.GetComponent<Animator>().runtimeAnimatorController.animationClips;
            for (int i = 0; i < clips.Length; i++)
            {
                if (clips[i].name.Equals(destroyAnimationName))
                {
                    sec = clips[i].length;
                    break;
                }
            }
        }
        // Destroy
        for (int i = 0; i < allToDestroy.Count; i++)
        {
            // Each token counts toward at most the first collectable with its name.
            for (int j = 0; j < tokensToCollect.Length; j++)
            {
                if (tokensToCollect[j].token.name.Equals(grid[allToDestroy[i].i, allToDestroy[i].j].Token.name))
                {
                    tokensToCollect[j].currentAmount++;
                    tokensToCollect[j].MaskPlacemet();
                    break;
                }
            }
            var destroyToken = grid[allToDestroy[i].i, allToDestroy[i].j].Token;
            Vector3 pos = destroyToken.position;
            if (destroyToken.GetComponent<Animator>() != null)
            {
                destroyToken.GetComponent<Animator>().Play(destroyAnimationName);
                // Unparenting empties the cell at once, so SpawnFromTop sees the gap while the
                // animation still plays; animated tokens are not destroyed here.
                destroyToken.parent = null;
            }
            else
            {
                destroyToken.parent = null;
                Destroy(destroyToken.gameObject);
            }
            // onDestroyParticle must carry a ParticleSystem; one is spawned at each cleared
            // token's world position.
            var particle = Instantiate(onDestroyParticle, pos, Quaternion.identity).GetComponent<ParticleSystem>();
            particle.Play();
        }
        yield return new WaitForSeconds(sec);
        // The refill starts only after the wait, and further clears continue from SpawnFromTop.
        StartCoroutine(SpawnFromTop());
    }

    /// <summary>
    /// Shuffles by drawing random pairs from all tokens and trading their cells; with an odd number
    /// of tokens one stays put. Reparenting keeps world positions, so the recorded local positions
    /// are the offsets SwitchTokens animates back to zero.
    /// </summary>
    void RandomizeTokens()
    {
        List<Transform> toSwitch = new List<Transform>();
        List<Transform> inGame = new List<Transform>();
        List<Vector3> startPos = new List<Vector3>();
        for (int i = 0; i < grid.GetLength(0); i++)
        {
            for (int j = 0; j < grid.GetLength(1); j++)
            {
                // The board is full here, since this runs only after SpawnFromTop found no empty
                // cell.
                inGame.Add(grid[i, j].Token);
            }
        }
        while (inGame.Count > 0)
        {
            if (inGame.Count == 1)
            {
                break;
            }
            int randomIndex = UnityEngine.Random.Range(0, inGame.Count);
            Transform first = inGame[randomIndex];
            inGame.RemoveAt(randomIndex);
            randomIndex = UnityEngine.Random.Range(0, inGame.Count);
            Transform second = inGame[randomIndex];
            inGame.RemoveAt(randomIndex);

            Transform tempHolder = first.parent;
            first.parent = second.parent;
            second.parent = tempHolder;

            toSwitch.Add(first);
            toSwitch.Add(second);
            startPos.Add(first.localPosition);
            startPos.Add(second.localPosition);
        }
        StartCoroutine(SwitchTokens(toSwitch, startPos));
    }
    IEnumerator SwitchTokens(List<Transform> toSwitch, List<Vector3> startPos)
    {
        // The shuffle animation lasts a fixed 1.5 seconds.
        float time = 1.5f;
        float elapsed = 0;
        while (elapsed < time)
        {
            elapsed += Time.deltaTime;
            for (int i = 0; i < toSwitch.Count; i++)
            {
                toSwitch[i].localPosition = Vector3.Lerp(startPos[i], Vector3.zero, elapsed / time);
            }
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        // Swap mode clears any lines the shuffle made, and when there are none HasMatches is
        // called with its result unused; Connect mode hands back to SpawnFromTop, whose no-gap
        // branch runs HasMatches and may shuffle again.
        if (type == MatchType.Swap && DestroyAllMatches() == false)
        {
            HasMatches();
        }
        else if (type == MatchType.Connect)
        {
            StartCoroutine(SpawnFromTop());
        }
    }

    /// <summary>
    /// One refill pass: each column with an empty cell gets one new token at row 0, and every token
    /// above a gap drops one cell; the coroutine then starts itself again, and a pass that finds no
    /// empty cell ends the loop.
    /// </summary>
    IEnumerator SpawnFromTop()
    {
        List<int> spawnColumns = new List<int>();
        // Runs on every pass; while any target is unmet it sets canSwap true.
        WinCheck();
        // Collect columns that have empty cells
        for (int i = 0; i < grid.GetLength(0); i++)
        {
            for (int j = 0; j < grid.GetLength(1); j++)
            {
                if (grid[i, j].Token == null)
                {
                    if (spawnColumns.Contains(j) == false)
                    {
                        spawnColumns.Add(j);
                    }
                }
            }
            // Stops scanning rows once every column is known to need a token.
            if (spawnColumns.Count == grid.GetLength(1))
            {
                break;
            }
        }
        // Board full: reshuffle when no match remains, and reopen Connect selection.
        if (spawnColumns.Count == 0)
        {
            if (HasMatches() == false)
            {
                RandomizeTokens();
            }
            canSelect = true;
            yield break;
        }
        // Sorted so that the reverse column walk below can hand out spawned tokens from the last
        // index down.
        spawnColumns.Sort();
        GameObject[] spawned = new GameObject[spawnColumns.Count];
        // Spawn new tokens randomly from inactive
        List<int> actives = new List<int>();
        // actives holds token indices still allowed this pass; a special at its cap is removed and
        // the same slot is retried through i--.
        for (int i = 0; i < tokens.Length; i++)
        {
            actives.Add(i);
        }
        for (int i = 0; i < spawnColumns.Count; i++)
        {
            int rand = UnityEngine.Random.Range(0, actives.Count);
            int random = actives[rand];
            if (tokens[random].isSpecial)
            {
                // Example: maxOnField 2 with 2 already on the board removes that special from
                // actives for the rest of this pass.
                if (tokens[random].currentOnField >= tokens[random].maxOnField)
                {
                    actives.RemoveAt(rand);
                    i--;
                    continue;
                }
                tokens[random].currentOnField++;
            }
            // Instantiate
            spawned[i] = Instantiate(tokens[random].token, spawnPosition[spawnColumns[i]]).transform.gameObject;
            // Unity appends (Clone) to instantiated names; restoring the prefab name keeps name
            // matching working.
            spawned[i].name = tokens[random].token.name;
            if (tokens[random].isSpecial)
            {
                // Specials show inactiveSprite until they reach the bottom row.
                spawned[i].GetComponent<SpriteRenderer>().sprite = tokens[random].inactiveSprite;
            }
            spawned[i].transform.localPosition = Vector3.zero;
            spawned[i].SetActive(true);
        }
        // Localy move all tokens
        List<Transform> tokensToMove = new List<Transform>();
        List<Vector3> startPos = new List<Vector3>();
        int spawnedIndex = spawned.Length - 1;
        // Bottom-up, right-to-left walk: a gap takes the token from the cell above, which leaves
        // that cell empty for the next row up, so by row 0 every column with a gap is empty there
        // and takes the next spawned token from the end of the sorted list.
        for (int i = grid.GetLength(0) - 1; i >= 0; i--)
        {
            for (int j = grid.GetLength(1) - 1; j >= 0; j--)
            {
                // If found empty
                if (grid[i, j].Token == null)
                {
                    // if first row
                    if (i == 0)
                    {
                        spawned[spawnedIndex].transform.parent = grid[i, j].cell;
                        spawnedIndex--;
                        tokensToMove.Add(grid[i, j].Token);
                        // The local position right after reparenting is the offset from the new
                        // cell, where the lerp starts.
                        startPos.Add(grid[i, j].Token.localPosition);
                    }
                    else
                    {
                        if (grid[i - 1, j].Token != null)
                        {
                            grid[i - 1, j].Token.parent = grid[i, j].cell;
                            tokensToMove.Add(grid[i, j].Token);
                            startPos.Add(grid[i, j].Token.localPosition);
                        }
                    }
                }
            }
        }
        // One duration for all moves, from the first moved token's offset, since each move is
        // about one cell step; at least one move exists because some column had a gap. Example: a
        // 1.1 offset at swapSpeed 5.5 gives 0.2 seconds.
        float dist = Vector3.Distance(startPos[0], Vector3.zero);
        float time = dist/ swapSpeed;
        float elapsed = 0;
        while (elapsed < time)
        {
            elapsed += Time.deltaTime;
            // Local 0
            for (int i = 0; i < tokensToMove.Count; i++)
            {
                tokensToMove[i].localPosition = Vector3.Lerp(startPos[i], Vector3.zero, elapsed / time);
            }
            yield return new WaitForEndOfFrame();
        }
        // After the move, specials that reached the bottom row get the prefab's sprite back,
        // marking them as clearable.
        int row = grid.GetLength(0) - 1;
        for (int j = grid.GetLength(1) - 1; j >= 0; j--)
        {
            if (grid[row, j].Token == null)
                continue;
            var tokenID = TokenId(grid[row, j].Token.gameObject);
            if (tokenID == -1)
                continue;
            if (tokens[tokenID].isSpecial == false)
                continue;
            grid[row, j].Token.GetComponent<SpriteRenderer>().sprite = tokens[tokenID].token.GetComponent<SpriteRenderer>().sprite;
        }

        // Next pass; the loop ends through the no-gap branch.
        StartCoroutine(SpawnFromTop());
    }

    /// <summary>
    /// Index of the prefab whose name equals the object's name, or -1 when none does.
    /// </summary>
    private int TokenId(GameObject go)
    {
        for (int i = 0; i < tokens.Length; i++)
        {
            if (go.name == tokens[i].token.name)
            {
                return i;
            }
        }
        return -1;
    }

    // Find all matches
    bool HasMatches()
    {
        // Returns true at the first non-special cell that could take part in a match: in Connect
        // mode a chain of three through neighborConnected, in Swap mode two same-named tokens
        // lined up beside one of its orthogonal neighbor positions. Every cell's Token is read, so
        // the board must be full.
        for (int i = 0; i < grid.GetLength(0); i++)
        {
            for (int j = 0; j < grid.GetLength(1); j++)
            {
                // Ignore specials
                if (Array.Find(tokens, token => token.token.name.Equals(grid[i, j].Token.name)).isSpecial == true)
                {
                    continue;
                }
                // Connect - find from any neighbor
                if (type == MatchType.Connect)
                {
                    // Example: a centre A with two A cells among its connected neighbors returns
                    // at count 2; with one A neighbor, that neighbor having another A besides the
                    // centre also returns true.
                    int count = 0;
                    for (int k = 0; k < grid[i, j].neighborConnected.Count; k++)
                    {
                        var neigh = grid[i, j].neighborConnected[k];
                        if (!neigh.neighbor.Token.name.Equals(grid[i, j].Token.name))
                        {
                            continue;
                        }
                        count++;
                        if (count == 2)
                        {
                            return true;
                        }
                        // Check the neighbors of the same-kind neighbor
                        Index sameNeighbor = grid[i, j].neighborConnected[k].neighbor.index;
                        for (int n = 0; n < grid[sameNeighbor.i, sameNeighbor.j].neighborConnected.Count; n++)
                        {
                            neigh = grid[sameNeighbor.i, sameNeighbor.j].neighborConnected[n];
                            // Ignore the main tile
                            if (neigh.neighbor.index.Equals(grid[i, j].index))
                                continue;
                            neigh = grid[sameNeighbor.i, sameNeighbor.j].neighborConnected[n];
                            if (neigh.neighbor.Token.name.Equals(grid[i, j].Token.name))
                            {
                                return true;
                            }
                        }
                    }
                }
                // Swap - find if any neighbor row/line have two of the same tokens, return true
                else
                {
                    // Each orthogonal neighbor is a place the centre token could move to; the
                    // lines through that place are counted.
                    for (int n = 0; n < grid[i, j].neighbor.Count; n++)
                    {
                        Index index = grid[i, j].neighbor[n].neighbor.index;
                        // The column is counted first, then the row after a reset, and two in one
                        // line return true. && binds tighter than ||, so each test reads as (step
                        // lands off the centre, in range, same name) or (step lands on the centre
                        // and the neighbor cell itself has the same name); the second cell out is
                        // checked only after the first matches.
                        int matches = 0;
                        // up
                        if (index.i + 1 != i && index.i < grid.GetLength(0) - 1 && grid[index.i + 1, index.j].Token.name.Equals(grid[i, j].Token.name) ||
                            (index.i + 1 == i && grid[index.i, index.j].Token.name.Equals(grid[i, j].Token.name)))
                        {
                            matches++;
                            if (index.i < grid.GetLength(0) - 2 && grid[index.i + 2, index.j].Token.name.Equals(grid[i, j].Token.name))
                            {
                                matches++;
                            }
                        }
                        // down
                        if (index.i - 1 != i && index.i > 0 && grid[index.i - 1, index.j].Token.name.Equals(grid[i, j].Token.name) ||
                            (index.i - 1 == i && grid[index.i, index.j].Token.name.Equals(grid[i, j].Token.name)))
                        {
                            matches++;
                            if (index.i > 1 && grid[index.i - 2, index.j].Token.name.Equals(grid[i, j].Token.name))
                            {
                                matches++;
                            }
                        }
                        if (matches >= 2)
                        {
                            return true;
                        }
                        // The row count starts over; column and row matches never add together.
                        matches = 0;
                        // left
                        if (index.j + 1 != j && index.j < grid.GetLength(1) - 1 && grid[index.i, index.j + 1].Token.name.Equals(grid[i, j].Token.name) ||
                            (index.j + 1 == j && grid[index.i, index.j].Token.name.Equals(grid[i, j].Token.name)))
                        {
                            matches++;
                            if (index.j < grid.GetLength(1) - 2 && grid[index.i, index.j + 2].Token.name.Equals(grid[i, j].Token.name))
                            {
                                matches++;
                            }
                        }
                        // right
                        if (index.j - 1 != j && index.j > 0 && grid[index.i, index.j - 1].Token.name.Equals(grid[i, j].Token.name) ||
                            (index.j - 1 == j && grid[index.i, index.j].Token.name.Equals(grid[i, j].Token.name)))
                        {
                            matches++;
                            if (index.j > 1 && grid[index.i, index.j - 2].Token.name.Equals(grid[i, j].Token.name))
                            {
                                matches++;
                            }
                        }
                        if (matches >= 2)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    void WinCheck()
    {
        // Any target still short keeps the game running and reopens canSwap. Example: targets 10
        // and 5 with counts 10 and 4 return here.
        for (int i = 0; i < tokensToCollect.Length; i++)
        {
            if (tokensToCollect[i].currentAmount < tokensToCollect[i].amount)
            {
                canSwap = true;
                return;
            }
        }
        // All targets met, which also holds when tokensToCollect is empty: finish events fire,
        // clicks stop, and the shared controller is told when a MinigameObject is on this object.
        onFinish.InvokeEvents();
        canClick = false;
        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();

    }
    /// <summary>
    /// Does nothing unless the controller reports an active minigame; onFinish fires before Finish
    /// only when includeEvents is true.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {

        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents == true)
            {
                onFinish.InvokeEvents();
            }
            MinigameController.instance.Finish();
        }
    }
}
