/*
 * Runs a tile puzzle of circular groups, each with a target groupColor. A swap button exchanges
 * the tiles in two list slots, animating their positions and swapping their entries at once.
 * Tapping centreCircle turns every group's tiles one slot forward, animating first and shifting
 * the lists after rotationDuration. CheckFinish runs after each swap, firing onCorrect or onWrong
 * when a group's match state changes and onFinish when every tile matches its group's color.
 * clickBlocked and InputManager keep input off while tiles move.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Serialization;
using MyBox;
using System;
using DG.Tweening;

/// <summary>
/// isCorrect holds the last evaluated result so group events fire only when it changes.
/// </summary>
[Serializable]
public class TilesGroup
{
    public bool isCorrect;

    public string groupColor;
    public GameObject circle;
    public List<TileColored> group;
    public BgEventSystem onCorrect;
    public BgEventSystem onWrong;
}

/// <summary>
/// tile is the animated object, tileVA is an optional second object that jumps along with it, and
/// color is compared with the group's groupColor as a string.
/// </summary>
[Serializable]
public class TileColored
{
    public GameObject tile;
    public GameObject tileVA;
    public string color;
}

/// <summary>
/// first and second index list slots, not tiles, so after swaps or rotation a button exchanges
/// whatever tiles now sit in those slots.
/// </summary>
[Serializable]
public class SwitchButtons
{
    public GameObject button;
    public TileIdentifier first;
    public TileIdentifier second;
}

[Serializable]
public class TileIdentifier
{
    public int group;
    public int tile;
}

public class BgTilesSwapMinigame : MiniGameInputController
{
    public bool canPlay;
    
    [Header("Animation:")]
    public float swapDuration = 1;
    public float rotationDuration = 1;

    [Header("Tiles:")]
    public List<TilesGroup> group;

    [Header("Switch buttons:")]
    public List<SwitchButtons> buttons;
    

    public GameObject centreCircle;
    bool clickBlocked;
    public BgEventSystem onFinish;

    public bool CanPlay {
        get {
            return canPlay;
        }
        set {
            canPlay = value;
        }
    }

    void Start()
    {
        clickBlocked = false;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!canPlay || !hitObject) return;

        // A tap on centreCircle rotates; any other hit is offered to TrySwap, which ignores
        // objects that are not buttons.
        if (hitObject.collider.transform.gameObject == centreCircle.gameObject)
        {
            RotateCircles();
        }
        else
        {
            TrySwap(hitObject.transform.gameObject);
        }
    }

    public void TrySwap(GameObject button)
    {
        if (clickBlocked) return;
        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i].button == button)
            {
                TileIdentifier first = buttons[i].first;
                TileIdentifier second = buttons[i].second;

                // Resolved from the current slots before the lists are changed.
                GameObject firstTile = group[first.group].group[first.tile].tile;
                GameObject secondTile = group[second.group].group[second.tile].tile;
                SwapTiles(firstTile, secondTile);

                GameObject firstTileVA = group[first.group].group[first.tile].tileVA;
                GameObject secondTileVA = group[second.group].group[second.tile].tileVA;
                if (firstTileVA != null && secondTileVA != null)
                    SwapTilesVA(firstTileVA, secondTileVA);
                
                return;
            }
        }
    }

    void SwapTiles(GameObject first, GameObject second)
    {
        // Both positions are read first because the first coroutine moves first before the second
        // one starts.
        Vector3 secondStart = second.transform.position;
        Vector3 firstStart = first.transform.position;

        StartCoroutine(AnimateSwap(first, secondStart));
        StartCoroutine(AnimateSwap(second, firstStart));
        // The list swap happens immediately, so CheckFinish judges the new layout while tiles are
        // still moving.
        SwitchPlacesList(first, second);
        CheckFinish();
    }

    void SwapTilesVA(GameObject first, GameObject second)
    {
        Vector3 secondStart = second.transform.position;
        Vector3 firstStart = first.transform.position;

        // VA objects jump instantly, with no animation.
        second.transform.position = firstStart;
        first.transform.position = secondStart;
    }

    IEnumerator AnimateSwap(GameObject obj, Vector3 target)
    {
        clickBlocked = true;
        InputManager.instance.DisableInputs();
        Vector3 startPos = obj.transform.position;

        float time = 0;
        while (time < swapDuration)
        {
            time += Time.deltaTime;
            obj.transform.position = Vector3.Lerp(startPos, target, time / swapDuration);
            yield return null;
        }
        clickBlocked = false;
        InputManager.instance.EnableInputs();
    }

    void CheckFinish()
    {
        bool finish = true;
        for (int i = 0; i < group.Count; i++)
        {
            bool current = true;
            for (int k = 0; k < group[i].group.Count; k++)
            {
                // Example: groupColor red with tiles red, red, blue leaves that group and the
                // whole puzzle unfinished.
                if (group[i].group[k].color != group[i].groupColor)
                {
                    current = false;
                    finish = false;
                }
            }
            if (group[i].isCorrect != current)
            {
                group[i].isCorrect = current;
                if (current)
                    group[i].onCorrect.InvokeEvents();
                else
                    group[i].onWrong.InvokeEvents();
            }
        }

        if (finish)
        {
            onFinish.InvokeEvents();
            if (GetComponent<MinigameObject>() == true)
            {
                MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
            }
            // Stops Pressed from reacting after the win.
            canPlay = false;
        }
    }

    /// <summary>
    /// Finds each tile's slot by reference, then exchanges the whole TileColored entries, color and
    /// tileVA included.
    /// </summary>
    void SwitchPlacesList(GameObject first, GameObject second)
    {
        int firstGroup = GetGroupIndex(first);
        int firstTile = GetTileIndex(first);
        int secondGroup = GetGroupIndex(second);
        int secondTile = GetTileIndex(second);
        TileColored temp = group[firstGroup].group[firstTile];
        TileColored temp2 = group[secondGroup].group[secondTile];
        group[firstGroup].group[firstTile] = temp2;
        group[secondGroup].group[secondTile] = temp;
    }

    int GetGroupIndex(GameObject tile)
    {
        for (int i = 0; i < group.Count; i++)
        {
            for (int k = 0; k < group[i].group.Count; k++)
            {
                if (group[i].group[k].tile == tile)
                {
                    return i;
                }
            }
        }
        // Returns -1 when the tile is in no group; the same search in GetTileIndex returns the
        // slot instead.
        return -1;
    }

    int GetTileIndex(GameObject tile)
    {
        for (int i = 0; i < group.Count; i++)
        {
            for (int k = 0; k < group[i].group.Count; k++)
            {
                if (group[i].group[k].tile == tile)
                {
                    return k;
                }
            }
        }
        return -1;
    }

	public void RotateCircles()
	{
		if (clickBlocked) return;
        // The animation starts now, and the list shift waits in WaitChange, so the lists match the
        // new positions only after the tiles arrive.
        clickBlocked = true;
        MoveTileRight();
        StartCoroutine(WaitChange());
    }

    void MoveListRight()
    {
        // Copies every group's list so the shift reads the old order while overwriting. Example:
        // [A, B, C] becomes [C, A, B].
        List<TilesGroup> temp = new List<TilesGroup>();
        for (int i = 0; i < group.Count; i++)
        {
            temp.Add(new TilesGroup());
            temp[i].groupColor = group[i].groupColor;
            temp[i].circle = group[i].circle;
            temp[i].group = new List<TileColored>();
            for (int k = 0; k < group[i].group.Count; k++)
            {
                temp[i].group.Add(new TileColored());
                temp[i].group[k] = group[i].group[k];
            }
        }

        for (int i = 0; i < group.Count; i++)
        {
            for (int k = 0; k < group[i].group.Count; k++)
            {
                if (k < group[i].group.Count - 1)
                {
                    group[i].group[k + 1] = temp[i].group[k];
                }
                else
                {
                    group[i].group[0] = temp[i].group[k];
                }
            }
        }
    }

    IEnumerator WaitChange()
    {
        // Waits the same rotationDuration that Move animates for.
        yield return new WaitForSeconds(rotationDuration);
        MoveListRight();
    }

    void MoveTileRight()
    {
        TilesGroup[] temp = new TilesGroup[group.Count];
        // Copies group references only, so temp[i].group is the same list as group[i].group; it is
        // not modified here.
        group.CopyTo(temp);
        for (int i = 0; i < group.Count; i++)
        {
            for (int k = 0; k < group[i].group.Count; k++)
            {
                if (k < group[i].group.Count - 1)
                {
                    // Each tile heads to where the next slot's tile stands, and the last goes to
                    // slot 0. For [A, B, C], A moves to B's spot, B to C's and C to A's.
                    MoveToward(temp[i].group[k].tile, group[i].group[k + 1].tile.transform.localPosition,group[i].circle);
                }
                else
                {
                    MoveToward(temp[i].group[k].tile, group[i].group[0].tile.transform.localPosition, group[i].circle);
                }
            }
        }
    }

    void MoveToward(GameObject tile, Vector3 target, GameObject circle)
    {
        StartCoroutine(Move(tile, target, circle));
    }

    IEnumerator Move(GameObject tile, Vector3 target, GameObject circle)
    {
        clickBlocked = true;
        InputManager.instance.DisableInputs();
        Vector3 startPos = tile.transform.localPosition;
        Vector3 startRot = tile.transform.localEulerAngles;
        // A full -360 degree turn on z, which ends looking the same as the start.
        Vector3 targetRot = new Vector3(startRot.x, startRot.y, startRot.z - 360);

        float time = 0;
        while (time < rotationDuration)
        {
            tile.transform.localPosition = Vector3.Lerp(startPos, target, time / rotationDuration);
            tile.transform.localEulerAngles = Vector3.Lerp(startRot, targetRot, time / rotationDuration);
            // The circle is spun from this tile's starting angles, and every tile coroutine of the
            // group writes the same circle.
            circle.transform.localEulerAngles = Vector3.Lerp(startRot, targetRot, time / rotationDuration);
            // Time advances after the lerp, so the first frame uses factor 0; the snap below
            // covers the last step.
            time += Time.deltaTime;
            yield return null;
        }
        tile.transform.localPosition = target;
        // Angles are reset to zero rather than to the start value.
        tile.transform.localEulerAngles = Vector3.zero;
        circle.transform.localEulerAngles = Vector3.zero;
        clickBlocked = false;
        InputManager.instance.EnableInputs();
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

            // includeEvents fires onFinish before the controller finishes.
            if (includeEvents)
            {
                onFinish.InvokeEvents();
            }

            MinigameController.instance.Finish();
        }
    }
}
