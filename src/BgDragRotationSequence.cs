/*
 * Lets the player turn objects about their pivots by dragging. Pressed records the object's
 * starting rotation and the pointer's angle around it, and Holding applies the change in pointer
 * angle to the object. On each release, one of two checks marks which target rotations are met and
 * evaluates only the current sequence. A completed sequence fires its event and advances
 * currentSequence. Completing the last one finishes the game.
 */
using System.Collections.Generic;
using UnityEngine;

public class BgDragRotationSequence : MiniGameInputController
{
    #region Puzzle Variables
    private bool isWon = false;
    public bool canPlay = true;

    /// <summary>
    /// False matches each target rotation against any object; true matches it against its own
    /// correctObject.
    /// </summary>
    public bool eachObjectOneCorrectRotation = false;


    public Transform[] rotationObjects;

    [Header("List of sequences in completion order")]
    public RotationSequences[] rotationSequences;

    public bool CanPlay { get => canPlay; set => canPlay = value; }

    #endregion

    public BgEventSystem completedMinigame;
    public BgEventSystem OnDragStart;
    public BgEventSystem onDragFinish;

    #region Pivot rotate
    private bool canClick = true;
    private bool objectHolding = false;
    private Transform selectedObject;
    private Camera cam;
    private float camZ;
    #endregion

    #region Mouse to rotation
    private Quaternion toMouseRotation, startRot;
    private Vector3 startPos;
    private Ray ray;
    private Vector3 direction;
    /// <summary>
    /// Pointer angle around the object at press time, in degrees; subtracting it keeps the object
    /// from snapping to the pointer.
    /// </summary>
    private float offsetAngle = 0.0f;
    #endregion

    #region Other for algo
    /// <summary>
    /// Index of the one sequence evaluated on each release; it advances by at most one per release.
    /// </summary>
    private int currentSequence;
    private float angle;
    #endregion

    public void Start()
    {
        cam = Camera.main; // working camera
        // Used as a distance along the pointer ray: for an orthographic camera at z = -10 facing
        // +z, GetPoint(10) lands on the z = 0 plane.
        camZ = cam.transform.position.z; // at what depth is rotation happening for AngleAxis below
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canPlay || !canClick || hitObject.collider == null) return;

        // Only objects listed in rotationObjects can be grabbed.
        for (int i = 0; i < rotationObjects.Length; i++)
        {
            if (hitObject.collider.gameObject == rotationObjects[i].gameObject)
            {
                selectedObject = hitObject.collider.transform;

                SetToMouseRotation(position);
                objectHolding = true;

                OnDragStart.InvokeEvents();
            }
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (!canPlay || !canClick) return;

        if (objectHolding)
        {
            RotatateOnDrag(position);
        }
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        //Check if minigame is active
        if (!canPlay || !canClick) return;

        // Every release while playable fires onDragFinish and runs a win check, whether or not an
        // object was held.
        objectHolding = false;
        onDragFinish.InvokeEvents();
        selectedObject = null;
        offsetAngle = 0.0f;

        if (!eachObjectOneCorrectRotation) CheckWin(); else CheckWinEachObject();
    }

    /// <summary>
    /// Rotates by the change in pointer angle since the press. A press at 30 degrees dragged to 75
    /// turns the object 45 degrees counter-clockwise from startRot.
    /// </summary>
    public void RotatateOnDrag(Vector3 mousePos)
    {
        ray = cam.ScreenPointToRay(mousePos);          //Gives Beam
        direction = ray.GetPoint(-camZ) - selectedObject.position;   //Gives direction downwards 
        angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;  //Gives Angle
        selectedObject.rotation = startRot * Quaternion.AngleAxis(angle, Vector3.forward) * Quaternion.Inverse(Quaternion.AngleAxis(offsetAngle, Vector3.forward));
    }

    public void SetToMouseRotation(Vector3 mousePos)
    {
        startPos = mousePos;
        startRot = selectedObject.transform.rotation;
        ray = cam.ScreenPointToRay(mousePos);          //Gives Beam
        direction = ray.GetPoint(-camZ) - selectedObject.position;   //Gives direction downwards 
        offsetAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;  //Gives Angle
    }

    #region WinCheck

