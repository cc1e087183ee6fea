/*
 * Runs a tap puzzle where each Switcher slides its object one segment up or down per tap. Pressed
 * routes the hit to matching switchers, and OnTap drops taps that arrive during that switcher's
 * running move and fires the click reactions. MoveObj then steps the counter, fires that segment's
 * event and animates the object, after which CheckWin tests every counter against its
 * finalSegment. One direction flag is shared by all switchers.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Serialization;
using MyBox;
using System;

[Serializable]
public class Switcher
{
    public Collider2D coll;
    public GameObject obj;
    public Vector3 startPos;
    public Vector3 endPos;
    public uint finalSegment;
    public int segments;
    public float animationDuration;
    public List<UnityEvent> eventsOnSegment;
    [ReadOnly]public int currSegment;
    [HideInInspector]public float moveSeg;



}
public class BgSwitcher : MiniGameInputController
{

    public List<Switcher> switchers;
  
     [Space(10)]
    public BgEventSystem onClick;

    bool canPlay = true;

    /// <summary>
    /// Time.time at which each switcher's current move ends; taps before then are ignored. Example:
    /// animationDuration 0.5 tapped at 2.0 stays busy until 2.5.
    /// </summary>
    Dictionary<Switcher, float> busyUntil = new Dictionary<Switcher, float>();

    /// <summary>
    /// True steps up. It is shared by all switchers, so one switcher reaching an end also reverses
    /// the next step of the others.
    /// </summary>
    bool direction;
    private void Awake()
    {
        direction = true;
    }

    public void CanPlay(bool state)
    {
        canPlay = state;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        // Returns before base.Pressed, so the base class is not told about taps while play is off
        // or nothing was hit.
        if (!canPlay || hitObject.transform == null)
            return;
        base.Pressed(position, hitObject);
        for (int i = 0; i < switchers.Count; i++)
        {
            if (switchers[i].coll.gameObject == hitObject.transform.gameObject)
            {
                OnTap(switchers[i]);
            }

        }
    }
   
    void OnTap(Switcher obj)
    {
        float until;
        if (busyUntil.TryGetValue(obj, out until) && Time.time < until)
            return;
        busyUntil[obj] = Time.time + obj.animationDuration;
        CallReactionOnClick();
        StartCoroutine(MoveObj(obj));
    }
    void CallReactionOnClick()
    {
        if (onClick != null)
        {
            for (int i = 0; i < onClick.events.Length; i++)
            {
                if (onClick.events[i].reactionId != null)
                {
                    for (int k = 0; k < onClick.events[i].reactionId.Length; k++)
                    {
                        // Invokes every id of every event with Normal completion; events with a
                        // null id array are skipped.
                        ReactionController.instance.InvokeReaction(onClick.events[i].reactionId[k], ReactionObject.CompletionType.Normal);

                    }
                }
            }
        }
    }

    IEnumerator MoveObj(Switcher obj)
    {
        // The direction flips before stepping. With segments 4 the counter goes 0, 1, 2, 3, then
        // 2, 1, 0, then 1 again.
        if(obj.currSegment== obj.segments-1)
        {
            direction = false;
        }
        if(obj.currSegment==0  && direction==false)
        {
            direction = true;
        }

        
        if (direction)
        {
            obj.currSegment++;
        }
        else
        {
            obj.currSegment--;
        }

        if (obj.eventsOnSegment != null && obj.currSegment < obj.eventsOnSegment.Count && obj.currSegment >= 0)
            obj.eventsOnSegment[obj.currSegment].Invoke();

        Vector3 start = obj.obj.transform.localPosition;
        // Step size comes from the y span only, and the move is relative to the current position.
        // Example: a span of 3 with segments 3 moves 1 unit.
        float dist = Mathf.Abs(obj.startPos.y - obj.endPos.y)/obj.segments;
        Vector3 target = new Vector3(start.x, start.y + dist, start.z);
        if (!direction)
        {
            target = new Vector3(start.x, start.y - dist, start.z);
        }
        float curr_time = 0;
        while (curr_time < obj.animationDuration)
        {
            curr_time += Time.deltaTime;
            // Vector3.Lerp clamps the factor, so overshooting time on the last frame lands exactly
            // on target.
            obj.obj.transform.localPosition = Vector3.Lerp(start, target, curr_time / obj.animationDuration);
            yield return null;
        }
        CheckWin();
    }

    void CheckWin()
    {
        for (int i = 0; i < switchers.Count; i++)
        {
            if (switchers[i].currSegment != switchers[i].finalSegment)
            {
                return;
            }

        }
        CompleteMinigame();

        
    }

    public void CompleteMinigame()
    {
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

            // Here includeEvents only logs a message before finishing.
            if (includeEvents)
            {
                Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
            }

            MinigameController.instance.Finish();
        }
    }
}
