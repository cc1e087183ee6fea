/*
 * Maps string ids set in the Inspector to SoundManager clips and forwards play, stop, fade-in and
 * fade-out requests after each entry's delay. Every public method scans animSounds in order and
 * takes the first entry whose id matches. It then starts a coroutine on this component that waits
 * that entry's delay and calls the matching SoundManager method; when nothing matches, it only
 * logs an error. SoundManager.instance is read after the wait, so it must exist by then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimationSounds : MonoBehaviour
{
    /// <summary>
    /// Lookups stop at the first matching animSoundID, so a later entry with the same id is never
    /// reached.
    /// </summary>
    public List<AnimSound> animSounds;

    public void PlaySound(string soundId)
    {
        for(int i=0;i<animSounds.Count;i++)
        {
            if(soundId==animSounds[i].animSoundID)
            {
                // Each call starts an independent coroutine, so two calls within the delay queue
                // two plays; for example, delay 0.2, loop off and volume 0.8 plays the clip once
                // at 0.8 after 0.2 s.
                StartCoroutine(InvokeSoundWithDelay(animSounds[i].delay,animSounds[i].soundItem,animSounds[i].loopSound,animSounds[i].soundVolume));
                return;
            }
        }
        Debug.LogError("anim sound not found");
    }

    public void StopSound(string soundId)
    {
        for (int i = 0; i < animSounds.Count; i++)
        {
            if (soundId == animSounds[i].animSoundID)
            {
                StartCoroutine(InvokeStopWithDelay(animSounds[i].delay,animSounds[i].soundItem));
                return;
            }
        }
        Debug.LogError("anim sound not found");
    }

    public void FadeInSound(string soundId)
    {
        for (int i = 0; i < animSounds.Count; i++)
        {
            if (soundId == animSounds[i].animSoundID)
            {
                StartCoroutine(InvokeFadeInWithDelay(animSounds[i].delay,animSounds[i].soundItem,animSounds[i].fadeLength,animSounds[i].loopSound,animSounds[i].soundVolume));
                return;
            }
        }
        Debug.LogError("anim sound not found");
    }

    public void FadeOutSound(string soundId)
    {
        for (int i = 0; i < animSounds.Count; i++)
        {
            if (soundId == animSounds[i].animSoundID)
            {
                // No volume is passed, so the fade starts from whatever volume the source has when
                // the delay ends.
                StartCoroutine(InvokeFadeOutWithDelay(animSounds[i].delay,animSounds[i].soundItem,animSounds[i].fadeLength));
                return;
            }
        }
        Debug.LogError("anim sound not found");
    }

    private IEnumerator InvokeSoundWithDelay(float delay,SoundItem item,bool loop,float volume)
    {
        yield return new WaitForSeconds(delay);
        SoundManager.instance.PlaySound(item,loop,volume);
    }

    private IEnumerator InvokeStopWithDelay(float delay,SoundItem item)
    {
        yield return new WaitForSeconds(delay);
        SoundManager.instance.StopSound(item);
    }

    private IEnumerator InvokeFadeInWithDelay(float delay,SoundItem item,float fadeTime,bool loop,float volume)
    {
        yield return new WaitForSeconds(delay);
        SoundManager.instance.FadeInSound(item,fadeTime,loop,volume);
    }

    private IEnumerator InvokeFadeOutWithDelay(float delay,SoundItem item,float fadeTime)
    {
        yield return new WaitForSeconds(delay);
        SoundManager.instance.FadeOutSound(item,fadeTime);
    }

    [System.Serializable]
    public class AnimSound
    {
        public string animSoundID;
        public SoundItem soundItem;
        public float delay;
        public float fadeLength;
        public bool loopSound;
        public float soundVolume = 1f;
        public bool folded = true;
    }
}
