/*
 * Runs a puzzle of linked sliders, each a handle moved along a straight track from a min point to
 * a max point, with its value the handle's distance from min divided by the track length. Pressing
 * a handle starts a drag. Holding moves the handle to the pointer's projection on the track and
 * shifts each linked neighbour by the same change, or the opposite one, measured from values
 * captured when the drag began. Releasing checks every slider against its solution, fires events
 * for sliders that became right or wrong, and on a full solution fires onFinish and stops further
 * dragging.
 */
using UnityEngine;
using MyBox;

public class BgSliderMg : MiniGameInputController
{
    /// <summary>
    /// Switches every slider to step mode; OnValidate copies it into each slider so that IsCorrect
    /// can read it.
    /// </summary>
    [Space] public bool isInt;
    private int numInt;
    [Space] public Slider[] slider;
    [Space] public BgEventSystem onSliderClick;

    public bool canPlay = true;
    public BgEventSystem onValueChange;
    public BgEventSystem onFinish;
    /// <summary>
    /// Number of steps in int mode; step k sits at k / (maxValue - 1) along the track, so 5 gives
    /// positions 0, 0.25, 0.5, 0.75 and 1.
    /// </summary>
    [Tooltip("Starts from one"),ConditionalField(nameof(isInt), false, true)] public int maxValue = 1;

    /// <summary>
    /// Set on a valid press and cleared on release, except when that release solved the puzzle, so
    /// Pressed keeps returning early afterwards.
    /// </summary>
    private bool isDragging;
    private int selectedSliderId;
    private Camera cam;
    private Vector3 pos;

    /// <summary>
    /// Cleared once WinCheck succeeds, which stops both Pressed and Holding.
    /// </summary>
    private bool canDrag = true;

    /// <summary>
    /// Editor-time sync: pushes the shared mode and step count into each slider and snaps the
    /// handles to their start values.
    /// </summary>
    private void OnValidate()
    {
        for(int i = 0; i < slider.Length; i++)
        {
            slider[i].isInt = isInt;
            slider[i].maxVal = maxValue;
        }
        SetSlidersPosition();
    }

