/*
 * Base for minigame input listeners: each joins InputManager's list while enabled and receives the
 * press, hold, release and skip calls InputManager forwards. Every handler does nothing unless
 * overridden.
 */
using JetBrains.Annotations;
using UnityEngine;

public abstract class MiniGameInputController : MonoBehaviour {

	public virtual void OnEnable() {
		InputManager.instance.miniGameInputControllers.Add(this);
	}

	public virtual void OnDisable() {
		InputManager.instance.miniGameInputControllers.Remove(this);
	}



	public virtual void Pressed(Vector3 position, RaycastHit2D hitObject) {
		
	}

	public virtual void Holding(Vector3 position) {
		
	}

	public virtual void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject) {
		
	}

	public virtual void MiniGameSkipped(string miniGameId) {
		
	}
}
