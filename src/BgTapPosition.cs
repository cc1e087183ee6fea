/*
 * Runs a tap puzzle in which each TapObject climbs one segment per tap above startPos. After it
 * reaches its top segment, the next tap drops it back to startPos. Pressed routes hits to matching
 * tap objects, and OnTap starts the move and fires onTap. After each upward move, CheckWin sets
 * finished once every counter equals its finalSegment.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Serialization;
using MyBox;
using Interfaces.Interactable;
using System;

/// <summary>
/// Per-object settings plus the runtime segment counter, which ranges from 0 to segments.
/// </summary>
[Serializable]
public class TapObject
{
    public Collider2D coll;
    public GameObject obj;
    public Vector3 startPos;
    public Vector3 endPos;
    public uint finalSegment;
    public int segments;
    public float animationDuration;
    [HideInInspector] public int currSegment;
    [HideInInspector] public float moveSeg;
}

[RequireComponent(typeof(MinigameObject))]
[RequireComponent(typeof(InteractableObject))]
public class BgTapPosition : MiniGameInputController
{
    public List<TapObject> tapObjects;

    public BgEventSystem onTap;


    /// <summary>
    /// Per instance, so a solved puzzle ignores further taps without blocking other
    /// BgTapPosition instances.
    /// </summary>
    bool finished = false;

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        // Ignored taps skip base.Pressed too.
        if (finished || hitObject.transform == null)
            return;
        base.Pressed(position, hitObject);
        for (int i = 0; i < tapObjects.Count; i++)
        {
            if (tapObjects[i].coll.gameObject == hitObject.transform.gameObject)
            {
                OnTap(tapObjects[i]);
            }

        }
    }
    void OnTap(TapObject obj)
    {
        StartCoroutine(MoveObj(obj));
        // StartCoroutine runs MoveObj up to its first yield, so the counter is already updated
        // when onTap fires.
        onTap.InvokeEvents();
    }

    IEnumerator MoveObj(TapObject obj)
    {
        // Example with segments 3: taps give 1, 2, 3, then the fourth resets to 0 and slides down.
        // This reset path does not run CheckWin.
        if (obj.currSegment == obj.segments)
        {
            obj.currSegment = 0;
            StartCoroutine(MoveObjDown(obj));
            yield break;
        }

        obj.currSegment++;
        Vector3 start = obj.obj.transform.localPosition;
        // Example: a 3-unit span with segments 3 moves 1 unit per tap, measured from startPos
        // by the current segment.
        float dist = Mathf.Abs(obj.startPos.y - obj.endPos.y) / obj.segments;
        // Target y is absolute, while x and z are kept from the current position.
        Vector3 target = new Vector3(start.x, obj.startPos.y + dist * obj.currSegment, start.z);
        float curr_time = 0;
        while (curr_time < obj.animationDuration)
        {
            curr_time += Time.deltaTime;
            // Vector3.Lerp clamps the factor, so the last frame lands on target.
            obj.obj.transform.localPosition = Vector3.Lerp(start, target, curr_time / obj.animationDuration);
            yield return null;
        }

        Debug.Log(obj.obj.name + " " +  obj.currSegment);
        CheckWin();
    }

    IEnumerator MoveObjDown(TapObject obj)
    {
        Vector3 start = obj.obj.transform.localPosition;
        // Returns to the full startPos, including x and z.
        Vector3 target = obj.startPos;
        float curr_time = 0f;
        while (curr_time < obj.animationDuration)
        {
            curr_time += Time.deltaTime;
            obj.obj.transform.localPosition = Vector3.Lerp(start, target, curr_time / obj.animationDuration);
            yield return null;
        }
    }

    void CheckWin()
    {
        for (int i = 0; i < tapObjects.Count; i++)
        {
            if (tapObjects[i].currSegment != tapObjects[i].finalSegment)
            {
                return;
            }

        }
        // Set before completing so later taps are dropped at once.
        finished = true;
        CompleteMinigame();
    }

    public void CompleteMinigame()
    {
        Debug.Log("BG: Completed tap minigame.");
        MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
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
                Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
            }

            MinigameController.instance.Finish();
        }
    }
}
