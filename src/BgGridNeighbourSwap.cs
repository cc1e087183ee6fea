/*
 * Runs a tile-swapping puzzle on a grid of tiles, each holding a current pair of strings A and B
 * and a target pair. On enable, Initialise fills display strings and grid positions and adds the
 * wave and move components that the tile visuals need. A first press on a tile selects it and
 * lights the glow of each surrounding tile, diagonals included, that shares its A or its B. A
 * second press on a lit tile swaps the two tiles' values, glow references and visual children,
 * then checks whether every tile matches its target. Skipping the game solves the grid by a timed
 * series of swaps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgGridNeighbourSwap : MiniGameInputController
{
    /// <summary>
    /// Gates Pressed only; SkipCo and FinishMinigame do not read it.
    /// </summary>
    public bool canPlay;

    /// <summary>
    /// Grid storage indexed as row[i].column[j]. Neighbour checks bound the column index in every
    /// row by the picked tile's row length, so rows are expected to be of equal length.
    /// </summary>
    [Space(5)]
    public List<Row> row;

    /// <summary>
    /// Tile picked by the first press; null means no pick is pending. SkipCo also uses it as a
    /// temporary swap slot and clears it again.
    /// </summary>
    [Space(20)]
    SelectableObject selectedObject;

    /// <summary>
    /// Raised by WinCheck once every tile matches, and by FinishMinigame when includeEvents is
    /// true.
    /// </summary>
    public BgEventSystem finish;
    public BgEventSystem onSelect;
    public BgEventSystem onSwap;

    public override void OnEnable()
    {
        base.OnEnable();
        // Runs on every enable; the component checks keep repeated runs from adding a second wave
        // or move component, while the strings and positions are simply rewritten.
        Initialise();
    }

    public void CanPlay(bool state)
    {
        canPlay = state;
    }

    /// <summary>
    /// Prepares each tile in row-major order. positionInGrid records the (row, column) of the slot,
    /// and swaps move contents between slots without touching it, so it stays as set here.
    /// </summary>
    void Initialise()
    {
        for (int i = 0; i < row.Count; i++)
        {
            for (int j = 0; j < row[i].column.Count; j++)
            {
                row[i].column[j].selectableObject.nowHolding = row[i].column[j].selectableObject.current_A + " / " + row[i].column[j].selectableObject.current_B;
                row[i].column[j].selectableObject.correctCombination = row[i].column[j].selectableObject.correct_A + " / " + row[i].column[j].selectableObject.correct_B;

                row[i].column[j].selectableObject.positionInGrid = new Vector2Int(i, j);

                // Only the first child of the selectable is treated as the tile's visual, the
                // object that later moves between slots during swaps.
                if (row[i].column[j].selectableObject.selectable.transform.childCount > 0)
                {
                    // The wave added here scales the visual to 1.1 on both axes with a 0.3 s
                    // period, and playOnStart is off so it stays still until CheckForNeighbors
                    // calls Play.
                    if (!row[i].column[j].selectableObject.selectable.GetComponentInChildren<BGWaver>())
                    {
                        row[i].column[j].selectableObject.selectable.transform.GetChild(0).gameObject.AddComponent<BGWaver>();

                        row[i].column[j].selectableObject.selectable.transform.GetChild(0).GetComponent<BGWaver>().playOnStart = false;
                        row[i].column[j].selectableObject.selectable.transform.GetChild(0).GetComponent<BGWaver>().period = 0.3f;
                        row[i].column[j].selectableObject.selectable.transform.GetChild(0).gameObject.GetComponent<BGWaver>().useScaleProp = true;
                        row[i].column[j].selectableObject.selectable.transform.GetChild(0).gameObject.GetComponent<BGWaver>().scale = new Vector2(1.1f, 1.1f);
                        row[i].column[j].selectableObject.selectable.transform.GetChild(0).gameObject.GetComponent<BGWaver>().scaleX = true;
                        row[i].column[j].selectableObject.selectable.transform.GetChild(0).gameObject.GetComponent<BGWaver>().scaleY = true;
                    }
                    // The 0.3 s move time matches the 0.3 s pause between swaps in SkipCo.
                    if (!row[i].column[j].selectableObject.selectable.transform.GetChild(0).gameObject.GetComponent<BgTransform>())
                    {
                        row[i].column[j].selectableObject.selectable.transform.GetChild(0).gameObject.AddComponent<BgTransform>();
                        row[i].column[j].selectableObject.selectable.GetComponentInChildren<BgTransform>().moveToPosition = true;
                        row[i].column[j].selectableObject.selectable.GetComponentInChildren<BgTransform>().moveToPositionTime = 0.3f;
                    }
                }
                // A tile without a glow is skipped here, but DisableSelections and
                // CheckForNeighbors call SetActive on glows directly, so each tile needs one.
                if (row[i].column[j].selectableObject.glow != null)
                {
                    if (!row[i].column[j].selectableObject.glow.GetComponent<BGWaver>())
                    {
                        row[i].column[j].selectableObject.glow.AddComponent<BGWaver>();

                        row[i].column[j].selectableObject.glow.GetComponent<BGWaver>().alpha = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles both presses of a pick-then-swap gesture. The first scan returns early for any press
    /// outside the grid, so such presses keep a pending pick; the second scan acts on the tile that
    /// was hit.
    /// </summary>
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!canPlay || !hitObject) return;

        bool test = false;
        for (int i = 0; i < row.Count; i++)
        {
            for (int j = 0; j < row[i].column.Count; j++)
            {
                if (row[i].column[j].selectableObject.selectable == hitObject.transform.gameObject)
                {
                    test = true;
                }
            }
        }
        if (!test)
        {
            return;
        }

        for (int i = 0; i < row.Count; i++)
        {
            for (int j = 0; j < row[i].column.Count; j++)
            {
                if (row[i].column[j].selectableObject.selectable == hitObject.transform.gameObject)
                {
                    // First press: remember the tile and light its valid partners.
                    if (selectedObject == null)
                    {
                        Debug.Log("First click");
                        onSelect.InvokeEvents();
                        selectedObject = row[i].column[j].selectableObject;
                        CheckForNeighbors(i, j);
                    }
                    else
                    {
                        // Second press: pressing the same tile again, a tile sharing neither
                        // value, or a sharing tile that is not lit each just clears the pick.
                        if (selectedObject.selectable != row[i].column[j].selectableObject.selectable)
                        {
                            if (selectedObject.current_A == row[i].column[j].selectableObject.current_A || selectedObject.current_B == row[i].column[j].selectableObject.current_B)
                            {
                                // A lit glow means CheckForNeighbors marked this tile as adjacent
                                // to the pick, so a shared value alone is not enough for a swap.
                                if (row[i].column[j].selectableObject.glow.activeSelf)
                                {
                                    onSwap.InvokeEvents();

                                    // Keep the picked tile's values, transform and glow before
                                    // they are overwritten; glow references travel with the
                                    // values, not with the slots.
                                    string tempCurrent_A = selectedObject.current_A;
                                    string tempCurrent_B = selectedObject.current_B;
                                    Transform tempTransform = selectedObject.selectable.transform;
                                    GameObject tempGlow = selectedObject.glow;

                                    // Clear highlights and stop the pulse while each visual is
                                    // still under its own slot, since DisableSelections reaches
                                    // visuals through child index 0.
                                    DisableSelections();

                                    selectedObject.current_A = row[i].column[j].selectableObject.current_A;
                                    selectedObject.current_B = row[i].column[j].selectableObject.current_B;
                                    selectedObject.glow = row[i].column[j].selectableObject.glow;
                                    selectedObject.nowHolding =  selectedObject.current_A + " / " + selectedObject.current_B;

                                    row[i].column[j].selectableObject.current_A = tempCurrent_A;
                                    row[i].column[j].selectableObject.current_B = tempCurrent_B;
                                    row[i].column[j].selectableObject.glow = tempGlow;
                                    row[i].column[j].selectableObject.nowHolding = row[i].column[j].selectableObject.current_A + " / " + row[i].column[j].selectableObject.current_B;

                                    // SetParent appends the moved child at the end, so the
                                    // target's GetChild(0) is still its own visual. Example with
                                    // slot P holding p and slot T holding t: after this line T
                                    // holds t then p, and the next line moves t to P, leaving T
                                    // with p alone.
                                    selectedObject.selectable.transform.GetChild(0).SetParent(row[i].column[j].selectableObject.selectable.transform);
                                    row[i].column[j].selectableObject.selectable.transform.GetChild(0).SetParent(tempTransform);

                                    // Each visual now sits under its new slot and moves to it
                                    // through its move component.
                                    selectedObject.selectable.transform.GetChild(0).GetComponent<BgTransform>().MoveToPosition();
                                    row[i].column[j].selectableObject.selectable.transform.GetChild(0).GetComponent<BgTransform>().MoveToPosition();

                                    // The pick is cleared before the win check, so the grid is
                                    // idle if the game ends here.
                                    selectedObject = null;

                                    WinCheck();
                                }
                                else
                                {
                                    DisableSelections();
                                    selectedObject = null;
                                }
                            }
                            else
                            {
                                DisableSelections();
                                selectedObject = null;
                            }
                        }
                        else
                        {
                            DisableSelections();
                            selectedObject = null;
                        }

                        // Any second press on a grid tile ends the pick, whatever its outcome.
                        selectedObject = null;
                    }
                }
            }
        }
        Debug.Log("Pressed done");
    }

    /// <summary>
    /// Clears earlier highlights, starts the picked tile's pulse, then tests the up to eight
    /// surrounding cells that lie inside the grid and lights each one sharing A or B with the pick.
    /// Example: a pick at (0, 0) has only (1, 0), (1, 1) and (0, 1) tested. The picked tile itself
    /// is never lit, so pressing it again clears the pick.
    /// </summary>
    public void CheckForNeighbors(int _i, int _j)
    {
        DisableSelections();

        if ((row[_i].column[_j].selectableObject.selectable.transform.childCount > 0))
        {
            if (row[_i].column[_j].selectableObject.selectable.transform.GetComponentInChildren<BGWaver>())
            {
                row[_i].column[_j].selectableObject.selectable.transform.GetComponentInChildren<BGWaver>().Play();
            }
        }

        // Row above, then its left and right diagonals; column bounds come from the pick's own row
        // length.
        if (_i - 1 >= 0)
        {
            if (row[_i].column[_j].selectableObject.current_A == row[_i - 1].column[_j].selectableObject.current_A || row[_i].column[_j].selectableObject.current_B == row[_i - 1].column[_j].selectableObject.current_B)
            {
                row[_i - 1].column[_j].selectableObject.glow.SetActive(true);
            }
            
            if (_j - 1 >= 0)
            {
                if (row[_i].column[_j].selectableObject.current_A == row[_i - 1].column[_j - 1].selectableObject.current_A || row[_i].column[_j].selectableObject.current_B == row[_i - 1].column[_j - 1].selectableObject.current_B)
                {
                    row[_i - 1].column[_j - 1].selectableObject.glow.SetActive(true);
                }
            }

            if (_j + 1 < row[_i].column.Count)
            {
                if (row[_i].column[_j].selectableObject.current_A == row[_i - 1].column[_j + 1].selectableObject.current_A || row[_i].column[_j].selectableObject.current_B == row[_i - 1].column[_j + 1].selectableObject.current_B)
                {
                    row[_i - 1].column[_j + 1].selectableObject.glow.SetActive(true);
                }
            }
        }

        if (_i + 1 < row.Count)
        {
            if (row[_i].column[_j].selectableObject.current_A == row[_i + 1].column[_j].selectableObject.current_A || row[_i].column[_j].selectableObject.current_B == row[_i + 1].column[_j].selectableObject.current_B)
            {
                row[_i + 1].column[_j].selectableObject.glow.SetActive(true);
            }

            if (_j - 1 >= 0)
            {
                if (row[_i].column[_j].selectableObject.current_A == row[_i + 1].column[_j - 1].selectableObject.current_A || row[_i].column[_j].selectableObject.current_B == row[_i + 1].column[_j - 1].selectableObject.current_B)
                {
                    row[_i + 1].column[_j - 1].selectableObject.glow.SetActive(true);
                }
            }

            if (_j + 1 < row[_i].column.Count)
            {
                if (row[_i].column[_j].selectableObject.current_A == row[_i + 1].column[_j + 1].selectableObject.current_A || row[_i].column[_j].selectableObject.current_B == row[_i + 1].column[_j + 1].selectableObject.current_B)
                {
                    row[_i + 1].column[_j + 1].selectableObject.glow.SetActive(true);
                }
            }
        }

        if (_j - 1 >= 0)
        {
            if (row[_i].column[_j].selectableObject.current_A == row[_i].column[_j - 1].selectableObject.current_A || row[_i].column[_j].selectableObject.current_B == row[_i].column[_j - 1].selectableObject.current_B)
            {
                row[_i].column[_j - 1].selectableObject.glow.SetActive(true);
            }
        }

        if (_j + 1 < row[_i].column.Count)
        {
            if (row[_i].column[_j].selectableObject.current_A == row[_i].column[_j + 1].selectableObject.current_A || row[_i].column[_j].selectableObject.current_B == row[_i].column[_j + 1].selectableObject.current_B)
            {
                row[_i].column[_j + 1].selectableObject.glow.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Requires every tile's current pair to equal its target pair; an empty grid passes. On
    /// success the controller is told first, when a MinigameObject sits on this object, and then
    /// the finish events run.
    /// </summary>
    void WinCheck()
    {
        bool test = true;

        for (int i = 0; i < row.Count; i++)
        {
            for (int j = 0; j < row[i].column.Count; j++)
            {
                if (row[i].column[j].selectableObject.current_A != row[i].column[j].selectableObject.correct_A || row[i].column[j].selectableObject.current_B != row[i].column[j].selectableObject.correct_B)
                {
                    test = false;
                }
            }
        }

        if (test)
        {
            if (this.GetComponent<MinigameObject>())
            {
                MinigameController.instance.SetEndFinish(this.GetComponent<MinigameObject>());
            }
            finish.InvokeEvents();
        }
    }

    /// <summary>
    /// Turns off every glow, then stops each visual's wave and resets its scale to 1, so a pulse
    /// stopped mid-cycle leaves no enlarged tile.
    /// </summary>
    void DisableSelections()
    {
        for (int i = 0; i < row.Count; i++)
        {
            for (int j = 0; j < row[i].column.Count; j++)
            {
                row[i].column[j].selectableObject.glow.SetActive(false);
            }
        }
        for (int i = 0; i < row.Count; i++)
        {
            for (int j = 0; j < row[i].column.Count; j++)
            {
                if (row[i].column[j].selectableObject.selectable != null)
                {
                    if (row[i].column[j].selectableObject.selectable.transform.childCount > 0)
                    {
                        if (row[i].column[j].selectableObject.selectable.transform.GetComponentInChildren<BGWaver>())
                        {
                            row[i].column[j].selectableObject.selectable.transform.GetChild(0).GetComponent<BGWaver>().Stop();
                            row[i].column[j].selectableObject.selectable.transform.GetChild(0).localScale = Vector3.one;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Solves only while the controller reports an active mini game; a coroutine is used so the
    /// swaps can be spaced out in time.
    /// </summary>
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        if (MinigameController.instance.IsMiniGameActive())
        {
            StartCoroutine(SkipCo());
        }
    }

    /// <summary>
    /// Walks the grid in row-major order, and each wrong tile swaps with a tile that currently
    /// holds its target pair, with no adjacency or shared-value rule. Each swap waits 0.3 s for the
    /// visuals to move before the next. A wrong tile whose target pair is held nowhere stays wrong,
    /// and the final WinCheck then does not finish.
    /// </summary>
    IEnumerator SkipCo()
    {
        yield return new WaitForSeconds(0.1f);

        for (int i = 0; i < row.Count; i++)
        {
            for (int j = 0; j < row[i].column.Count; j++)
            {
                if (row[i].column[j].selectableObject.current_A != row[i].column[j].selectableObject.correct_A || row[i].column[j].selectableObject.current_B != row[i].column[j].selectableObject.correct_B)
                {
                    Debug.Log("Current tile is not correct");
                    SelectableObject correctObject = GetCorrectObject(row[i].column[j].selectableObject.correct_A, row[i].column[j].selectableObject.correct_B);
                    if (correctObject != null)
                    {
                        Debug.Log("Switching tile");

                        // The swap below repeats the one in Pressed, with correctObject in place
                        // of the pressed tile.
                        selectedObject = row[i].column[j].selectableObject;

                        Debug.Log("Selected objects is: " + selectedObject.current_A + " " + selectedObject.current_B);
                        Debug.Log("Correct object is: " + correctObject.current_A + " " + correctObject.current_B);

                        string tempCurrent_A = selectedObject.current_A;
                        string tempCurrent_B = selectedObject.current_B;
                        Transform tempTransform = selectedObject.selectable.transform;
                        GameObject tempGlow = selectedObject.glow;

                        DisableSelections();

                        selectedObject.current_A = correctObject.current_A;
                        selectedObject.current_B = correctObject.current_B;
                        selectedObject.glow = correctObject.glow;
                        selectedObject.nowHolding = correctObject.current_A + " / " + correctObject.current_B;

                        correctObject.current_A = tempCurrent_A;
                        correctObject.current_B = tempCurrent_B;
                        correctObject.glow = tempGlow;
                        correctObject.nowHolding = correctObject.current_A + " / " + correctObject.current_B;

                        selectedObject.selectable.transform.GetChild(0).SetParent(correctObject.selectable.transform);
                        correctObject.selectable.transform.GetChild(0).SetParent(tempTransform);

                        selectedObject.selectable.transform.GetChild(0).GetComponent<BgTransform>().MoveToPosition();
                        correctObject.selectable.transform.GetChild(0).GetComponent<BgTransform>().MoveToPosition();

                        selectedObject = null;

                        yield return new WaitForSeconds(0.3f);
                    }
                }
            }
        }
        WinCheck();
    }

    /// <summary>
    /// Returns the last tile in row-major order whose current pair equals the given pair, or null
    /// if none does. Example: if (0, 1) and (2, 0) both hold the pair, (2, 0) is returned.
    /// </summary>
    SelectableObject GetCorrectObject(string CorrectA, string CorrectB)
    {
        SelectableObject temp = null;
        for (int i = 0; i < row.Count; i++)
        {
            for (int j = 0; j < row[i].column.Count; j++)
            {
                if (row[i].column[j].selectableObject.current_A == CorrectA && row[i].column[j].selectableObject.current_B == CorrectB)
                {
                    temp = row[i].column[j].selectableObject;
                }
            }
        }
        return temp;
    }

    /// <summary>
    /// Ends the game through the controller only while it is active; includeEvents chooses whether
    /// the finish listeners also run. Unlike WinCheck, it does not call SetEndFinish.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents) { finish.InvokeEvents(); }
            MinigameController.instance.Finish();
        }
    }
}

/// <summary>
/// State of one grid slot. selectable is the pressed object and the parent of the moving visual.
/// Current and target pairs are compared field by field, while nowHolding and correctCombination
/// are only "A / B" display strings; nowHolding is rebuilt on each swap, and correctCombination is
/// built only in Initialise.
/// </summary>
[System.Serializable]
public class SelectableObject
{
    public GameObject selectable;
    public GameObject glow;

    [Space(15)]
    public string current_A;
    public string current_B;

    [Space(15)]
    public string correct_A;
    public string correct_B;

    [Space(15)]
    [ReadOnly] public string nowHolding;

    [ReadOnly] public string correctCombination;
    [ReadOnly] public Vector2Int positionInGrid;
}

/// <summary>
/// One grid row; each Colum wraps a single tile, addressed as row[i].column[j].
/// </summary>
[System.Serializable]
public class Row
{
    public List<Colum> column;
}

[System.Serializable]
public class Colum
{
    public SelectableObject selectableObject;
}