    /// <summary>
    /// Recomputes isPlaced for every sequence. A target rotation is met when any listed object is
    /// within correctAngleOffset degrees of it, so one object may satisfy several targets.
    /// </summary>
    public void CheckWin()
    {
        //CHECK ALL ROTATION SEQUENCES
        for (int j = 0; j < rotationSequences.Length; j++)
        {
            //put all rotations in current sequence to false
            CurrentNotPlaced(j);
            for (int i = 0; i < rotationSequences[j].rotations.Length; i++)
            {
                for (int k = 0; k < rotationObjects.Length; k++)
                {
                    // Quaternion.Angle measures the shortest angle, so 355 and 5 are 10 degrees
                    // apart.
                    if (Quaternion.Angle(rotationObjects[k].rotation, Quaternion.Euler(0, 0, rotationSequences[j].rotations[i].correctRotation)) < rotationSequences[j].rotations[i].correctAngleOffset)
                    {
                        rotationSequences[j].rotations[i].isPlaced = true;
                    }
                }
            }
        }
        // Only the current sequence's isComplete changes; earlier sequences keep theirs.
        if (!IsSequenceCorrect(currentSequence))
        {
            rotationSequences[currentSequence].isComplete = false;
        }
        else
        {
            rotationSequences[currentSequence].isComplete = true;
            rotationSequences[currentSequence].completedEvent.InvokeEvents();
            currentSequence++;
        }

        // After the last sequence completes, currentSequence equals the array length. Setting
        // canClick false stops Released from running this check again.
        if (rotationSequences[rotationSequences.Length - 1].isComplete)
        {
            isWon = true;
            canClick = false;
            FinishGame();
        }
        else
        {
            isWon = false;
        }
    }

    public void CheckWinEachObject()
    {
        //CHECK ALL ROTATION SEQUENCES
        for (int j = 0; j < rotationSequences.Length; j++)
        {
            //put all rotations in current sequence to false
            CurrentNotPlaced(j);

            // Same as CheckWin, except each target is tested only against its own correctObject.
            for (int i = 0; i < rotationSequences[j].rotations.Length; i++)
            {
                if (Quaternion.Angle(rotationSequences[j].rotations[i].correctObject.rotation, Quaternion.Euler(0, 0, rotationSequences[j].rotations[i].correctRotation)) < rotationSequences[j].rotations[i].correctAngleOffset)
                {
                    rotationSequences[j].rotations[i].isPlaced = true;
                }
            }
        }

        if (!IsSequenceCorrect(currentSequence))
        {
            rotationSequences[currentSequence].isComplete = false;
        }
        else
        {
            rotationSequences[currentSequence].isComplete = true;
            rotationSequences[currentSequence].completedEvent.InvokeEvents();
            currentSequence++;
        }

        if (rotationSequences[rotationSequences.Length - 1].isComplete)
        {
            isWon = true;
            canClick = false;
            FinishGame();
        }
        else
        {
            isWon = false;
        }
    }

    public void CurrentNotPlaced(int currentSequence)
    {
        for (int i = 0; i < rotationSequences[currentSequence].rotations.Length; i++)
        {
            rotationSequences[currentSequence].rotations[i].isPlaced = false;
        }
    }

    /// <summary>
    /// A sequence with no rotations counts as correct and completes on the next check.
    /// </summary>
    public bool IsSequenceCorrect(int index)
    {
        for (int i = 0; i < rotationSequences[index].rotations.Length; i++)
        {
            if (!rotationSequences[index].rotations[i].isPlaced) return false;
        }

        return true;
    }
    #endregion

    #region Struct
    [System.Serializable]
    public struct RotationSequences
    {
        [Header("List of rotations for a sequence")]
        public Rotations[] rotations;

        [Header("Are all rotations correct")]
        public bool isComplete;

        [Header("On sequence completed event system")]
        public BgEventSystem completedEvent;
    }

    public enum RotationSide
    {
        CW,
        CCW
    }

    [System.Serializable]
    public struct Rotations
    {
        [Header("Correct angle")]
        public float correctRotation;

        [Header("Allowed angle Offset")]
        public float correctAngleOffset;

        [Header("Is object at the right angle")]
        public bool isPlaced;

        [Header("Rotation Object for this rotation")]
        [Tooltip("Can be null")]
        public Transform correctObject;
    }
    #endregion

    public void FinishGame()
    {
        completedMinigame.InvokeEvents();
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

    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                // Fires the current sequence's event before the minigame's own completion event.
                rotationSequences[currentSequence].completedEvent.InvokeEvents();
                completedMinigame.InvokeEvents();
            }

            MinigameController.instance.Finish();
        }
    }
}
