/*
 * Places this object on another object's position. SetNewPosition and CopyPositionFrom find that
 * object by exact name first, then by the name plus "(Clone)", which Unity gives to instantiated
 * prefab copies. The found object is cached in objToFollow for later calls. TeleportToPosition
 * first stops the timeline director of a matching character. It then moves the object and starts
 * LateTeleport, which re-applies the position until it holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgSetPosition : MonoBehaviour {
	public string        copyPositionFrom;
	public GameObject    objToFollow;
	
	public void SetNewPosition(){
		// A lookup runs only when no target is cached, so a cached target ignores later changes to
		// copyPositionFrom.
		if(objToFollow == null && !copyPositionFrom.Equals("")){
			objToFollow		= GameObject.Find(copyPositionFrom);
			if(objToFollow == null){
				objToFollow		= GameObject.Find(copyPositionFrom + "(Clone)");
			}
		}
		if(objToFollow == null){
			return;
		}
		transform.position	= objToFollow.transform.position;
	}

	public void CopyPositionFrom(string obj){
		if(!obj.Equals("")){
			// A cached target is kept only when its name equals obj or obj + "Clone"; for any
			// other name a new Find replaces it.
			if(objToFollow == null || (!objToFollow.name.Equals(obj + "Clone") && !objToFollow.name.Equals(obj))){
				objToFollow		= GameObject.Find(obj);
				if(objToFollow == null){
					objToFollow		= GameObject.Find(obj + "(Clone)");
				}
			}
		}
		if(objToFollow == null){
			return;
		}
		transform.position	= objToFollow.transform.position;
	}
	
	public void TeleportToPosition(){
		// The test asks whether the enum name contains this object's name, so a partial name also
		// matches. An empty name matches Beth, because Contains("") is true. The first match in
		// this order wins.
		if(BgDayController.Characters.Beth.ToString().Contains(gameObject.name)){
			BgTimelineController.instance.GetCharacterDirector(BgDayController.Characters.Beth).Stop();
		}else if(BgDayController.Characters.Ana.ToString().Contains(gameObject.name)){
			BgTimelineController.instance.GetCharacterDirector(BgDayController.Characters.Ana).Stop();
		}else if(BgDayController.Characters.Brian.ToString().Contains(gameObject.name)){
			BgTimelineController.instance.GetCharacterDirector(BgDayController.Characters.Brian).Stop();
		}else if(BgDayController.Characters.Mark.ToString().Contains(gameObject.name)){
			BgTimelineController.instance.GetCharacterDirector(BgDayController.Characters.Mark).Stop();
		}else if(BgDayController.Characters.Francesko.ToString().Contains(gameObject.name)){
			BgTimelineController.instance.GetCharacterDirector(BgDayController.Characters.Francesko).Stop();
		}else if(BgDayController.Characters.Polly.ToString().Contains(gameObject.name)){
			BgTimelineController.instance.GetCharacterDirector(BgDayController.Characters.Polly).Stop();
		}else if(BgDayController.Characters.Sophie.ToString().Contains(gameObject.name)){
			BgTimelineController.instance.GetCharacterDirector(BgDayController.Characters.Sophie).Stop();
		}else if(BgDayController.Characters.Ross.ToString().Contains(gameObject.name)){
			BgTimelineController.instance.GetCharacterDirector(BgDayController.Characters.Ross).Stop();
		}
		// No lookup happens here, so objToFollow must already be set by the Inspector or by an
		// earlier SetNewPosition or CopyPositionFrom call.
		gameObject.transform.position          = objToFollow.transform.position;
		StartCoroutine(LateTeleport());
	}
	
	// Move the player AGAIN, as if the player event is excluded for events like this (QT, CH), it won't trigger!!
	private IEnumerator LateTeleport(){
		yield return new WaitForSeconds(0.3f);
		bool keepRunning 		    = true;
		// The loop ends only when the position still equals the target after a 0.1 s wait. It
		// keeps snapping back as long as something else moves the object each interval.
		while(keepRunning){
			if(this.gameObject.transform.position != objToFollow.transform.position){
				this.gameObject.transform.position          = objToFollow.transform.position;
			}
			yield return new WaitForSeconds(0.1f);
			if(this.gameObject.transform.position == objToFollow.transform.position){
				keepRunning = false;
			}else{
				keepRunning = true;
			}
		}
	}
}
