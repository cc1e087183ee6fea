/*
 * Holds a dialogue as an asset with ordered lines, finish actions and character animation changes,
 * plus the serializable classes describing them. Lines are used in list order: GetDialogueLine
 * returns the first line not yet done, and FinishDialogueLine marks it done. The dialogue itself
 * becomes done only on the call after the last line is finished. Awake and ReloadText copy text
 * from each line's linked ScriptableText.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MyBox;

[CreateAssetMenu(fileName = "Dialogue", menuName = "ScriptableObjects/New Dialogue", order = 7)]
public class BgDialogue : ScriptableObject
{
    public bool isDone;
    [Space(10)]
    public List<OverrideAction> dialogueFinishActions;
    [Space(10)]
    public List<CharacterAnimationChange> onFinishAnimations;
    [Space(10)]
    public List<DialogueSequence> sequences;

    public void Awake()
    {
        // Lines without a ScriptableText keep their inline text.
        foreach(DialogueSequence sequence in sequences)
        {
            if(sequence.scriptableText != null)
                sequence.text = sequence.scriptableText.textData;
        }
    }

    public void ReloadText()
    {
        foreach (DialogueSequence sequence in sequences)
        {
            if (sequence.scriptableText != null)
                sequence.text = sequence.scriptableText.textData;
        }
    }

    /// <summary>
    /// Returns null when the list is empty or every line is done.
    /// </summary>
    public DialogueSequence GetDialogueLine()
    {
        DialogueSequence result = null;
        foreach(DialogueSequence sequence in sequences)
        {
            if (!sequence.isDone)
            {
                result = sequence;
                break;
            }
        }
        return result;
    } 

    public void FinishDialogueLine()
    {
        if (!isDone)
        {
            foreach (DialogueSequence sequence in sequences)
            {
                if (!sequence.isDone)
                {
                    sequence.isDone = true;
                    return;
                }
            }
            isDone = true;
        }
    }

    public void SaveChanges()
    {
    }
}

[Serializable]
public class DialogueSequence
{
    public DialogueSide side;
    public BgDayController.Characters character;
    public Sprite speakerImage;
    public UnityEngine.AddressableAssets.AssetReference speakerImageAsset;
		public bool flipImage;
    public CharacterAnimationChange characterAnimation;
    public ScriptableText scriptableText;
    [TextArea(1, 5)]
    public string text = "";
    /// <summary>
    /// The MyBox ConditionalField attribute shows these fields in the Inspector only while
    /// showOtherSpeaker is true.
    /// </summary>
    [ConditionalField("showOtherSpeaker")]
    public BgDayController.Characters secondCharacter;
    public Sprite secondSpeakerImage;
    public UnityEngine.AddressableAssets.AssetReference secondSpeakerImageAsset;
    [ConditionalField("showOtherSpeaker")] public bool flipSecondImage;
    [ConditionalField("showOtherSpeaker")]
    public CharacterAnimationChange secondCharacterAnimation;
    public bool showOtherSpeaker = true;
    [Space(10)]
    [Header("On Next Dialogue Click:")]
    public OverrideActions overrideAction;
    public bool overridePlayNextLine;
    /// <summary>
    /// Set by FinishDialogueLine and cleared by BgDayController's reset and load routines so the
    /// line plays again.
    /// </summary>
    [Space(20)]
    [ReadOnly]
    public bool isDone;
}

[Serializable]
public class OverrideAction
{
    public OverrideActions dialogueAction;
    /// <summary>
    /// Each setting appears in the Inspector only for the action it applies to; the fade values and
    /// text need overrideSettings.
    /// </summary>
    [ConditionalField("dialogueAction", false, OverrideActions.PLAY_CHARACTER_ANIMATION)]
    public UnityEngine.Playables.PlayableAsset playableAsset;
    [ConditionalField("dialogueAction", false, OverrideActions.PLAY_TRANSITION_SCREEN)]
    public bool overrideSettings = false;
    [ConditionalField("overrideSettings")]
    public float fadeInDelay;
    [ConditionalField("overrideSettings")]
    public float fadeInDuration;
    [ConditionalField("overrideSettings")]
    public float fadeoutDelay;
    [ConditionalField("overrideSettings")]
    public float fadeOutDuration;
    [ConditionalField("overrideSettings")]
    public string transitionText;
    [ConditionalField("dialogueAction", false, OverrideActions.START_UPGRADE)]
    public string upgradeable = "";
}

[Serializable]
public class CharacterAnimationChange
{
    public BgDayController.Characters character;
    public UnityEngine.Playables.PlayableAsset characterAnimation;
    public UnityEngine.Playables.DirectorWrapMode warpMode;
    public float fadeInDuration;
}
