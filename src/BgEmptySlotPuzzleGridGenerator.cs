/*
 * Builds a grid of slot sprites over a background at startup and hands it to the BgEmptySlotPuzzle
 * on the same object. Start calls GetSpriteSlotSize, which measures the slot sample and the
 * background, picks a scale, turns slotSpacing into a center-to-center step and calls
 * StarPuzzleCreation. That configures the puzzle script and calls CreatePuzzle, which places slots
 * row by row, fills the puzzle's slot entries and ends in PlaceBlocksRandom; that drops each
 * listed block into a random empty slot and then enables the puzzle script. gridSize.x is the row
 * count and gridSize.y the column count throughout, and a slot's number is row * gridSize.y + col,
 * so with 4 columns row 1, col 2 is slot 6.
 */
using MyBox;
using UnityEngine;

public class BgEmptySlotPuzzleGridGenerator : MonoBehaviour
{
    public bool fixedSlotSize = true;
    [ConditionalField("fixedSlotSize", true, false)]
    public bool defaultSlotSize = true;
    [ConditionalField("defaultSlotSize", false, false)]
    public Vector2 slotSize;

    [Space]
    public Vector2Int gridSize;
    public Vector2 slotSpacing;

    [System.Serializable]
    public struct PaddingBg
    {
        public float top;
        public float bottom;
        public float left;
        public float right;
    }
    public PaddingBg padding;

    [Space]
    public float moveTime;
    public GameObject slotSample;
    float slotSpriteSizeX, slotSpriteSizeY;
    SpriteRenderer slotRenderer;
    public SpriteRenderer backgroundSprite;
    float backgroundWidth, backgroundHeight;

    /// <summary>
    /// Turning off fixedSlotSize forces defaultSlotSize back on, so the explicit slotSize branch in
    /// GetSpriteSlotSize is only reachable with fixedSlotSize on and defaultSlotSize off.
    /// </summary>
    void OnValidate()
    {
        if (!fixedSlotSize)
        {
            defaultSlotSize = true;
        }
    }
    private float SpriteScaleX, SpriteScaleY;

    public void GetSpriteSlotSize()
    {
        slotRenderer = slotSample.GetComponent<SpriteRenderer>();
        slotSpriteSizeX = slotRenderer.bounds.size.x;
        slotSpriteSizeY = slotRenderer.bounds.size.y;
        GetBackgroundSize();

        if (!fixedSlotSize)
        {
            // Stretch mode fits the columns into the padded width: background width 10, padding 1
            // + 1, 4 columns, spacing.x 0.2 and sprite width 1 give (10 - 2 - 0.6) / 4 = 1.85; Y
            // does the same with rows and height, so the two scales can differ.
            SpriteScaleX = (backgroundWidth - (padding.left + padding.right) - ((gridSize.y - 1) * slotSpacing.x)) / (gridSize.y * slotSpriteSizeX);
            SpriteScaleY = (backgroundHeight - (padding.top + padding.bottom) - ((gridSize.x - 1) * slotSpacing.y)) / (gridSize.x * slotSpriteSizeY);
        }
        else if (!defaultSlotSize)
        {
            SpriteScaleX = slotSize.x / slotSpriteSizeX;
            SpriteScaleY = slotSize.y / slotSpriteSizeY;
        }
        else
        {
            SpriteScaleX = SpriteScaleY = 1;
        }

        // From here slotSpacing holds the gap plus one scaled slot size, the step between slot
        // centers; it is added to in place, so each further call to this method grows it again.
        slotSpacing.x += slotSpriteSizeX * SpriteScaleX;
        slotSpacing.y += slotSpriteSizeY * SpriteScaleY;
        StarPuzzleCreation();

    }

    public void GetBackgroundSize()
    {
        backgroundWidth = backgroundSprite.bounds.size.x;
        backgroundHeight = backgroundSprite.bounds.size.y;
    }

