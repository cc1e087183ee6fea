/*
 * Fades the alpha of this object's SpriteRenderer and, when fadeChildren is set, of each
 * SpriteRenderer beneath it. FadeIn, FadeOut and SetSpriteAlpha each stop running coroutines and
 * rebuild the children list with each renderer's starting alpha. They then start a coroutine that
 * lerps toward the target every frame. Fade records its direction in currentState so that
 * OnDisable can snap to the end value, because Unity stops coroutines on disable. On an inactive
 * object FadeIn and FadeOut apply the end value at once when fadeWhenInactive is set and otherwise
 * do nothing. SetSpriteAlpha then does nothing at all.
 */
using System.Collections;
using System.Collections.Generic;
using MyBox;
using UnityEngine;

public class BgSpriteFader : MonoBehaviour {
	public bool 		fadeChildren          = true;
	
	[ConditionalField("fadeChildren")]
	public bool 		fadeInactiveChildren;
	
	[Range(0f, 1f)]
	public float       fadeInAlpha           = 1f;
	
	public bool 		disableAfterFadeOut;
	
	// FADE IN
	
	[Header("Fade In Options")]
	
	public float 		fadeInDuration;
	public bool 		fadeWhenInactive;
	
	// FADE OUT
	[Header("Fade Out Options")]
	public float       fadeOutDuration;
	[Range(0f, 1f)]
	public float       fadeOutAlpha;
	
	
	/// <summary>
	/// Set to FadeIn or FadeOut only while Fade runs; FadeToSpecificValue never changes it.
	/// </summary>
	enum State { FadeIn, FadeOut, Idle }
	State currentState = State.Idle;
	
	/// <summary>
	/// Holds one renderer and the alpha its fade starts from, so each child lerps from its own
	/// value.
	/// </summary>
	struct Child {
		public SpriteRenderer 	spriteRenderer;
		public float 			startAlpha;
	}
	
	List<Child> 				children = new List<Child>();
	/// <summary>
	/// Scratch list filled from GetComponentsInChildren and then copied into children; it is
	/// cleared before each fill.
	/// </summary>
	List<SpriteRenderer> srCh = new List<SpriteRenderer>();

	SpriteRenderer renderer;

	void Awake ( ) {
		renderer = GetComponent<SpriteRenderer>();
	}

	void OnDisable ( ) {
		// Without fadeWhenInactive, a fade cut off by disabling stays at whatever alpha it had
		// reached.
		if (!fadeWhenInactive)
			return;
		
		if (currentState == State.FadeIn)
			FadeInstant(true);
		else if (currentState == State.FadeOut)
			FadeInstant(false);
		
	}

	public void SetMaskInteractionVisibleInsideMask(SpriteRenderer sr)
	{
		sr.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
	}

	public void SetMaskInteractionVisibleOutsideMask(SpriteRenderer sr)
	{
		sr.maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
	}

	public void SetMaskInteractionVisibleNone(SpriteRenderer sr)
	{
		sr.maskInteraction = SpriteMaskInteraction.None;
	}
	
	public void FadeIn ( bool startFromCurrentAlpha = false ) {

		if(renderer == null){
			renderer = GetComponent<SpriteRenderer>();
		}

		// Fails only when there is no own renderer and nothing else to fade. A child count above
		// zero passes even if no child has a SpriteRenderer.
		if(renderer == null && (transform.childCount == 0 || fadeChildren == false)){
			Debug.LogError("BG: BgSpriteFader doesn't have SpriteRenderer attached! - " + this.gameObject.name);
			return;
		}
		
		StopAllCoroutines();

		if(fadeChildren){
			children.Clear();
			srCh.Clear();
			// The result includes this object's own renderer, so with fadeChildren set it is
			// written both through renderer and as a child each frame, with the same values.
			srCh.AddRange(GetComponentsInChildren<SpriteRenderer>(fadeInactiveChildren));

			for(int i = 0; i < srCh.Count; i++){
				// Children start at 0 unless startFromCurrentAlpha is set, in which case they
				// start at their present alpha.
				children.Add(new Child() { spriteRenderer = srCh[i], startAlpha = startFromCurrentAlpha ? srCh[i].color.a : 0f });
			}	
		}

		renderer = GetComponent<SpriteRenderer>();

		// A coroutine cannot start on an inactive object, hence the activeInHierarchy check and
		// the instant fallback.
		if (gameObject.activeInHierarchy)
			StartCoroutine(Fade(true, startFromCurrentAlpha));
		else if (fadeWhenInactive)
			FadeInstant(true);
	}
	
