/*
 * Runs a sliding and rotating tile puzzle in which each grid slot holds at most one tile as its
 * first child. A press records the pressed slot; dragging onto another slot moves the tile there
 * if that slot is empty and next to it. Releasing on the pressed slot either rotates the tile or
 * slides it toward the empty slot, depending on onClick. canClick and InputManager block input
 * during each animation, and WinCheck compares every slot's tile and angle with the expected ones.
 */
using MyBox;

using System.Collections;

using UnityEngine;

public class BgSlidePuzzle : MiniGameInputController {
	public bool canPlay;

	public bool CanPlay {
		get { return canPlay; }
		set { canPlay=value; }
	}

	public enum OnClick {
		Rotate,
		MoveToEmpty,
	}

	[Header("Rotation")]
	public float rotationTime;
	public float rotationAngle;

	[Header("Movement")]
	public OnClick onClick;
	public float movementTime;

	/// <summary>
	/// Number of columns. Rows and columns come from array order; for example, with col 4, index 6
	/// becomes row 1, col 2.
	/// </summary>
	public int col=4;

	[System.Serializable]
	public struct Slot {
		public GameObject slot;
		public Transform correctTile;
		public float correctAngle;

		[HideInInspector]
		public Transform startingTile;
		[HideInInspector]
		public Quaternion startingTileLocalRot;

		[ReadOnly]
		public int row;
		[ReadOnly]
		public int col;

		/// <summary>
		/// Returns null for an empty slot; only the first child counts.
		/// </summary>
		public Transform Tile {
			get {
				if(slot.transform.childCount!=0) return slot.transform.GetChild(0).transform;
				return null;
			}
		}

		/// <summary>
		/// Reported in the 0 to 360 range; an empty slot reads as 0.
		/// </summary>
		public float TileAngle {
			get {
				if(slot.transform.childCount!=0) {
					return slot.transform.GetChild(0).transform.localRotation.eulerAngles.z;
				}
				return 0;
			}
		}
	}

	[Header("Grid")]
	public Slot[] grid;

	[Space]
	public BgEventSystem onClickEvent;
	public BgEventSystem onSlide;
	public BgEventSystem onFinish;
	public BgEventSystem onReset;

	#region Private fields
	/// <summary>
	/// -1 means no slot was pressed.
	/// </summary>
	private int startIndex=-1;
	private bool canClick;

	private Camera mainCam;
	#endregion

	private void OnValidate() {
		SetRowAndCol();
	}

	private void SetRowAndCol() {
		if(grid==null||grid.Length==0)
			return;
		int rowIndex=0;
		int colIndex=0;
		for(int i=0; i<grid.Length; i++) {
			grid[i].col=colIndex;
			grid[i].row=rowIndex;
			colIndex++;
			if(colIndex==col) {
				colIndex=0;
				rowIndex++;
			}
		}
	}

	// Use this for initialization
	void Start() {
		// The tiles and rotations captured here are what ResetPuzzle restores.
		mainCam=Camera.main;
		SetRowAndCol();
		for(int i=0; i<grid.Length; i++) {
			grid[i].startingTile=grid[i].Tile;
			if(grid[i].startingTile!=null)
				grid[i].startingTileLocalRot=grid[i].startingTile.localRotation;
		}
		canClick=true;
	}

	private int GetSlotId(GameObject hit) {
		for(int i=0; i<grid.Length; i++)
			if(grid[i].slot==hit)
				return i;
		return -1;
	}

	private int GetEmpty() {
		for(int i=0; i<grid.Length; i++)
			if(grid[i].Tile==null)
				return i;

		return -1;
	}

	public override void Pressed(Vector3 position, RaycastHit2D hitObject) {
		base.Pressed(position,hitObject);

		if(!hitObject) {
			return;
		}

		if(!canClick) {
			return;
		}

		if(!canPlay) {
			return;
		}

		startIndex=GetSlotId(hitObject.transform.gameObject);

		if(startIndex!=-1)
			onClickEvent.InvokeEvents();
	}

	public override void Holding(Vector3 position) {
		base.Holding(position);

		// A move starts as soon as the pointer crosses into a different slot while held, and
		// MoveTo decides whether it is allowed.
		if(!canPlay||!canClick||startIndex==-1)
			return;
		var pos=mainCam.ScreenToWorldPoint(position);
		var hit=Physics2D.Raycast(pos,Vector2.zero);
		if(!hit)
			return;
		if(hit.transform.gameObject==grid[startIndex].slot)
			return;
		int endIndex=GetSlotId(hit.transform.gameObject);
		if(endIndex==-1)
			return;

		canClick=false;
		InputManager.instance.DisableInputs();
		StartCoroutine(MoveTo(startIndex,endIndex));
	}

