/*
 * Runs configured reactions when ReactionController's hint event fires. PlayHint picks each
 * ReactionEvent whose id and completion type match, drops level-bound ones for other levels, and
 * dispatches on reactionType. Most handlers start a coroutine that waits the event's delay, then
 * toggles, animates, plays or stops sounds, sends a message, blocks input or closes zoom zones.
 * InitializeListeners must be called to subscribe, and OnDestroy unsubscribes in play mode.
 * CalculateDelay estimates how long a reaction id takes, and AddReactionEvent appends an event
 * with default settings.
 */
using UnityEngine;
using Spine.Unity;
using Interfaces.InteractableEvents._Events.ActionsToPerform;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;

public class ReactionObject : MonoBehaviour
{
	/// <summary>
	/// Holds the Spine animation name last chosen by InvokeSpineAnimationWithDelay; each run of
	/// that coroutine overwrites it.
	/// </summary>
	private string spineAnimationName;
	/// <summary>
	/// Each hint scans the whole list, so several events sharing an id and completion type all run,
	/// each on its own delay.
	/// </summary>
	public List<ReactionEvent> reactionEvents;

	void OnDestroy()
	{
		// Unsubscribes only in play mode, so edit-mode destruction does not touch
		// ReactionController.instance.
		if (Application.isPlaying)
			RemoveListeners();
	}

	/// <summary>
	/// Each call adds another PlayHint listener to the controller's hint event.
	/// </summary>
	public void InitializeListeners()
	{
		ReactionController.instance.hint.AddListener(PlayHint);
	}

	void RemoveListeners()
	{
		ReactionController.instance.hint.RemoveListener(PlayHint);
	}


	/// <summary>
	/// For example, two Toggle events with id "door" and completion Normal both start their own
	/// delayed coroutine on a matching hint.
	/// </summary>
	void PlayHint(string reactionId, CompletionType completionType)
	{
		for (int i = 0; i < reactionEvents.Count; i++) 
		{
			if (reactionId == reactionEvents[i].reactionId && completionType == reactionEvents[i].completionType) 
			{
				// A level-bound event runs only when its levelName equals the current level's
				// name.
				if (reactionEvents[i].isLevelDependant && reactionEvents[i].levelName != Interfaces.SingleLevelController.instance.level.levelName)
					continue;
				
				switch (reactionEvents[i].reactionType) 
				{
					case ReactionType.Toggle:
						ToggleObject (reactionEvents[i]);
						break;

					case ReactionType.Animation:
						PlayAnimation (reactionEvents[i]);
						break;

					case ReactionType.Event:
						MultiEvent (reactionEvents[i]);
						break;

					case ReactionType.CustomAnimation:
						PlayCustomAnimation(reactionEvents[i]);
						break;

					case ReactionType.PlaySound:
						PlaySound (reactionEvents[i]);
						break;

					case ReactionType.SendMessage:
						SendMessageEvent (reactionEvents[i]);
						break;

					case ReactionType.BlockClick:
						BlockClickEvent (reactionEvents[i]);
						break;
					
					case ReactionType.SpineAnimation:
						PlaySpineAnimation (reactionEvents[i]);
						break;

					case ReactionType.CloseZoomZone:
						CloseLastZoomZone (reactionEvents[i]);
						break;

					case ReactionType.StopSound:
						StopSound (reactionEvents[i]);
						break;

					case ReactionType.BgEvent:
						BgEvent (reactionEvents [i]);
						break;

					case ReactionType.BlockCloseZoomZone:
						BlockCloseZoomZone(reactionEvents [i]);
						break;

					// CustomAction has no case above and ends here, as does any unlisted value.
					default:
						Debug.LogError ("This hint type doesn't exist");
						break;
				}
			}
		}
	}

	void ToggleObject (ReactionEvent reactionEvent)
	{
		// Coroutines run on ReactionController rather than on this object, so they keep going, and
		// can be started, while this GameObject is inactive. This is what lets a toggleSelf event
		// switch this object back on.
		ReactionController.instance.StartCoroutine (InvokeToggleObject (reactionEvent));
	}

	IEnumerator InvokeToggleObject (ReactionEvent reactionEvent)
	{
		yield return new WaitForSeconds (reactionEvent.delay);
		// Flips the current state, so repeated hints alternate the object on and off.
		if (reactionEvent.toogleSelf)
			gameObject.SetActive (!gameObject.activeSelf);
		else if (reactionEvent.objectToToggle != null)
			reactionEvent.objectToToggle.SetActive (!reactionEvent.objectToToggle.activeSelf);
		else
			Debug.LogError ("Reaction object to toggle is empty!");
	}

