/*
 * Runs a connect-the-dots minigame: a press on an unpressed entry of objectToConnect fades it in,
 * fires its events and, from the second press on, draws a line from the previous entry to it.
 * Pressed disables input for each press it handles and WinCheck releases it, so presses are
 * handled one at a time. Only pressing the entries in array order wins; after the last press the
 * round either resets entirely or reports the finish.
 */
using UnityEngine;
using System.Collections;
public class BgSequenceConnection : MiniGameInputController
{
	[System.Serializable]
	public struct Connection
	{
		public Transform obj;
		public BgSpriteFader fadeToggle;
		public BgEvent[] onClick;

		[HideInInspector]
		public bool isPressed;
	}

	public bool canPlay = true;
	[Space()]
	public Connection[] objectToConnect;
	public GameObject linePrefab;
	public Transform linesContainer; //Container u kome se stvaraju instance linija

	[Header("Events")]
	public BgEventSystem onClick;
	public BgEventSystem onFinish;
	public BgEventSystem onReset;

	public float winCheckDelay = 0.3f;

	int currentIndex = -1; //Trenutni index nad kim se nalazio kursor
	int currentClick = -1; //Index ukupnog broja klikova u "mini igri" Mora da bude sekvencijalni

	bool canClick = true;
	bool canWin = true; //U slucaju da bi bio pogresno spojen

	public bool CanPlay { get { return canPlay; } set { canPlay = value; } }

	public override void Pressed(Vector3 position, RaycastHit2D hitObject)
	{
		base.Pressed(position, hitObject);

		if (!canClick || !canPlay || !hitObject)
			return;

		InputManager.instance.DisableInputs();
		canClick = false;

		int index = GetId(hitObject.transform);
		// Unknown objects, the entry just pressed and already pressed entries are ignored, and the
		// input lock taken above is released again.
		if (index == -1 || index == currentIndex || objectToConnect[index].isPressed)
		{
			canClick = true;
			InputManager.instance.EnableInputs();
			return;
		}

		onClick.InvokeEvents();
		objectToConnect[index].fadeToggle.FadeIn(true);
		objectToConnect[index].isPressed = true;

		BgEventController.Instance.InvokeEvents(objectToConnect[index].onClick);

		if (currentIndex != -1)
		{
			CreateLineBetween(objectToConnect[currentIndex].obj.position, objectToConnect[index].obj.position);

		}

		currentIndex = index;
		currentClick++;
		StartCoroutine(WinCheck());
	}

	//Kreiranje linije od pocetka do kraja
	void CreateLineBetween(Vector3 start, Vector3 end)
	{
		Transform line = Instantiate(linePrefab, linesContainer).transform;

		// The sprite is centred between the points and stretched to their distance: a 2-unit-wide
		// sprite from (0,0) to (4,0) sits at (2,0) with x scale 2.
		line.position = (start + end) / 2f;
		Vector3 dir = (end - start).normalized;

		line.localScale = new Vector3(
			Vector3.Distance(start, end) / line.GetComponent<SpriteRenderer>().bounds.size.x,
			1, 1
		);

		// SignedAngle about the z axis measures counterclockwise from +x, so a line from (0,0) to
		// (0,3) gets 90 degrees.
		line.rotation = Quaternion.Euler(0, 0, Vector3.SignedAngle(Vector3.right, dir, Vector3.forward));
		line.gameObject.SetActive(true);
	}


    int GetId(Transform obj)
    {
        for (int i = 0; i < objectToConnect.Length; i++)
        {
            if (objectToConnect[i].obj == obj)
                return i;
        }


        return -1;
    }

    IEnumerator WinCheck()
    {

		// currentClick counts presses from 0, so any press whose entry index differs from it loses
		// the round; canWin stays false until the reset below.
		if (currentClick != currentIndex)
		{
			canWin = false;
			
        }

		if (currentClick < objectToConnect.Length - 1)
		{
			InputManager.instance.EnableInputs();
			canClick = true ;
			yield break;
		}
		

		yield return new WaitForSeconds(0.3f);

		InputManager.instance.EnableInputs();



		if (!canWin)
		{
			onReset.InvokeEvents();
			for (int i = 0; i < objectToConnect.Length; i++)
			{
				objectToConnect[i].isPressed = false;
				objectToConnect[i].fadeToggle.FadeOut(true);
			}

			for (int i = linesContainer.childCount - 1; i >= 0; i--)
			{
				Destroy(linesContainer.GetChild(i).gameObject);

			}

			currentClick = -1;
			currentIndex = -1;
			canClick = true;
			canWin = true;

			yield break;
		}
		

		// Only a MinigameObject on the same GameObject is reported to the controller; onFinish
		// fires either way.
		if (GetComponent<MinigameObject>())
		{
			
			MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
		}
		onFinish.InvokeEvents();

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