	public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject) {
		base.Released(position,isClick,releasedObject);

		if(!canPlay||!canClick||startIndex==-1||!releasedObject)
			return;

		int endIndex=GetSlotId(releasedObject.transform.gameObject);
		// A release counts only on the same slot that was pressed, and only if that slot holds a
		// tile.
		if(endIndex!=startIndex||grid[endIndex].Tile==null)
			return;

		canClick=false;
		InputManager.instance.DisableInputs();

		if(onClick==OnClick.Rotate) {
			StartCoroutine(RotateTile(endIndex));
		}

		else if(onClick==OnClick.MoveToEmpty) {
			int empty=GetEmpty();
			// MoveTo leaves the tile in place when the empty slot is not next to it.
			if(empty!=-1)
				StartCoroutine(MoveTo(startIndex,empty));
			else {
				canClick=true;
				InputManager.instance.EnableInputs();
			}
		}
	}

	/// <summary>
	/// Turns the tile by rotationAngle on top of its current rotation; Quaternion.Lerp clamps the
	/// final step past t = 1.
	/// </summary>
	private IEnumerator RotateTile(int index) {
		var objToRotate=grid[index].Tile;

		var startRotation=objToRotate.localRotation;
		var endRotation=startRotation*Quaternion.Euler(0,0,rotationAngle);

		float elapsed=0;
		while(elapsed<rotationTime) {
			elapsed+=Time.deltaTime;
			objToRotate.localRotation=Quaternion.Lerp(startRotation,endRotation,elapsed/rotationTime);
			yield return new WaitForEndOfFrame();
		}

		InputManager.instance.EnableInputs();
		WinCheck(index);
	}

	private IEnumerator MoveTo(int startIndex, int endIndex) {
		if(grid[endIndex].Tile!=null) {
			InputManager.instance.EnableInputs();
			canClick=true;
			yield break;
		}

		onSlide.InvokeEvents();

		// Moves are allowed only to the same row with the column off by at most 1, or the same
		// column with the row off by at most 1. With col 4, index 5 (row 1, col 1) can reach 6,
		// but 3 (row 0, col 3) cannot reach 4 (row 1, col 0), although the indices are next to
		// each other.
		if((grid[startIndex].row==grid[endIndex].row&&Mathf.Abs(grid[startIndex].col-grid[endIndex].col)<=1)
		   ||(grid[startIndex].col==grid[endIndex].col&&Mathf.Abs(grid[startIndex].row-grid[endIndex].row)<=1)) {
			float elapsed=0;

			var objToMove=grid[startIndex].Tile;
			// The tile is reparented first; since world position is kept, easing the local
			// position to zero slides it to the new slot's origin.
			objToMove.parent=grid[endIndex].slot.transform;
			var startLocalPos=objToMove.localPosition;

			while(elapsed<movementTime) {
				elapsed+=Time.deltaTime;
				objToMove.localPosition=Vector3.Lerp(startLocalPos,Vector3.zero,elapsed/movementTime);
				yield return new WaitForEndOfFrame();
			}
		}

		InputManager.instance.EnableInputs();
		WinCheck(endIndex);
	}

	private void WinCheck(int index) {
		// Checks the touched slot first as a quick exit before scanning the whole grid. The angles
		// are compared as angles, so correctAngle must match the value eulerAngles reports in the 0
		// to 360 range, within a small tolerance.
		if(grid[index].Tile!=grid[index].correctTile||!AngleMatches(grid[index].TileAngle,grid[index].correctAngle)) {
			canClick=true;
			return;
		}

		for(int i=0; i<grid.Length; i++)
			if(grid[i].correctTile!=grid[i].Tile||!AngleMatches(grid[i].TileAngle,grid[i].correctAngle)) {
				canClick=true;
				return;
			}

		// On a win canClick stays false, so the grid stops taking input.
		onFinish.InvokeEvents();
		if(GetComponent<MinigameObject>())
			MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
	}

	/// <summary>
	/// DeltaAngle handles wrap-around; for example, 359.95 against 0 differs by 0.05 and matches.
	/// </summary>
	private static bool AngleMatches(float a, float b) {
		return Mathf.Abs(Mathf.DeltaAngle(a,b))<0.1f;
	}

	/// <summary>
	/// Puts every starting tile back in its starting slot, centred and with its starting rotation,
	/// all at once.
	/// </summary>
	public void ResetPuzzle() {
		if(!canClick||!canPlay)
			return;

		canClick=false;
		onReset.InvokeEvents();

		for(int i=0; i<grid.Length; i++) {
			if(grid[i].startingTile==null)
				continue;
			grid[i].startingTile.parent=grid[i].slot.transform;
			grid[i].startingTile.localPosition=Vector3.zero;
			grid[i].startingTile.localRotation=grid[i].startingTileLocalRot;
		}

		canClick=true;
	}

	public override void MiniGameSkipped(string miniGameId) {
		base.MiniGameSkipped(miniGameId);
		MinigameController.instance.IsMiniGameActive();
	}

	/// <summary>
	/// Raises onFinish only if requested, and does nothing when no minigame is active.
	/// </summary>
	public void FinishMinigame(bool includeEvents) {
		Debug.Log("<color=yellow>1!</color>");
		if(MinigameController.instance.IsMiniGameActive()) {
			Debug.Log("<color=yellow>2!</color>");
			if(includeEvents)
				onFinish.InvokeEvents();
			MinigameController.instance.Finish();
			Debug.Log("<color=yellow>3!</color>");
		}
	}
}
