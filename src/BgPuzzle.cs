/*
 * Runs a swap puzzle. The first tap on a piece sitting in a slot selects it, and highlight, scale
 * and wobble coroutines run while selectedPiece is set. A second tap swaps the two pieces' parent
 * slots, either instantly or along random Bezier curves. After each swap the mini panel copies the
 * new layout, and CheckIfWon compares each slot's first child name with its pieceName. Inputs are
 * disabled in Pressed and re-enabled on every exit or after the swap, while canSwap blocks new
 * swaps until the result is known.
 */
using Bezier.BezierAnimation;

using MyBox;

using System.Collections;

using UnityEngine;

public class BgPuzzle : MiniGameInputController {
	public bool canPlay;

	public bool CanPlay {
		get { return canPlay; }
		set { canPlay=value; }
	}

	/// <summary>
	/// The first value is added to the selected piece's sorting order and the second to the other
	/// piece during a swap, so the selected piece draws on top.
	/// </summary>
	[Space]
	public int additionalLayerOrder=50;
	public int secondAdditionalLayerOrder=49;

	/// <summary>
	/// Used only on the animated swap path, when instantSwap is false.
	/// </summary>
	[ConditionalField(nameof(instantSwap),false,false)]
	public float swapDuration=0.5f;

	/// <summary>
	/// Each curve tangent is picked at random per axis within these ranges, and the same
	/// constraints serve both pieces' curves.
	/// </summary>
	[ConditionalField(nameof(instantSwap),false,false)]
	public BezierCurveTransformAnimation.RandomTangent startTangentConstraints
		=new BezierCurveTransformAnimation.RandomTangent() {
			minMaxX=new Vector2(-3,1),
			minMaxY=new Vector2(-2,2),
			minMaxZ=new Vector2(-2,1)
		};

	[ConditionalField(nameof(instantSwap),false,false)]
	public BezierCurveTransformAnimation.RandomTangent endTangentConstraints;

	[Header("Highlight")]
	public bool useHighlight=true;

	[Header("Piece Animations")]
	public bool useScaleAnimation;

	[ConditionalField(nameof(useScaleAnimation))]
	public Vector3 maxScale=Vector3.one;

	[ConditionalField(nameof(useScaleAnimation))]
	public float scaleTime;

	public bool useRotateAnimation;

	[ConditionalField(nameof(useRotateAnimation))]
	public float rotateTime;

	[ConditionalField(nameof(useRotateAnimation))]
	public float rotateAngle;

	[Space]
	public PuzzleSlot[] puzzleSlot;

	public BgEventSystem completed;
	public BgEventSystem onClick;
	public BgEventSystem onSelect;
	public BgEventSystem onSwap;

	[Header("Mini panel")]
	public bool hasMinipanel;

	public Transform[] minipanelSlots;

	public Transform[] minipanelPieces;

	public string suffix="_small";

	/// <summary>
	/// A piece counts as correct when it is the slot's first child and its name equals pieceName.
	/// </summary>
	[System.Serializable]
	public struct PuzzleSlot {
		public Transform slot;
		public string pieceName;
	}

	#region Private fields
	/// <summary>
	/// Set false when a swap starts and set true again only when CheckIfWon finds the puzzle
	/// unsolved, so it stays false after a win.
	/// </summary>
	private bool canSwap=true;

	/// <summary>
	/// Set while a piece is selected; the selection coroutines poll it and stop once it is null.
	/// </summary>
	public GameObject selectedPiece;

	private Color selectedPieceColor;

	private Quaternion originalPieceRotation;
	private Vector3 originalPieceScale;
	private int originalPieceLayerOrder;

	private bool win;
	#endregion

	/// <summary>
	/// A hit counts as a piece only when its parent is one of the slot transforms.
	/// </summary>
	private bool IsInSlot(Transform obj) {
		foreach(var slot in puzzleSlot) {
			if(slot.slot==obj.parent)
				return true;
		}
		return false;
	}

