/*
 * Inspector data for one tutorial step and its dialog targets. isActive and isDone are runtime
 * state set by BG_TutorialObject and shown read-only; showDelay feeds LateActivateTutorial, and
 * onFinishEvent runs when the step finishes.
 */
using System;
using System.Collections.Generic;
using MyBox;
using UnityEngine;

[System.Serializable]
public class BG_TutorialStep
{
    [ReadOnly]
    public bool isActive = false;
    [ReadOnly]
    public bool isDone = false;
    public bool dontShowInFTU;

    public int tutorialID;
    public float showDelay;

    [TextArea(0, 3)]
    public string text;
    
    public int localizedStringId;
    public ScriptableText localizedText;

    [Tooltip("List Of UI Targets in Tutorial Dialog")]
    public BG_TutorialTarget firstTarget;
    public BG_TutorialTarget secondTarget;

    public BgEvent onFinishEvent;
}

[Serializable]
public class BG_TutorialTarget
{
    public enum TargetLocation
    {
        UI,
        SCENE,
        TARGET_IN_ZZ,
    }

    public BG_TutorialTarget.TargetLocation targetLocation;
    public int targetID;
    public bool useCutout;
    public Vector2 cutoutScaleOffset;
    public bool tapToContinue;

    public bool isZoomTutorial;
    /// <summary>
    /// Shown in the inspector only while isZoomTutorial is set.
    /// </summary>
    [ConditionalField("isZoomTutorial", false)]
    public float blockDuration;

    public Vector2 windowOffset;

}