	/// <summary>
	/// The Animator checks run right away, before the delay. A missing Animator or controller only
	/// logs and starts nothing.
	/// </summary>
	void PlayAnimation (ReactionEvent reactObj)
	{
		Animator anim = GetComponent<Animator> ();

		if (anim == null) 
		{
			Debug.Log ("animator je null " + name);
			return;	
		}

		if (anim.runtimeAnimatorController == null) 
		{
			Debug.Log ("animator controller je null " + name);
			return;
		}
		ReactionController.instance.StartCoroutine (InvokeAnimationWithDelay (reactObj, anim));
	}

	IEnumerator InvokeAnimationWithDelay (ReactionEvent reactionEvent, Animator animator)
	{
		yield return new WaitForSeconds (reactionEvent.delay);
		// There is no default case, so any other parameter type does nothing after the wait.
		switch(reactionEvent.parameterType)
		{
			case AnimationToPerform.AnimParameterType.Trigger:
				animator.SetTrigger(reactionEvent.parameterName);
				break;

			case AnimationToPerform.AnimParameterType.Bool:
				// Bool parameters are flipped rather than set, so each run inverts the previous
				// value.
				animator.SetBool(reactionEvent.parameterName, !animator.GetBool(reactionEvent.parameterName));
				break;

			case AnimationToPerform.AnimParameterType.Integer:
				// parameterValue must parse as a number or this throws after the delay; a float is
				// written with a point whatever the machine's culture.
				animator.SetInteger(reactionEvent.parameterName, int.Parse(reactionEvent.parameterValue));
				break;

			case AnimationToPerform.AnimParameterType.Float:
				animator.SetFloat(reactionEvent.parameterName, float.Parse(reactionEvent.parameterValue, System.Globalization.CultureInfo.InvariantCulture));
				break;
		}
	}

	void MultiEvent (ReactionEvent reactionEvent)
	{
		ReactionController.instance.StartCoroutine (InvokeMultiEvent (reactionEvent));
	}

	IEnumerator InvokeMultiEvent (ReactionEvent reactionEvent)
	{
		yield return new WaitForSeconds (reactionEvent.delay);
		reactionEvent.multiEvent.Invoke ();
	}

	void BgEvent (ReactionEvent reactionEvent)
	{
		// Unlike the other handlers, this does not wait reactionEvent.delay; the coroutine is
		// whatever bgEvent.InvokeDelayed(null) returns.
		ReactionController.instance.StartCoroutine (reactionEvent.bgEvent.InvokeDelayed(null));
	}

	void PlayCustomAnimation (ReactionEvent reactionEvent)
	{
		ReactionController.instance.StartCoroutine (InvokeCustomAnimation (reactionEvent));
	}

	IEnumerator InvokeCustomAnimation (ReactionEvent reactionEvent)
	{
		yield return new WaitForSeconds (reactionEvent.delay);
		// The CustomAnimationObject is looked up only after the delay, so it must be present by
		// then.
		if (GetComponent<CustomAnimationObject>() == null) 
		{
			Debug.LogError ("Missing CustomAnimationObject on " + this.gameObject.name);
			yield break;
		}
		// The reactionId serves as the key; CalculateDelay matches customAnim.animations by the
		// same id.
		GetComponent<CustomAnimationObject>().PlayCustomAnimation (reactionEvent.reactionId);
	}

	void PlaySound(ReactionEvent reactObj)
	{
		ReactionController.instance.StartCoroutine (InvokeSoundWithDelay (reactObj));
	}


	void StopSound (ReactionEvent reactObj)
	{
		ReactionController.instance.StartCoroutine (InvokeStopSoundWithDelay(reactObj));
	}

	IEnumerator InvokeStopSoundWithDelay (ReactionEvent reactionEvent)
	{
		yield return new WaitForSeconds (reactionEvent.delay);
		SoundManager.instance.StopReactionSound (reactionEvent);
	}

	IEnumerator InvokeSoundWithDelay (ReactionEvent reactionEvent)
	{
		yield return new WaitForSeconds (reactionEvent.delay);
		SoundManager.instance.PlayReactionSound (reactionEvent);
	}

	void SendMessageEvent (ReactionEvent reactionEvent)
	{
		ReactionController.instance.StartCoroutine (InvokeSendMessageEvent (reactionEvent));
	}