	public override void OnDisable() {
		base.OnDisable();

		// Restores the selected piece's rotation, scale and sorting order, so leaving
		// mid-selection does not keep the scaled, raised look.
		if(!win)
			canSwap=true;

		if(selectedPiece!=null) {
			selectedPiece.transform.rotation=originalPieceRotation;
			selectedPiece.transform.localScale=originalPieceScale;

			// Make sure the piece still visible when we leave minigame mode, if its an image
			if(selectedPiece.GetComponent<SpriteRenderer>())
				selectedPiece.GetComponent<SpriteRenderer>().sortingOrder=originalPieceLayerOrder;
		}

		// Make sure we dont leave a piece selected, which will look and feel glitchif when reentered
		Deselect();
	}

	public override void Pressed(Vector3 position, RaycastHit2D hitObject) {
		base.Pressed(position,hitObject);

		if(!CanPlay||!canSwap)
			return;

		InputManager.instance.DisableInputs();

		// A miss or a non-piece hit clears the selection and hands input back.
		if(hitObject.collider==null||!IsInSlot(hitObject.collider.transform)) {
			Deselect();
			InputManager.instance.EnableInputs();
			return;
		}

		// Is a puzzle piece
		onClick.InvokeEvents();

		if(selectedPiece==null) {
			onSelect.InvokeEvents();
			selectedPiece=hitObject.collider.gameObject;
			StartCoroutine(AnimateSelectedPiece());
			StartCoroutine(RotateSelectedPiece());
			if(useHighlight) {
				// The highlight shows the first child object when there is one; otherwise it
				// halves the sprite's alpha, which Deselect doubles back, for example 1 to 0.5 to
				// 1.
				if(selectedPiece.transform.childCount>0)
					selectedPiece.transform.GetChild(0).gameObject.SetActive(true);
				else {
					selectedPieceColor=selectedPiece.GetComponent<SpriteRenderer>().color;
					selectedPieceColor.a/=2;
					selectedPiece.GetComponent<SpriteRenderer>().color=selectedPieceColor;
				}
			}
			InputManager.instance.EnableInputs();
		}
		else
			Swap(hitObject.collider.gameObject);
	}

	/// <summary>
	/// With setToNull false, the highlight and rotation are undone but selectedPiece stays set, so
	/// Swap can still move it.
	/// </summary>
	private void Deselect(bool setToNull = true) {
		if(selectedPiece==null)
			return;

		if(useHighlight)
			if(selectedPiece.transform.childCount>0)
				selectedPiece.transform.GetChild(0).gameObject.SetActive(false);
			else {
				selectedPieceColor=selectedPiece.GetComponent<SpriteRenderer>().color;
				selectedPieceColor.a*=2;
				selectedPiece.GetComponent<SpriteRenderer>().color=selectedPieceColor;
			}

		selectedPiece.transform.rotation=originalPieceRotation;

		if(setToNull)
			selectedPiece=null;
	}

	private IEnumerator RotateSelectedPiece() {
		if(!useRotateAnimation||selectedPiece==null) {
			yield break;
		}

		var piece=selectedPiece.transform;
		originalPieceRotation=piece.rotation;

		// The piece wobbles symmetrically around its original rotation. For example, a rotateAngle
		// of 10 swings it between -5 and +5 degrees.
		Quaternion startRot=originalPieceRotation*Quaternion.Euler(0,0,-rotateAngle/2);
		Quaternion endRot=originalPieceRotation*Quaternion.Euler(0,0,rotateAngle/2);
		// The first sweep starts 0.5 seconds in. After each sweep the endpoints trade places and
		// elapsed restarts from 0.
		float elapsed=0.5f;

		while(selectedPiece!=null) {
			while(elapsed<rotateTime&&selectedPiece!=null) {
				elapsed+=Time.deltaTime;
				piece.rotation=Quaternion.Lerp(startRot,endRot,elapsed/rotateTime);
				yield return null;
			}

			elapsed=0;
			var temp=startRot;
			startRot=endRot;
			endRot=temp;
		}

		piece.rotation=originalPieceRotation;
	}

