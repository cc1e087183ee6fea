/*
 * Runs a drag-and-drop ordering game. Pressing one of the obj colliders picks it up and Holding
 * moves it under the pointer. Releasing it over bottle fills the bottle; releasing it anywhere
 * else snaps it back. During a drag canClick is false, the dragged collider is off and its sprites
 * sit onDragLayerOrder higher, and OnRelease undoes both. A fill leaves selectedID set and input
 * disabled, and WinCheck then uses that id and clickAmount to judge the drop order and either
 * reopen input or close the round.
 */
using System.Collections.Generic;
using UnityEngine;
using MyBox;

public class BgCocktail : MiniGameInputController
{
	[System.Serializable]
	public struct Obj
	{
		public Collider2D obj;
		/// <summary>
		/// Drop positions, counted from 0 within a round, at which this object counts as correct;
		/// WinCheck tests clickAmount against this list.
		/// </summary>
		public List<int> order;
		[Space] public BgEventSystem onSelect;
		public BgEventSystem onDeselect;
		public BgEventSystem onFillBottle;
		/// <summary>
		/// Captured in Start and used to snap objects back after each release.
		/// </summary>
		[HideInInspector] public Vector3 startLocalPosition;
		[HideInInspector] public int startLayerOrder;
	}

	public bool canPlay = true;
	public bool CanPlay
	{
		get { return canPlay; }
		set { canPlay = value; }
	}

	[Space]
	public int onDragLayerOrder;
	public Obj[] obj;
	public Transform bottle;
	public float winCheckDelay;

	[Space]
	public BgEventSystem onClick;
	public BgEventSystem onCorrect;
	public BgEventSystem onWrong;

	private Transform selectedObj;
	/// <summary>
	/// Index into obj of the dragged object, or -1 when nothing is held; OnRelease and
	/// EnableCollider do nothing while it is -1.
	/// </summary>
	private int selectedID = -1;

	private bool canClick = true;
	private bool canWin = true;

	/// <summary>
	/// Number of fills already judged this round; it returns to 0 only after a wrong round.
	/// </summary>
	private int clickAmount = 0;

	private Camera mainCam;
	private void Start()
	{
		mainCam = Camera.main;

        for (int i = 0; i < obj.Length; i++)
        {
			obj[i].startLocalPosition = obj[i].obj.transform.localPosition;
		}	
	}
	/// <summary>
	/// Shifts the sorting order of every SpriteRenderer under selectedObj, inactive ones included;
	/// pick-up passes +onDragLayerOrder and release passes the negative, so the net change is zero.
	/// </summary>
	void AddLayerOrder(int order)
	{
		foreach (var renderer in selectedObj.GetComponentsInChildren<SpriteRenderer>(true))
		{
			renderer.sortingOrder += order;
		}
	}

	public override void OnDisable()
	{
		base.OnDisable();

		// Drops any held object so it is not left lifted when the game is disabled; with nothing
		// held OnRelease returns at once.
		OnRelease();
	}

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
	{
		base.Pressed(position, hitObject);
		if (!canPlay || !canClick || !hitObject)
			return;

		canClick = false;
		selectedID = ObjectId(hitObject.collider);

		if (selectedID == -1)
		{
			canClick = true;
			return;
		}
		else
			onClick.InvokeEvents();

        // With the dragged collider off, the release raycast can reach the bottle underneath
        // instead of the object itself.
        EnableCollider(false);
		selectedObj = obj[selectedID].obj.transform;
		AddLayerOrder(onDragLayerOrder);

		obj[selectedID].onSelect.InvokeEvents();
	}

    public override void Holding(Vector3 position)
	{
		base.Holding(position);
		if (selectedObj)
		{
			Vector3 objPos = mainCam.ScreenToWorldPoint(position);
			// Keeps the object's own depth, since the converted point takes its z from the screen
			// position.
			objPos.z = selectedObj.position.z;

			selectedObj.position = objPos;
		}
	}

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
		OnRelease(releasedObject ? releasedObject.transform : null);
    }

    private void OnRelease(Transform releasedObj = null)
	{
		if (!canPlay || selectedID == -1)
			return;

		InputManager.instance.DisableInputs();
		AddLayerOrder(-onDragLayerOrder);
		EnableCollider();

		obj[selectedID].onDeselect.InvokeEvents();

        // A release that hit nothing passes null, which also counts as a miss.
        if (bottle != releasedObj)
        {
			selectedObj.localPosition = obj[selectedID].startLocalPosition;

			selectedID = -1;
			selectedObj = null;
			canClick = true;

			InputManager.instance.EnableInputs();
		}
        else
        {
			// selectedID, selectedObj and the disabled input are kept, so WinCheck must run before
			// another press is accepted.
			obj[selectedID].onFillBottle.InvokeEvents();

			for (int i = 0; i < obj.Length; i++)
			{
				obj[i].obj.transform.localPosition = obj[i].startLocalPosition;
			}
		}
	}

	public void WinCheck()
    {
        // Example with three objects: on the second fill clickAmount is 1, so the dropped object
        // must list 1 in its order or the round is marked lost.
        if (!obj[selectedID].order.Contains(clickAmount))
			canWin = false;

		selectedID = -1;
		selectedObj = null;

        for (int i = 0; i < obj.Length; i++)
        {
			obj[i].obj.transform.localPosition = obj[i].startLocalPosition;
		}

		// After obj.Length drops the round is judged; a wrong round resets the counter and brings
		// input back.
		if (clickAmount < obj.Length - 1)
		{
			canClick = true;
			InputManager.instance.EnableInputs();
			clickAmount++;
		}
        else
        {
			if (!canWin)
			{
				canWin = true;
				onWrong.InvokeEvents();
				clickAmount = 0;
				canClick = true;
				InputManager.instance.EnableInputs();
			}
            else
            {
				if (GetComponent<MinigameObject>())
				{
					MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
				}
				onCorrect.InvokeEvents();
			}
        }
	}

	private void EnableCollider(bool val = true)
	{
		if (selectedID == -1)
			return;

		obj[selectedID].obj.enabled = val;
	}

	private int ObjectId(Collider2D hit)
	{
		for (int i = 0; i < obj.Length; i++)
		{
			if (obj[i].obj == hit)
				return i;
		}

		return -1;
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
				onCorrect.InvokeEvents();
			}

			MinigameController.instance.Finish();
		}
	}
}