	IEnumerator InvokeSendMessageEvent (ReactionEvent reactionEvent)
	{
		yield return new WaitForSeconds (reactionEvent.delay);
		// scriptName is used as a GameObject name for GameObject.Find, which returns only active
		// objects. If none matches, nothing is sent and nothing is logged.
		if (GameObject.Find (reactionEvent.scriptName) != null) 
		{
			GameObject.Find (reactionEvent.scriptName).SendMessage (reactionEvent.functionName);
		}
	}

	void BlockClickEvent (ReactionEvent reactionEvent)
	{
		ReactionController.instance.StartCoroutine (InvokeBlockClickEvent (reactionEvent));
	}

	IEnumerator InvokeBlockClickEvent (ReactionEvent reactionEvent)
	{
		yield return new WaitForSeconds (reactionEvent.delay);
		// blockClickFor is the input-block length; CalculateDelay adds it for BlockClick events.
		InputManager.instance.DisableInputsForDuration (reactionEvent.blockClickFor);
	}

	void BlockCloseZoomZone (ReactionEvent reactionEvent)
	{
		ReactionController.instance.StartCoroutine (InvokeBlockCloseZoomZone (reactionEvent));
	}

	IEnumerator InvokeBlockCloseZoomZone (ReactionEvent reactionEvent)
	{
		yield return new WaitForSeconds (reactionEvent.delay);
		// Reuses blockClickFor as the length of time zoom-zone closing stays disabled.
		ZoomZoneController.instance.DisableCloseZoomZoneForDuration (reactionEvent.blockClickFor);
	}

	/// <summary>
	/// Validation runs before the delay. With spineAnimationOnThisObject set, this object's
	/// SkeletonAnimation is written into the event itself, so CalculateDelay can use it afterwards.
	/// </summary>
	void PlaySpineAnimation(ReactionEvent reactObj)
	{
		if (reactObj.spineAnimationOnThisObject) 
		{
			if (GetComponent<SkeletonAnimation> () != null) 
			{
				reactObj.objectWithSpineAnimation = GetComponent<SkeletonAnimation> ();
			} 
			else 
			{
				Debug.LogError ("Can't find spine animation on this object", gameObject);
				return;
			}
		}
		else if(!reactObj.spineAnimationOnThisObject && reactObj.objectWithSpineAnimation == null)
		{
			Debug.LogError ("Object with spine animation is empty", gameObject);
			return;
		}
		ReactionController.instance.StartCoroutine (InvokeSpineAnimationWithDelay(reactObj));
	}

	IEnumerator InvokeSpineAnimationWithDelay (ReactionEvent reactionEvent)
	{
		yield return new WaitForSeconds (reactionEvent.delay);

		if (reactionEvent.playRandomAnimations) 
		{
			// The int overload excludes its upper bound, so an array of 3 names yields 0, 1 or 2;
			// the array must not be empty.
			int currentRandom = Random.Range (0, reactionEvent.randomAnimationNames.Length);

			spineAnimationName = reactionEvent.randomAnimationNames [currentRandom];
			reactionEvent.objectWithSpineAnimation.PlayCustomSpineAnimation (reactionEvent.fadeIn, reactionEvent.fadeSpeed, 
				reactionEvent.fadeOutAfter, reactionEvent.startFromFrame, reactionEvent.disableAfterFadeOut, reactionEvent.loop,
				reactionEvent.playOnAwake, spineAnimationName, reactionEvent.skinName, reactionEvent.maskInteraction,
				reactionEvent.timeScale);

			if (reactionEvent.playRandomSpineSound) 
			{
				// The same index picks the sound, so randomSpineSounds pairs entry i with
				// animation i and needs at least as many entries as randomAnimationNames. The wait
				// comes after the animation has started.
				yield return new WaitForSeconds (reactionEvent.randomSpineSounds[currentRandom].randomDelay);
				SoundManager.instance.PlaySound (reactionEvent.randomSpineSounds[currentRandom].randomSoundItem);
			}
		} 
		else 
		{
			spineAnimationName = reactionEvent.animationName;
			reactionEvent.objectWithSpineAnimation.PlayCustomSpineAnimation (reactionEvent.fadeIn, reactionEvent.fadeSpeed, 
				reactionEvent.fadeOutAfter, reactionEvent.startFromFrame, reactionEvent.disableAfterFadeOut, reactionEvent.loop,
				reactionEvent.playOnAwake, spineAnimationName, reactionEvent.skinName, reactionEvent.maskInteraction,
				reactionEvent.timeScale);
		}
	}

