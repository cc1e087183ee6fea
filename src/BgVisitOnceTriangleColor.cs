/*
 * Runs a path-drawing puzzle in which a marker moves between points along untaken paths, and each
 * path it takes fills in one more layer of every triangle that the path borders. Pressed resolves
 * the click to a point or the reset button. checkIfPointIsNeighbour then starts MovePointDrawPath
 * only when an untaken path links that point to the active one. MovePointDrawPath marks the path
 * taken, advances the adjacent triangles, animates the marker and calls CheckWin, which succeeds
 * once each triangle's counter equals its target. ResetGame clears paths and triangle fills and
 * returns the marker to startPoint.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgVisitOnceTriangleColor : MiniGameInputController
{
    public bool canPlay;
    /// <summary>
    /// False while the marker moves or after a win; Pressed returns before touching indexKeeper
    /// while it is false.
    /// </summary>
    public bool canClick = true;

    public Points[] points;
    public Triangles[] triangles;
    public Transform startPoint;
    public Transform resetButton;
    public Transform moveObject;
    /// <summary>
    /// Index into points of the point the marker currently stands on.
    /// </summary>
    int activePointIndex;
    public float objectMoveDuration;

    public BgEventSystem restart;
    public BgEventSystem completed;
    public BgEventSystem objectMoving;

    #region struct

    [System.Serializable]
    [HideInInspector]
    public struct NeighbourPoint
    {
        public Transform neighbourPointObject;
        public Transform neighbourPointPath;
        /// <summary>
        /// Set on every entry sharing the same path transform, so once a path is used it is blocked
        /// in both directions.
        /// </summary>
        public bool pathTaken;
    }

    [System.Serializable]
    public struct Points
    {
        public Transform pointObject;
        public NeighbourPoint[] neightbourPoints;
    }

    [System.Serializable]
    public struct Triangles
    {
        public Transform triangleObject;
        public Transform[] edgePaths;
        [HideInInspector]
        public int colorCounter;
        /// <summary>
        /// Win target: the triangle counts as done when colorCounter equals this value exactly.
        /// </summary>
        public int activeEdgesAmountWin;
    }
    #endregion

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

    void Start()
    {
        StartSetActivePointAndTriangles();
    }

    /// <summary>
    /// Call this on start or after game was reset
    /// </summary>

    public void StartSetActivePointAndTriangles()
    {
        // If no point matches startPoint, activePointIndex keeps its previous value.
        for (int i = 0; i < points.Length; i++)
        {
            if (points[i].pointObject == startPoint)
            {
                activePointIndex = i;
            }
        }

        for (int i = 0; i < triangles.Length; i++)
        {
            triangles[i].colorCounter = 0;
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!canPlay)
        {
            return;
        }

        // RaycastHit2D converts to false when nothing was hit, so empty clicks are ignored.
        if(!canClick || !hitObject) 
        { 
            return; 
        }

        // Stored in a field because MovePointDrawPath reads it after the animation to set the new
        // active point.
        indexKeeper = GetPointIndex(hitObject.collider.transform);
        if (indexKeeper != -1)
        {
            checkIfPointIsNeighbour(points[indexKeeper].pointObject);
            Debug.Log("Clicked point with index " + indexKeeper);
        }

        // Check for click on reset button

        if (hitObject.collider.transform == resetButton)
        {
            ResetGame();
        }
    }

    /// <summary>
    /// Give function a point and it gives you back the index of the corresponding PointObject
    /// </summary>

    public int GetPointIndex(Transform point)
    {
        for (int i = 0; i < points.Length; i++)
        {
            if (point == points[i].pointObject)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Checks is the point is a neighbour of the current point and starts a move
    /// </summary>

    public void checkIfPointIsNeighbour(Transform point)
    {
        // Only paths leaving the active point are searched; a point that is not adjacent, or whose
        // path is already taken, starts nothing.
        for (int i = 0; i < points[activePointIndex].neightbourPoints.Length; i++)
        {
            if (points[activePointIndex].neightbourPoints[i].neighbourPointObject == point)
            {
                if (!points[activePointIndex].neightbourPoints[i].pathTaken)
                {
                    StartCoroutine(MovePointDrawPath(i));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Still holds the clicked point when MovePointDrawPath ends, because canClick stays false
    /// during the move and Pressed returns before assigning it.
    /// </summary>
    int indexKeeper;

    IEnumerator MovePointDrawPath(int index)
    {
        objectMoving.InvokeEvents();
        canClick = false;
        InputManager.instance.DisableInputs();

        float elapsed = 0;
        Vector3 startPos = moveObject.position;
        Vector3 endPos = points[activePointIndex].neightbourPoints[index].neighbourPointObject.position;
  
        // A path's first child holds its visible line, which is faded in as soon as the move
        // starts.
        points[activePointIndex].neightbourPoints[index].neighbourPointPath.GetChild(0).GetComponent<BgSpriteFader>().FadeIn(true);
        points[activePointIndex].neightbourPoints[index].pathTaken = true;
        SetPathToTaken(points[activePointIndex].neightbourPoints[index].neighbourPointPath);

        // Triangles are updated before the marker moves, so their fill appears while the marker
        // travels.
        CheckSurroundingTriangles(points[activePointIndex].neightbourPoints[index].neighbourPointPath);

        while (elapsed < objectMoveDuration)
        {
            elapsed += Time.deltaTime;
            // Vector3.Lerp clamps t at 1, so the last frame places the marker exactly on the
            // target point.
            moveObject.position = Vector3.Lerp(startPos, endPos, elapsed / objectMoveDuration);
            yield return null;
        }

        // The active point changes only after the animation, so no click is accepted for the new
        // point mid-move.
        activePointIndex = indexKeeper;

        InputManager.instance.EnableInputs();
        canClick = true;
        CheckWin();
    }

    public void SetPathToTaken(Transform path)
    {
        for (int i = 0; i < points.Length; i++)
        {
            for (int j = 0; j < points[i].neightbourPoints.Length; j++)
            {
                if (points[i].neightbourPoints[j].neighbourPointPath == path)
                {
                    points[i].neightbourPoints[j].pathTaken = true;
                }
            }
        }
    }

    /// <summary>
    /// Checks all triangles if the path is part of the triangle, update the triangle, check the color on the triangle, light it up
    /// </summary>

    public void CheckSurroundingTriangles(Transform path)
    {
        for (int i = 0; i < triangles.Length; i++)
        {
            for (int j = 0; j < triangles[i].edgePaths.Length; j++)
            {
                if (triangles[i].edgePaths[j] == path)
                {
                    // Each triangle bordering the path reveals its next child. For example, a
                    // triangle whose edges are taken in turn shows child 0, then 1, then 2, so it
                    // needs at least as many children as edges that can be taken.
                    triangles[i].triangleObject.GetChild(triangles[i].colorCounter).GetComponent<BgSpriteFader>().FadeIn(true);
                    triangles[i].colorCounter++;
                }
            }
        }
    }

    /// <summary>
    /// Checks if the color counter is equal to the active edges counter
    /// </summary>

    public void CheckWin()
    {
        for (int i = 0; i < triangles.Length; i++)
        {
            // Returns at the first triangle that has not reached its target, so success needs
            // every triangle to match.
            if (triangles[i].activeEdgesAmountWin != triangles[i].colorCounter)
            {
                return;
            }
        }

        // Clicking stays off after a win until the board is reset.
        canClick = false;
        completed.InvokeEvents();

        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    public void ResetGame()
    {
        restart.InvokeEvents();
        for (int i = 0; i < points.Length; i++)
        {
            for (int j = 0; j < points[i].neightbourPoints.Length; j++)
            {
                // Every path in both directions is cleared and its line faded out, regardless of
                // whether it was taken.
                points[i].neightbourPoints[j].pathTaken = false;
                points[i].neightbourPoints[j].neighbourPointPath.GetChild(0).GetComponent<BgSpriteFader>().FadeOut(true);
            }
        }
        for (int i = 0; i < triangles.Length; i++)
        {
            for (int j = 0; j < triangles[i].triangleObject.childCount; j++)
            {
                triangles[i].triangleObject.GetChild(j).GetComponent<BgSpriteFader>().FadeOut(true);
            }
        }

        // The coroutine is started before the index and counters are restored, but the marker
        // travels from its current position to startPoint either way.
        StartCoroutine(MoveObjectToStart());
        StartSetActivePointAndTriangles();
    }

    IEnumerator MoveObjectToStart()
    {
        canClick = false;
        InputManager.instance.DisableInputs();

        float elapsed = 0;
        Vector3 startPos = moveObject.position;
        Vector3 endPos = startPoint.position;

        // When the marker is already at the start the animation is skipped, but input and clicking
        // are still re-enabled below.
        if (startPos != endPos)
        {
            while (elapsed < objectMoveDuration)
            {
                elapsed += Time.deltaTime;
                moveObject.position = Vector3.Lerp(startPos, endPos, elapsed / objectMoveDuration);
                yield return null;
            }
        }

        InputManager.instance.EnableInputs();
        canClick = true;
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    public void FinishMinigame(bool includeEvents)
    {
        // Does nothing unless the controller reports an active minigame; includeEvents decides
        // whether completed listeners run.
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
