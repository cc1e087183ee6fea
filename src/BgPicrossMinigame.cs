using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Interfaces.Interactable;

public class BgPicrossMinigame : MiniGameInputController
{
    #region Variables
    [Header("Grid settings")]
    /// <summary>
    /// Start grid position
    /// </summary>
    public Transform startPosition;
    /// <summary>
    /// Horizontal distance between cell space
    /// </summary>
    public float cellDistanceHorizontal;
    /// <summary>
    /// Vertical distance between cell space
    /// </summary>
    public float cellDistanceVertical;
    /// <summary>
    /// Cell size for both dimension (horizontal and vertical)
    /// </summary>
    public float cellSize;
    /// <summary>
    /// Cells numbers for row
    /// </summary>
    [Space]
    public CellNumber[] rowNumbers;
    /// <summary>
    /// Cells numbers for colum
    /// </summary>
    public CellNumber[] colNumbers;
    /// <summary>
    /// Reset button transform
    /// </summary>
    [Space]
    public Transform resetButton;

    [Header("Game setup")]
    /// <summary>
    /// Is play allowed
    /// </summary>
    public bool canPlay = true;

    [Header("Sprites")]
    /// <summary>
    /// Cell sprite render layer order
    /// </summary>
    public int layerOrder;
    /// <summary>
    /// Cell sprite sorting layer
    /// </summary>
    public string sortingLayer;
    /// <summary>
    /// If false all sprites will be null from start
    /// </summary>
    [Space]
    [Tooltip("If this field is false, all sprites at start will be null")]
    public bool setDefaultStart;
    /// <summary>
    /// Start cell sprite
    /// </summary>
    [Tooltip("Start cell sprite")]
    public Sprite defaultStart;
    /// <summary>
    /// Selected cell sprite
    /// </summary>
    public Sprite select;
    /// <summary>
    /// Locked cell sprite
    /// </summary>
    public Sprite locked;
    /// <summary>
    /// Correct cell sprite
    /// </summary>
    public Sprite correct;
    /// <summary>
    /// Wrong cell sprite
    /// </summary>
    public Sprite wrong;

    [Header("Wrong selection animation")]
    /// <summary>
    /// Wrong animation duration
    /// </summary>
    public float wrongAnimDuration = 1.5f;
    /// <summary>
    /// Wrong sprite blinking amount
    /// </summary>
    public int wrongAnimBlink = 3;

    [Header("Events")]
    /// <summary>
    /// On finish bg event system
    /// </summary>
    public BgEventSystem onFinish;
    /// <summary>
    /// On click event system
    /// </summary>
    public BgEventSystem onClick;
    /// <summary>
    /// On reset event system
    /// </summary>
    public BgEventSystem onReset;

    /// <summary>
    /// Start index
    /// </summary>
    private int startIndex = -1;
    /// <summary>
    /// Grid cells
    /// </summary>
    private Cell[,] cell;
    private Cell[,] cellCopy;
    /// <summary>
    /// Can post click event for board game
    /// </summary>
    private bool canClick = true;
    /// <summary>
    /// Can reset game
    /// </summary>
    private bool canReset = true;
    /// <summary>
    /// Helper list for backtrack
    /// </summary>
    private List<int> rowNumbersBackTrack;
    /// <summary>
    /// Remaining correct cells
    /// </summary>
    private int remainingCorrectCell;
    private int remainingCorrectCellCopy;
    /// <summary>
    /// Row to check
    /// </summary>
    private int rowToCheck;

    public bool CanPlay { get => canPlay; set => canPlay = value; }
    #endregion

