/*
 * Fades a PlayableDirector's animation in or out by moving it onto a second output whose weight is
 * ramped over fadeTime seconds. FadeInTimeLine first rewires the graph's first animation output
 * into that second output, so a fade-out only runs after a fade-in has created it. Requests are
 * stored as flags and started in the next Update, each as its own coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

[RequireComponent(typeof(PlayableDirector))]
public class BgFadeOutTrack : MonoBehaviour
{
    public float fadeTime = 2.0f; //2 second faded track.s
    public bool startFadeOut;
    public bool startFadeIn;

    private PlayableDirector playableDirector;
    private UnityEngine.Animations.AnimationPlayableOutput output;

    void OnEnable()
    {
        playableDirector = GetComponent<PlayableDirector>();
    }

    void UpdateDirector()
    {
        if (playableDirector.playableGraph.IsValid())
        {
            UnityEngine.Animations.AnimationPlayableOutput animationOuput = 
                (UnityEngine.Animations.AnimationPlayableOutput)playableDirector.playableGraph.GetOutputByType<UnityEngine.Animations.AnimationPlayableOutput>(0);

            if (animationOuput.IsOutputValid() && animationOuput.GetTarget() != null)
            {
                // The original output loses its source and target and the new one takes both,
                // starting at weight 0 so nothing shows until the fade-in raises it.
                output = UnityEngine.Animations.AnimationPlayableOutput.Create(playableDirector.playableGraph, "fake", animationOuput.GetTarget());
                UnityEngine.Playables.Playable playable = animationOuput.GetSourcePlayable();
                System.Int32 port = animationOuput.GetSourceOutputPort();
                animationOuput.SetSourcePlayable(UnityEngine.Playables.Playable.Null);
                output.SetSourcePlayable(playable, port);
                output.SetSourceInputPort(port);
                output.SetWeight(0f);
                animationOuput.SetTarget(null);
            }
        }
    }

    void Update()
    {
        if (startFadeOut)
        {
            startFadeOut = false;
            
            if (output.IsOutputValid())
            {
                StartCoroutine(FadeOut());
            }
        }

        if (startFadeIn)
        {
            startFadeIn = false;
            
            if (output.IsOutputValid())
            {
                StartCoroutine(FadeIn());                
            }
        }
    }

    IEnumerator FadeOut()
    {
        for (float t = 0.0f; t < fadeTime; t += Time.deltaTime)
        {
            // Weight falls from 1 toward 0; e.g. with fadeTime 2 and t 0.5 the factor is 0.75. The
            // director is stopped once the time runs out.
            float factor = 1.0f - Mathf.Clamp01(t / fadeTime);
            output.SetWeight(factor);
            yield return null;
        }
        
        playableDirector.Stop();
    }

    IEnumerator FadeIn()
    {
        for (float t = 0.0f; t < fadeTime; t += Time.deltaTime)
        {
            float factor = 0.0f + Mathf.Clamp01(t / fadeTime);
            if (output.IsOutputValid())
            {
                output.SetWeight(factor);
            }

            yield return null;
        }

        if (output.IsOutputValid())
        {
            // Ends at full weight, since the last loop step stops short of 1.
            output.SetWeight(1.0f);
        }
    }

    /// <summary>
    /// Icons animation with fadeout
    /// </summary>
    public void FadeOutTimeline(float fadeOutTime)
    {
        fadeTime = fadeOutTime;
        startFadeOut = true;
    }

    /// <summary>
    /// Icons animation with fade in
    /// </summary>
    public void FadeInTimeLine(float fadeInTime)
    {
        fadeTime = fadeInTime;
        UpdateDirector();
        startFadeIn = true;
    }
    
    /// <summary>
    /// Swaps in the new asset and rebuilds the graph before rewiring, reusing the current fadeTime.
    /// </summary>
    public void FadeInTimeLine(PlayableAsset pa)
    {
        playableDirector.playableAsset = pa;
        playableDirector.RebuildGraph();

        FadeInTimeLine(fadeTime);
    }
}