    void CreatePuzzle()
    {
        var backgroundLeftEdge = backgroundSprite.bounds.center.x - backgroundSprite.bounds.extents.x;
        // Holds the background's top edge y (center.y plus extents.y), where the first row starts.
        var backgroundRightEdge = backgroundSprite.bounds.center.y + backgroundSprite.bounds.extents.y;
        // The first slot center sits half a scaled slot inside the padding, in from the left and
        // down from the top.
        float slotPosX = backgroundLeftEdge + padding.left + ((slotSpriteSizeX / 2) * SpriteScaleX);
        float slotPosY = backgroundRightEdge - padding.top - ((slotSpriteSizeY / 2) * SpriteScaleY);

        for (int i = 0; i < gridSize.x; i++)
        {
            for (int j = 0; j < gridSize.y; j++)
            {
                // Slots listed in IndexOfInactiveSlots get no sprite and are only flagged
                // inactive; puzzleSlot is indexed by slot number, so it needs gridSize.x *
                // gridSize.y entries.
                if (ShouldSlotBeActive(i * gridSize.y + j))
                {
                    GameObject temp = Instantiate(slotSample, new Vector3(slotPosX, slotPosY, 0), Quaternion.identity);
                    temp.transform.parent = backgroundSprite.transform;
                    // Multiplies the sample's own local scale by the computed scale; z is set to
                    // 1.
                    temp.transform.localScale = new Vector3(temp.transform.localScale.x * SpriteScaleX, temp.transform.localScale.y * SpriteScaleY, 1);
                    puzzleScriptMain.puzzleSlot[i * gridSize.y + j].slotPosition = temp.transform;
                    puzzleScriptMain.puzzleSlot[i * gridSize.y + j].correctObject = SlotWinName(i * gridSize.y + j);
                    temp = null;
                }
                else
                {
                    puzzleScriptMain.puzzleSlot[i * gridSize.y + j].inactive = true;
                }
                slotPosX += slotSpacing.x;
            }
            // Back to the first column, one row step down.
            slotPosX = backgroundLeftEdge + padding.left + ((slotSpriteSizeX / 2) * SpriteScaleX);
            slotPosY -= slotSpacing.y;
        }
        // GenerateMatrix runs only after every slot entry is filled, and blocks are placed after
        // that.
        puzzleScriptMain.GenerateMatrix();
        PlaceBlocksRandom();
    }

    [System.Serializable]
    public struct Index
    {
        public int row;
        public int col;
    }
    public Index[] IndexOfInactiveSlots;
    /// <summary>
    /// A slot is active unless some (row, col) entry converts to its number; columns past the width
    /// alias other slots, e.g. with 4 columns (0, 5) matches slot 5 just as (1, 1) does.
    /// </summary>
    bool ShouldSlotBeActive(int slotnum)
    {
        for (int i = 0; i < IndexOfInactiveSlots.Length; i++)
        {
            if ((IndexOfInactiveSlots[i].row * gridSize.y) + IndexOfInactiveSlots[i].col == slotnum)
            {
                return false;
            }
        }
        return true;
    }

    [System.Serializable]
    public struct CorrectBlocksInfo
    {
        public GameObject gameObjectName;
        public Index slotNum;
    }

    [Space]
    public CorrectBlocksInfo[] IndexOfCorrectBlocks;
    BgEmptySlotPuzzle puzzleScriptMain;

    /// <summary>
    /// Returns the name of the block assigned to the slot, matched the same row * columns + col
    /// way; the first match wins, and an empty string comes back when none matches.
    /// </summary>
    string SlotWinName(int slotnum)
    {
        for (int i = 0; i < IndexOfCorrectBlocks.Length; i++)
        {
            if (((IndexOfCorrectBlocks[i].slotNum.row * gridSize.y) + IndexOfCorrectBlocks[i].slotNum.col) == slotnum)
            {
                return IndexOfCorrectBlocks[i].gameObjectName.name;
            }
        }
        return "";
    }

    /// <summary>
    /// For each block, draws random background children until it finds one with no child, parents
    /// the block there at local origin and multiplies its scale by the slot scale; the inner loop
    /// ends only once such a child is drawn.
    /// </summary>
    void PlaceBlocksRandom()
    {
        int parentIndex;

        for (int i = 0; i < IndexOfCorrectBlocks.Length; i++)
        {
            bool done = true;
            while (done)
            {
                parentIndex = Random.Range(0, backgroundSprite.transform.childCount);
                if (backgroundSprite.transform.GetChild(parentIndex).transform.childCount == 0)
                {
                    IndexOfCorrectBlocks[i].gameObjectName.transform.SetParent(backgroundSprite.transform.GetChild(parentIndex).transform);
                    IndexOfCorrectBlocks[i].gameObjectName.transform.localPosition = new Vector3(0, 0, 0);
                    IndexOfCorrectBlocks[i].gameObjectName.transform.localScale = new Vector3(IndexOfCorrectBlocks[i].gameObjectName.transform.localScale.x * SpriteScaleX, IndexOfCorrectBlocks[i].gameObjectName.transform.localScale.y * SpriteScaleY, 1);
                    done = false;
                }
            }
        }
        // The puzzle script is enabled only after all blocks are placed.
        puzzleScriptMain.enabled = true;
    }

    void Start()
    {
        GetSpriteSlotSize();
    }
    void StarPuzzleCreation()
    {
        // Needs a BgEmptySlotPuzzle on the same GameObject; its height gets the row count and its
        // width the column count.
        puzzleScriptMain = (gameObject.GetComponent<BgEmptySlotPuzzle>());
        puzzleScriptMain.gridHeight = gridSize.x;
        puzzleScriptMain.gridWidth = gridSize.y;
        puzzleScriptMain.SlotParent = backgroundSprite.transform;
        puzzleScriptMain.moveTime = moveTime;
        // GenerateList runs before CreatePuzzle because CreatePuzzle writes into puzzleSlot by
        // index.
        puzzleScriptMain.GenerateList();
        CreatePuzzle();
    }
}