	/// <summary>
	/// While selected, the piece's sorting order is raised and it grows toward maxScale over
	/// scaleTime, then holds. Once deselected, its order and scale are restored.
	/// </summary>
	private IEnumerator AnimateSelectedPiece() {
		if(!useScaleAnimation||selectedPiece==null) {
			yield break;
		}

		float elapsed=0;
		var piece=selectedPiece.transform;
		var renderer=piece.GetComponent<SpriteRenderer>();

		originalPieceScale=piece.localScale;

		if(renderer) {
			originalPieceLayerOrder=renderer.sortingOrder;
			renderer.sortingOrder+=additionalLayerOrder;
		}

		var currentScale=piece.localScale;
		var startScale=currentScale;

		while(selectedPiece!=null) {
			if(elapsed<scaleTime) {
				elapsed+=Time.deltaTime;
				piece.localScale=Vector3.Lerp(currentScale,maxScale,elapsed/scaleTime);
			}

			yield return null;
		}

		if(renderer)
			renderer.sortingOrder-=additionalLayerOrder;

		piece.localScale=startScale;
	}

	/// <summary>
	/// Exchanges the two pieces' parent slots, so slot contents change at once, and then moves the
	/// pieces visually.
	/// </summary>
	private void Swap(GameObject g) {
		Deselect(false);

		// Tapping the selected piece again only cancels the selection.
		if(!canSwap||g==selectedPiece) {
			selectedPiece=null;
			InputManager.instance.EnableInputs();
			return;
		}

		canSwap=false;
		onSwap.InvokeEvents();

		var renderer=g.GetComponent<SpriteRenderer>();
		renderer.sortingOrder+=secondAdditionalLayerOrder;

		Vector3 pos1=g.transform.localPosition;
		Vector3 pos2=selectedPiece.transform.localPosition;

		var tempPar=g.transform.parent;
		// Assigning Transform.parent keeps world positions, so neither piece has moved yet; each
		// will end at its own earlier local offset within its new slot.
		g.transform.parent=selectedPiece.transform.parent;
		selectedPiece.transform.parent=tempPar;

		// The instant path snaps both pieces into place now. The animated path sends them along
		// curves, with the first curve offset one unit along -Z.
		if(instantSwap) {
			g.transform.localPosition=pos1;
			selectedPiece.transform.localPosition=pos2;
		}
		else {
			BezierCurveTransformAnimation.CreateRandomBezier(
				g.transform,
				g.transform.position-Vector3.forward,
				selectedPiece.transform.position-Vector3.forward,
				startTangentConstraints,
				endTangentConstraints,
				swapDuration);

			BezierCurveTransformAnimation.CreateRandomBezier(
				selectedPiece.transform,
				selectedPiece.transform.position,
				g.transform.position,
				startTangentConstraints,
				endTangentConstraints,
				swapDuration);
		}

		if(instantSwap) {
			var renderer2=g.GetComponent<SpriteRenderer>();
			renderer2.sortingOrder-=secondAdditionalLayerOrder;

			selectedPiece=null;
			SetMinipanel();
			CheckIfWon();
			return;
		}

		// The animated path finishes in WaitSwapToFinish once the curves have had swapDuration to
		// run.
		StartCoroutine(WaitSwapToFinish(swapDuration,selectedPiece.transform,g.transform,pos1,pos2));
	}

	/// <summary>
	/// selectedPiece is cleared at once so the selection coroutines end. After the wait, the extra
	/// sorting orders are removed and the local positions are snapped exactly.
	/// </summary>
	private IEnumerator WaitSwapToFinish(float second, Transform g1, Transform g2, Vector3 g1Local, Vector3 g2Local) {
		selectedPiece=null;
		var renderer=g1.GetComponent<SpriteRenderer>();
		renderer.sortingOrder+=additionalLayerOrder;

		yield return new WaitForSeconds(second);

		var renderer2=g1.GetComponent<SpriteRenderer>();
		renderer2.sortingOrder-=additionalLayerOrder;

		var renderer3=g2.GetComponent<SpriteRenderer>();
		renderer3.sortingOrder-=secondAdditionalLayerOrder;

		g1.localPosition=g1Local;
		g2.localPosition=g2Local;

		SetMinipanel();
		CheckIfWon();
	}

