/*
 * Runs a connect-the-nodes puzzle in which the player toggles buttons on and off, and every pair
 * of active neighbors is joined by a stretched line sprite. A node can only be turned on if an
 * already active node lists it as a neighbor. Pressed locks input, matches the hit collider to an
 * entry and passes it to OnClick. OnClick flips the entry's visuals, adds or removes its lines and
 * its index in indicesOfActiveObj, then calls WinCheck. WinCheck re-opens input until enough nodes
 * are active, then colors all lines green or red and fires onFinish or onWrong.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Buttons need to have an active collider or they can't be clicked
/// </summary>

public class BgConnectNeighbors : MiniGameInputController
{
    /// <summary>
    /// One node: an accepted click flips objectToActivate and objectWrong in opposite directions,
    /// and correct marks whether the node belongs to the winning set.
    /// </summary>
    [Serializable]
    public struct Obj
    {
        public Transform button;
        public GameObject objectToActivate;
        public GameObject objectWrong;
        [Space] public bool correct;
        public Transform[] neighbor;
        /// <summary>
        /// Each spawned line is stored in both endpoints' lists, so turning off either endpoint
        /// destroys it.
        /// </summary>
        public List<GameObject> lines;

        public void DeleteLines()
        {
            if (lines == null)
                return;
            for (int i = 0; i < lines.Count; i++)
                if (lines[i] != null)
                    Destroy(lines[i]);
            lines.Clear();
        }
    }

    [Space] public GameObject line;
    public Transform lineContainer;
    [Space] public Obj[] obj;
    [Space] public BgEventSystem onClick;
    public BgEventSystem onFinish;
    public BgEventSystem onWrong;

    /// <summary>
    /// WinCheck judges the board only once this many nodes are active together; below that it only
    /// re-opens input.
    /// </summary>
    public int numberOfClicks = 5;
    /// <summary>
    /// Cleared on each accepted press and set again by whichever path ends its handling; a win
    /// leaves it false, so later presses do nothing.
    /// </summary>
    bool canClick = true;
    List<SpriteRenderer> lines;
    List<int> indicesOfActiveObj = new List<int>();
    void Start()
    {
        lines = new List<SpriteRenderer>();
        for (int i = 0; i < obj.Length; i++)
            obj[i].lines = new List<GameObject>();
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (canClick && hitObject)
        {
            // Input is locked before the lookup and released at the end if the collider is none of
            // the buttons.
            canClick = false;
            for (int i = 0; i < obj.Length; i++)
                if (obj[i].button == hitObject.transform)
                {
                    onClick.InvokeEvents();
                    OnClick(i);
                    return;
                }
            canClick = true;
        }
    }

    void OnClick(int objId)
    {
        // A node that is off needs IsNeighbor to allow it, while an active node can always be
        // turned off.
        if (!indicesOfActiveObj.Contains(objId) && !IsNeighbor(objId))
        {
            canClick = true;
            return;
        }
        obj[objId].objectToActivate.SetActive(!obj[objId].objectToActivate.activeSelf);
        obj[objId].objectWrong.SetActive(!obj[objId].objectWrong.activeSelf);
        if (obj[objId].objectToActivate.activeSelf)
        {
            // Lines are added before the index is recorded, so AddLines joins this node only to
            // neighbors that were already on.
            AddLines(objId);
            indicesOfActiveObj.Add(objId);
        }
        else
        {
            indicesOfActiveObj.Remove(objId);
            obj[objId].DeleteLines();
            // The backwards walk keeps RemoveAt from shifting entries not yet visited.
            for (int i = lines.Count - 1; i >= 0; i--)
                if (lines[i] == null)
                    lines.RemoveAt(i);
        }

        WinCheck();
    }

    int ObjectId(Transform button)
    {
        for (int i = 0; i < obj.Length; i++)
            if (obj[i].button == button)
                return i;
        return -1;
    }

    /// <summary>
    /// For each neighbor that is already on, this spawns a line whose uniform scale is the gap
    /// divided by the sprite height. With endpoints 4 units apart and a sprite 0.5 tall, the scale
    /// is 8. The line sits at the midpoint, rotated by the signed angle from down toward the
    /// neighbor. Every neighbor must be some entry's button, because ObjectId's -1 would index out
    /// of range.
    /// </summary>
    void AddLines(int id)
    {
        for (int i = 0; i < obj[id].neighbor.Length; i++)
        {
            int objId = ObjectId(obj[id].neighbor[i]);
            if (obj[objId].objectToActivate.activeSelf)
            {
                GameObject newLine = Instantiate(line, lineContainer);
                lines.Add(newLine.GetComponent<SpriteRenderer>());
                newLine.SetActive(true);
                float yScale = newLine.GetComponent<SpriteRenderer>().bounds.size.y;
                obj[id].lines.Add(newLine);
                obj[objId].lines.Add(newLine);
                float scaleCount = (Vector3.Distance(obj[id].objectToActivate.transform.position, obj[objId].objectToActivate.transform.position) / yScale);
                newLine.transform.localScale = Vector3.one * scaleCount;
                newLine.transform.position = (obj[id].objectToActivate.transform.position + obj[objId].objectToActivate.transform.position) / 2;
                newLine.transform.rotation = Quaternion.Euler(0, 0, Vector3.SignedAngle(Vector3.down, obj[objId].objectToActivate.transform.position - obj[id].objectToActivate.transform.position, Vector3.forward));
            }
        }
    }

    void ColorLines(Color color)
    {
        for (int i = 0; i < lines.Count; i++)
            if (lines[i] != null)
                lines[i].color = color;
    }

    /// <summary>
    /// Every listed index is active, so this passes only when all active nodes are marked correct;
    /// a wrong set turns lines red but keeps the selection.
    /// </summary>
    void WinCheck()
    {
        if (indicesOfActiveObj.Count < numberOfClicks)
        {
            canClick = true;
            return;
        }
        for (int i = 0; i < indicesOfActiveObj.Count; i++)
        {
            if (obj[indicesOfActiveObj[i]].correct != obj[indicesOfActiveObj[i]].objectToActivate.activeSelf)
            {
                ColorLines(Color.red);
                DeactivateObjects();
                onWrong.InvokeEvents();

                canClick = true;
                return;
            }
        }
        ColorLines(Color.green);
        DeactivateObjects();
        onFinish.InvokeEvents();
        if (GetComponent<MinigameObject>())
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }

    /// <summary>
    /// Only hides objectToActivate; objectWrong, the lines and the index list stay until
    /// DeactivateSelectedObject runs.
    /// </summary>
    void DeactivateObjects()
    {
        for (int i = 0; i < indicesOfActiveObj.Count; i++)
            obj[indicesOfActiveObj[i]].objectToActivate.SetActive(false);
    }

    /// <summary>
    /// Shows objectWrong again, destroys each active node's lines and empties both lists, so the
    /// next click may start anywhere.
    /// </summary>
    public void DeactivateSelectedObject()
    {
        for (int i = 0; i < indicesOfActiveObj.Count; i++)
        {
            obj[indicesOfActiveObj[i]].objectWrong.SetActive(true);
            obj[indicesOfActiveObj[i]].DeleteLines();
        }
        lines.Clear();
        indicesOfActiveObj.Clear();
    }

    /// <summary>
    /// Any node passes when nothing is active. Otherwise its button must appear in an active node's
    /// neighbor array, so the relation follows the active nodes' lists rather than the candidate's.
    /// </summary>
    bool IsNeighbor(int id)
    {
        if (indicesOfActiveObj.Count == 0)
            return true;

        for (int i = 0; i < indicesOfActiveObj.Count; i++)
        {
            for (int j = 0; j < obj[indicesOfActiveObj[i]].neighbor.Length; j++)
                if (obj[id].button == obj[indicesOfActiveObj[i]].neighbor[j])
                    return true;
        }
        return false;
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    /// <summary>
    /// Fires onFinish first when includeEvents is set, then ends the game, but only while the
    /// controller reports it active.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
                onFinish.InvokeEvents();
            MinigameController.instance.Finish();
        }
    }
}
