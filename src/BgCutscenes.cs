/*
 * Cutscene asset that bundles a timeline, an idle timeline and a dialogue, and starts playback
 * through the shared BgTimelineController instance. PlayCutscene picks one of four controller
 * calls from the two override flags, so fade timings and black-screen text are forwarded only when
 * their flag is set. The overload that takes a PlayableAsset ignores this asset's settings and
 * plays the given timeline with fixed fades.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using MyBox;

[CreateAssetMenu(fileName = "_Cutscene", menuName = "ScriptableObjects/Cutscene", order = 6)]
public class BgCutscenes : ScriptableObject
{
    [Header("Black Transition Screen Setup")]
    public bool overideBlackScreenSettings = false;
    /// <summary>
    /// Shown in the Inspector only while overideBlackScreenSettings is on; otherwise the shorter
    /// controller calls are used and these values are not passed.
    /// </summary>
    [ConditionalField("overideBlackScreenSettings", false)]
    public float fadeInDelay;
    [ConditionalField("overideBlackScreenSettings", false)]
    public float blackScreenFadeInDuration;
    [ConditionalField("overideBlackScreenSettings", false)]
    public float fadeOutDelay;
    [ConditionalField("overideBlackScreenSettings", false)]
    public float blackScreenFadeOutDuration;

    public bool overideBlackScreenText = false;
    [ConditionalField("overideBlackScreenText", false)]
    public string blackScreenText = "";
    [ConditionalField("overideBlackScreenText", false)]
    public ScriptableText blackScreenScriptableText;

    [Header("Cutscene")]
    public PlayableAsset cutsceneAsset;
    public PlayableAsset idleAsset;
    public BgDialogue dialogue;

    public List<CutsceneElement> additinalCutscene;

    public BgDialogue GetCurrentDialogue()
    {
        return dialogue;
    }

    public DialogueSequence GetCurrentDialogueSequence()
    {
        // Requires dialogue to be assigned; the sequence returned is whatever BgDialogue reports
        // as its current line.
        return dialogue.GetDialogueLine();
    }

    #region Play Cutscenes
    public void PlayCutscene()
    {
        if (overideBlackScreenSettings)
        {
            if (overideBlackScreenText)
            {
                // A linked ScriptableText takes precedence over the typed string, and its textData
                // is written back into blackScreenText on this asset.
                if (blackScreenScriptableText != null)
                    blackScreenText = blackScreenScriptableText.textData;

                // Durations come before delays; the trailing true is what sets this call apart
                // from the fixed-value overload below, which sends false.
                BgTimelineController.instance.PlayCutscene(cutsceneAsset, blackScreenFadeInDuration, blackScreenFadeOutDuration, blackScreenText, fadeInDelay, fadeOutDelay, true);
            }
            else
            {
                BgTimelineController.instance.PlayCutscene(cutsceneAsset, blackScreenFadeInDuration, blackScreenFadeOutDuration, fadeInDelay, fadeOutDelay);
            }
        }
        else
        {
            if (overideBlackScreenText)
            {
                if (blackScreenScriptableText != null)
                    blackScreenText = blackScreenScriptableText.textData;

                BgTimelineController.instance.PlayCutscene(cutsceneAsset, blackScreenText);
            }
            else
            {
                BgTimelineController.instance.PlayCutscene(cutsceneAsset);
            }
        }
    }

    public void PlayCutscene(PlayableAsset cutscene)
    {
        // Same argument positions as the override call: 0.3 fade-in, 0.5 fade-out, empty text, no
        // fade-in delay, 0.5 fade-out delay.
        BgTimelineController.instance.PlayCutscene(cutscene, 0.3f, 0.5f, "", 0, 0.5f, false);
    }
    #endregion
}

[System.Serializable]
public class CutsceneElement
{
    public PlayableAsset cutscene;
    public BgDialogue cutsceneDialogue;
    /// <summary>
    /// ReadOnly keeps the flag visible but not editable in the Inspector.
    /// </summary>
    [ReadOnly]
    public bool isDone;
}