    public bool CanPlay { get { return canPlay; } set { canPlay = value; } }
    /// <summary>
    /// Records each slider's track length and current value, then resolves each neighbour transform
    /// to its index in the slider array. A neighbour matching no slider keeps listIndex 0 and so
    /// refers to the first slider.
    /// </summary>
    void Start()
    {
        cam = Camera.main;
        for (int i = 0; i < slider.Length; i++)
        {
            slider[i].previousValue = slider[i].Value;
            slider[i].minMaxDist = Vector3.Distance(slider[i].minPosition.localPosition, slider[i].maxPosition.localPosition);

            //Setting Neighbors listIndex
            for (int j = 0; j < slider[i].neighbor.Length; j++)
            {
                for(int k = 0; k < slider.Length; k++)
                {
                    if(slider[i].neighbor[j].neighbor == slider[k].slider)
                    {
                        slider[i].neighbor[j].listIndex = k;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Linear search for the slider whose handle is exactly the hit transform; a hit on a child of
    /// the handle gives -1.
    /// </summary>
    int SliderIndex(Transform hit)
    {
        for(int i = 0; i < slider.Length; i++)
        {
            if(slider[i].slider == hit)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Starts a drag only when no drag is running and the game is still playable. The start values
    /// of the dragged slider and its neighbours are frozen here so that SetNeighbors can move the
    /// neighbours by the total change since this press.
    /// </summary>
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canPlay || isDragging || !canDrag) { return; }
        if (!hitObject) { return; }

        selectedSliderId = SliderIndex(hitObject.transform);
        if(selectedSliderId == -1) { return; }

        onSliderClick.InvokeEvents();

        isDragging = true;
        // slider is an array of structs, so calling through slider[i] changes the stored element;
        // a copy held in a local variable would change only the copy.
        slider[selectedSliderId].SetStartValue();
        for (int i = 0; i < slider[selectedSliderId].neighbor.Length; i++)
        {
            slider[slider[selectedSliderId].neighbor[i].listIndex].SetStartValue();
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (!isDragging || !canDrag) { return; }

        pos = cam.ScreenToWorldPoint(position);
        pos.z = slider[selectedSliderId].slider.position.z;

        // A is the track's min point, built from the parent's world position plus the min point's
        // local offset, which matches the true point only while the parent is unrotated and
        // unscaled.
        Vector3 A = slider[selectedSliderId].slider.parent.position + slider[selectedSliderId].minPosition.localPosition;
        Vector3 vA = (slider[selectedSliderId].maxPosition.localPosition - slider[selectedSliderId].minPosition.localPosition).normalized;
        // vRotA is the track direction turned 90 degrees about z. The sine of the angle to this
        // perpendicular equals the absolute cosine of the angle to the track, so distance times
        // that sine is the pointer's offset along the track.
        Vector3 vRotA = (Quaternion.Euler(0, 0, -90) * vA).normalized;

        Vector3 vB = (pos - A).normalized;
        float angle = Vector3.Angle(vRotA, vB) * Mathf.Deg2Rad;

        // Example: a track of length 2 along x with the pointer 1.5 along and 0.7 across from A
        // gives a distance of about 1.655 and a sine of about 0.906, so v = 1.5 / 2 = 0.75. v is
        // never negative and may exceed 1; the Lerp calls below clamp it to the max point.
        float v = Vector3.Distance(A, pos) * Mathf.Sin(angle) / slider[selectedSliderId].minMaxDist;

        // A negative dot means the pointer lies behind the min end: the handle snaps to min once,
        // the neighbours follow, and the start values are refreshed so that later moves count from
        // there.
        if(Vector3.Dot(vA, vB) < 0)
        {
            if(slider[selectedSliderId].Value > 0)
            {
                slider[selectedSliderId].currentIntValue = 0;
                slider[selectedSliderId].slider.localPosition = slider[selectedSliderId].minPosition.localPosition;
                SetNeighbors(selectedSliderId);
                ResetStartValue(selectedSliderId);
            }
            return;
        }

        if (isInt)
        {
            // Example with maxValue 5 and v 0.6: Lerp gives 2.4, which rounds to step 2 and is
            // placed at 2 / 4 = 0.5. onValueChange fires only when the step changes.
            numInt = Mathf.RoundToInt(Mathf.Lerp(0, maxValue - 1, v));
            if (numInt != slider[selectedSliderId].currentIntValue) { onValueChange.InvokeEvents(); }
            slider[selectedSliderId].currentIntValue = numInt;
            slider[selectedSliderId].slider.localPosition = Vector3.Lerp(slider[selectedSliderId].minPosition.localPosition, slider[selectedSliderId].maxPosition.localPosition, (float)numInt / (float)(maxValue - 1));
        }
        else
        {
            Vector3 changedPosition = Vector3.Lerp(slider[selectedSliderId].minPosition.localPosition, slider[selectedSliderId].maxPosition.localPosition, v);
            if (changedPosition != slider[selectedSliderId].slider.localPosition) { onValueChange.InvokeEvents(); }
            slider[selectedSliderId].slider.localPosition = changedPosition;
        }

        SetNeighbors(selectedSliderId);

        // Reaching max refreshes the start values, so dragging back is measured from max instead
        // of from the press.
        if (slider[selectedSliderId].Value == 1)
        {
            ResetStartValue(selectedSliderId);
        }
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if(!isDragging) { return; }
        // Inputs stay off only for the check, since WinCheck enables them again; a solving release
        // returns before clearing isDragging.
        InputManager.instance.DisableInputs();
        if (WinCheck()) { return; }
        isDragging = false;
    }

    void ResetStartValue(int index)
    {
        slider[index].SetStartValue();
        for (int i = 0; i < slider[index].neighbor.Length; i++)
        {
            int id = slider[index].neighbor[i].listIndex;
            slider[id].SetStartValue();
        }
    }

    /// <summary>
    /// Places each neighbour at its frozen start value plus the dragged slider's change, or minus
    /// it for reverseDirection. Example: a drag from 0.2 to 0.5 is a change of 0.3, so a neighbour
    /// that started at 0.6 goes to 0.9, or to 0.3 when reversed. Lerp clamps results past 0 or 1,
    /// and if any neighbour ends at either end, all the start values are refreshed. Only the
    /// dragged slider's own neighbour list is used, so the links do not chain.
    /// </summary>
    void SetNeighbors(int index)
    {
        //difference between initial value of that slider to current value
        float difference = slider[index].Value - slider[index].StartValue;

        bool valueIsAtMinOrMax = false;

        for (int i = 0; i < slider[index].neighbor.Length; i++)
        {
            int neighborId = slider[index].neighbor[i].listIndex;

            float newStartValue;
            if (slider[index].neighbor[i].reverseDirection)
            {
                newStartValue = slider[neighborId].StartValue - difference;
            }
            else
            {
                newStartValue = slider[neighborId].StartValue + difference;
            }
            slider[neighborId].slider.localPosition = Vector3.Lerp(slider[neighborId].minPosition.localPosition, slider[neighborId].maxPosition.localPosition, newStartValue);
            // The neighbour's step is derived from its position, and that position is not snapped
            // to a step.
            if (isInt) { slider[neighborId].currentIntValue = Mathf.RoundToInt(slider[neighborId].Value * (maxValue - 1)); }
            if (slider[neighborId].Value == 1 || slider[neighborId].Value == 0)
            {
                valueIsAtMinOrMax = true;
            }
        }

        if (valueIsAtMinOrMax)
        {
            ResetStartValue(index);
        }
    }

    /// <summary>
    /// Compares each slider's correctness with its previous check so that onCorrectEvent or
    /// onWrongEvent fires only on a change, then stores the value for next time. It re-enables
    /// input on every call, pairing with the DisableInputs in Released. On a full solution it fires
    /// onFinish, stops dragging and reports to the controller when a MinigameObject is present.
    /// </summary>
    bool WinCheck()
    {
        bool isCorrect = true;
        for (int i = 0; i < slider.Length; i++)
        {
            if (!slider[i].IsCorrect(slider[i].Value)) { isCorrect = false; }

            //Going through the list and searching for changes in sliders correctness
            if (slider[i].IsCorrect(slider[i].Value) && !slider[i].IsCorrect(slider[i].previousValue))
            {
                slider[i].onCorrectEvent.InvokeEvents();
            }
            else if (!slider[i].IsCorrect(slider[i].Value) && slider[i].IsCorrect(slider[i].previousValue))
            {
                slider[i].onWrongEvent.InvokeEvents();
            }

            slider[i].previousValue = slider[i].Value;
        }
        InputManager.instance.EnableInputs();

        if(!isCorrect) { return false; }

        onFinish.InvokeEvents();

        canDrag = false;
        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }

        return true;
    }

    /// <summary>
    /// Moves each handle to its configured startValue and sets the matching step; entries without a
    /// handle are skipped.
    /// </summary>
    void SetSlidersPosition()
    {
        for(int i = 0; i < slider.Length; i++)
        {
            if (slider[i].slider == null) { continue; }
            if (slider[i].Value != slider[i].startValue && slider[i].maxPosition != null && slider[i].minPosition != null)
            {
                slider[i].currentIntValue = Mathf.RoundToInt(slider[i].startValue * (maxValue - 1));
                slider[i].slider.localPosition = Vector3.Lerp(slider[i].minPosition.localPosition, slider[i].maxPosition.localPosition, slider[i].startValue);
            }
        }
    }

    /// <summary>
    /// Puts all handles back at their start values and re-runs the check, so correctness events may
    /// fire, and a start layout that is already solved finishes the game.
    /// </summary>
    public void ResetSliders()
    {
        SetSlidersPosition();
        WinCheck();
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    /// <summary>
    /// Ends the game through the controller only while a mini game is active; includeEvents chooses
    /// whether onFinish runs.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents) { onFinish.InvokeEvents(); }
            MinigameController.instance.Finish();
        }
    }

    /// <summary>
    /// One slider's setup and runtime state. Value is derived from the handle's position, so moving
    /// the transform is what changes it, and StartValue is the snapshot taken by SetStartValue.
    /// </summary>
    [System.Serializable]
    public struct Slider
    {
        [HideInInspector] public bool isInt;

        [Header("Slider")]
        public Transform slider;
        [Range(0f, 1f)] public float startValue;

        [Header("Neighbors")]
        public Neighbor[] neighbor;

        [Header("Position constraint")]
        public Transform maxPosition;
        public Transform minPosition;

        [Header("Solution")]
        [ConditionalField(nameof(isInt), false, false)] public CorrectRange correctValue;
        [Tooltip("Starts from zero"),ConditionalField(nameof(isInt), false)] public int correctVal;

        [Header("Events")]
        public BgEventSystem onCorrectEvent;
        public BgEventSystem onWrongEvent;

        public float Value { get => Vector3.Distance(slider.localPosition, minPosition.localPosition) / minMaxDist; }
        [ReadOnly] public int currentIntValue;
        public float StartValue { get; private set; }

        [HideInInspector] public float minMaxDist;
        [HideInInspector] public float previousValue;
        [HideInInspector] public int maxVal;

        public void SetStartValue()
        {
            StartValue = Value;
        }

        /// <summary>
        /// In int mode the argument is ignored and the current step is compared with correctVal;
        /// otherwise the value must lie in the inclusive range given by correctValue.
        /// </summary>
        public bool IsCorrect(float value)
        {
            if (isInt)
            {
                return correctVal == currentIntValue;
            }
            else
            {
                return value >= correctValue.min && value <= correctValue.max;
            }
        }
    }

    [System.Serializable]
    public struct CorrectRange
    {
        [Range(0f, 1f)] public float max;
        [Range(0f, 1f)] public float min;
    }

    /// <summary>
    /// Link to another slider's handle; Start fills listIndex, and reverseDirection makes the
    /// neighbour move against the dragged slider.
    /// </summary>
    [System.Serializable]
    public struct Neighbor
    {
        public Transform neighbor;
        public bool reverseDirection;
        [HideInInspector] public int listIndex;
    }
}
