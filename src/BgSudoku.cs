/*
 * Runs a grid puzzle in which every row and column must hold distinct numbers. On wake it sizes
 * the square grid from the slot count, generates a random solution by backtracking, places fixed
 * cells and optionally scatters the remaining values. Press, hold and release from the base input
 * controller drive begin-drag, drag and end-drag. These swap the first children of two slots and
 * mirror them on an optional scaled minipanel. Swaps animate in coroutines, and when the pieces
 * land a win check sets the row and column lamps and either re-enables swapping or finishes the
 * minigame. The two number matrices, the selected and target indices and canSwap are shared across
 * these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MyBox;
using UnityEngine;

public class BgSudoku : MiniGameInputController
{
	/// <summary>
	/// Pair of indicator objects switched together; either may be left unassigned, since SetState
	/// skips a null one.
	/// </summary>
	[Serializable]
	public struct Lamp
	{
		public GameObject lamp1;

		public GameObject lamp2;

		public void SetState(bool active)
		{
			if (lamp1 != null)
			{
				lamp1.SetActive(active);
			}
			if (lamp2 != null)
			{
				lamp2.SetActive(active);
			}
		}
	}

	/// <summary>
	/// One preset cell: its row and column, the number it holds, and whether it stays draggable or
	/// is locked.
	/// </summary>
	[Serializable]
	public struct Index
	{
		public bool canMove;

		public int number;

		[Space]
		public int row;

		public int col;
	}

	/// <summary>
	/// Preset cells; LockedIndex consults them during generation in either fixing mode.
	/// </summary>
	[Serializable]
	public struct FixedSlots
	{
		public Index[] index;
	}

	/// <summary>
	/// Gates all three input handlers; while false, presses, drags and releases are ignored.
	/// </summary>
	public bool canPlay = true;

	[Space]
	public bool multipleSolutions;

	[Header("Containers")]
	public Transform numbersContainer;

	public Transform slotsContainer;

	[ConditionalField("useRandomFixedSlots", false, new object[] { false })]
	public FixedSlots fixedSlots;

	/// <summary>
	/// When set, cells left empty after fixing are filled with a shuffled copy of the remaining
	/// solution values.
	/// </summary>
	public bool showAllRandomized;

	[Header("Visibility")]
	public int addLayerOrder = 50;

	public bool useRandomFixedSlots = true;

	[ConditionalField("useRandomFixedSlots", false, new object[] { true })]
	public int numOfFixed = 5;

	[Header("States")]
	public GameObject inactive;

	public GameObject add;

	public GameObject covered;

	/// <summary>
	/// lampsHorizontal is indexed by column and lampsVertical by row.
	/// </summary>
	[Header("Green indicator")]
	public Lamp[] lampsHorizontal;

	public Lamp[] lampsVertical;

	[Header("Minipanel")]
	public bool haveMinipanel;

	[Tooltip("Used for size comparation")]
	[ConditionalField("haveMinipanel", false, new object[] { })]
	public SpriteRenderer bigBoard;

	[Tooltip("Used for size comparation")]
	[ConditionalField("haveMinipanel", false, new object[] { })]
	public SpriteRenderer minipanelBoard;

	[Space]
	[ConditionalField("haveMinipanel", false, new object[] { })]
	public Transform mpNumbersContainer;

	[ConditionalField("haveMinipanel", false, new object[] { })]
	public Transform mpSlotsContainer;

	[ConditionalField("haveMinipanel", false, new object[] { })]
	public GameObject mpInactive;

	public Lamp[] mpLampsHorizontal;

	public Lamp[] mpLampsVertical;

	[Space]
	public BgEventSystem onClick;

	public BgEventSystem onBeginDrag;

	public BgEventSystem onEndDrag;

	public BgEventSystem onFinish;

	private List<GameObject> numbersList;

	/// <summary>
	/// Grid side length, set in Awake from the slot count; coll always equals it.
	/// </summary>
	private int row;

	private int coll;

	/// <summary>
	/// Values 0 to row-1; a value is also the child index of its prefab in numbersContainer.
	/// </summary>
	private int[] allNumbers;

	private List<int> availableNumbers;

	/// <summary>
	/// Per cell, values already rejected there while backtracking.
	/// </summary>
	private List<List<List<int>>> triedNumbers;

	/// <summary>
	/// Generated solution; -1 marks a cell not yet filled.
	/// </summary>
	private int[,] correctNumbersOrder;

	/// <summary>
	/// What the board currently shows; -1 for a cell with no number.
	/// </summary>
	private int[,] currentNumbersOrder;

	/// <summary>
	/// Set by BackTrack so the next SetAvailableNumbers keeps the reduced candidate list.
	/// </summary>
	private bool backTrack;

	private List<GameObject> slots;

	private List<GameObject> mpSlots;

	private GameObject selectedSlot;

	private GameObject emptySlot;

	private GameObject coveredChild;

	private Transform selectedChild;

	private Transform mpSelectedChild;

	private bool selected;

	private Camera cam;

	private float aspect;

	/// <summary>
	/// Flat index row*size+col of the dragged slot; newIndex is the drop target, or -1 when no swap
	/// happened.
	/// </summary>
	private int selectedIndex;

	private int newIndex;

	/// <summary>
	/// Cleared on release and set again only by a win check that finds the board unsolved, so no
	/// drag starts while pieces travel or after a win.
	/// </summary>
	private bool canSwap = true;

	/// <summary>
	/// The dragged piece always settles at local zero, the centre of the slot that owns it.
	/// </summary>
	private Vector3 startLocalPos = Vector3.zero;

	[Space]
	public float travelBackSpeed = 5f;

	public bool CanPlay
	{
		get
		{
			return canPlay;
		}
		set
		{
			canPlay = value;
		}
	}

	/// <summary>
	/// Sizes the grid as the rounded square root of the slot count, e.g. 16 slots give 4x4 with
	/// values 0 to 3, then builds matrices and lists before generating the board.
	/// </summary>
	private void Awake()
	{
		cam = Camera.main;
		coll = (row = Mathf.RoundToInt(Mathf.Sqrt(slotsContainer.childCount)));
		allNumbers = new int[row];
		for (int i = 0; i < allNumbers.Length; i++)
		{
			allNumbers[i] = i;
		}
		triedNumbers = new List<List<List<int>>>();
		availableNumbers = new List<int>(allNumbers);
		correctNumbersOrder = new int[row, coll];
		currentNumbersOrder = new int[row, coll];
		for (int j = 0; j < row; j++)
		{
			triedNumbers.Add(new List<List<int>>());
			for (int k = 0; k < coll; k++)
			{
				currentNumbersOrder[j, k] = -1;
				correctNumbersOrder[j, k] = -1;
				triedNumbers[j].Add(new List<int>());
			}
		}
		slots = new List<GameObject>();
		mpSlots = new List<GameObject>();
		for (int l = 0; l < slotsContainer.childCount; l++)
		{
			slots.Add(slotsContainer.GetChild(l).gameObject);
			if (haveMinipanel)
			{
				// Minipanel slots pair with board slots by child index, so both containers need
				// matching order and count.
				mpSlots.Add(mpSlotsContainer.GetChild(l).gameObject);
			}
		}
		numbersList = new List<GameObject>();
		for (int m = 0; m < numbersContainer.childCount; m++)
		{
			numbersList.Add(numbersContainer.GetChild(m).gameObject);
		}
		// Fallback arrays hold empty lamps, whose SetState does nothing.
		if (lampsHorizontal == null)
		{
			lampsHorizontal = new Lamp[row];
		}
		if (lampsVertical == null)
		{
			lampsVertical = new Lamp[row];
		}
		// Runs only after matrices, slot lists and number prefabs exist, since generation and
		// placement use all of them.
		SetMatrix();
		if (minipanelBoard == null || bigBoard == null)
		{
			aspect = 1f;
		}
		else
		{
			// Minipanel-to-board width ratio used to scale drag offsets, e.g. 2 units over 8 gives
			// 0.25.
			aspect = minipanelBoard.bounds.size.x / bigBoard.bounds.size.x;
		}
	}

	public override void Pressed(Vector3 position, RaycastHit2D hitObject)
	{
		base.Pressed(position, hitObject);
		if (canPlay && hitObject)
		{
			BeginDrag(hitObject.collider.gameObject);
		}
	}

	/// <summary>
	/// Linear search for the object in slots; -1 for anything else, which BeginDrag ignores.
	/// </summary>
	private int GetIndex(GameObject g)
	{
		for (int i = 0; i < slots.Count; i++)
		{
			if (slots[i] == g)
			{
				return i;
			}
		}
		return -1;
	}

	public override void Holding(Vector3 position)
	{
		base.Holding(position);
		if (canPlay)
		{
			Drag(position);
		}
	}

	public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
	{
		base.Released(position, isClick, releasedObject);
		if (canPlay)
		{
			EndDrag(releasedObject);
		}
	}

	private void BeginDrag(GameObject hitObj)
	{
		// Ignore a press while pieces are travelling or a drag is already active.
		if (!canSwap || selected)
		{
			return;
		}
		selectedIndex = GetIndex(hitObj);
		if (selectedIndex != -1)
		{
			onClick.InvokeEvents();
			onBeginDrag.InvokeEvents();
			selected = true;
			newIndex = -1;
			selectedSlot = slots[selectedIndex];
			if (add != null)
			{
				// Placeholder in the vacated slot; removed when the piece landing there finishes
				// its travel.
				emptySlot = UnityEngine.Object.Instantiate(add, selectedSlot.transform);
			}
			// The placeholder was appended after the number piece, so child 0 is still the piece.
			selectedChild = selectedSlot.transform.GetChild(0);
			if (haveMinipanel)
			{
				mpSelectedChild = mpSlots[selectedIndex].transform.GetChild(0);
			}
			startLocalPos = Vector3.zero;
			if (covered != null)
			{
				// Overlay on the dragged piece, destroyed by whichever travel coroutine finishes
				// first.
				coveredChild = UnityEngine.Object.Instantiate(covered, selectedChild);
			}
			SpriteRenderer selectedRenderer = selectedChild.GetComponent<SpriteRenderer>();
			// TravelToParent subtracts the same amount on landing.
			selectedRenderer.sortingOrder += addLayerOrder;
			if (haveMinipanel)
			{
				SpriteRenderer mpSelectedRenderer = mpSelectedChild.GetComponent<SpriteRenderer>();
				mpSelectedRenderer.sortingOrder += addLayerOrder;
			}
		}
	}

	private void Drag(Vector3 position)
	{
		if (canSwap && selected)
		{
			Vector3 worldPos = cam.ScreenToWorldPoint(position);
			worldPos.z = selectedChild.position.z;
			selectedChild.transform.position = worldPos;
			if (haveMinipanel)
			{
				// Mirror the offset on the minipanel, e.g. local (2, 0, 0) with aspect 0.25
				// becomes (0.5, 0, 0).
				mpSelectedChild.localPosition = selectedChild.localPosition * aspect;
			}
		}
	}

	private void EndDrag(RaycastHit2D hitObject)
	{
		if (!canSwap || !selected)
		{
			return;
		}
		onEndDrag.InvokeEvents();
		canSwap = false;
		selected = false;
		// Only a release over a slot's own collider swaps; locked slots lost their collider in
		// SetMatrix, so they cannot be targets.
		if ((bool)hitObject && slots.Contains(hitObject.collider.gameObject))
		{
			Transform targetSlot = hitObject.collider.transform;
			int targetIndex = slots.IndexOf(targetSlot.gameObject);
			Transform targetChild = targetSlot.GetChild(0);
			SpriteRenderer targetRenderer = targetChild.GetComponent<SpriteRenderer>();
			targetRenderer.sortingOrder += addLayerOrder;
			Vector3 targetLocalPos = targetChild.localPosition;
			Transform mpTargetChild = null;
			if (haveMinipanel)
			{
				mpTargetChild = mpSlots[targetIndex].transform.GetChild(0);
				SpriteRenderer mpTargetRenderer = mpTargetChild.GetComponent<SpriteRenderer>();
				mpTargetRenderer.sortingOrder += addLayerOrder;
				if (haveMinipanel)
				{
					// Exchange the minipanel pieces' parents too, locating the target's minipanel
					// slot by its board index.
					mpTargetChild.parent = mpSelectedChild.parent;
				}
				for (int i = 0; i < slots.Count; i++)
				{
					if (hitObject.collider.gameObject == slots[i])
					{
						mpSelectedChild.parent = mpSlots[i].transform;
						break;
					}
				}
			}
			// Reparenting keeps world positions, so the pieces then animate from where they are to
			// their new local positions.
			selectedChild.parent = targetSlot;
			targetChild.parent = selectedSlot.transform;
			// Flat index to grid coordinates, e.g. size 4 and index 6 give row 1, column 2.
			int selectedRow = Mathf.FloorToInt(selectedIndex / row);
			int selectedCol = selectedIndex - selectedRow * row;
			newIndex = targetIndex;
			int targetRow = Mathf.FloorToInt(targetIndex / row);
			int targetCol = targetIndex - targetRow * row;
			int targetNumber = currentNumbersOrder[targetRow, targetCol];
			// Keep currentNumbersOrder in step with the visual swap.
			currentNumbersOrder[targetRow, targetCol] = currentNumbersOrder[selectedRow, selectedCol];
			currentNumbersOrder[selectedRow, selectedCol] = targetNumber;
			// The dragged piece centres in its new slot without a win check and keeps the
			// placeholder; the displaced piece returns to its former local offset, then removes
			// the placeholder and runs the check covering both cells.
			StartCoroutine(TravelToParent(selectedChild, mpSelectedChild, startLocalPos, winCheck: false, destroyEmpty: false));
			StartCoroutine(TravelToParent(targetChild, mpTargetChild, targetLocalPos));
		}
		else
		{
			// Dropped outside any slot: return home; with newIndex -1 the check covers only this
			// cell's lines.
			StartCoroutine(TravelToParent(selectedChild, mpSelectedChild, startLocalPos));
		}
	}

	/// <summary>
	/// Moves a piece to localPos and its minipanel twin to its slot centre, then restores sorting
	/// order, removes overlays and optionally runs the matching win check.
	/// </summary>
	private IEnumerator TravelToParent(Transform obj, Transform mpChild, Vector3 localPos, bool winCheck = true, bool destroyEmpty = true)
	{
		Vector3 startPos = obj.localPosition;
		Vector3 mpStartPos = Vector3.zero;
		if (haveMinipanel)
		{
			mpStartPos = mpChild.localPosition;
		}
		Vector3 endPos = localPos;
		float elapsed = 0f;
		// Duration scales with distance, e.g. 2.5 units at speed 5 takes 0.5 s; zero distance
		// skips the loop.
		float time = 1f / travelBackSpeed * Vector3.Distance(startPos, endPos);
		while (elapsed < time)
		{
			elapsed += Time.deltaTime;
			// Vector3.Lerp clamps t at 1, so the last frame lands exactly on target.
			obj.localPosition = Vector3.Lerp(startPos, localPos, elapsed / time);
			if (haveMinipanel)
			{
				mpChild.localPosition = Vector3.Lerp(mpStartPos, Vector3.zero, elapsed / time);
			}
			yield return new WaitForEndOfFrame();
		}
		SpriteRenderer objRenderer = obj.GetComponent<SpriteRenderer>();
		objRenderer.sortingOrder -= addLayerOrder;
		if (haveMinipanel)
		{
			SpriteRenderer mpRenderer = mpChild.GetComponent<SpriteRenderer>();
			mpRenderer.sortingOrder -= addLayerOrder;
		}
		yield return new WaitForEndOfFrame();
		if (coveredChild != null)
		{
			UnityEngine.Object.Destroy(coveredChild);
		}
		if (destroyEmpty && emptySlot != null)
		{
			UnityEngine.Object.Destroy(emptySlot);
		}
		if (winCheck)
		{
			if (multipleSolutions)
			{
				WinCheckMulti();
			}
			else
			{
				WinCheck();
			}
		}
	}

	/// <summary>
	/// Checks the lines through selectedIndex and, when set, newIndex for repeats, updates their
	/// lamps, and wins only if those lines are clean and every lamp is lit.
	/// </summary>
	private void WinCheckMulti()
	{
		int cellRow = Mathf.FloorToInt(selectedIndex / row);
		int cellCol = selectedIndex - cellRow * row;
		List<int> rowNumbers = new List<int>();
		List<int> colNumbers = new List<int>();
		bool boardSolved = true;
		for (int i = 0; i < 2; i++)
		{
			bool colDistinct = true;
			bool rowDistinct = true;
			rowNumbers.Clear();
			colNumbers.Clear();
			for (int j = 0; j < row; j++)
			{
				// Empty cells hold -1, so two of them in one line count as a repeat.
				if (colNumbers.Contains(currentNumbersOrder[j, cellCol]))
				{
					colDistinct = false;
					boardSolved = false;
				}
				colNumbers.Add(currentNumbersOrder[j, cellCol]);
				if (rowNumbers.Contains(currentNumbersOrder[cellRow, j]))
				{
					rowDistinct = false;
					boardSolved = false;
				}
				rowNumbers.Add(currentNumbersOrder[cellRow, j]);
				// Stop scanning once both lines are known to repeat.
				if (!rowDistinct && !colDistinct)
				{
					break;
				}
			}
			lampsVertical[cellRow].SetState(rowDistinct);
			lampsHorizontal[cellCol].SetState(colDistinct);
			if (haveMinipanel)
			{
				mpLampsVertical[cellRow].SetState(rowDistinct);
				mpLampsHorizontal[cellCol].SetState(colDistinct);
			}
			// Without a swap target only the selected cell's lines are rechecked.
			if (newIndex < 0)
			{
				break;
			}
			cellRow = Mathf.FloorToInt(newIndex / row);
			cellCol = newIndex - cellRow * row;
		}
		if (boardSolved)
		{
			// Lines untouched by this move are judged by the lit state earlier checks left on
			// their first lamp object.
			for (int k = 0; k < lampsVertical.Length; k++)
			{
				if (!lampsVertical[k].lamp1.activeSelf)
				{
					boardSolved = false;
					break;
				}
			}
		}
		if (boardSolved)
		{
			for (int l = 0; l < lampsHorizontal.Length; l++)
			{
				if (!lampsHorizontal[l].lamp1.activeSelf)
				{
					boardSolved = false;
					break;
				}
			}
		}
		// Unsolved re-enables swapping; solved leaves canSwap false so play stops.
		if (!boardSolved)
		{
			canSwap = true;
		}
		else
		{
			if ((bool)GetComponent<MinigameObject>())
			{
				MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
			}
			onFinish.InvokeEvents();
		}
	}

	/// <summary>
	/// Like WinCheckMulti, but a line is correct only when it equals the generated solution, and
	/// the win compares the whole board.
	/// </summary>
	private void WinCheck()
	{
		int cellRow = Mathf.FloorToInt(selectedIndex / row);
		int cellCol = selectedIndex - cellRow * row;
		for (int i = 0; i < 2; i++)
		{
			bool colCorrect = true;
			bool rowCorrect = true;
			for (int j = 0; j < row; j++)
			{
				if (currentNumbersOrder[j, cellCol] != correctNumbersOrder[j, cellCol])
				{
					colCorrect = false;
				}
				if (currentNumbersOrder[cellRow, j] != correctNumbersOrder[cellRow, j])
				{
					rowCorrect = false;
				}
			}
			lampsVertical[cellRow].SetState(rowCorrect);
			lampsHorizontal[cellCol].SetState(colCorrect);
			if (haveMinipanel)
			{
				mpLampsVertical[cellRow].SetState(rowCorrect);
				mpLampsHorizontal[cellCol].SetState(colCorrect);
			}
			if (newIndex < 0)
			{
				break;
			}
			cellRow = Mathf.FloorToInt(newIndex / row);
			cellCol = newIndex - cellRow * row;
		}
		// Any mismatching cell re-enables swapping and ends the check.
		for (int k = 0; k < row; k++)
		{
			for (int l = 0; l < row; l++)
			{
				if (currentNumbersOrder[k, l] != correctNumbersOrder[k, l])
				{
					canSwap = true;
					return;
				}
			}
		}
		if ((bool)GetComponent<MinigameObject>())
		{
			MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
		}
		onFinish.InvokeEvents();
	}

	/// <summary>
	/// Index of this cell's entry in fixedSlots.index, or -1; the row parameter shadows the grid
	/// size field.
	/// </summary>
	private int LockedIndex(int row, int col)
	{
		for (int i = 0; i < fixedSlots.index.Length; i++)
		{
			if (fixedSlots.index[i].row == row && fixedSlots.index[i].col == col)
			{
				return i;
			}
		}
		return -1;
	}

	private void SetMatrix()
	{
		// Copy preset cells into both matrices first so generation works around them.
		for (int i = 0; i < row; i++)
		{
			for (int j = 0; j < row; j++)
			{
				int lockedIndex = LockedIndex(i, j);
				if (lockedIndex > -1)
				{
					correctNumbersOrder[i, j] = fixedSlots.index[lockedIndex].number;
					currentNumbersOrder[i, j] = fixedSlots.index[lockedIndex].number;
				}
			}
		}
		// Fill the other cells row by row with a random value unused in their row and column, e.g.
		// size 3 with row 0 = 2,0,1 leaves 0 and 1 for cell (1,0).
		for (int k = 0; k < row; k++)
		{
			int l = 0;
			while (l < row)
			{
				if (LockedIndex(k, l) > -1)
				{
					l++;
					continue;
				}
				SetAvailableNumbers(k, l);
				// Dead end: step back to the previous non-preset cell, wrapping to the end of the
				// previous row.
				if (availableNumbers.Count == 0)
				{
					do
					{
						if (l == 0)
						{
							k--;
							l = row - 1;
						}
						else
						{
							l--;
						}
					}
					while (LockedIndex(k, l) > -1);
					// Stepping back past the first cell means no arrangement fits the presets.
					if (k < 0)
					{
						Debug.LogError("BG: Can't find solution.");
						return;
					}
					// l is not advanced, so the loop retries the stepped-back cell with
					// BackTrack's reduced candidates.
					BackTrack(k, l);
				}
				else
				{
					correctNumbersOrder[k, l] = availableNumbers[UnityEngine.Random.Range(0, availableNumbers.Count)];
					l++;
				}
			}
		}
		// Sweep the grid repeatedly, locking each empty cell with a one-in-two chance until
		// numOfFixed cells are locked.
		if (useRandomFixedSlots)
		{
			int n = 0;
			bool enoughFixed = false;
			while (n < numOfFixed)
			{
				for (int i = 0; i < row; i++)
				{
					for (int j = 0; j < row; j++)
					{
						// Cells already filled, including presets, are skipped.
						if (currentNumbersOrder[i, j] != -1 || UnityEngine.Random.Range(0, 2) != 1)
						{
							continue;
						}
						currentNumbersOrder[i, j] = correctNumbersOrder[i, j];
						selectedSlot = slots[i * row + j];
						// Without a collider, raycasts can't reach this slot, so it can be neither
						// dragged nor dropped on.
						UnityEngine.Object.Destroy(selectedSlot.GetComponent<Collider2D>());
						UnityEngine.Object.Instantiate(inactive, selectedSlot.transform);
						if (haveMinipanel)
						{
							UnityEngine.Object.Instantiate(mpInactive, mpSlots[i * row + j].transform);
						}
						// Child n of numbersContainer shows value n; SetNumber places it under
						// selectedSlot.
						for (int number = 0; number < numbersList.Count; number++)
						{
							if (number == currentNumbersOrder[i, j])
							{
								SetNumber(numbersList[number]);
								if (!haveMinipanel)
								{
									break;
								}
								UnityEngine.Object.Instantiate(mpNumbersContainer.GetChild(number), mpSlots[i * row + j].transform);
								break;
							}
						}
						n++;
						if (n == numOfFixed)
						{
							enoughFixed = true;
							break;
						}
					}
					if (enoughFixed)
					{
						break;
					}
				}
			}
		}
		else
		{
			// Every listed cell already holds its number from the first pass; only entries with
			// canMove false also lose their collider.
			for (int i = 0; i < fixedSlots.index.Length; i++)
			{
				selectedSlot = slots[fixedSlots.index[i].row * row + fixedSlots.index[i].col];
				if (!fixedSlots.index[i].canMove)
				{
					currentNumbersOrder[fixedSlots.index[i].row, fixedSlots.index[i].col] = correctNumbersOrder[fixedSlots.index[i].row, fixedSlots.index[i].col];
					UnityEngine.Object.Destroy(selectedSlot.GetComponent<Collider2D>());
				}
				if (inactive != null)
				{
					UnityEngine.Object.Instantiate(inactive, selectedSlot.transform);
				}
				if (haveMinipanel)
				{
					UnityEngine.Object.Instantiate(mpInactive, mpSlots[fixedSlots.index[i].row * row + fixedSlots.index[i].col].transform);
				}
				for (int number = 0; number < numbersList.Count; number++)
				{
					if (number == currentNumbersOrder[fixedSlots.index[i].row, fixedSlots.index[i].col])
					{
						SetNumber(numbersList[number]);
						if (!haveMinipanel)
						{
							break;
						}
						UnityEngine.Object.Instantiate(mpNumbersContainer.GetChild(number), mpSlots[fixedSlots.index[i].row * row + fixedSlots.index[i].col].transform);
						break;
					}
				}
			}
		}
		// Deal the solution values of all empty cells back out in random order, so only their
		// arrangement is wrong.
		if (showAllRandomized)
		{
			List<int> remainingNumbers = new List<int>();
			for (int i = 0; i < row; i++)
			{
				for (int j = 0; j < row; j++)
				{
					if (currentNumbersOrder[i, j] == -1)
					{
						remainingNumbers.Add(correctNumbersOrder[i, j]);
					}
				}
			}
			for (int i = 0; i < row; i++)
			{
				for (int j = 0; j < row; j++)
				{
					if (currentNumbersOrder[i, j] != -1)
					{
						continue;
					}
					int index = UnityEngine.Random.Range(0, remainingNumbers.Count);
					currentNumbersOrder[i, j] = remainingNumbers[index];
					remainingNumbers.RemoveAt(index);
					selectedSlot = slots[i * row + j];
					for (int number = 0; number < numbersList.Count; number++)
					{
						if (number == currentNumbersOrder[i, j])
						{
							SetNumber(numbersList[number]);
							if (!haveMinipanel)
							{
								break;
							}
							UnityEngine.Object.Instantiate(mpNumbersContainer.GetChild(number), mpSlots[i * row + j].transform);
							break;
						}
					}
				}
			}
		}
		// With newIndex -1, each check covers the lines through one filled cell, lighting lamps
		// and restoring canSwap while unsolved.
		newIndex = -1;
		for (int i = 0; i < row; i++)
		{
			for (int j = 0; j < row; j++)
			{
				if (currentNumbersOrder[i, j] >= 0)
				{
					selectedIndex = i * row + j;
					if (multipleSolutions)
					{
						WinCheckMulti();
					}
					else
					{
						WinCheck();
					}
				}
			}
		}
		selectedSlot = null;
	}

	/// <summary>
	/// Candidates are all values, or the backtrack-reduced list, minus those in the cell's column
	/// and row; this.row is the grid size.
	/// </summary>
	private void SetAvailableNumbers(int row, int col)
	{
		if (!backTrack)
		{
			availableNumbers = new List<int>(allNumbers);
		}
		backTrack = false;
		for (int i = 0; i < this.row; i++)
		{
			if (correctNumbersOrder[i, col] > -1)
			{
				availableNumbers.Remove(correctNumbersOrder[i, col]);
			}
		}
		for (int j = 0; j < this.row; j++)
		{
			if (correctNumbersOrder[row, j] > -1)
			{
				availableNumbers.Remove(correctNumbersOrder[row, j]);
			}
		}
	}

	/// <summary>
	/// Marks the cell's current value as tried, makes the untried values the candidates, and clears
	/// every later non-preset cell with its tried list, since they depended on it.
	/// </summary>
	private void BackTrack(int row, int col)
	{
		backTrack = true;
		availableNumbers = new List<int>(allNumbers);
		triedNumbers[row][col].Add(correctNumbersOrder[row, col]);
		for (int i = 0; i < triedNumbers[row][col].Count; i++)
		{
			availableNumbers.Remove(triedNumbers[row][col][i]);
		}
		for (int j = row; j < this.row; j++)
		{
			for (int k = 0; k < this.row; k++)
			{
				// Skip cells up to and including the backtracked one in its row.
				if (j == row && k <= col)
				{
					continue;
				}
				if (LockedIndex(j, k) == -1)
				{
					triedNumbers[j][k].Clear();
					correctNumbersOrder[j, k] = -1;
				}
			}
		}
	}

	/// <summary>
	/// Consumes selectedSlot, so callers set it before each call.
	/// </summary>
	private void SetNumber(GameObject numberObj)
	{
		UnityEngine.Object.Instantiate(numberObj, selectedSlot.transform);
		selectedSlot = null;
	}

	public override void MiniGameSkipped(string miniGameId)
	{
		base.MiniGameSkipped(miniGameId);
		MinigameController.instance.IsMiniGameActive();
	}

	/// <summary>
	/// Acts only while the minigame is active, optionally firing onFinish first.
	/// </summary>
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