    #region Unity methods
    /// <summary>
    /// Unity start method
    /// </summary>
    void Start()
    {
        // Each clue's sum is the total number of filled cells it asks for, e.g. clue {2, 3} gives
        // 5. OnCellClick compares the player's count in a line against it to raise onSumOver and
        // onSumUnder.
        for (int i = 0; i < rowNumbers.Length; i++)
        {
            rowNumbers[i].sum = 0;
            for (int j = 0; j < rowNumbers[i].number.Length; j++)
                rowNumbers[i].sum += rowNumbers[i].number[j];
        }
        for (int i = 0; i < colNumbers.Length; i++)
        {
            colNumbers[i].sum = 0;
            for (int j = 0; j < colNumbers[i].number.Length; j++)
                colNumbers[i].sum += colNumbers[i].number[j];
        }

        //Initializing arrays
        cell = new Cell[rowNumbers.Length, colNumbers.Length];
        for (int i = 0; i < rowNumbers.Length; i++)
        {
            // start[j] holds the column where group j of this row begins during the solve. Every
            // group starts at 0, and the backtracking pushes them right from there.
            rowNumbers[i].start = new int[rowNumbers[i].number.Length];
            for (int j = 0; j < rowNumbers[i].start.Length; j++)
                rowNumbers[i].start[j] = 0;
        }
        for (int i = 0; i < colNumbers.Length; i++)
        {
            colNumbers[i].start = new int[colNumbers[i].number.Length];
            for (int j = 0; j < colNumbers[i].start.Length; j++)
                colNumbers[i].start[j] = 0;
        }

        //Placing sprites  
        for (int i = 0; i < cell.GetLength(0); i++)
        {
            for (int j = 0; j < cell.GetLength(1); j++)
            {
                GameObject go = new GameObject("[" + i + "," + j + "]");
                go.transform.parent = startPosition.parent;
                cell[i, j].renderer = go.AddComponent<SpriteRenderer>();
                cell[i, j].renderer.sortingOrder = layerOrder;
                cell[i, j].renderer.sortingLayerName = sortingLayer;
                // The default sprite is assigned even when setDefaultStart is false, because the
                // spacing below reads sprite bounds and would throw on a null sprite. It is
                // cleared again after the cell is placed.
                ChangeSprite(cell[i, j].renderer, defaultStart);

                // Row i runs downward and column j runs right. The step is the sprite size plus
                // the gap, e.g. size 1 and gap 0.1 put column 2 at x + 2.2.
                go.transform.localPosition = startPosition.localPosition + new Vector3(
                    (cell[i, j].renderer.sprite.bounds.size.x + cellDistanceHorizontal) * j,
                    -(cell[i, j].renderer.sprite.bounds.size.y + cellDistanceVertical) * i, 0);
                go.AddComponent<BoxCollider2D>();
                if (!setDefaultStart)
                    ChangeSprite(cell[i, j].renderer, null);
            }
        }

        // Solves the grid from the clues, setting correctState on each cell. It must run before
        // the cells are counted and copied, because both read correctState.
        DefineCorrectFields(false);
        //Checking number of correct fields -> remaining
        for (int i = 0; i < rowNumbers.Length; i++)
            for (int j = 0; j < colNumbers.Length; j++)
                if (cell[i, j].correctState)
                    remainingCorrectCell++;
        // Saved so that ResetGame can restore the counter without solving again.
        remainingCorrectCellCopy = remainingCorrectCell;

        //Copy cells
        cellCopy = new Cell[cell.GetLength(0), cell.GetLength(1)];
        for (int i = 0; i < cell.GetLength(0); i++)
            for (int j = 0; j < cell.GetLength(1); j++)
            {
                // The copy holds the solved, untouched state. Because Cell is a struct, CopyCell
                // copies the values, and later clicks do not change the copy.
                cellCopy[i, j] = new Cell();
                cellCopy[i, j].CopyCell(cell[i, j]);
            }
    }
    #endregion