	private void CheckIfWon() {
		Debug.Log("Win Check");
		// Inputs come back before the check, so a failed check leaves the puzzle playable.
		InputManager.instance.EnableInputs();

		// An empty slot or a wrongly named first child ends the check and re-allows swapping.
		for(int i=0; i<puzzleSlot.Length; i++)
			if(puzzleSlot[i].slot.childCount==0||!puzzleSlot[i].slot.GetChild(0).name.Equals(puzzleSlot[i].pieceName)) {
				canSwap=true;
				return;
			}
		Debug.Log("Win condition");
		win=true;
		completed.InvokeEvents();

		// Without a MinigameObject on this object, a win only raises completed.
		if(GetComponent<MinigameObject>()) {
			MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());

			CompleteMinigame();
		}
	}

	public void CompleteMinigame() {
		Debug.Log("BG: Finished minigame pairs.");

		MinigameController.instance.Finish();
		BgInteractableCollection.instance.SetLevelFinished();
		BgInteractableCollection.instance.LateFinishLevelCo();
	}

	private void SetMinipanel() {
		if(!hasMinipanel)
			return;
		// Mini slot i mirrors puzzle slot i. Its current thumbnail is detached and hidden, then
		// the one named after the slot's piece plus suffix is attached, for example "Tree" becomes
		// "Tree_small".
		for(int i=0; i<minipanelSlots.Length; i++)
			if(minipanelSlots[i].childCount!=0||puzzleSlot[i].slot.childCount!=0) {
				if(minipanelSlots[i].childCount==1) {
					var child=minipanelSlots[i].GetChild(0);
					child.parent=null;
					child.gameObject.SetActive(false);
				}

				for(int j=0; j<minipanelPieces.Length; j++)
					if(minipanelPieces[j].name.Equals(puzzleSlot[i].slot.GetChild(0).name+suffix)) {
						minipanelPieces[j].parent=minipanelSlots[i];
						minipanelPieces[j].localPosition=new Vector3(0,0,-0.1f);
						minipanelPieces[j].gameObject.SetActive(true);
						break;
					}
			}
	}

	public override void MiniGameSkipped(string miniGameId) {
		base.MiniGameSkipped(miniGameId);

		// The skip sequence runs only while a minigame is active.
		if(MinigameController.instance.IsMiniGameActive())
			StartCoroutine(SkipMgCo());
	}

	public bool instantSwap;

	/// <summary>
	/// Places each slot's correct piece in turn by swapping it with the current occupant. It uses a
	/// 0.15 second swap and waits 0.2 seconds, so each swap ends and re-enables canSwap before the
	/// next. A slot that is already correct becomes a same-piece tap, which only cancels. The
	/// shortened swapDuration stays in effect afterward.
	/// </summary>
	private IEnumerator SkipMgCo() {
		yield return new WaitForSeconds(.1f);

		swapDuration=.15f;

		for(int i=0; i<puzzleSlot.Length; i++) {
			selectedPiece=puzzleSlot[i].slot.transform.GetChild(0).gameObject;
			var correctP=GetCorrectPiece(puzzleSlot[i].pieceName);
			Swap(correctP);
			yield return new WaitForSeconds(.2f);
		}
	}

	/// <summary>
	/// Raises completed only if requested, and does nothing when no minigame is active.
	/// </summary>
	public void FinishMinigame(bool includeEvents) {
		Debug.Log("Finish mini game");
		if(MinigameController.instance.IsMiniGameActive()) {
			if(includeEvents)
				completed.InvokeEvents();
			MinigameController.instance.Finish();
		}
	}

	private GameObject GetCorrectPiece(string name) {
		GameObject correctPiece=null;

		// Returns the last match among the slots' first children, or null when none has that name.
		for(int i=0; i<puzzleSlot.Length; i++)
			if(puzzleSlot[i].slot.transform.GetChild(0).gameObject.name.Equals(name))
				correctPiece=puzzleSlot[i].slot.transform.GetChild(0).gameObject;

		return correctPiece;
	}
}
