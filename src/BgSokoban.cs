/*
 * Runs a box-pushing puzzle on a grid of field cells stored row by row, with col cells per row.
 * Start builds a BgNode for each free cell, links orthogonal neighbours, locks nodes that hold a
 * box and then snapshots the board for ResetScene. A press on a cell away from the dolly sends the
 * dolly along a path from BgPathFinder. A press on a box next to the dolly pushes that box one
 * cell further. The dolly and each box live as the first child of their cell's transform, and
 * canClick and input stay off while a move animates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MyBox;
using UnityEngine.Events;
using System.Linq;
using UnityEngine.SceneManagement;

public class BgSokoban : MiniGameInputController
{
	[System.Serializable]
	public struct Field
	{
		public Transform field;
		public Type type;

		[ConditionalField("type", false, Type.Free)] public bool isFinish;

		[Space]
		[ReadOnly] public int row;
		[ReadOnly] public int col;
		/// <summary>
		/// Position of the entry in field, kept so cells found with Array.Find can be mapped back
		/// to an index.
		/// </summary>
		[HideInInspector] public int listIndex;
		/// <summary>
		/// Index into nodes, or -1 for blocked cells.
		/// </summary>
		[HideInInspector] public int nodeIndex;

		/// <summary>
		/// First child of the cell, which is the dolly or a box, or null when the cell is empty.
		/// </summary>
		public Transform Child
		{
			get
			{
				if (field.childCount > 0)
				{
					return field.GetChild(0);
				}

				return null;
			}
		}
	}

	public enum Type
	{
		Free,
		Blocked
	}


	public int row;
	public int col;
	public Transform dolly;
	public Transform resetButton;
	public float dollyMovementTime = 0.5f;
	public float dollyRotationTime = 0.25f;
	[Space] public BgSokoban.Field[] field;
	public BgEventSystem onClick;
	public BgEventSystem onFollowPath;
	public BgEventSystem onMoveBox;
	public BgEventSystem onFinish;
	public BgEventSystem onReset;

	/// <summary>
	/// Index in field of the cell holding the dolly, set in Start from the first free cell whose
	/// first child is dolly.
	/// </summary>
	private int dollyIndex = -1;
	private bool canClick = false;
	private int dollyIndexCopy = -1;
	private List<BgNode> nodes;
	private Transform lightBox;
	private List<BgNode> nodesResetCopy;
	private Transform dollyStartParent;
	private Quaternion dollyStartRot;
	private BgSokoban.Field[] fieldCopy;

	private List<Transform> box;
	private List<Transform> boxParent;


	private void OnValidate()
    {
		DefineMatrix();
	}

	/// <summary>
	/// Assigns row and col in reading order, wrapping after col entries; with col 3, entry 4
	/// becomes row 1, col 1. The local row and col shadow the fields of the same name.
	/// </summary>
	private void DefineMatrix()
	{
		if (field == null)
			return;

		int row = 0;
		int col = 0;

		for (int i = 0; i < field.Length; i++)
		{
			if (col == this.col)
			{
				col = 0;
				row++;
			}
			field[i].row = row;
			field[i].col = col;
			col++;
		}
	}
    private void Start()
	{
		DefineMatrix();
		lightBox = null;
		box = new List<Transform>();
		boxParent = new List<Transform>();
		nodes = new List<BgNode>();
		canClick = true;

        for (int i = 0; i < field.Length; i++)
        {
			field[i].listIndex = i;
			// A free cell with no transform cannot host anything, so it is treated as blocked.
			if (field[i].type == Type.Free && field[i].field == null)
				field[i].type = Type.Blocked;

            if (field[i].type==Type.Blocked)
            {
				field[i].nodeIndex = -1;
            }
            else
            {
				// Each free cell gets a node whose Index equals its place in nodes, and nodeIndex
				// points back to it.
				nodes.Add(new BgNode(field[i].field, field[i].field.localPosition));
				nodes[nodes.Count - 1].Index = nodes.Count - 1;
				field[i].nodeIndex = nodes.Count - 1;

				if (dollyIndex == -1 && field[i].Child == dolly)
				{
					dollyIndex = i;
				}
			}
		}

		for (int i = 0; i < field.Length; i++)
		{
			if (field[i].nodeIndex != -1)
			{
				nodes[field[i].nodeIndex].neighbours = new List<BgNode>();
				for (int j = 0; j < field.Length; j++)
				{
					if (i != j && field[j].nodeIndex != -1)
					{
						// Any child other than the dolly is a box; its node is locked for
						// path-finding and its cell is recorded as the box's home for ResetScene.
						if (field[i].Child != null && field[i].Child != dolly)
						{
							box.Add(field[i].Child);
							boxParent.Add(field[i].field);
							nodes[field[i].nodeIndex].isLocked = true;
						}
						// Links cells in the same column one row apart or in the same row one
						// column apart, so a node gets up to four orthogonal neighbours; i != j
						// rules out the cell itself.
						if (field[i].col == field[j].col && Mathf.Abs(field[i].row - field[j].row) <= 1 || field[i].row == field[j].row && Mathf.Abs(field[i].col - field[j].col) <= 1)
						{
							nodes[field[i].nodeIndex].neighbours.Add(nodes[field[j].nodeIndex]);
						}
					}
				}
			}
		}

		nodesResetCopy = new List<BgNode>(nodes);
		dollyStartParent = dolly.parent;
		dollyStartRot = dolly.rotation;
		fieldCopy = new List<Field>(field).ToArray();
		dollyIndexCopy = dollyIndex;

		// Reopens input, and finishes at once if the board already starts solved.
		WinCheck();
	}

	int GetIndex(Transform go)
	{
		for (int i = 0; i < field.Length; i++)
		{
			if (field[i].field == go)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Cell pressed last, shared with Released; -1 when the press was ignored.
	/// </summary>
	private int index;
	public override void Pressed(Vector3 position, RaycastHit2D hitObject)
	{
		base.Pressed(position, hitObject);

		if (!canClick)
			return;

		InputManager.instance.DisableInputs();
		canClick = false;

		if (resetButton != null && hitObject.collider != null && hitObject.collider.transform == resetButton)
		{
			onClick.InvokeEvents();
			ResetScene();
			return;
		}

		index = GetIndex(hitObject.transform);
		// A press on the dolly's own cell, or on anything outside field, is ignored and input is
		// reopened.
		if (index == -1 || index == dollyIndex)
		{
			index = -1;
			InputManager.instance.EnableInputs();
			canClick = true;
			return;
		}
		else
			onClick.InvokeEvents();

		// Only one box is highlighted at a time: the previous one is dimmed before the pressed
		// cell's box is lit.
		if (lightBox != null)
		{
			LightBox(lightBox, false);
		}
		if(field[index].Child != null && field[index].Child != dolly)
        {
			lightBox = field[index].Child;
			LightBox(field[index].Child, true);
        }
		else
        {
			lightBox = null;
        }
		OnFieldClick(index);
	}

	public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
	{
		base.Released(position, isClick, releasedObject);

		if(index == -1)
			return;
		
		// Dims the pressed cell's box only when it is no longer the highlighted one; the dolly is
		// never passed to LightBox.
		if (field[index].field.childCount == 0 || (field[index].field.childCount == 1 && field[index].Child != lightBox))
		{
			if (field[index].field.childCount > 0 && field[index].Child != dolly)
				LightBox(field[index].Child, false);
		}
	}

	/// <summary>
	/// Sets the box's second child sprite to opaque white or fully transparent; boxes with fewer
	/// than two children are left alone.
	/// </summary>
	void LightBox(Transform box, bool state)
	{
		if (box != null && box.childCount >= 2)
			box.GetChild(1).GetComponent<SpriteRenderer>().color = state ? Color.white : new Color(1, 1, 1, 0);
	}

	void OnFieldClick(int index)
	{
		bool isDollyMove = true;
		int indexBox = -1;

		if(field[index].field.childCount > 0)
		{
			isDollyMove = false;
			Transform moveObj = field[index].Child;

			// The box must sit directly above, below, left or right of the dolly, and the target
			// is the next cell beyond it. Example: dolly at row 2, col 1 and box at row 1, col 1
			// give a difference of -1, so the target is row 0, col 1.
			if (field[index].col == field[dollyIndex].col && Mathf.Abs(field[index].row - field[dollyIndex].row) <= 1)
			{
				if (field[index].row - field[dollyIndex].row == -1)
				{
					// A box on the grid's edge cannot be pushed further out, so indexBox stays -1.
					if (field[index].row != 0)
						indexBox = Array.Find(field, (f) => f.row == field[index].row - 1 && f.col == field[index].col).listIndex;
					else
						indexBox = -1;
				}
				else
				{
					if (field[index].row != row-1)
						indexBox = Array.Find(field, (f) => f.row == field[index].row + 1 && f.col == field[index].col).listIndex;
					else
						indexBox = -1;
				}
			}
			else if (field[index].row == field[dollyIndex].row && Mathf.Abs(field[index].col - field[dollyIndex].col) <= 1)
			{
				if (field[index].col - field[dollyIndex].col == -1)
				{
					if (field[index].col!=0)
						indexBox = Array.Find(field, (f) => f.col == field[index].col - 1 && f.row == field[index].row).listIndex;
					else
						indexBox = -1;
				}
				else
				{
					if (field[index].col != col-1)
						indexBox = Array.Find(field, (f) => f.col == field[index].col + 1 && f.row == field[index].row).listIndex;
					else
						indexBox = -1;
				}
			}
			else
            {
				// A box not next to the dolly falls through to path-finding toward its cell.
				isDollyMove = true;
            }

			// The push needs a free, empty target; the target node is locked and the box's old
			// node is unlocked so later paths match the board.
			if (!isDollyMove && indexBox > -1 && field[indexBox].type != Type.Blocked && field[indexBox].field.childCount == 0)
            {
				nodes[field[indexBox].nodeIndex].isLocked = true;
				nodes[field[index].nodeIndex].isLocked = false;
				// The dolly takes the box's old cell and the box moves to the target by
				// reparenting; MoveBox then slides both to their new parents' origins.
				dolly.parent = moveObj.parent;
				moveObj.parent = field[indexBox].field;
				StartCoroutine(MoveBox(moveObj));
				dollyIndex = index;
            }
			else if (!isDollyMove)
            {
				InputManager.instance.EnableInputs();
				canClick = true;
			}
		}
		
		if(isDollyMove)
        {
			// Searches from the dolly's node to the pressed cell's node; an empty path means there
			// is no route and the move is dropped.
			List<BgNode> path = BgPathFinder.Instance.FindPath(nodes, field[dollyIndex].nodeIndex, field[index].nodeIndex, true);
			if (path.Count > 0)
			{
				StartCoroutine(FollowPath(path));
				dollyIndex = index;
				// The parent is changed before the animation, and setting parent keeps the dolly's
				// world position while FollowPath moves it in world space.
				dolly.parent = field[dollyIndex].field;
				return;
			}
			else
			{
				InputManager.instance.EnableInputs();
				canClick = true;
			}
		}
		
	}
	private IEnumerator MoveBox(Transform box)
    {
		onMoveBox.InvokeEvents();

		LightBox(lightBox, false);
		lightBox = null;

		// Clears the box's first child sprite so a finish marker lit by WinCheck goes dark until
		// the box is checked again.
		if (box.childCount > 0)
			box.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);

		float elapsed = 0;
		Vector3 startBox = box.localPosition;
		Vector3 startDolly = dolly.localPosition;

		Quaternion dollyStartRot = dolly.rotation;
		// Faces the dolly toward its new origin: the signed angle about z from -up to the
		// direction toward local zero.
		Quaternion dollyEndRot = Quaternion.Euler(0,0,Vector3.SignedAngle(-Vector3.up, (Vector3.zero - startDolly), new Vector3(0, 0, 1)));

		while (elapsed < dollyMovementTime)
		{
			elapsed += Time.deltaTime;
			box.localPosition = Vector3.Lerp(startBox, Vector3.zero, elapsed / dollyMovementTime);
			dolly.localPosition = Vector3.Lerp(startDolly, Vector3.zero, elapsed / dollyMovementTime);
			// Rotation has its own duration and Lerp clamps t at 1, so a shorter dollyRotationTime
			// finishes the turn before the slide ends.
			dolly.rotation = Quaternion.Lerp(dollyStartRot, dollyEndRot, elapsed / dollyRotationTime);
			yield return new WaitForEndOfFrame();
		}

		WinCheck();
	}

	IEnumerator FollowPath(List<BgNode> path)
	{
		onFollowPath.InvokeEvents();

		float elapsed = 0;
		int pathPoint = 0;

		var dollyStartPos = dolly.position;
		var dollyStartRot = dolly.rotation;
		// Each leg takes dollyMovementTime, and the turn toward the next node is measured from
		// where the dolly stands when that leg starts.
		var dollyEndRot = Quaternion.Euler(0, 0, Vector3.SignedAngle(-Vector3.up, (path[pathPoint].PositionTransform.position - dollyStartPos), new Vector3(0, 0, 1)));


		while (true)
		{
			if (elapsed >= dollyMovementTime)
			{
				dollyStartPos = dolly.position;
				dollyStartRot = dolly.rotation;

				elapsed = 0;
				if (++pathPoint == path.Count)
				{
					break;
				}

				dollyEndRot = Quaternion.Euler(0, 0, Vector3.SignedAngle(-Vector3.up, (path[pathPoint].PositionTransform.position - dollyStartPos), new Vector3(0, 0, 1)));
			}

			elapsed += Time.deltaTime;

			dolly.position = Vector3.Lerp(dollyStartPos, path[pathPoint].PositionTransform.position, elapsed / dollyMovementTime);
			dolly.rotation = Quaternion.Lerp(dollyStartRot, dollyEndRot, elapsed/dollyRotationTime);

			yield return null;
		}
		InputManager.instance.EnableInputs();
		canClick = true;
	}

	/// <summary>
	/// Solved when every free finish cell holds a child other than the dolly; an empty finish cell
	/// or one holding the dolly fails it. Boxes on finish cells get their first child sprite set to
	/// white.
	/// </summary>
	void WinCheck()
	{
		bool isWin = true;
        for (int i = 0; i < field.Length; i++)
        {
			if(field[i].type==Type.Free && field[i].isFinish)
            {
				if(field[i].Child == null || field[i].Child == dolly)
					isWin = false;
			}
			if (field[i].type == Type.Free && field[i].isFinish && field[i].Child != null && field[i].Child != dolly && field[i].Child.childCount > 0)
				field[i].Child.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
		}

		InputManager.instance.EnableInputs();
		// On a win canClick stays false, so the board stays frozen after onFinish and
		// SetEndFinish.
		if (!isWin)
		{
			canClick = true;
		}
        else
        {
			onFinish.InvokeEvents();
			if (GetComponent<MinigameObject>())
			{
				MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
			}
		}
	}

	private void ResetScene()
    {
		dollyIndex = dollyIndexCopy;
        // Restores the state captured in Start. Each box returns to its recorded home cell, and
        // both its child sprites are enabled but made fully transparent.
        nodes = new List<BgNode>(nodesResetCopy);
		dolly.parent = dollyStartParent;
		dolly.localPosition = Vector3.zero;
		dolly.rotation = dollyStartRot;
		
        field = new List<Field>(fieldCopy).ToArray();
		for (int i = 0; i < box.Count; i++)
		{
			box[i].parent = boxParent[i];
			box[i].localPosition = Vector3.zero;

			if(box[i].childCount>=2)
            {
				box[i].GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
				box[i].GetChild(0).GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
				box[i].GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
				box[i].GetChild(1).GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
			}
		}
        // Node locks are recomputed from where the boxes now sit.
        for (int i = 0; i < field.Length; i++)
        {
            if (field[i].nodeIndex != -1)
            {
				if (field[i].Child != null && field[i].Child != dolly)
				{
					nodes[field[i].nodeIndex].isLocked = true;
				}
				else
				{
					nodes[field[i].nodeIndex].isLocked = false;
				}
			}
        }

		WinCheck();

		InputManager.instance.EnableInputs();
		canClick = true;
	}

	public override void MiniGameSkipped(string miniGameId)
	{
		base.MiniGameSkipped(miniGameId);
		MinigameController.instance.IsMiniGameActive();
	}

	public void FinishMinigame(bool includeEvents)
	{
		if (MinigameController.instance.IsMiniGameActive())
		{
			if (includeEvents)
			{
				onFinish.InvokeEvents();
			}

			MinigameController.instance.Finish();
		}
	}
}