    #region Custom methods
    /// <summary>
    /// Check if hitted object is cell
    /// </summary>
    /// <param name="obj">Collider2d transform</param>
    /// <returns></returns>
    bool IsHitObjCell(Transform obj, out Index index)
    {
        for (int i = 0; i < cell.GetLength(0); i++)
            for (int j = 0; j < cell.GetLength(1); j++)
                if (cell[i, j].renderer.transform == obj)
                {
                    index = new Index() { row = i, col = j, };
                    return true;
                }
        index = new Index();
        return false;
    }
    /// <summary>
    /// Unity pressed override method
    /// </summary>
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canClick)
            return;

        if (!canPlay)
            return;
        // The double negation goes through RaycastHit2D's implicit bool, which is true only when a
        // collider was hit.
        if (!!hitObject)
        {
            // Input stays disabled until the handled action turns it back on: ResetGame sets
            // canClick, and OnCellClick or WrongAnimation re-enable input.
            canClick = false;
            InputManager.instance.DisableInputs();

            if (resetButton != null)
                if (hitObject.transform == resetButton)
                {
                    ResetGame();
                    return;
                }

            if (IsHitObjCell(hitObject.transform, out Index i))
            {
                OnCellClick(i);
                return;
            }


            // A hit on anything other than the reset button or a cell gives input straight back.
            canClick = true;
            InputManager.instance.EnableInputs();
        }
    }
    /// <summary>
    /// Backtrack method
    /// </summary>
    void DefineCorrectFields(bool backtrack = true)
    {
        // With backtrack false this is the first call. It builds the list of rows that need
        // searching, fills the forced rows, and then falls through to the search.
        if (!backtrack)
        {
            rowNumbersBackTrack = new List<int>();
        }
        else
        {
            // Negative startIndex means no group was chosen, so the search advances the last group
            // of the current row.
            if (startIndex < 0)
                startIndex = rowNumbers[rowNumbersBackTrack[rowToCheck]].start.Length - 1;

            //Move start
            rowNumbers[rowNumbersBackTrack[rowToCheck]].start[startIndex]++;

            //Checking for possible conflicts
            //1) Checking if groupnumber starts on outside of grid -> move one back
            if ((rowNumbers[rowNumbersBackTrack[rowToCheck]].start[startIndex] + rowNumbers[rowNumbersBackTrack[rowToCheck]].number[startIndex]) > colNumbers.Length)
            {
                rowNumbers[rowNumbersBackTrack[rowToCheck]].start[startIndex] = -1;
                //Since 1st group resetted, 2nd group must reset
                if (startIndex == 0)
                {
                    // Control reaches here only when startIndex is 0. The -1 marker is replaced
                    // with 0, and rowToCheck moves forward to the first later listed row whose
                    // first group still fits.
                    rowNumbers[rowNumbersBackTrack[rowToCheck]].start[startIndex] = 0;
                    while (rowToCheck + 1 < rowNumbersBackTrack.Count)
                    {
                        rowToCheck++;
                        if (rowNumbers[rowNumbersBackTrack[rowToCheck]].start[0] +
                            rowNumbers[rowNumbersBackTrack[rowToCheck]].number[0] <= colNumbers.Length)
                            break;
                    }

                    startIndex = -1;
                    DefineCorrectFields(true);
                    return;
                }
            }
            //Reset correct fields
            for (int i = 0; i < rowNumbers.Length; i++)
            {
                for (int j = 0; j < colNumbers.Length; j++)
                {
                    if (!cell[i, j].skipReset)
                        cell[i, j].correctState = false;
                }
            }
            rowToCheck = 0;
            startIndex = -1;
        }
        //If its first call
        if (!backtrack)
        {
            //Red
            for (int i = 0; i < rowNumbers.Length; i++)
            {
                // The minimum length is the group sizes plus one gap between each pair, e.g. {2,
                // 3} gives 2+1+3 = 6. A row needs searching only when this differs from the width.
                int sum = -1;
                for (int j = 0; j < rowNumbers[i].number.Length; j++)
                    sum += rowNumbers[i].number[j] + 1;
                if (sum != colNumbers.Length)//Ako se ne mozda poponiti zbog forsure
                    rowNumbersBackTrack.Insert(0, i);
            }

            //Forceful fill - Red
            for (int i = 0; i < rowNumbers.Length; i++)
            {
                //Jedan objekt i sve se mora popuniti
                if (rowNumbers[i].number.Length == 1 && rowNumbers[i].number[0] == colNumbers.Length)
                {
                    for (int j = 0; j < colNumbers.Length; j++)
                    {
                        cell[i, j].correctState = true;
                        cell[i, j].skipReset = true;
                    }
                    continue;
                }

                int sum = -1;
                for (int j = 0; j < rowNumbers[i].number.Length; j++)
                    sum += rowNumbers[i].number[j] + 1;
                // The groups exactly fill the row with single gaps, so each cell's state is known.
                // For example, {2, 3} in width 6 fills columns 0-1 and 3-5.
                if (sum == colNumbers.Length)//svi objekti u redu dosegnu kraj
                {
                    rowNumbers[i].start[0] = 0;
                    for (int j = 0; j < rowNumbers[i].number.Length; j++)
                    {
                        for (int k = rowNumbers[i].start[j]; k < rowNumbers[i].start[j] + rowNumbers[i].number[j]; k++)
                        {
                            cell[i, k].skipReset = true;
                            cell[i, k].correctState = true;
                        }
                        if (rowNumbers[i].start.Length > j + 1)
                        {
                            rowNumbers[i].start[j + 1] = rowNumbers[i].start[j] +
                                rowNumbers[i].number[j] + 1;
                        }
                    }
                }
            }
        }

        //Backtrack
        for (int i = 0; i < rowNumbers.Length; i++)
        {                //Broj objekata             //Ako je velicina samo 1 i ona je popunjena...
            // Skips empty rows and rows of one full-width group, which the forced pass already
            // filled.
            if (rowNumbers[i].number != null && rowNumbers[i].number.Length != 0 && !(rowNumbers[i].number.Length == 1 && rowNumbers[i].number[0] == colNumbers.Length))
            {
                int sum1 = -1;
                for (int j = 0; j < rowNumbers[i].number.Length; j++)
                    sum1 += rowNumbers[i].number[j] + 1;
                if (sum1 != colNumbers.Length)
                {
                    //Provjeravat svaku grupu da ne ide predaleko
                    for (int j = 0; j < rowNumbers[i].number.Length; j++)
                    {
                        int start = rowNumbers[i].start[j];
                        int end = start + rowNumbers[i].number[j];
                        if (end > colNumbers.Length)
                        {
                            // A group fell off the edge, so the search steps back to the previous
                            // entry in the backtrack list.
                            rowToCheck = rowNumbersBackTrack.IndexOf(i) - 1;
                            DefineCorrectFields(true);
                            return;
                        }
                        // Keeps the next group at least one empty cell after this one ends.
                        if (j + 1 < rowNumbers[i].number.Length && rowNumbers[i].start[j + 1] <= end)
                            rowNumbers[i].start[j + 1] = end + 1;
                        for (int k = start; k < end; k++)
                        {
                            cell[i, k].correctState = true;
                            // Filling this cell broke the column clue, so the search tries a new
                            // start for group j of this row.
                            if (!ColConditionCorrect(i, k))
                            {
                                // This guard checks that the row is one of the searched rows.
                                if (!rowNumbersBackTrack.Contains(i))
                                {
                                    Debug.LogError("Out of range");
                                    return;
                                }
                                // Deep recursion can throw here, for example with a stack
                                // overflow. The catch then resumes the search from the same point
                                // on the next frame through WaitBacktrack.
                                try
                                {
                                    rowToCheck = rowNumbersBackTrack.IndexOf(i);
                                    startIndex = j;
                                    DefineCorrectFields();
                                }
                                catch (System.Exception e)
                                {
                                    Debug.LogException(e);
                                    if (rowNumbersBackTrack.Contains(i))
                                    {
                                        rowToCheck = rowNumbersBackTrack.IndexOf(i);
                                        startIndex = j;
                                        StartCoroutine(WaitBacktrack());
                                    }
                                    return;
                                }
                                return;
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Waits one frame before resuming the search, so the resume starts on a fresh call stack.
    /// </summary>
    private IEnumerator WaitBacktrack()
    {
        yield return null;
        DefineCorrectFields();
        StoreSolvedState();
    }
    /// <summary>
    /// Recounts remaining correct cells and refreshes the reset copy after a deferred solve.
    /// </summary>
    private void StoreSolvedState()
    {
        remainingCorrectCell = 0;
        for (int i = 0; i < cell.GetLength(0); i++)
            for (int j = 0; j < cell.GetLength(1); j++)
                if (cell[i, j].correctState)
                    remainingCorrectCell++;
        remainingCorrectCellCopy = remainingCorrectCell;
        for (int i = 0; i < cellCopy.GetLength(0); i++)
            for (int j = 0; j < cellCopy.GetLength(1); j++)
                cellCopy[i, j].CopyCell(cell[i, j]);
    }
    /// <summary>
    /// Helper method for conditional check
    /// </summary>
    bool ColConditionCorrect(int row, int col)
    {
        //Check if fulfilled
        int index = 0, sum = 0;
        bool place = false;
        int count = 0;
        //Preview
        for (int i = 0; i < rowNumbers.Length; i++)
        {
            if (cell[i, col].correctState)
            {
                sum++;
            }
            else
            {
                // The run counter is reset at each empty cell, so count ends up as the number of
                // runs that ended before the last row. A run touching the bottom edge is not
                // counted.
                if (sum > 0 && !cell[i, col].correctState)
                {
                    count++;
                    sum = 0;
                }
            }
        }
        if (colNumbers[col].number.Length < count)
            return false;
        //Check
        sum = 0;
        for (int i = 0; i < rowNumbers.Length; i++)
        {
            if (i == row)
                place = true;
            if (cell[i, col].correctState)
                sum++;
            else
            {
                if (place)
                {
                    // The run containing the row can still grow, so only clue >= run is required
                    // here.
                    if (colNumbers[col].number.Length > index && colNumbers[col].number[index] >= sum)
                        return true;
                    else
                        return false;
                }
                else
                {
                    if (sum > 0)
                    {
                        if (colNumbers[col].number.Length > index && colNumbers[col].number[index] >= sum)
                        {
                            sum = 0;
                            index++;
                        }
                        else
                            return false;
                    }
                }
            }
        }
        // The column's last run reached the bottom edge, so it must be the last group and exactly
        // its size.
        if (colNumbers[col].number.Length - 1 == index && colNumbers[col].number[index] == sum)
            return true;
        return false;
    }
    /// <summary>
    /// Cell click event
    /// </summary>
    void OnCellClick(Index index)
    {
        //Locked check
        if (cell[index.row, index.col].locked)
        {
            // Locked cells belong to solved lines. Clicking one only plays the wrong-cell blink
            // and does not change any state.
            if (cell[index.row, index.col].currentState == cell[index.row, index.col].correctState)
                StartCoroutine(WrongAnimation(cell[index.row, index.col].renderer, wrong));
            return;
        }

        //Change sprite :
        if (!cell[index.row, index.col].currentState)
            ChangeSprite(cell[index.row, index.col].renderer, select);
        else
            if (setDefaultStart)
            ChangeSprite(cell[index.row, index.col].renderer, defaultStart);
        else
            ChangeSprite(cell[index.row, index.col].renderer, null);

        cell[index.row, index.col].currentState = !cell[index.row, index.col].currentState;

        //Check if correct
        if (cell[index.row, index.col].currentState == cell[index.row, index.col].correctState)
        {
            remainingCorrectCell--;
            CheckRowCol(index.row, index.col);
            if (remainingCorrectCell == 0)
            {
                // On finish, input is re-enabled but canClick stays false, so no further click on
                // this grid is handled.
                InputManager.instance.EnableInputs();
                onFinish.InvokeEvents();
                if (GetComponent<MinigameObject>())
                {
                    MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
                }
                return;
            }
        }
        else remainingCorrectCell++;

        InputManager.instance.EnableInputs();
        canClick = true;

        //Check on current state how many picked cells are in row
        int sum = 0;
        for (int i = 0; i < cell.GetLength(1); i++)
        {
            if (cell[index.row, i].currentState)
                sum++;
        }
        // onSumOver and onSumUnder fire only when a line crosses its clue total, not on every
        // click.
        if (sum > rowNumbers[index.row].sum)
        {
            if (!rowNumbers[index.row].isOverSum)
                rowNumbers[index.row].onSumOver.InvokeEvents();
            rowNumbers[index.row].isOverSum = true;
        }
        else
        {
            if (rowNumbers[index.row].isOverSum)
                rowNumbers[index.row].onSumUnder.InvokeEvents();
            rowNumbers[index.row].isOverSum = false;
        }

        //Check on current state how many picked cells are in column
        sum = 0;
        for (int i = 0; i < cell.GetLength(0); i++)
        {
            if (cell[i, index.col].currentState)
                sum++;
        }

        if (sum > colNumbers[index.col].sum)
        {
            if (!colNumbers[index.col].isOverSum)
                colNumbers[index.col].onSumOver.InvokeEvents();
            colNumbers[index.col].isOverSum = true;
        }
        else
        {
            if (colNumbers[index.col].isOverSum)
                colNumbers[index.col].onSumUnder.InvokeEvents();
            colNumbers[index.col].isOverSum = false;
        }
    }
    /// <summary>
    /// Check for horizintal and vertical equals of cells and lock them 
    /// </summary>
    void CheckRowCol(int row, int col)
    {
        //Check horizontal :
        bool solved = true;
        for (int i = 0; i < colNumbers.Length; i++)
        {
            if (cell[row, i].currentState != cell[row, i].correctState)
            {
                solved = false;
                break;
            }
        }
        if (solved)
        {
            // Once a line matches its solution, filled cells lose their collider and empty cells
            // are locked, so the solved line cannot be undone.
            for (int i = 0; i < colNumbers.Length; i++)
            {
                //If it's corrent object, don't lock, but set collider off
                if (cell[row, i].correctState)
                    cell[row, i].renderer.GetComponent<Collider2D>().enabled = false;
                else
                    cell[row, i].locked = true;

                if (cell[row, i].correctState)
                    ChangeSprite(cell[row, i].renderer, correct);
                else
                    ChangeSprite(cell[row, i].renderer, locked);
            }
        }
        //Check vertical :
        solved = true;
        for (int i = 0; i < rowNumbers.Length; i++)
        {
            if (cell[i, col].currentState != cell[i, col].correctState)
            {
                solved = false;
                break;
            }
        }
        if (solved)
        {
            for (int i = 0; i < rowNumbers.Length; i++)
            {
                //If it's corrent object, don't lock, but set collider off
                if (cell[i, col].correctState)
                    cell[i, col].renderer.GetComponent<Collider2D>().enabled = false;
                else
                    cell[i, col].locked = true;

                if (cell[i, col].correctState)
                    ChangeSprite(cell[i, col].renderer, correct);
                else
                    ChangeSprite(cell[i, col].renderer, locked);
            }
        }
    }
    /// <summary>
    /// Change renderer sprite
    /// </summary>
    /// <param name="renderer">Renderer that changes sprite</param>
    /// <param name="sprite">Sprite to change renderer with</param>
    void ChangeSprite(SpriteRenderer renderer, Sprite sprite)
    {
        if (sprite == null)
        {
            renderer.sprite = null;
            return;
        }

        renderer.sprite = sprite;
        // Scales the sprite to cellSize world units, e.g. size 2 with cellSize 1 gives scale 0.5.
        float x = 1 / (renderer.size.x / cellSize);
        float y = 1 / (renderer.size.y / cellSize);
        renderer.transform.localScale = new Vector3(x, y, 1);
    }
    /// <summary>
    /// Wrong selection animation
    /// </summary>
    IEnumerator WrongAnimation(SpriteRenderer renderer, Sprite sprite)
    {
        if (sprite != null)
        {
            Sprite originalSprite = renderer.sprite;
            ChangeSprite(renderer, sprite);

            float time = wrongAnimDuration;
            float elapsed = 0;
            // Each blink is a fade out and a fade in, so the half-period is the duration divided
            // by twice the blink count, e.g. 1.5 / 6 = 0.25 s.
            float blinkTime = time / (wrongAnimBlink * 2);
            float blinkElapsed = 0;
            bool reduce = false;

            Color color = renderer.color;
            color.a = 1;
            renderer.color = color;

            while (elapsed < time)
            {
                elapsed += Time.deltaTime;

                if (!reduce)
                {
                    blinkElapsed += Time.deltaTime;
                    if (blinkElapsed >= blinkTime)
                        reduce = true;
                }
                else
                {
                    blinkElapsed -= Time.deltaTime;
                    if (blinkElapsed <= 0)
                    {
                        blinkElapsed = 0;
                        reduce = false;
                    }
                }

                color.a = Mathf.Lerp(0, 1, blinkElapsed / blinkTime);
                renderer.color = color;

                yield return null;
            }
            ChangeSprite(renderer, originalSprite);
            color.a = 1;
            renderer.color = color;
        }
        // Input is returned here even when the sprite is null, because OnCellClick's locked branch
        // relies on it.
        InputManager.instance.EnableInputs();
        canClick = true;
    }
    /// <summary>
    /// Reset game
    /// </summary>
    void ResetGame()
    {
        // canReset guards against re-entry while the reset runs.
        if (!canReset)
            return;

        canReset = false;

        onReset.InvokeEvents();

        for (int i = 0; i < cell.GetLength(0); i++)
        {
            for (int j = 0; j < cell.GetLength(1); j++)
            {
                if (setDefaultStart)
                    ChangeSprite(cell[i, j].renderer, defaultStart);
                else
                    ChangeSprite(cell[i, j].renderer, null);
            }
        }

        // Raises onSumUnder for every line so any over-sum indicator clears, since all selections
        // are wiped.
        for (int i = 0; i < rowNumbers.Length; i++)
            rowNumbers[i].onSumUnder.InvokeEvents();
        for (int i = 0; i < colNumbers.Length; i++)
            colNumbers[i].onSumUnder.InvokeEvents();

        //Reset values from copy cell
        remainingCorrectCell = remainingCorrectCellCopy;
        // Restores the solved state from the copy, including locked, currentState and skipReset,
        // and turns every collider back on.
        for (int i = 0; i < cellCopy.GetLength(0); i++)
            for (int j = 0; j < cellCopy.GetLength(1); j++)
            {
                cell[i, j].CopyCell(cellCopy[i, j]);
                cell[i, j].renderer.GetComponent<Collider2D>().enabled = true;
            }

        InputManager.instance.EnableInputs();
        canClick = true;
        canReset = true;
    }

    /// <summary>
    /// Skip attempt overriden method
    /// </summary>
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);

        MinigameController.instance.IsMiniGameActive();
    }
    /// <summary>
    /// Finish minigame, this function is needed for static bg event system
    /// </summary>
    /// <param name="includeEvents">Include event system invocation</param>
    public void FinishMinigame(bool includeEvents)
    {
        // Finish is sent only while the controller reports an active mini-game.
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
                Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
            MinigameController.instance.Finish();
        }
    }
    #endregion
    /// <summary>
    /// Structure for cells
    /// </summary>
    struct Cell
    {
        /// <summary>
        /// Cell renderer
        /// </summary>
        public SpriteRenderer renderer;
        /// <summary>
        /// Correct cell state
        /// </summary>
        public bool correctState;
        /// <summary>
        /// Current cell state
        /// </summary>
        public bool currentState;
        /// <summary>
        /// Skip cell
        /// </summary>
        public bool skipCell;
        /// <summary>
        /// Skip cell in reset phase
        /// </summary>
        public bool skipReset;
        /// <summary>
        /// Check if cell is locked
        /// </summary>
        public bool locked;

        public void CopyCell(Cell c)
        {
            renderer = c.renderer;
            correctState = c.correctState;
            currentState = c.currentState;
            skipCell = c.skipCell;
            skipReset = c.skipReset;
            locked = c.locked;
        }
    }
    /// <summary>
    /// Structure for cell numbers
    /// </summary>
    [System.Serializable]
    public struct CellNumber
    {
        /// <summary>
        /// Numbers array
        /// </summary>
        public int[] number;
        [HideInInspector]
        /// <summary>
        /// Start index for inner numbers
        /// </summary>
        public int[] start;
        /// <summary>
        /// Sum of cell selections in this row/col
        /// </summary>
        [HideInInspector]
        public int sum;
        /// <summary>
        /// Seldelor event system on sum is over
        /// </summary>
        public BgEventSystem onSumOver;
        /// <summary>
        /// Seldelor event system on sum is under
        /// </summary>
        public BgEventSystem onSumUnder;
        /// <summary>
        /// Sum is over
        /// </summary>
        [HideInInspector]
        public bool isOverSum;
    }
    /// <summary>
    /// Structure which represent cell indexes
    /// </summary>
    public struct Index
    {
        public int row;
        public int col;
    }
    [System.Serializable]
    public struct Number
    {
        public int number;
        [HideInInspector]
        public bool[] skip;
    }
}