	public void SetSpriteAlpha ( float val ) {
		if(renderer == null){
			renderer = GetComponent<SpriteRenderer>();
		}

		if(renderer == null && (transform.childCount == 0 || fadeChildren == false)){
			Debug.LogError("BG: BgSpriteFader doesn't have SpriteRenderer attached! - " + this.gameObject.name);
			return;
		}
		
		StopAllCoroutines();

		if(fadeChildren){
			children.Clear();
			srCh.Clear();
			srCh.AddRange(GetComponentsInChildren<SpriteRenderer>(fadeInactiveChildren));

			for(int i = 0; i < srCh.Count; i++){
				// Unlike FadeIn and FadeOut, children here always start from their current alpha.
				children.Add(new Child() { spriteRenderer = srCh[i], startAlpha = srCh[i].color.a });
			}	
		}

		renderer = GetComponent<SpriteRenderer>();
		
		if (gameObject.activeInHierarchy)
			StartCoroutine(FadeToSpecificValue(val));
	}
	
	
	public void FadeOut ( bool startFromCurrentAlpha = false ) {

		if(renderer == null){
			renderer = GetComponent<SpriteRenderer>();
		}

		if(renderer == null && (transform.childCount == 0 || fadeChildren == false)){
			Debug.LogError("BG: BgSpriteFader doesn't have SpriteRenderer attached! - " + this.gameObject.name);
			return;
		}

		StopAllCoroutines();

		if(fadeChildren){
			children.Clear();
			srCh.Clear();
			srCh.AddRange(GetComponentsInChildren<SpriteRenderer>(fadeInactiveChildren));

			for(int i = 0; i < srCh.Count; i++){
				children.Add(new Child() { spriteRenderer = srCh[i], startAlpha = startFromCurrentAlpha ? srCh[i].color.a : 1f });
			}	
		}

		renderer = GetComponent<SpriteRenderer>();
		
		if (gameObject.activeInHierarchy)
			StartCoroutine(Fade(false, startFromCurrentAlpha));
		else if (fadeWhenInactive)
			FadeInstant(false);
	}

	/// <summary>
	/// The target picks the duration. A target below the own renderer's alpha uses fadeInDuration,
	/// and any other target uses fadeOutDuration. For example, going from 1 to 0.4 takes
	/// fadeInDuration. Without an own renderer the start is 0, so any target takes the second
	/// branch.
	/// </summary>
	private IEnumerator FadeToSpecificValue ( float alphaValue ) {
		
		float elapsed 	= .0f;
		
		// Let's see whether number is lower or higher, so we can decide whether we're fading in or out. If is equal, higher is assumed.
		float startingAlpha = 0;
			
		if (renderer != null)
			startingAlpha = renderer.color.a;


		if(alphaValue <  startingAlpha){
			// The <= test makes the loop run at least once. With a duration of 0, elapsed/0 is
			// infinite and Lerp clamps it, so the target is set in one frame.
			while (elapsed <= fadeInDuration) {
				elapsed					+= Time.deltaTime;
				if (renderer != null)
					renderer.color 		= new Color(renderer.color.r, renderer.color.g, renderer.color.b, Mathf.Lerp(startingAlpha, alphaValue, elapsed / fadeInDuration));

				if (fadeChildren) {
					foreach (Child child in children) {
						child.spriteRenderer.color = new Color(child.spriteRenderer.color.r, child.spriteRenderer.color.g, child.spriteRenderer.color.b, Mathf.Lerp(child.startAlpha, alphaValue, elapsed / fadeInDuration));
					}
				}

				yield return new WaitForEndOfFrame();
			}

		}else{
			while (elapsed <= fadeOutDuration) {
				elapsed					+= Time.deltaTime;
				if (renderer != null)
					renderer.color 		= new Color(renderer.color.r, renderer.color.g, renderer.color.b, Mathf.Lerp(startingAlpha, alphaValue, elapsed / fadeOutDuration));

				if (fadeChildren) {
					foreach (Child child in children) {
						child.spriteRenderer.color = new Color(child.spriteRenderer.color.r, child.spriteRenderer.color.g, child.spriteRenderer.color.b, Mathf.Lerp(child.startAlpha, alphaValue, elapsed / fadeOutDuration));
					}
				}
				
				yield return new WaitForEndOfFrame();
			}	
		}
	}

