/*
 * Plays a sound whenever the SkeletonAnimation on this object fires the Spine event named by
 * spineAnimationKey. The sound is the SoundItem member named by soundName, parsed once in Start,
 * and "spray_on" is followed half a second later by the rag cleaning sound.
 */
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BGSpineEventController : MonoBehaviour
{
    [SpineEvent()]
    public string spineAnimationKey = "footstep";
    public string soundName = "";
    private SoundItem soundItem;

    void Start()
    {
        // Enum.Parse throws when soundName names no SoundItem member, so soundName must be set
        // even on objects without a skeleton, since the parse runs before that check.
        soundItem = (SoundItem)System.Enum.Parse(typeof(SoundItem), soundName);

        SkeletonAnimation skeletonAnimation = GetComponent<SkeletonAnimation>();

        if (skeletonAnimation == null)
            return;
        skeletonAnimation.AnimationState.Event += HandleEvent;
        skeletonAnimation.AnimationState.Start   += delegate { return; };
        skeletonAnimation.AnimationState.End   += delegate { return; };        
    }

    void HandleEvent(TrackEntry trackEntry, Spine.Event e)
    {
        Debug.Log("Triggered spine event " + e.Data.Name);
        if (e.Data.Name == spineAnimationKey)
        {
            if (SoundManager.instance)
            {
                StartCoroutine(PlaySoundCoroutine());
                Debug.Log("Playing sound: " + soundName);
            }           
        }
        
    }

    /// <summary>
    /// HandleEvent passes no arguments, so the optional delay is skipped.
    /// </summary>
    IEnumerator PlaySoundCoroutine(bool delay = false, float delayTime = 0)
    {
        if (delay)
        {
            yield return new WaitForSeconds(delayTime);
        }

        SoundManager.instance.PlaySound(soundItem);

        if(soundName.Equals("spray_on"))
        {
            yield return new WaitForSeconds(0.5f);
            SoundManager.instance.PlaySound(SoundItem.rag_cleaning);
        }
    }
}