	void CloseLastZoomZone (ReactionEvent reactionEvent)
	{
		ReactionController.instance.StartCoroutine (InvokeCloseLastZoomZone (reactionEvent));
	}
		
	IEnumerator InvokeCloseLastZoomZone (ReactionEvent reactionEvent)
	{
		yield return new WaitForSeconds (reactionEvent.delay);
		if (reactionEvent.closeAllZoomZones) 
		{
			// Both branches pass the inverse of disableZoomZone.
			ZoomZoneController.instance.CloseAllZoomZones (null, !reactionEvent.disableZoomZone, true);
		} 
		else 
		{
			ZoomZoneController.instance.CloseLastZoomZone (!reactionEvent.disableZoomZone);
		}
	}

	public bool HasReactionWithID(string id)
	{
		for (int i = 0; i < reactionEvents.Count; i++) 
		{
			// Equals is called on each stored reactionId, so every stored id must be non-null
			// here.
			if (reactionEvents [i].reactionId.Equals (id))
				return true;
		}

		return false;
	}

	/// <summary>
	/// Defaults match the field initializers of ReactionEvent, plus folded and a Toggle type. The
	/// list is created if it is still null.
	/// </summary>
	public void AddReactionEvent ()
	{
		ReactionEvent reactionEvent = new ReactionEvent ();
		reactionEvent.toogleSelf = true;

		reactionEvent.fadeOutAfter = 0f;
		reactionEvent.fadeSpeed = 0.03f;
		reactionEvent.startFromFrame = 0f;

		reactionEvent.spineAnimationOnThisObject = true;
		reactionEvent.timeScale = 1f;
		reactionEvent.delay = 0f;
		reactionEvent.blockClickFor = 1f;
		reactionEvent.completionType = CompletionType.Normal;
		reactionEvent.reactionType = ReactionType.Toggle;
		reactionEvent.animationSpeed = 1f;
		reactionEvent.folded = true;

		if (reactionEvents == null) 
		{
			reactionEvents = new List<ReactionEvent> ();
		}

		reactionEvents.Add (reactionEvent);
	}

	/// <summary>
	/// Each matching event costs its delay plus a duration: a fixed 2 s for Animation,
	/// blockClickFor for BlockClick, the longest matching custom animation, the Spine clip length
	/// divided by timeScale, or the sound length. Other types count only their delay. The result is
	/// the largest cost, not the sum. For example, a Toggle with delay 1 and a BlockClick with
	/// delay 0.5 and blockClickFor 1 give max(1, 1.5) = 1.5. An unknown id gives 0.
	/// </summary>
	public float CalculateDelay (string reactionId)
	{
		bool hasReaction = false;
		for (int i = 0; i < reactionEvents.Count; i++) 
		{
			if (reactionEvents[i].reactionId == reactionId) 
			{
				hasReaction = true;
			}
		}

		if (!hasReaction)
			return 0f;

		float totalDelay = 0f;
		for (int i = 0; i < reactionEvents.Count; i++) 
		{
			if (reactionEvents[i].reactionId == reactionId) 
			{
				float tempDelay = reactionEvents [i].delay;
				if (reactionEvents [i].reactionType == ReactionType.Animation) 
				{
					tempDelay += 2f;
				}
				else if (reactionEvents [i].reactionType == ReactionType.BlockClick) 
				{
					tempDelay += reactionEvents [i].blockClickFor;
				}
				else if (reactionEvents [i].reactionType == ReactionType.CustomAnimation) 
				{
					CustomAnimationObject customAnim = GetComponent<CustomAnimationObject> ();
					// Without a CustomAnimationObject the event is skipped entirely, its delay
					// included.
					if (customAnim == null)
						continue;
					float timeLength = 0f;
					for (int j = 0; j < customAnim.animations.Count; j++) {
						if (customAnim.animations[j].reactionId == reactionId && customAnim.animations[j].timeLength > timeLength) 
						{
							timeLength = customAnim.animations[j].timeLength;
						}
					}
					tempDelay += timeLength;
				} 
				else if (reactionEvents [i].reactionType == ReactionType.SpineAnimation) 
				{
					if (reactionEvents [i].playRandomAnimations) 
					{
						// Random events are estimated from their first name only.
						// objectWithSpineAnimation must already be assigned, either serialized or
						// filled by an earlier PlaySpineAnimation.
						tempDelay += reactionEvents[i].objectWithSpineAnimation.
									AnimationLenght (reactionEvents [i].randomAnimationNames [0]) / reactionEvents[i].timeScale;
					}
					else
						tempDelay += reactionEvents[i].objectWithSpineAnimation.
									AnimationLenght (reactionEvents [i].animationName) / reactionEvents[i].timeScale;
				}
				else if (reactionEvents [i].reactionType == ReactionType.PlaySound)
				{
					// The sound length is added to its delay.
					tempDelay += SoundManager.instance.GetSoundLength (reactionEvents [i].soundItem);
				}
				
				
				if (tempDelay > totalDelay) 
				{
					totalDelay = tempDelay;
				}
			}
		}
		return totalDelay;
	}

