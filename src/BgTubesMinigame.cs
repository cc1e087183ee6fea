/*
 * Builds a tube-sorting puzzle from inspector data and then runs its click-driven play. Generate
 * measures the tube and piece sprites, picks one scale factor, lays out slot offsets from a tube's
 * bottom, spawns one tube per Tubes entry under spawnParent and fills it with pieces looked up by
 * colour name. During play, Pressed steps through a small selection state: the first click lifts a
 * tube's top piece, a second click on that tube lowers it back, and a click on a tube with a free
 * slot flies the piece there. Both move coroutines block input while they run, and only the
 * transfer checks for a win. Generate must have filled the slot array and scale factor before any
 * move lands a piece.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EasyButtons;

public class BgTubesMinigame : MiniGameInputController
{
    /// <summary>
    /// Pairs a piece prefab with the colour name used in Tubes.colorNames; GetObjectByColorName
    /// returns the first pair whose name matches.
    /// </summary>
    [Serializable]
    public struct TubeObjects
    {
        public GameObject objectSample;
        public string colorName;
    }

    public TubeObjects[] tubeObjects;
    [HideInInspector]
    public float tubeWidth;
    [HideInInspector]
    public float tubeHeight;
    private float objectWidth;
    private float objectHeight;
    public float objectDistance;

    public float objectMoveAboveDistance;

    public GameObject tubeSample;
    public GameObject spawnParent;
    private GameObject selectedObject;

    /// <summary>
    /// Slot offsets from a tube's bottom-left corner, one per slot; index 0 is the top slot and the
    /// last index the bottom one.
    /// </summary>
    public Vector3[] objectsPositions;

    public int tubesAmount;
    public float tubesDistance;

    /// <summary>
    /// One tube's layout, with one colour name per slot, top first; an empty string leaves that
    /// slot unfilled. Capacity is always read from tubes[0].colorNames.Length, so every tube is
    /// treated as that size.
    /// </summary>
    [Serializable]
    public struct Tubes
    {
        public GameObject tubeObjects;
        public string[] colorNames;
    }
    
    public Tubes[] tubes;

    /// <summary>
    /// Insets inside the tube sprite: left and right narrow the width a piece may take, and bottom
    /// lifts the lowest slot.
    /// </summary>
    [Serializable]
    public struct TubesPadding
    {
        public float top;
        public float bottom;
        public float left;
        public float right;
    }

    public TubesPadding padding;

    float objectScaleX;
    float objectScaleY;

    [EasyButtons.Button]
    void Generate()
    {
        // Tubes must hold at least one entry, because slot count comes from tubes[0].
        objectsPositions = new Vector3[tubes[0].colorNames.Length];
        
        SpriteRenderer srenderer = tubeSample.GetComponent<SpriteRenderer>();
        tubeHeight = srenderer.bounds.size.y;
        tubeWidth = srenderer.bounds.size.x;
        SpriteRenderer boxObject = tubeObjects[0].objectSample.GetComponent<SpriteRenderer>();
        objectHeight = boxObject.bounds.size.y;
        objectWidth = boxObject.bounds.size.x;


        // X scale fits a piece's width into the padded tube width; Y scale is the padded tube
        // height as a fraction of the full height. The smaller one wins, e.g. width 2, side
        // padding 0.5, piece width 1 gives 1.5; height 6, top plus bottom 1 gives 0.83, so
        // scaleFactor is 0.83.
        objectScaleX = (tubeWidth - (padding.left + padding.right)) / objectWidth;
        objectScaleY = (tubeHeight - (padding.top + padding.bottom)) / tubeHeight;

        if(objectScaleX <= objectScaleY)
        {
            scaleFactor = objectScaleX;
        }
        else
        {
            scaleFactor = objectScaleY;
        }

        SetObjectPositions();
        GenerateTubes();
    }

    void SetObjectPositions()
    {
        // Slots are stacked upward from the bottom index. With piece height 1, scale 0.5, bottom
        // padding 0.2, objectDistance 0.1 and three slots: index 2 sits at 0.45, index 1 at 1.05,
        // index 0 at 1.65.
        float currentObjectLocation = objectHeight / 2 * scaleFactor + padding.bottom;
        Debug.Log("current spawn object location is " + currentObjectLocation.ToString());
        for (int i = (tubes[0].colorNames.Length - 1); i >= 0; i--)
        {
            objectsPositions[i] = new Vector3(padding.left + objectWidth * scaleFactor / 2, currentObjectLocation, 0);
            currentObjectLocation += objectHeight * scaleFactor + objectDistance;
        }
    }

    void GenerateTubes()
    {
        GameObject newTube;
        // Tubes go left to right, starting half a tube width right of spawnParent, with their
        // bottoms on spawnParent's y and a gap of tubesDistance.
        float currentXLocation = spawnParent.transform.position.x + tubeWidth / 2;
        for(int i = 0; i < tubes.Length; i++)
        {
            newTube = Instantiate(tubeSample, new Vector3(0, 0, 0), Quaternion.identity);
            newTube.transform.SetParent(spawnParent.transform);
            newTube.transform.position = new Vector3(currentXLocation, spawnParent.transform.position.y + tubeHeight / 2, 0);
            tubes[i].tubeObjects = newTube;
            currentXLocation += tubesDistance + tubeWidth;
        }
        // Runs after every tube exists, because piece placement reads each spawned tube's sprite
        // bounds.
        GenerateObjects();
    }


    void GenerateObjects()
    {
        for (int i = 0; i < tubes.Length; i++)
        {
            Tubes currentTube = tubes[i];
            SpriteRenderer rend = currentTube.tubeObjects.GetComponent<SpriteRenderer>();
            // World-space bottom-left corner of the spawned tube, to which the slot offsets are
            // added.
            float left = rend.bounds.center.x - rend.bounds.extents.x;
            float bottom = rend.bounds.center.y - rend.bounds.extents.y;

            GameObject newObject;
            // Pieces are spawned from the bottom slot upward, so sibling order runs bottom to top
            // and the last child is the top piece, as FindTopObject expects.
            for(int j = (tubes[0].colorNames.Length - 1); j >= 0; j--)
            {
                if(currentTube.colorNames[j] != "")
                {
                    newObject = Instantiate(GetObjectByColorName(currentTube.colorNames[j]), new Vector3(left + objectsPositions[j].x, bottom + objectsPositions[j].y, objectsPositions[j].z), Quaternion.identity);
                    newObject.transform.SetParent(currentTube.tubeObjects.transform);
                    // Scales the prefab's own local scale by the same factor on x and y; z is set
                    // to 1.
                    newObject.transform.localScale = new Vector3(newObject.transform.localScale.x * scaleFactor, newObject.transform.localScale.y * scaleFactor, 1);
                    newObject = null;
                }
            }
        }
    }

    /// <summary>
    /// Returns null when no colour name matches.
    /// </summary>
    public GameObject GetObjectByColorName(string name)
    {
        for(int i = 0; i < tubeObjects.Length; i++)
        {
            if(tubeObjects[i].colorName == name)
            {
                return tubeObjects[i].objectSample;
            }
        }
        return null;
    }

    /// <summary>
    /// Set by Generate; multiplies piece size and slot spacing.
    /// </summary>
    float scaleFactor;

    GameObject selectedTube;
    GameObject moveToTube;

    Vector3 upPosition;

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!hitObject) return;
        Debug.Log("Clicked object is " + hitObject.collider.name);
        Debug.Log("Clicked objects parent is " + hitObject.collider.transform.parent.name);
        if (!canClick) return;
        if (won) return;

        // Clicking the tube the lifted piece came from sends it back down to its saved position.
        if (hitObject.collider.gameObject == selectedTube)
        {
            moveCoroutine = StartCoroutine(MoveAboveTube(selectedObject, upPosition, selectedObjectInitialLocation, false));
            return;
        }

        // A new selection needs no tube already chosen, a tube that has children, and a tube under
        // spawnParent.
        if (selectedTube == null && hitObject.transform.childCount > 0 && hitObject.transform.IsChildOf(spawnParent.transform))
        {
            selectedTube = hitObject.collider.gameObject;
            selectedObject = FindTopObject(selectedTube);

            // The piece is detached from its tube while lifted, so that tube's child count drops
            // by one. Its positions are now local to spawnParent, where tube bottoms sit at y 0,
            // so upPosition's y lies objectMoveAboveDistance above the tube height.
            selectedObject.transform.parent = spawnParent.transform;
            selectedObjectInitialLocation = selectedObject.transform.localPosition;
            upPosition = new Vector3(selectedObject.transform.localPosition.x, tubeHeight + objectMoveAboveDistance, selectedObject.transform.localPosition.z);
            moveCoroutine = StartCoroutine(MoveAboveTube(selectedObject, selectedObject.transform.localPosition, upPosition, true));
            return;
        }



        // The target must have fewer children than the capacity. The source tube was handled
        // above, before this check.
        if (selectedObject != null && hitObject.transform.IsChildOf(spawnParent.transform) && hitObject.collider.gameObject.transform.childCount < tubes[0].colorNames.Length)
        {
            moveToTube = hitObject.collider.gameObject;
            moveCoroutine = StartCoroutine(MoveToAnotherTube(selectedObject, moveToTube,
                selectedObject.transform.position));
        }
    }

    public float moveSpeed;
    Coroutine moveCoroutine;
    Vector3 selectedObjectInitialLocation;
    bool canClick = true;

    public void Deselect()
    {
        selectedTube = null;
        selectedObject = null;
    }

    public BgEventSystem completed;
    bool won;

    /// <summary>
    /// Empty tubes are ignored. Every other tube must be filled to capacity with pieces whose object names
    /// all match. Clones of the same prefab share a name, so the name stands for the colour.
    /// </summary>
    public void IsGameWon()
    {
        for (int i = 0; i < tubes.Length; i++)
        {
            if(tubes[i].tubeObjects.transform.childCount > 0)
            {
                if(tubes[i].tubeObjects.transform.childCount == tubes[0].colorNames.Length)
                {
                    string colorName = tubes[i].tubeObjects.transform.GetChild(0).name;
                    for(int j = 0; j < tubes[i].tubeObjects.transform.childCount; j++)
                    {
                        if(tubes[i].tubeObjects.transform.GetChild(j).name != colorName)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    return;
                }
            }           
        }
        // Reached only when every non-empty tube is full of one name, which includes the case
        // where all tubes are empty.
        GameWon();
    }

    /// <summary>
    /// Duration is distance over moveSpeed, e.g. 3 units at speed 6 takes 0.5 s. Lerp clamps t, so
    /// the last frame ends exactly on end even when elapsed overshoots.
    /// </summary>
    IEnumerator MoveAboveTube(GameObject gb, Vector3 start, Vector3 end, bool goesUp)
    {
        InputManager.instance.DisableInputs();
        float elapsed = 0f;
        canClick = false;
        if (goesUp)
        {
            float time = Vector3.Distance(start, end) / moveSpeed;
            while (elapsed < time)
            {
                elapsed += Time.deltaTime;
                gb.transform.localPosition = Vector3.Lerp(start, end, elapsed / time);
                yield return null;
            }
        }
        else
        {
            float time = Vector3.Distance(start, end) / moveSpeed;
            while (elapsed < time)
            {
                elapsed += Time.deltaTime;
                gb.transform.localPosition = Vector3.Lerp(start, end, elapsed / time);
                yield return null;
            }
            // Reparenting must come before Deselect, which clears selectedTube.
            gb.transform.SetParent(selectedTube.transform);
            Deselect();
            
            yield return null;
        }
        // Clicks come back on this frame, and InputManager input returns one frame later.
        canClick = true;
        yield return null;
        InputManager.instance.EnableInputs();

    }

    /// <summary>
    /// Moves in two legs: first to a point objectMoveAboveDistance above the target tube's top
    /// centre, then down to its next free slot.
    /// </summary>
    IEnumerator MoveToAnotherTube(GameObject moveObject, GameObject moveTube, Vector3 start)
    {
        InputManager.instance.DisableInputs();
        float elapsed = 0f;
        canClick = false;

        SpriteRenderer boxToMoveImage = moveTube.GetComponent<SpriteRenderer>();
        float moveInTouchTime = Vector3.Distance(start, new Vector3(boxToMoveImage.bounds.center.x, boxToMoveImage.bounds.center.y + boxToMoveImage.bounds.extents.y + objectMoveAboveDistance,0)) / moveSpeed;
        float left = boxToMoveImage.bounds.center.x - boxToMoveImage.bounds.extents.x;
        float bottom = boxToMoveImage.bounds.center.y - boxToMoveImage.bounds.extents.y;
        // Landing slot index is capacity minus one minus current children, e.g. capacity 4: an
        // empty tube gives index 3 (bottom), two children give index 1. It is read once, before
        // the piece moves.
        Vector3 newObjectLocation = new Vector3(left + objectsPositions[tubes[0].colorNames.Length - 1 - moveTube.transform.childCount].x, bottom + objectsPositions[tubes[0].colorNames.Length - 1 - moveTube.transform.childCount].y, 0);

        while (elapsed < moveInTouchTime)
        {
            elapsed += Time.deltaTime;
            moveObject.transform.position = Vector3.Lerp(start, new Vector3(boxToMoveImage.bounds.center.x, boxToMoveImage.bounds.center.y + boxToMoveImage.bounds.extents.y + objectMoveAboveDistance, 0), elapsed / moveInTouchTime);
            yield return null;
        }
        elapsed = 0f;
        float moveInSpace = Vector3.Distance(new Vector3(boxToMoveImage.bounds.center.x, boxToMoveImage.bounds.center.y + boxToMoveImage.bounds.extents.y + objectMoveAboveDistance, 0), newObjectLocation)/moveSpeed;
        while (elapsed < moveInSpace)
        {
            elapsed += Time.deltaTime;
            moveObject.transform.position = Vector3.Lerp(new Vector3(boxToMoveImage.bounds.center.x, boxToMoveImage.bounds.center.y + boxToMoveImage.bounds.extents.y + objectMoveAboveDistance, 0), newObjectLocation, elapsed / moveInSpace);
            yield return null;
        }
        // The piece joins the target before IsGameWon runs, so the check counts it.
        moveObject.transform.parent = moveTube.transform;
        Deselect();
        canClick = true;

        IsGameWon();
        InputManager.instance.EnableInputs();
    }

    /// <summary>
    /// Setting won makes Pressed ignore all later clicks. The controller is told only when a
    /// MinigameObject sits on this same object.
    /// </summary>
    public void GameWon()
    {
        Debug.Log("DONE");
        canClick = false;
        won = true;
        completed.InvokeEvents();
        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }


    /// <summary>
    /// Returns the last child, which is the top piece given the bottom-first spawn order, or null
    /// if gb is not a spawned tube. The tube must have a child; Pressed checks childCount before
    /// calling.
    /// </summary>
    public GameObject FindTopObject(GameObject gb)
    {
        for (int i = 0; i < tubes.Length; i++)
        {
            if(gb == tubes[i].tubeObjects)
            {
                int childCount = gb.transform.childCount;
                return gb.transform.GetChild(childCount - 1).gameObject;
            }
        }
        return null;
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }
    /// <summary>
    /// Does nothing unless the controller reports an active minigame; includeEvents decides whether
    /// completed listeners fire before Finish.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents == true) completed.InvokeEvents();
            MinigameController.instance.Finish();
        }

    }
}
