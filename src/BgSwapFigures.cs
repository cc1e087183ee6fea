/*
 * Runs a puzzle in which figures are swapped between numbered positions until each sits on a
 * position that counts as correct. Figures are chosen either by two presses through SelectFigure
 * (Bezier, Linear, BezierWithMiddlePoint), or by dragging one onto another through Pressed,
 * Holding and Released (Drag). Both routes end in Swap, which raises the pair's sorting order,
 * starts the motion for the chosen SwapType and schedules SwapWaitCo. That coroutine exchanges the
 * two currentPosition values, clears selectedFigureId and calls WinCheck. Skip reuses Swap to
 * solve the puzzle one figure at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MyBox;
using Bezier.BezierAnimation;
public class BgSwapFigures : MiniGameInputController
{
    public enum SwapType { Bezier, Linear, BezierWithMiddlePoint, Drag }

    [Header("Bg Swap")]
    public bool canPlay = true;

    /// <summary>
    /// MyBox ConditionalField shows this in the Inspector only when scaleOnSelect is true; the swap
    /// conditions below work the same way.
    /// </summary>
    [ConditionalField("scaleOnSelect", false)] public Vector3 scaleTo = Vector3.one;

    /// <summary>
    /// Used as seconds per world unit in Swap: a distance of 2 with swapSpeed 0.5 gives a 1 second
    /// swap.
    /// </summary>
    [ConditionalField("swap", false, SwapType.Linear, SwapType.BezierWithMiddlePoint, SwapType.Drag)] public float swapSpeed = 1;

    /// <summary>
    /// How far from the start, toward the end, the middle control point of a BezierWithMiddlePoint
    /// swap is placed.
    /// </summary>
    [ConditionalField("swap", false, SwapType.BezierWithMiddlePoint)] public float midPointDistance = 1;

    [Header("Layer order")]
    [ConditionalField("swap", false, SwapType.Drag)] public int addFigureLayerOnDrag = 10;

    [Space]
    public bool scaleOnSelect;
    [ConditionalField("scaleOnSelect", false)] public float timeToScale;

    [Space]
    public SwapType swap;

    /// <summary>
    /// Added to the selected figure and to its partner during a swap, and removed in SwapWaitCo.
    /// </summary>
    public int addFirstFigureLayer;
    public int addSecondFigureLayer;

    [Header("Figures")]
    public Figure[] figure;

    /// <summary>
    /// Keyed by position numbers, not by figure. Bezier mode needs an entry for each direction of
    /// every position pair that can be swapped.
    /// </summary>
    public Bezier[] bezier;

    [Space(5)]
    public BgEventSystem onClick;

    [Space(5)]
    public BgEventSystem onSkip;


    [Space(15)]
    public BgEvent[] onPathStart;

    public BgEvent[] onPathEnd;

    [System.Serializable]
    public struct Bezier
    {
        [HideInInspector] public string name;
        public int bezierStartPos;
        public int bezierEndPos;

        [Space]
        public BezierCurveTransformAnimation bezier;
    }

    [System.Serializable]
    public struct Figure
    {
        public GameObject figure;

        [Space]
        public int correctPosition;

        /// <summary>
        /// Further positions that IsCorrect accepts. Skip looks only at correctPosition.
        /// </summary>
        public int[] additionalCorrectPosition;

        /// <summary>
        /// Logical position number. SwapWaitCo exchanges it between the two swapped figures, and
        /// bezier lookups and win checks use it rather than transform positions.
        /// </summary>
        public int currentPosition;

        [Space]
        public BgEvent[] onSelect;

        public BgEvent[] onDeselect;
    }

    /// <summary>
    /// -1 when nothing is selected. In Drag mode it holds the dragged figure; in the other modes it
    /// holds the first of two presses.
    /// </summary>
    private int selectedFigureId = -1;

    private bool canSwitch = true;

    /// <summary>
    /// Scale before ScaleCo enlarged the selected figure. It is used to scale back on deselect and
    /// in OnDisable.
    /// </summary>
    private Vector3 selectedObjScale;

    private Camera cam;

    /// <summary>
    /// World position of the dragged figure at press time. It is where a failed drop returns and
    /// where the other figure goes in SwapDragCo.
    /// </summary>
    private Vector3 selectedFigurePos;

    public bool CanPlay
    {
        get
        {
            return canPlay;
        }

        set
        {
            canPlay = value;
        }
    }

    private void Start()
    {
        cam = Camera.main;
    }
    public override void OnDisable()
    {
        base.OnDisable();

        // Restores the earlier scale if the object is disabled while a figure is selected.
        if (scaleOnSelect)
        {
            if (selectedFigureId != -1)
            {
                figure[selectedFigureId].figure.transform.localScale = selectedObjScale;
            }
        }
    }
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        Debug.Log("Figures pressed");

        if (!canPlay || !canSwitch)
        {
            return;
        }

        // Closed at once. SelectFigure or Released reopens it, and a press that hits no figure
        // reopens it below.
        canSwitch = false;
        int tokenId = -1;

        if (hitObject.collider != null)
        {
            // Matches the GameObject that owns the hit collider exactly, so a collider on a
            // figure's child does not count.
            tokenId = GetFigureId(hitObject.transform.gameObject);
        }

        if (tokenId != -1)
        {
            // Drag mode only picks up the figure here. onClick and SelectFigure are skipped, and
            // canSwitch stays false until Released ends the drag.
            if (swap == SwapType.Drag)
            {
                selectedFigureId = tokenId;
                AddLayerOrder(selectedFigureId, addFigureLayerOnDrag);
                selectedFigurePos = figure[selectedFigureId].figure.transform.position;
                return;
            }

            onClick.InvokeEvents();
            SelectFigure(tokenId);
        }
        else
        {
            canSwitch = true;
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);

        if (swap == SwapType.Drag)
        {

            if (selectedFigureId != -1)
            {
                // The z from ScreenToWorldPoint is replaced with the figure's own z, so the figure
                // stays in its plane.
                Vector3 worldPoint = cam.ScreenToWorldPoint(position);
                worldPoint.z = figure[selectedFigureId].figure.transform.position.z;
                figure[selectedFigureId].figure.transform.position = worldPoint;
            }
        }
    }
    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);

        if (swap == SwapType.Drag)
        {
            if (selectedFigureId != -1)
            {
                InputManager.instance.DisableInputs();
                // The dragged figure's collider is off during the raycast, so the hit is the
                // figure beneath the pointer and not the dragged one.
                figure[selectedFigureId].figure.GetComponent<Collider2D>().enabled = false;
                // A zero direction makes the raycast test only the point under the pointer.
                RaycastHit2D hit2D = Physics2D.Raycast(cam.ScreenToWorldPoint(position), Vector3.zero);
                figure[selectedFigureId].figure.GetComponent<Collider2D>().enabled = true;
                AddLayerOrder(selectedFigureId, -addFigureLayerOnDrag);

                if (hit2D)
                {
                    int figureId = GetFigureId(hit2D.collider.gameObject);

                    if (figureId != -1)
                    {
                        // On a hit the swap takes over; inputs stay disabled and canSwitch stays
                        // closed until WinCheck.
                        Swap(figureId);
                        return;
                    }
                }

                // Dropped on no figure: put the figure back, reopen input and clear the selection.
                figure[selectedFigureId].figure.transform.position = selectedFigurePos;
                InputManager.instance.EnableInputs();
                canSwitch = true;
                selectedFigureId = -1;

            }
        }
    }


    IEnumerator ScaleCo(Transform objToScale, Vector3 start, Vector3 end)
    {
        float elapsed = 0;

        while (elapsed < timeToScale)
        {
            elapsed += Time.deltaTime;

            // Vector3.Lerp clamps the fraction, so the last step sets end exactly even if elapsed
            // overshoots timeToScale.
            objToScale.localScale = Vector3.Lerp(start, end, elapsed / timeToScale);

            yield return null;
        }
    }

    void SelectFigure(int figureId)
    {
        Debug.Log("Select figure: " + figureId);

        // First press selects and reopens canSwitch. Second press deselects the first figure:
        // pressing that same figure again only clears the selection, and pressing another starts a
        // swap.
        if (selectedFigureId == -1)
        {
            selectedFigureId = figureId;

            if (scaleOnSelect)
            {
                selectedObjScale = figure[selectedFigureId].figure.transform.localScale;
                StartCoroutine(ScaleCo(figure[selectedFigureId].figure.transform, selectedObjScale, scaleTo));
            }

            for (int i = 0; i < figure[selectedFigureId].onSelect.Length; i++)
            {
                StartCoroutine(figure[selectedFigureId].onSelect[i].InvokeDelayed());
            }

            canSwitch = true;
        }
        else
        {
            if (scaleOnSelect)
            {
                // The scale-back runs at the same time as the swap motion.
                StartCoroutine(ScaleCo(figure[selectedFigureId].figure.transform, scaleTo, selectedObjScale));
            }

            for (int i = 0; i < figure[selectedFigureId].onDeselect.Length; i++)
            {
                StartCoroutine(figure[selectedFigureId].onDeselect[i].InvokeDelayed());
            }

            if (figureId == selectedFigureId)
            {
                selectedFigureId = -1;
                canSwitch = true;
            }
            else
            {
                // Inputs stay disabled until WinCheck re-enables them after the swap.
                InputManager.instance.DisableInputs();

                for (int i = 0; i < onPathStart.Length; i++)
                {
                    StartCoroutine(onPathStart[i].InvokeDelayed());
                }

                Swap(figureId);
            }
        }
    }

    int GetFigureId(GameObject fig)
    {
        for (int i = 0; i < figure.Length; i++)
        {
            if (figure[i].figure == fig)
            {
                return i;
            }
        }

        return -1;
    }

    int GetBezierId(int from, int to)
    {
        for (int i = 0; i < bezier.Length; i++)
        {
            if (bezier[i].bezierStartPos == from && bezier[i].bezierEndPos == to)
            {
                return i;
            }
        }

        return -1;
    }
    void Swap(int figureId)
    {
        AddLayerOrder(selectedFigureId, addFirstFigureLayer);
        AddLayerOrder(figureId, addSecondFigureLayer);

        float elapsedTime = 0;


        if (swap == SwapType.Bezier)
        {

            Debug.Log("position to move to: " + selectedFigureId + " index of current fig: " + figureId);

            // Curves are found from the figures' current positions, one for each direction.
            BezierCurveTransformAnimation bez1 = bezier[GetBezierId(figure[selectedFigureId].currentPosition, figure[figureId].currentPosition)].bezier;
            BezierCurveTransformAnimation bez2 = bezier[GetBezierId(figure[figureId].currentPosition, figure[selectedFigureId].currentPosition)].bezier;

            bez1.target = figure[selectedFigureId].figure.transform;
            bez2.target = figure[figureId].figure.transform;

            bez1.Play();
            bez2.Play();

            // The wait is the longer of the two active segment durations, so both curves finish
            // before SwapWaitCo runs.
            elapsedTime = bez1.activeSegment.duration;

            if (bez2.activeSegment.duration > elapsedTime)
            {
                elapsedTime = bez2.activeSegment.duration;
            }
        }
        else
        {
            // Other modes derive the time from distance: figures 3 units apart with swapSpeed 0.4
            // take 1.2 seconds.
            elapsedTime = (Vector3.Distance(figure[selectedFigureId].figure.transform.position, figure[figureId].figure.transform.position)) * swapSpeed;

            if (swap != SwapType.Drag)
            {
                StartCoroutine(SwapCo(selectedFigureId, figureId, elapsedTime));
            }
            else
            {
                // Drag uses its own coroutine because the dragged figure is no longer at its
                // starting point.
                StartCoroutine(SwapDragCo(selectedFigureId, figureId, elapsedTime));
            }
        }



        // SwapWaitCo waits as long as the motion lasts, so the position bookkeeping happens as the
        // movement ends.
        StartCoroutine(SwapWaitCo(figureId, elapsedTime));
    }

    IEnumerator SwapCo(int firstId, int secondId, float time)
    {
        float elapsed = 0;

        Transform figure1 = figure[firstId].figure.transform;
        Transform figure2 = figure[secondId].figure.transform;

        Vector3 figure1Start = figure1.position;
        Vector3 figure1End = figure2.position;
        Vector3 figure2Start = figure2.position;
        Vector3 figure2End = figure1.position;

        // Each midpoint is the start plus the unit direction times midPointDistance, so it lies on
        // the line from start to end.
        Vector3 midPoint1 = (((figure1End - figure1Start).normalized) * midPointDistance) + figure1Start;
        Vector3 midPoint2 = (((figure2End - figure2Start).normalized) * midPointDistance) + figure2Start;

        while (elapsed < time)
        {
            elapsed += Time.deltaTime;

            if (swap == SwapType.Linear)
            {
                figure1.position = Vector3.Lerp(figure1Start, figure1End, elapsed / time);
                figure2.position = Vector3.Lerp(figure2Start, figure2End, elapsed / time);
            }
            else
            {
                // Reached for BezierWithMiddlePoint; GetProgressPosition picks the curve from
                // swap.
                figure1.position = GetProgressPosition(figure1Start, midPoint1, figure1End, (elapsed / time));
                figure2.position = GetProgressPosition(figure2Start, midPoint2, figure2End, (elapsed / time));
            }

            yield return null;
        }
    }

    IEnumerator SwapDragCo(int firstId, int secondId, float time)
    {
        float elapsed = 0;

        Transform figure1 = figure[firstId].figure.transform;
        Transform figure2 = figure[secondId].figure.transform;

        Vector3 figure1Start = figure1.position;
        Vector3 figure1End = figure2.position;
        Vector3 figure2Start = figure2.position;
        // The partner moves to where the dragged figure was picked up, not to where it was
        // dropped.
        Vector3 figure2End = selectedFigurePos;

        Vector3 midPoint1 = (((figure1End - figure1Start).normalized) * midPointDistance) + figure1Start;
        Vector3 midPoint2 = (((figure2End - figure2Start).normalized) * midPointDistance) + figure2Start;

        while (elapsed < time)
        {
            elapsed += Time.deltaTime;

            if (swap == SwapType.Linear)
            {
                figure1.position = Vector3.Lerp(figure1Start, figure1End, elapsed / time);
                figure2.position = Vector3.Lerp(figure2Start, figure2End, elapsed / time);
            }
            else
            {
                // Drag mode takes this branch, and GetProgressPosition gives a straight Lerp for
                // it.
                figure1.position = GetProgressPosition(figure1Start, midPoint1, figure1End, (elapsed / time));
                figure2.position = GetProgressPosition(figure2Start, midPoint2, figure2End, (elapsed / time));
            }

            yield return null;
        }
    }

    Vector3 GetProgressPosition(Vector3 start, Vector3 midPoint, Vector3 end, float percent)
    {
        // Quadratic Bezier by nested Lerps: at percent 0.5 the result is start/4 + midPoint/2 +
        // end/4. The midpoint lies on the start–end line, so the path stays straight and only the
        // pacing changes.
        if (swap == SwapType.BezierWithMiddlePoint)
        {
            Vector3 percentOne = Vector3.Lerp(start, midPoint, percent);
            Vector3 percentTwo = Vector3.Lerp(midPoint, end, percent);
            return Vector3.Lerp(percentOne, percentTwo, percent);
        }
        else
        {
            return Vector3.Lerp(start, end, percent);
        }

    }

    IEnumerator SwapWaitCo(int figureId, float time)
    {
        Debug.Log("Swap Wait Co " + figureId);

        yield return new WaitForSeconds(time);

        // Runs before selectedFigureId is cleared, since the field still names the first figure.
        AddLayerOrder(selectedFigureId, -addFirstFigureLayer);
        AddLayerOrder(figureId, -addSecondFigureLayer);

        for (int i = 0; i < onPathEnd.Length; i++)
        {
            StartCoroutine(onPathEnd[i].InvokeDelayed());
        }

        // Exchanges the logical positions of the two figures.
        int temp = figure[selectedFigureId].currentPosition;

        figure[selectedFigureId].currentPosition = figure[figureId].currentPosition;
        figure[figureId].currentPosition = temp;

        // Skip's WaitUntil watches for this -1 before starting its next swap.
        selectedFigureId = -1;

        WinCheck();
    }
    void AddLayerOrder(int figureId, int amount)
    {
        foreach (SpriteRenderer spr in figure[figureId].figure.GetComponentsInChildren<SpriteRenderer>(true))
        {
            spr.sortingOrder += amount;
        }
    }

    void WinCheck()
    {
        // Any figure in a wrong position reopens input and returns; the puzzle is solved only if
        // all figures are correct.
        for (int i = 0; i < figure.Length; i++)
        {
            if (!IsCorrect(i))
            {
                canSwitch = true;
                InputManager.instance.EnableInputs();
                return;
            }
        }

        // On success inputs are re-enabled but canSwitch stays false, so no further swap starts.
        // SetEndFinish is called only if this object has a MinigameObject.
        InputManager.instance.EnableInputs();
        if (GetComponent<MinigameObject>() != null)
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    bool IsCorrect(int id)
    {
        if (figure[id].currentPosition == figure[id].correctPosition)
        {
            return true;
        }
        else
        {
            // A null additionalCorrectPosition counts as no extra positions.
            if (figure[id].additionalCorrectPosition != null)
            {
                for (int i = 0; i < figure[id].additionalCorrectPosition.Length; i++)
                {
                    if (figure[id].currentPosition == figure[id].additionalCorrectPosition[i])
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);

        // Skip starts only while the minigame is active.
        if (MinigameController.instance.IsMiniGameActive())
        {
            StartCoroutine(Skip());
        }
    }

    IEnumerator Skip()
    {
        // Example: correct positions 0, 1, 2 with current positions 2, 0, 1. Figure 0 swaps with
        // figure 1, which stands on position 0, giving 0, 2, 1. Then figure 1 swaps with figure 2,
        // which stands on position 1, giving 0, 1, 2, and figure 2 is already correct.
        for (int i = 0; i < figure.Length; i++)
        {
            if (this.figure[i].currentPosition != this.figure[i].correctPosition)
            {

                // The figure standing on figure i's correct position becomes the selected one, so
                // the swap moves figure i there.
                selectedFigureId = IndexFromCorrectPosition(this.figure[i].correctPosition);
                Swap(i);
                // Waits for SwapWaitCo to clear the selection, since Swap and SwapWaitCo share
                // selectedFigureId.
                yield return new WaitUntil(() => selectedFigureId == -1);
                yield return new WaitForSeconds(.3f);
            }
        }

        yield return new WaitForSeconds(.3f);
        MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }

    /// <summary>
    /// Returns the index of the figure whose currentPosition equals the argument. The last match
    /// wins, and -1 means none.
    /// </summary>
    public int IndexFromCorrectPosition(int correctPos)
    {
        int target = -1;
        for (int j = 0; j < figure.Length; j++)
        {
            if (correctPos == figure[j].currentPosition)
            {
                target = j;
            }
        }
        return target;

    }


    /// <summary>
    /// Event to finish the minigame. DO NOT USE IN INSPECTOR!
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            // includeEvents fires onSkip before finishing.
            if (includeEvents)
            {
                onSkip.InvokeEvents();
            }
            MinigameController.instance.Finish();
        }
    }

    /// <summary>
    /// Finishes the minigame and then marks the level finished through BgInteractableCollection.
    /// </summary>
    public void CompleteMinigame()
    {
        Debug.Log("BG: Finished minigame pairs.");
        MinigameController.instance.Finish();
        BgInteractableCollection.instance.SetLevelFinished();
        BgInteractableCollection.instance.LateFinishLevelCo();
    }
}