	/// <summary>
	/// Explicit numbers keep stored events mapped to the same types if members are reordered, since
	/// serialized enums store their numeric value.
	/// </summary>
	public enum ReactionType
	{
		Toggle = 0,
		Animation = 1,
		Event = 2,
		CustomAnimation = 3,
		PlaySound = 4,
		SendMessage = 5,
		BlockClick = 6,
		/// <summary>
		/// PlayHint has no case for this value, so it only logs an error.
		/// </summary>
		CustomAction = 7,
		SpineAnimation = 8,
		CloseZoomZone = 9,
		BgEvent = 10,
		StopSound = 11,
		BlockCloseZoomZone = 12
	}
		
	/// <summary>
	/// PlayHint runs an event only when its stored value equals the completion type of the hint.
	/// </summary>
	public enum CompletionType
	{
		Normal,
		BeforeHint,
		Undone
	}

	/// <summary>
	/// Carries the settings of every reaction type in one serializable class. Each handler reads
	/// only the fields it needs, and most also read delay.
	/// </summary>
	[System.Serializable]
	public class ReactionEvent
	{
		public bool isLevelDependant;
		public string levelName;
		public CompletionType completionType;
		public ReactionType reactionType;
		public string reactionId;
		public bool folded;
		public AnimationToPerform.AnimParameterType parameterType;
		public string parameterName;
		public string parameterValue;
		public float delay;
		/// <summary>
		/// Serves as the duration for both BlockClick and BlockCloseZoomZone, but CalculateDelay
		/// adds it only for BlockClick.
		/// </summary>
		public float blockClickFor = 1f;

		//Close zoom zone
		public bool closeAllZoomZones;
		public bool disableZoomZone;

		//Sound options
		public SoundItem soundItem;
		public bool loopSound;
		public float soundVolume = 1f;
		public float disableSoundAfter;
		public bool fadeInSound;
		public bool fadeOutSound;
		public float fadeInSoundLength;
		public float fadeOutSoundAfter;
		public float fadeOutSoundLength;
		public bool stopOtherSounds;

		//Toggle Object options
		public bool toogleSelf = true;
		public GameObject objectToToggle;

		//Send message options
		public string scriptName;
		public string functionName;

		//Spine animation options
		public bool spineAnimationOnThisObject = true;
		/// <summary>
		/// When spineAnimationOnThisObject is set, PlaySpineAnimation overwrites this with the
		/// component on this object.
		/// </summary>
		[SerializeField] public SkeletonAnimation objectWithSpineAnimation;
		[SerializeField][SpineAnimation] public string animationName;
		[SpineSkin("", "skeletonDataAsset", true, false, true)] public string skinName;
		public bool loop;
		public bool playOnAwake;
		public bool playRandomAnimations;
		public bool playRandomSpineSound;
		/// <summary>
		/// Parallel to randomAnimationNames and indexed with the same random number.
		/// </summary>
		public List<RandomSpineSound> randomSpineSounds;
		[SpineAnimation][SerializeField] public string[] randomAnimationNames;
		public bool fadeIn;
		public bool disableAfterFadeOut;
		public float fadeSpeed = 0.03f;
		public float fadeOutAfter;
		public float startFromFrame;
		public float timeScale = 1f;
		public SpriteMaskInteraction maskInteraction;

		//CustomAction options
		public CustomAction customAction;

		//Animation options
		public float animationSpeed = 1f;
		public AnimationClip animationClip;

		//Waiting options
		public float secounds;

		//MultiEvent options
		[SerializeField] public UnityEvent multiEvent;

		//BgEvent options
		[SerializeField] public BgEvent bgEvent;

		/// <summary>
		/// randomDelay is how long after its paired animation starts that randomSoundItem plays.
		/// </summary>
		[System.Serializable]
		public class RandomSpineSound
		{
			public SoundItem randomSoundItem;
			public float randomDelay;
		}
	}
}
