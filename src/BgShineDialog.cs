/*
 * Registers itself as the static instance, and each time the object is enabled plays the win swipe
 * sound (if a SoundManager exists) and the shine animation.
 */
using UnityEngine;

public class BgShineDialog : MonoBehaviour
{
	public static BgShineDialog instance;
	public  Animator shineAnimator;

	void Awake(){
		instance = this;
	}

	void OnEnable(){
		if(SoundManager.instance){
			SoundManager.instance.PlaySound(SoundItem.level_win_swipe);
		}
		shineAnimator.Play("shine");
	}
}
