/*
 * Controls the alpha of a Spine SkeletonAnimation on the same object. Inspector edits to
 * spineAlphaVal apply at once through OnValidate. With startInvisible set, each enable zeroes
 * alpha 0.1 s later, which overrides any alpha set during that gap. FadeIn and FadeOut share one
 * coroutine handle, so starting one stops the other. FadeInSpine waits fadeInDelay in an untracked
 * coroutine and then calls FadeIn, so a FadeOut started during that delay is cut off when it ends.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections;

public class BgSpineAlphaControl : MonoBehaviour {
	
	[Range(0, 1)]
	public float spineAlphaVal = 1;
	
	private SkeletonAnimation 		skeletonAnimation;
	
	private IEnumerator   fadeCorutine;
	
	public bool 			startInvisible;
	
	// FADE
	
	public float fadeInDelay;
	
	public float fadeInDuration;
	
	private void Awake(){
		if(skeletonAnimation == null){
			// The cached skeletonAnimation is used by SetAlphaValue, PlaySpineAnimation and
			// LateFade; they rely on Awake having run first.
			skeletonAnimation	= this.GetComponent<SkeletonAnimation> ();
		}
		
	}
	
	[ExecuteInEditMode]
	private void OnValidate(){
		if(GetComponent<SkeletonAnimation>() != null && GetComponent<SkeletonAnimation>().skeleton != null){
			GetComponent<SkeletonAnimation>().skeleton.A = spineAlphaVal;
		}
	}
	
	public void SetAlphaValue(float alphaValue){
		 skeletonAnimation.skeleton.A = alphaValue;
	}
	
	void OnEnable () {
		StartCoroutine(LateOnEnable());
	}
	
	private IEnumerator LateOnEnable () {
		yield return new WaitForSeconds(0.1f);
		if(startInvisible == true){
			if(this.GetComponent<SkeletonAnimation>() != null && this.GetComponent<SkeletonAnimation>().skeleton != null){
				GetComponent<SkeletonAnimation>().skeleton.A = 0;
			}
		}
	}
	
	public void FadeInSpine(){
		StartCoroutine(FadeinSpineCo());
	}

	private IEnumerator FadeinSpineCo(){
		yield return new WaitForSeconds(fadeInDelay);
		FadeIn(fadeInDuration);
	}

	public void PlaySpineAnimation(string animationName){
		// Replays with the component's current loop, playOnAwake, skin, mask interaction and time
		// scale, changing only the animation name.
		skeletonAnimation.PlayCustomSpineAnimation(false,0,0,0,false,skeletonAnimation.loop,skeletonAnimation.playOnAwake,animationName
				,skeletonAnimation.initialSkinName,skeletonAnimation.maskInteraction,skeletonAnimation.timeScale);
	}

	public void FadeOut(float duration){
		if(fadeCorutine != null){
			StopCoroutine(fadeCorutine);
		}
		fadeCorutine 		        = LateFade(duration,false);
		StartCoroutine(fadeCorutine);
	}

	public void FadeIn(float duration){
		if(fadeCorutine != null){
			StopCoroutine(fadeCorutine);
		}
		fadeCorutine 		        = LateFade(duration,true);
		StartCoroutine(fadeCorutine);
	}
	
	private IEnumerator LateFade (float duration, bool state) {
		float timeStart		= 0;
		float spineAlpha	= 0;
		// The fade always starts from full 0 or 1, not from the current alpha. For example, with a
		// duration of 2 the alpha is about 0.5 after 1 s of frames. The last step overshoots the
		// duration, and Lerp clamps it to the end value. A duration of 0 or less skips the loop
		// and leaves alpha unchanged.
		while(timeStart < duration){
			timeStart		+= Time.deltaTime;
			if(state){
				spineAlpha 		    = Mathf.Lerp(0,1,timeStart/duration);
			}else{
				spineAlpha 		    = Mathf.Lerp(1,0,timeStart/duration);
			}
			skeletonAnimation.skeleton.A	= spineAlpha;
			yield return new WaitForEndOfFrame();
		}
	}
}
