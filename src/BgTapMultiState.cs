/*
 * Runs a puzzle of buttons, each cycling its State through a set of objects, plus optional extra
 * objects per state, and wrapping back to the first. A tap on a button advances it either at once
 * or by cross-fading with BgSpriteFader. Check and WinCheck then compare states with correctState,
 * and when all match, onFinish fires and the controller is told the minigame ended. After an
 * accepted tap, canClick is set again only when a check finds a mismatch, so taps are ignored
 * while a change is in progress.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Serialization;
using MyBox;
using System;
using Firebase.Analytics;

public class BgTapMultiState : MiniGameInputController
{
    [Serializable]
    public struct AdditionalObj
    {
        public GameObject[] objOfState;
    }
    [Serializable]
    public struct State
    {
        public Collider2D button;
        public GameObject[] state;
        public AdditionalObj[] additionalState;
        
        [Space]
        public int correctState;
        /// <summary>
        /// Set in Start to the index of the first active state object, else left at 0. State is a
        /// struct, so it is always written through the array element, never a local copy.
        /// </summary>
        [HideInInspector] public int currentState;
    }

    public bool canPlay;


    bool canClick = true;

    public bool fadeBetweenStates;
    [ConditionalField("fadeBetweenStates", false)]
    public float fadeDuration = .5f;

    public State[] obj;

    public bool CanPlay {
        get {
            return canPlay;
        }
        set {
            canPlay = value;
        }
    }

    [Space]
    public BgEventSystem onClick;
    public BgEventSystem onFinish;


    void Start()
    {
        for (int i = 0; i < obj.Length; i++)
        {
            for (int k = 0; k < obj[i].state.Length; k++)
            {
                if (obj[i].state[k].activeSelf)
                {
                    obj[i].currentState = k;
                    break;
                }
            }
        }
        canClick = true;
    }
    public override void Pressed(UnityEngine.Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!canPlay) return;
        if (!canClick) return;

        // Cleared before the search and restored below when no button matched; otherwise it stays
        // false until Check.
        canClick = false;
        for (int i = 0; i < obj.Length; i++)
        {
            if (obj[i].button == hitObject.collider)
            {
                onClick.InvokeEvents();
                Change(i);
                return;
            }
        }
        canClick = true;
    }

    void Change(int id)
    {
        List<GameObject> fromTo = new List<GameObject>();
        List<GameObject> toFrom = new List<GameObject>();

        fromTo.Add(obj[id].state[obj[id].currentState]);
        // Extra objects are used only when additionalState has one entry per state.
        if (obj[id].additionalState != null && obj[id].additionalState.Length == obj[id].state.Length)
            fromTo.AddRange(obj[id].additionalState[obj[id].currentState].objOfState);

        obj[id].currentState++;
        // Wraps: with 3 states, state 2 advances to 3, which resets to 0.
        if (obj[id].currentState == obj[id].state.Length)
        {
            obj[id].currentState = 0;
        }
        
        toFrom.Add(obj[id].state[obj[id].currentState]);
        if (obj[id].additionalState != null && obj[id].additionalState.Length == obj[id].state.Length)
            toFrom.AddRange(obj[id].additionalState[obj[id].currentState].objOfState);

        if (fadeBetweenStates)
        {
            StartCoroutine(Fade(fromTo, toFrom, id));
        }
        else
        {
            for (int i = 0; i < fromTo.Count; i++)
            {
                fromTo[i].SetActive(false);
            }
            for (int i = 0; i < toFrom.Count; i++)
            {
                toFrom[i].SetActive(true);
            }
            Check(id);
        }
    }
    
    IEnumerator Fade(List<GameObject> toInactive, List<GameObject> toActivate, int id)
    {
        BgSpriteFader fader;

        for (int i = 0; i < toActivate.Count; i++)
        {
            // Incoming objects are activated first so they can fade in; outgoing ones are disabled
            // by their fader after fading out.
            toActivate[i].SetActive(true);
        }



        for (int i = 0; i < toInactive.Count; i++)
        {
            // Faders are added on first use and reused on later taps.
            if (toInactive[i].GetComponent<BgSpriteFader>() == null)
                fader = toInactive[i].AddComponent<BgSpriteFader>();
            else
                fader = toInactive[i].GetComponent<BgSpriteFader>();
            fader.fadeOutDuration = fadeDuration;
            fader.fadeChildren = true;
            fader.disableAfterFadeOut = true;
            fader.FadeOut(false);
        }

        for (int i = 0; i < toActivate.Count; i++)
        {
            if (toActivate[i].GetComponent<BgSpriteFader>() == null)
                fader = toActivate[i].AddComponent<BgSpriteFader>();
            else
                fader = toActivate[i].GetComponent<BgSpriteFader>();
            fader.fadeInDuration = fadeDuration;
            fader.fadeChildren = true;
            fader.FadeIn(false);
        }

        // Check waits for the whole fade before testing the result.
        yield return new WaitForSeconds(fadeDuration);

        Check(id);
    }

    void Check(int id)
    {
        // Rejects early on the changed button before scanning all of them.
        if (obj[id].correctState != obj[id].currentState)
        {
            
            canClick = true;
            return;
        }
        WinCheck ();
    }

    void WinCheck()
    {
        for (int i = 0; i < obj.Length; i++)
        {
            if (obj[i].currentState != obj[i].correctState)
            {
                canClick = true;
                return;
            }
        }
        onFinish.InvokeEvents();
        // Relies on UnityEngine.Object converting to bool, so this only checks that the component
        // exists. canClick stays false after a win.
        if (GetComponent<MinigameObject>() == true)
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

             // includeEvents fires onFinish before the controller finishes.
             if (includeEvents)
             {
                 onFinish.InvokeEvents();
             }

             MinigameController.instance.Finish();
         }
     }
 }