	public void SetFadeInAlpha(float value)
	{
		// Fade reads fadeInAlpha and fadeOutAlpha every frame, so calling these setters mid-fade
		// moves the running fade's target.
		fadeInAlpha = value;
	}
	
	public void SetFadeOutAlpha(float value)
	{
		fadeOutAlpha = value;
	}
	
	/// <summary>
	/// Each frame sets alpha to Lerp(start, target, elapsed / duration). For example, with
	/// fadeInDuration 0.5 and fadeInAlpha 0.8 from 0, the alpha is 0.4 after 0.25 s.
	/// </summary>
	private IEnumerator Fade ( bool FadeIn, bool startFromCurrentAlpha ) {
		
		if (FadeIn)
			currentState	= State.FadeIn;
		else
			currentState	= State.FadeOut;
		
		float elapsed 		= .0f;
		
		float startingAlpha;
		
		if (FadeIn) {

			// The start is 0 for a fade in, or 1 for a fade out, unless startFromCurrentAlpha is
			// set. That flag reads only the own renderer; children use the startAlpha captured
			// when the list was built.
			startingAlpha = 0f;

			if (startFromCurrentAlpha) {
				if (renderer != null)
					startingAlpha = renderer.color.a;
			}
			
			while (elapsed <= fadeInDuration) {
				elapsed					+= Time.deltaTime;
				if (renderer != null)
					renderer.color 		= new Color(renderer.color.r, renderer.color.g, renderer.color.b, Mathf.Lerp(startingAlpha, fadeInAlpha, elapsed / fadeInDuration));
				
				if (fadeChildren) {
					foreach (Child child in children) {
						if (child.spriteRenderer != null){
							child.spriteRenderer.color = new Color(child.spriteRenderer.color.r, child.spriteRenderer.color.g, child.spriteRenderer.color.b, Mathf.Lerp(child.startAlpha, fadeInAlpha, elapsed / fadeInDuration));
						}
					}
					
				}
				
				yield return new WaitForEndOfFrame();
			}
			
		} else {

			startingAlpha = 1f;

			if (startFromCurrentAlpha) {
				if (renderer != null)
					startingAlpha = renderer.color.a;
			}
			
			while (elapsed <= fadeOutDuration) {
				elapsed					+= Time.deltaTime;
				if (renderer != null)
					renderer.color 		= new Color(renderer.color.r, renderer.color.g, renderer.color.b, Mathf.Lerp(startingAlpha, fadeOutAlpha, elapsed / fadeOutDuration));
				
				if (fadeChildren) {
					foreach (Child child in children) {
						child.spriteRenderer.color = new Color(child.spriteRenderer.color.r, child.spriteRenderer.color.g, child.spriteRenderer.color.b, Mathf.Lerp(child.startAlpha, fadeOutAlpha, elapsed / fadeOutDuration));
					}
				}
				
				yield return new WaitForEndOfFrame();
			}

			// Deactivation happens only after a fade out runs to its end, never after a fade in.
			if (disableAfterFadeOut)
				gameObject.SetActive(false);
		}
		
		// Reached only when the loop completes. A fade stopped by StopAllCoroutines leaves the
		// state to the next Fade, which sets its own.
		currentState		= State.Idle;

	}
	
	/// <summary>
	/// Writes the end alpha directly through the children list built by the latest FadeIn, FadeOut
	/// or SetSpriteAlpha call, and marks the state Idle.
	/// </summary>
	void FadeInstant ( bool FadeIn ) {
		
		currentState		= State.Idle;
		
		if (FadeIn) {
			
			if (renderer != null)
				renderer.color 		= new Color(renderer.color.r, renderer.color.g, renderer.color.b, fadeInAlpha);
			
			if (fadeChildren) {

				foreach (Child child in children) {
					if (child.spriteRenderer != null)
						child.spriteRenderer.color = new Color(child.spriteRenderer.color.r, child.spriteRenderer.color.g, child.spriteRenderer.color.b, fadeInAlpha);
				}
				
			}
			
		} else {
			
			if (renderer != null)
				renderer.color 		= new Color(renderer.color.r, renderer.color.g, renderer.color.b, fadeOutAlpha);
			
			if (fadeChildren) {
				
				foreach (Child child in children) {
					if (child.spriteRenderer != null)
						child.spriteRenderer.color = new Color(child.spriteRenderer.color.r, child.spriteRenderer.color.g, child.spriteRenderer.color.b, fadeOutAlpha);
				}
			}

			if (disableAfterFadeOut)
				gameObject.SetActive(false);
		}
	}
}
