/*
 * Runs a matching game: a first press on an unconnected pair member selects it, and a second press
 * starts PressedCo, which after pairCompareWait connects the pair or deselects both picks.
 * selectedObject and selectedPairId carry the pending pick between presses. When every pair is
 * connected, onFinish fires and the MinigameObject on this GameObject is reported finished; a skip
 * instead flips the remaining pairs and reports the end.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MyBox;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class BgPairConnect : MiniGameInputController
{
	/// <summary>
	/// Only scaleOnSelect gets the true initializer; enableInputOnConnect defaults to false.
	/// </summary>
	[SpaceAttribute]
    public bool enableInputOnConnect, scaleOnSelect = true;
    [SpaceAttribute]
    public bool showWrongOnClick;
    /// <summary>
    /// Seconds PressedCo waits before judging the second pick; zero or less skips the wait.
    /// </summary>
    public float pairCompareWait;

    [ConditionalField("enableInputOnConnect")] public float enableInputDelay;
    [ConditionalField("scaleOnSelect")] public float timeToScale;
    [ConditionalField("scaleOnSelect")] public Vector3 scaleTo = Vector3.one;

	[SpaceAttribute]
	public Pair[] pair;

    [SpaceAttribute]
    public BgEventSystem onClick;
    public BgEventSystem onFinish;

    public BgEventSystem onCorrectPair, onIncorrectPair;

    //trenutno stanje miniigre
    //proveravanje da li se moze igrati
    public bool canPlay = true;
    public bool CanPlay { get { return canPlay; } set { canPlay = value; } }
    
    /// <summary>
    /// The first pick waiting for its partner; null means nothing is pending, with selectedPairId
    /// then -1.
    /// </summary>
    Transform selectedObject;
    /// <summary>
    /// One shared value: with showWrongOnClick, selecting the second object overwrites it, so both
    /// deselects scale back to the second object's original scale.
    /// </summary>
    Vector3 selectedOriginalScale;
    bool canClick = true;
    int selectedPairId = -1;
   

    public override void OnDisable()
    {
        base.OnDisable();
        if (scaleOnSelect && selectedObject)
        {
            selectedObject.localScale = selectedOriginalScale;
        }
        // Disabling stops a running pair comparison, so clicks are unlocked again here.
        canClick = true;

	}

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        // !hitObject uses RaycastHit2D's implicit bool, which is false when nothing was hit.
        if (!canClick || !canPlay || !hitObject)
            return;
        // Early returns and the first-pick path unlock again, while a second pick stays locked
        // until PressedCo resolves it.
        canClick = false;
        
        int pairId = PairId(hitObject.transform);
        if (selectedObject == null)
        {
            if (pairId == -1 || pair[pairId].isConnected)
            {
                canClick = true;
                return;
            }
            
            onClick.InvokeEvents();
            selectedPairId = pairId;
            selectedObject = hitObject.transform;
            SelectPart(selectedPairId, selectedObject);
            canClick = true;
        }
        else
        {
            // Same filter for the second pick; pressing the already selected object passes it and
            // is then judged incorrect in PressedCo.
            if (pairId == -1 || pair[pairId].isConnected)
            {
                canClick = true;
                return;
            }
			onClick.InvokeEvents();
			StartCoroutine(PressedCo(pairId, hitObject));
        }
    }

    /// <summary>
    /// A press counts as correct only when tempPairId equals selectedPairId and a different
    /// transform was hit, e.g. pair 2's first then pair 2's second; pair 2's first twice, or pair
    /// 2's first then pair 0's second, is incorrect.
    /// </summary>
    IEnumerator PressedCo(int tempPairId, RaycastHit2D hitObject)
    {
		Debug.Log("Pressed CO");
		// With showWrongOnClick the second pick is shown selected during the wait, then deselected
		// on either outcome.
		if (selectedObject != hitObject.transform && showWrongOnClick)
        {
            SelectPart(tempPairId, hitObject.transform);
        }
        if (pairCompareWait > 0)
        {
            yield return new WaitForSeconds(pairCompareWait);
        }
        if (tempPairId != selectedPairId || selectedObject == hitObject.transform)
        {
            if (selectedObject != hitObject.transform && showWrongOnClick)
            {
                SelectPart(tempPairId, hitObject.transform, false);
            }
            SelectPart(selectedPairId, selectedObject, false);
            selectedObject = null;
            selectedPairId = -1;
            canClick = true;
			Debug.Log("Incorrect pair");
			onIncorrectPair.InvokeEvents();
			
		}
        else
        {
            if (selectedObject != hitObject.transform && showWrongOnClick)
            {
                SelectPart(tempPairId, hitObject.transform, false);
            }
            SelectPart(selectedPairId, selectedObject, false);
            Debug.Log("Correct pair");
			onCorrectPair.InvokeEvents();
			pair[selectedPairId].onConnect.InvokeEvents();
            pair[selectedPairId].isConnected = true;
            // Any pair still unconnected clears the pending pick, unlocks clicks and ends the
            // coroutine; only when all are connected does it fall through to finishing, with
            // canClick left false.
            for (int i = 0; i < pair.Length; ++i)
            {
                if (!pair[i].isConnected)
                {
                    selectedObject = null;
                    selectedPairId = -1;
                    canClick = true;

                    //if for loop didnt finish, then we must have another pair to connect
                    if (enableInputOnConnect)
                    {
                        StartCoroutine("LateInputEnable");
                    }
                    yield break;
                }
            }
            onFinish.InvokeEvents();
            if (GetComponent<MinigameObject>())
            {
                MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
            }
        }
    }   
    IEnumerator LateInputEnable()
    {
        yield return new WaitForSeconds(enableInputDelay);
        InputManager.instance.EnableInputs();
    }

    /// <summary>
    /// With timeToScale zero or less the loop never runs and no scale is applied; Lerp clamps t, so
    /// the last frame lands on end.
    /// </summary>
    IEnumerator ScaleCo(Transform objToScale, Vector3 start, Vector3 end)
    {
        float elapsed = 0;
        while (elapsed < timeToScale)
        {
            elapsed += Time.deltaTime;
            objToScale.localScale = Vector3.Lerp(start, end, elapsed / timeToScale);

            yield return null;
        }
    }

    void SelectPart(int id, Transform obj, bool select = true)
    {
        if (scaleOnSelect)
        {
            if (select)
            {
                selectedOriginalScale = obj.localScale;
                StartCoroutine(ScaleCo(obj, selectedOriginalScale, scaleTo));
            }
            else
            {
                StartCoroutine(ScaleCo(obj, scaleTo, selectedOriginalScale));
            }
        }
        if (id == -1)
            return;

        //first
        if (pair[id].first == obj)
        {
            if (select)
            {
                pair[id].onSelectFirst.InvokeEvents();
            }
            else
            {
                pair[id].onDeselectFirst.InvokeEvents();
            }
        }
        //second
        else
        {
            if (select)
            {
                pair[id].onSelectSecond.InvokeEvents();
            }
            else
            {
                pair[id].onDeselectSecond.InvokeEvents();
            }
        }
    }

    int PairId(Transform obj)
    {
        for (int i = 0; i < pair.Length; ++i)
        {
            if (pair[i].first == obj)
            {
                return i;
            }
            if (pair[i].second == obj)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Calls InputManager only when the blocker state differs from the request, so repeating the
    /// same state does nothing.
    /// </summary>
    public void InputState(bool state)
    {
        if (!state)
        {
            if (!InputManager.instance.isBlockerActive())
            {
                InputManager.instance.DisableInputs();
            }
            return;
        }
        if (state)
        {
            if (InputManager.instance.isBlockerActive())
            {
                InputManager.instance.EnableInputs();
            }
        }
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        if (!MinigameController.instance.IsMiniGameActive())
        {
            return;
        }
        Debug.Log("Skipping level");
        StartCoroutine(SkippingCo());
    }

    IEnumerator SkippingCo()
    {
        // Each unconnected pair gets both members selected and its onConnect fired, 0.3 s apart;
        // isConnected is not set here.
        for (int i = 0; i < pair.Length; i++)
        {
            if (!pair[i].isConnected)
            {
                Debug.Log("Pair not connected, flip both cards");
                int pid = PairId(pair[i].first);
                SelectPart(pid, pair[i].first);
                SelectPart(pid, pair[i].second);
                pair[i].onConnect.InvokeEvents();
                yield return new WaitForSeconds(0.3f);
            }
        }
       
        yield return new WaitForSeconds(0.3f);

        MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }
	/// <summary>
	/// includeEvents controls only onFinish; Finish and LateFinishLevelCo run whenever a minigame
	/// is active.
	/// </summary>
	public void FinishMinigame(bool includeEvents)
	{
		Debug.Log("Finish minigame");
		if (MinigameController.instance.IsMiniGameActive())
		{
            Debug.Log("Minigame is active");
			if (includeEvents)
			{
				onFinish.InvokeEvents();
			}
			MinigameController.instance.Finish();
			BgInteractableCollection.instance.LateFinishLevelCo();
        }
	}

    public void FinishLevel()
    {
        BgInteractableCollection.instance.SetLevelFinished();
        BgInteractableCollection.instance.LateFinishLevelCo();
    }

    [System.Serializable]
    public struct Pair
    {
        public Transform first;
        public Transform second;
        [SpaceAttribute]
        public BgEventSystem onSelectFirst;
        public BgEventSystem onDeselectFirst;
        [SpaceAttribute]
        public BgEventSystem onSelectSecond;
        public BgEventSystem onDeselectSecond;
        [SpaceAttribute]
        public BgEventSystem onConnect;
        [HideInInspector] public bool isConnected;
    }
}
