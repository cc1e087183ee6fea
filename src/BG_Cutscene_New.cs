/*
 * Holds cutscene data as assets. BG_Cutscenes_New lists pairs, each linking a main timeline, an
 * idle timeline and a dialogue. A pair may add a black transition, whose fade timings and text sit
 * in a separate BG_Cutscene_Transition_New asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Scriptable object holding cutscene informations includes both cutscene and dialogue
/// </summary>
[CreateAssetMenu(fileName = "New_Cutscene", menuName = "ScriptableObjects/New_Cutscene", order = 2)]
public class BG_Cutscenes_New : ScriptableObject
{
    public List<BG_Cutscene_Pair> cutscenePairs;
}

[Serializable]
public class BG_Cutscene_Pair
{
    public PlayableAsset cutsceneAsset;
    public PlayableAsset idleAsset;
    public BgDialogue dialogue;
    public bool playBlackTransition;
    /// <summary>
    /// Shown in the inspector only while playBlackTransition is ticked.
    /// </summary>
    [MyBox.ConditionalField("playBlackTransition")]
    public BG_Cutscene_Transition_New cutsceneTransition;
    
    /// <summary>
    /// Runtime state flags, read-only in the inspector.
    /// </summary>
    [ReadOnly] 
    public bool isPlaying;
    [ReadOnly] 
    public bool isSkiped;
    [ReadOnly] 
    public bool isDone;

}

[CreateAssetMenu(fileName = "New_Cutscene_Transition", menuName = "ScriptableObjects/New_Cutscene_Transition", order = 4)]
public class BG_Cutscene_Transition_New : ScriptableObject
{
    public float fadeInDuration;
    public float fadeInDelay;
    public float fadeOutDuration;
    public float fadeOutDelay;
    
    public string transitionText = "";
}
