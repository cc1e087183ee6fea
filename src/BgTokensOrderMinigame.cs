/*
 * Sets up the token-ordering game. On Start it fills BgTokenBehaviour's static fields with this
 * game, the curve on the same object and a fresh occupancy list, then adds a BgTokenBehaviour to
 * each starting token. It also maps slots to path points for segment lookup and fires the finish
 * events.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Bezier.BezierAnimation;

public class BgTokensOrderMinigame : MiniGameInputController
{
    public List<BgTokenOrder> start;
    public List<BgTokenOrder> final;
    public Tokens[] tokes;
    public List<BgSlotsOrder> slots;
    private List<BgTokenOrder> current;
    public List<BgEventSystem> onFinish;

    void Start()
    {
        // These fields are static, so every token uses the most recently started game.
        BgTokenBehaviour.game = this;
        BgTokenBehaviour.curve = GetComponent<Bezier.BezierAnimation.BezierCurveTransformAnimation>();

        BgTokenBehaviour.current = new List<BgTokenOrder>();

        SetupTokens();
    }

    void SetupTokens()
    {
        for (int i = 0; i < start.Count; i++)
        {
            if (start[i].token != null)
                start[i].token.AddComponent<BgTokenBehaviour>();

            // Every start entry is copied, empty slots included, so occupancy keeps the start
            // list's order and adjacency.
            BgTokenBehaviour.current.Add(new BgTokenOrder(start[i]));
        }
    }

    public void FinishedGame()
    {
        Debug.Log("ZAVRSIO SAM SE");

        foreach (BgEventSystem def in onFinish)
        {
            def.InvokeEvents();
        }
    }

    public BgBezierSegment GetSegment(GameObject slot1, GameObject slot2)
    {
        BgBezierSegment s = new BgBezierSegment(GetPoint(slot1), GetPoint(slot2));

        // Returns null when either slot has no entry in slots.
        if (s.start == null || s.end == null)
            return null;

        return s;
    }

    BezierCurveTransformPathPoint GetPoint(GameObject slot)
    {

        foreach (BgSlotsOrder s in slots)
        {
            if (s.slot == slot)
                return s.BezierPathPoint;
        }
        return null;
    }

    [Serializable]
    public struct Tokens
    {
        public GameObject token;
        public BgEventSystem[] onPathStart;
        public BgEventSystem[] onPathFinish;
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
                FinishedGame();
            }
            MinigameController.instance.Finish();
        }
    }
}
