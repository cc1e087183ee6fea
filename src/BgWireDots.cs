/*
 * Runs a dot-linking puzzle on a grid: Start reads the children of dotObjectsParent into grid,
 * giving each the color of the sample with the same name. A press on an unlit dot starts a drag.
 * While holding, each new dot under the pointer gets an arrow from the start dot, and the unlit
 * cells on the row, column or diagonal between them are gathered into activeList and checked for
 * one shared color. On release a valid line is lit, otherwise only the start dot's glow fades, and
 * CheckWin ends the game once every cell is lit. The three input callbacks share the drag state
 * kept in the private fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class BgWireDots : MiniGameInputController
{
    public bool canPlay = false;

    bool canClick = true;
    public bool CanPlay
    {
        get => canPlay;
        set => canPlay = value;
    }

    [System.Serializable]
    public struct Dots
    {
        public string color;
        public Transform dotObject;
        public bool isSelected;
    }

    /// <summary>
    /// Reference dots: a grid child takes the color of the sample whose dotObject has the same
    /// name.
    /// </summary>
    public Dots[] samplePrefabs;
    Dots[] initialArray;
    public Vector2 gridSize;
    bool isHolding;
    /// <summary>
    /// Copies of grid entries, so their isSelected is only a snapshot; just color and dotObject are
    /// read from them.
    /// </summary>
    Dots selectedDot;
    Dots endDot;
    Vector2 selectDotCor;
    Vector2 endDotCor;
    /// <summary>
    /// Grid coordinates of the not yet lit cells on the line between the start dot and the current
    /// target.
    /// </summary>
    List<Vector2> activeList = new List<Vector2>();
    Camera cam;
    Vector3 pos;

    public Dots[,] grid;
    public Transform dotObjectsParent;
    public Transform restartButton;
    public GameObject arrowPrefab;

    public BgEventSystem onResetClick;
    public BgEventSystem completed;
    public BgEventSystem onClick;
    public BgEventSystem onGlow;

    /// <summary>
    /// Set once the line for the current target has been evaluated, so Holding does not rebuild it
    /// every frame.
    /// </summary>
    bool listGenerated;

    /// <summary>
    /// Tells Released whether to treat the drag as a plain click on the start dot and fade it, or
    /// to light activeList.
    /// </summary>
    bool oneObjectClicked;

    /// <summary>
    /// The dot the arrow currently points at; a different hit triggers a rebuild.
    /// </summary>
    Transform hitHolder;

    bool objectsTurnedOn;

    GameObject arrowObject;

    Quaternion lookRotation;
    Vector3 lookDirection;
    float distanceBetween;

    SpriteRenderer arrowSprite;


    void Start()
    {
        cam = Camera.main;

        // The grid needs at least gridSize.x * gridSize.y children under dotObjectsParent, read in
        // child order.
        initialArray = new Dots[(int)(gridSize.x * gridSize.y)];
        grid = new Dots[(int)gridSize.x, (int)gridSize.y];

        for (int i = 0; i < gridSize.x * gridSize.y; i++)
        {
            for (int j = 0; j < samplePrefabs.Length; j++)
            {

                // A child whose name matches no sample keeps a null color.
                if (dotObjectsParent.GetChild(i).name == samplePrefabs[j].dotObject.name)
                {
                    initialArray[i].color = samplePrefabs[j].color;
                    initialArray[i].dotObject = dotObjectsParent.GetChild(i);
                }
            }
        }

        // Fills column by column: child i lands at x = i / gridSize.y, y = i % gridSize.y, e.g.
        // with gridSize (3, 4) child 5 goes to (1, 1).
        int counter = 0;
        for (int x = 0; x < gridSize.x; x++)
        {
            for (int y = 0; y < gridSize.y; y++)
            {
                grid[x, y] = initialArray[counter];
                counter++;
            }
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canPlay || !canClick || hitObject.collider == null)
        {
            return;
        }

        onClick.InvokeEvents();

        // The restart button resets the board and the press then goes on; unless it is also a grid
        // dot, the lookup below returns -1 and ends the press.
        if (hitObject.collider.transform == restartButton)
        {
            RestartGame();
        }

        selectDotCor = CheckSelectedObject(hitObject.collider.transform);

        if (selectDotCor.x == -1)
        {
            return;
        }

        // Lit dots cannot start a line. The start dot counts as a single click until a valid line
        // is found.
        if (grid[(int)selectDotCor.x, (int)selectDotCor.y].isSelected == false)
        {
            selectedDot = grid[(int)selectDotCor.x, (int)selectDotCor.y];
            oneObjectClicked = true;
            isHolding = true;
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);

        if (isHolding)
        {
            Vector2 minmaxX;
            Vector2 minmaxY;
            // A raycast with zero direction tests only the point under the pointer.
            RaycastHit2D hit = Physics2D.Raycast(cam.ScreenToWorldPoint(position), Vector2.zero);

            // Back on the start dot: the candidate line and arrow are dropped so the next target
            // is evaluated afresh.
            if (hit.transform == selectedDot.dotObject)
            {
                activeList.Clear();
                DeleteArrow();
                hitHolder = null;
                listGenerated = false;
            }

            if (hit.transform != null && (hit.transform.IsChildOf(dotObjectsParent)) && (hit.transform != selectedDot.dotObject))
            {
                endDotCor = CheckSelectedObject(hit.collider.transform);

                if (endDotCor.x != -1)
                {
                    endDot = grid[(int)endDotCor.x, (int)endDotCor.y];
                }
            }
            else
            {
                // Pointer over nothing, over the start dot or outside the dot grid: the current
                // line stays as it is.
                return;
            }

            // A new target replaces the arrow, fades the previous candidate cells and clears the
            // list.
            if (hitHolder != endDot.dotObject)
            {

                if (arrowObject != null)
                {
                    DeleteArrow();
                }

                SpawnArrow(selectedDot.dotObject);
                RotateArrowTowards(endDot.dotObject);
                hitHolder = hit.transform;
                DeselectObjectsOnList();
                activeList.Clear();
                listGenerated = false;
            }

            if (listGenerated == false)
            {
                // The row, column and diagonal cases exclude each other because the target differs
                // from the start: equal |dx| and |dy| with one of them zero would make both zero.
                if (endDotCor.y == selectDotCor.y)
                {
                    minmaxX = FindMinMax(new Vector2(endDotCor.x, selectDotCor.x));
                    // Cells already lit are skipped, so a line may pass over them.
                    for (int i = (int)minmaxX.x; i < (int)minmaxX.y + 1; i++)
                    {
                        if (grid[i, (int)endDotCor.y].isSelected == false)
                        {
                            activeList.Add(new Vector2(i, endDotCor.y));
                        }
                    }
                    listGenerated = true;
                }

                if (endDotCor.x == selectDotCor.x)
                {
                    minmaxY = FindMinMax(new Vector2(endDotCor.y, selectDotCor.y));
                    for (int i = (int)minmaxY.x; i < (int)minmaxY.y + 1; i++)
                    {
                        if (grid[(int)endDotCor.x, i].isSelected == false)
                        {
                            activeList.Add(new Vector2(endDotCor.x, i));
                        }
                    }
                    listGenerated = true;
                }

                if (Mathf.Abs(endDotCor.x - selectDotCor.x) == Mathf.Abs(endDotCor.y - selectDotCor.y))
                {
                    minmaxX = FindMinMax(new Vector2(selectDotCor.x, endDotCor.x));
                    minmaxY = FindMinMax(new Vector2(selectDotCor.y, endDotCor.y));
                    int counter = (int)Mathf.Abs(selectDotCor.x - endDotCor.x);

                    // Each diagonal branch walks counter + 1 cells. Start (0, 0) to end (2, 2)
                    // gives (0, 0), (1, 1), (2, 2); when x and y change in opposite directions the
                    // second branch walks from the larger x down, e.g. (2, 0), (1, 1), (0, 2); the
                    // last branch covers both decreasing, from (2, 2) down to (0, 0).
                    if ((selectDotCor.x < endDotCor.x) && (selectDotCor.y < endDotCor.y))
                    {
                        for (int i = 0; i < counter + 1; i++)
                        {
                            if (grid[(int)(minmaxX.x + i), (int)(minmaxY.x + i)].isSelected == false)
                            {
                                activeList.Add(new Vector2(minmaxX.x + i, minmaxY.x + i));
                            }
                        }
                    }
                    else if ((selectDotCor.x < endDotCor.x) || (selectDotCor.y < endDotCor.y))
                    {
                        for (int i = 0; i < counter + 1; i++)
                        {
                            if (grid[(int)(minmaxX.y - i), (int)(minmaxY.x + i)].isSelected == false)
                            {
                                activeList.Add(new Vector2(minmaxX.y - i, minmaxY.x + i));
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < counter + 1; i++)
                        {
                            if (grid[(int)(minmaxX.y - i), (int)(minmaxY.y - i)].isSelected == false)
                            {
                                activeList.Add(new Vector2(minmaxX.y - i, minmaxY.y - i));
                            }
                        }
                    }
                    listGenerated = true;
                }

                // A valid line clears the single-click flag so Released lights it; an invalid one
                // is faded and the drag falls back to a single click. A target on no row, column
                // or diagonal collects nothing and skips this check, leaving the flag as it was.
                if (listGenerated)
                {
                    if (CheckActiveList())
                    {
                        oneObjectClicked = false;
                    }
                    else
                    {
                        DeselectObjectsOnList();
                        oneObjectClicked = true;
                    }
                }

                // Marks the target as handled even when it lies on no line.
                listGenerated = true;
            }
        }
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        // After a win canClick is false and releases are ignored.
        if (!canClick)
        {
            return;
        }
        if (oneObjectClicked)
        {
            // Fades only the start dot's first child; its isSelected is left unchanged.
            selectedDot.dotObject.GetChild(0).gameObject.GetComponent<BgSpriteFader>().FadeOut();
        }
        else
        {
            SelectObjectsOnList();
        }

        // Drag state is reset on every release so the next press starts from an empty line.
        isHolding = false;
        hitHolder = null;
        DeleteArrow();
        activeList.Clear();
        listGenerated = false;

        CheckWin();
    }

    /// <summary>
    /// Lights each cell through the BgSpriteFader on its first child; onGlow fires even when the
    /// list is empty.
    /// </summary>
    public void SelectObjectsOnList()
    {
        foreach (Vector2 pair in activeList)
        {
            grid[(int)pair.x, (int)pair.y].isSelected = true;
            grid[(int)pair.x, (int)pair.y].dotObject.GetChild(0).GetComponent<BgSpriteFader>().FadeIn();
        }
        objectsTurnedOn = true;
        onGlow.InvokeEvents();
    }

    public void DeselectObjectsOnList()
    {
        foreach (Vector2 pair in activeList)
        {
            grid[(int)pair.x, (int)pair.y].isSelected = false;
            grid[(int)pair.x, (int)pair.y].dotObject.GetChild(0).GetComponent<BgSpriteFader>().FadeOut();
        }
    }

    /// <summary>
    /// A line is valid when it has more than one unlit cell and every one of them has the start
    /// dot's color; only unlit cells are compared, so lit cells of other colors in between do not
    /// block it.
    /// </summary>
    public bool CheckActiveList()
    {
        if (activeList.Count == 1)
        {
            return false;
        }

        foreach (Vector2 pair in activeList)
        {
            if (grid[(int)pair.x, (int)pair.y].color != selectedDot.color)
            {
                return false;
            }
        }

        if (grid[(int)activeList[activeList.Count - 1].x, (int)activeList[activeList.Count - 1].y].isSelected)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the two values in ascending order, e.g. (5, 2) gives (2, 5); equal values come back
    /// unchanged.
    /// </summary>
    public Vector2 FindMinMax(Vector2 minmax)
    {
        if (minmax.x == minmax.y)
        {
            return new Vector2(minmax.x, minmax.y);
        }
        else if (minmax.x < minmax.y)
        {
            return new Vector2(minmax.x, minmax.y);
        }
        else
        {
            return new Vector2(minmax.y, minmax.x);
        }
    }

    /// <summary>
    /// Linear search of the grid; (-1, -1) means the transform is not a grid dot, and callers test
    /// only x.
    /// </summary>
    public Vector2 CheckSelectedObject(Transform dotObject)
    {
        for (int x = 0; x < gridSize.x; x++)
        {
            for (int y = 0; y < gridSize.y; y++)
            {
                if (dotObject == grid[x, y].dotObject)
                {
                    return new Vector2(x, y);
                }
            }
        }
        return new Vector2(-1, -1);
    }

    /// <summary>
    /// Unlights every dot, including lines lit earlier, then fires onResetClick.
    /// </summary>
    public void RestartGame()
    {
        for (int x = 0; x < gridSize.x; x++)
        {
            for (int y = 0; y < gridSize.y; y++)
            {
                grid[x, y].dotObject.GetChild(0).GetComponent<BgSpriteFader>().FadeOut();
                grid[x, y].isSelected = false;
            }
        }
        onResetClick.InvokeEvents();
    }

    /// <summary>
    /// The game is won only when every cell is lit; the win locks further clicks and, if a
    /// MinigameObject sits on this object, reports the end to MinigameController.
    /// </summary>
    public void CheckWin()
    {
        for (int x = 0; x < gridSize.x; x++)
        {
            for (int y = 0; y < gridSize.y; y++)
            {
                if (grid[x, y].isSelected == false)
                {
                    return;
                }
            }
        }
        canClick = false;
        completed.InvokeEvents();
        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    public void SpawnArrow(Transform spawnPos)
    {
        // The arrow starts at the start dot and is parented under dotObjectsParent.
        arrowObject = Instantiate(arrowPrefab, spawnPos.position, Quaternion.identity);
        arrowObject.transform.parent = dotObjectsParent;
    }

    public void DeleteArrow()
    {
        Destroy(arrowObject);
    }

    /// <summary>
    /// Points the arrow along the start-to-target vector, e.g. a target 1 unit right and 1 up gives
    /// atan2(1, 1) = 45 degrees about z, then stretches the sprite width to the distance between
    /// them; sprite size changes the drawn shape only in sliced or tiled draw mode.
    /// </summary>
    public void RotateArrowTowards(Transform rotationObject)
    {
        Vector3 diff = rotationObject.transform.position;
        diff.z = 0f;
        Vector3 startPos = arrowObject.transform.position;

        diff.x = diff.x - startPos.x;
        diff.y = diff.y - startPos.y;
        float rotation = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;

        arrowObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, rotation));

        distanceBetween = Vector3.Distance(rotationObject.position, arrowObject.transform.position);

        arrowSprite = arrowObject.GetComponent<SpriteRenderer>();
        arrowSprite.size = new Vector2(distanceBetween, arrowSprite.size.y);
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);

        MinigameController.instance.IsMiniGameActive();
    }

    public void FinishMinigame(bool includeEvents)
    {
        // Does nothing unless the controller reports the mini-game active; completed fires only
        // when includeEvents is set.
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                completed.InvokeEvents();
            }
            MinigameController.instance.Finish();
        }
    }
}
