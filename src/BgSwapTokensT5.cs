/*
 * Runs a sliding-token puzzle in which each Slot transform holds its tokens as children. Clicking
 * a filled slot moves its active token into the first listed neighbor that is empty, meaning it
 * has no children or only one inactive child. InitStart records each slot's starting children and
 * local position once, so that ResetTokens can put them back. A click runs Pressed, then LateCheck
 * after 0.1s, then OnTokenClick, which reparents the token and starts GoToNewPos to slide it while
 * input is disabled. After the slide, WinCheck compares each slot's first child name with
 * correctToken. canSwitch blocks a new move while one is running, and canClick follows the input
 * lock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgSwapTokensT5 : MiniGameInputController
{
    public bool canPlay;
    public bool finishMinigame;
    public float speed;

    public Slot[] slots;

    [Header("Events")]
    public BgEventSystem onReset;
    public BgEventSystem onFinish;
    public BgEventSystem onSelect;
    public BgEventSystem onSlide;

    private bool started = false, canSwitch = false;
    private Vector3 localPosition;
    private int slotIndex;
    public bool canStart = true;
    private bool canClick = true;

    public void CanPlay(bool state)
    {
        canPlay = state;
    }
    /// <summary>
    /// Clears the slide target and reopens canSwitch every time the object is enabled.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        localPosition = Vector3.zero;
        canSwitch = true;
    }
    /// <summary>
    /// Setup runs here only when canStart is set; otherwise InitStart must be called from outside,
    /// and the started flag turns repeated calls into no-ops.
    /// </summary>
    private void Start()
    {
        if (!canStart)
            return;
        Debug.Log("Pokrenuta");
        InitStart();
    }
    public void InitStart()
    {
        if (started)
            return;
        started = true;
        Debug.Log("Inicijalizovana");
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].slot.childCount > 0)
            {

                // The array is sized by child count but only the first two children are stored.
                // localPos comes from the first child, and ResetTokens puts every starting token
                // back at that one spot.
                slots[i].startingTokens = new GameObject[slots[i].slot.childCount];
                slots[i].startingTokens[0] = slots[i].slot.GetChild(0).gameObject;
                slots[i].localPos = slots[i].startingTokens[0].transform.localPosition;
                if (slots[i].slot.childCount == 2)
                {
                    slots[i].startingTokens[1] = slots[i].slot.GetChild(1).gameObject;
                }

            }
            else
            {
                // Empty slots get null so that ResetTokens skips them.
                slots[i].startingTokens = null;
                slots[i].localPos = Vector3.zero;
            }

        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        Debug.Log("Object clicked " );
        if (!canClick || !canPlay)
            return;
        Debug.Log("Click allowed");
        StartCoroutine(LateCheck(hitObject));
    }
    IEnumerator LateCheck(RaycastHit2D hitObject)
    {
        // The short delay runs before the clicked slot is matched against the slot list; if
        // nothing matches, the click is ignored.
        yield return new WaitForSeconds(0.1f);
        if (canClick || canPlay)
        {

            bool hitSlot = false;
            // The loop does not break, so if one transform appears in several slot entries, the
            // last match sets slotIndex.
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].slot == hitObject.transform)
                {
                    slotIndex = i;
                    hitSlot = true;
                }

            }
            if (!hitSlot)
                yield break;
            onSelect.InvokeEvents();
            OnTokenClick(slotIndex);
        }
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (releasedObject.transform != null)
            Debug.Log("Object released " + releasedObject.transform.gameObject.name);
    }

    private void OnTokenClick(int index)
    {
        if (!canSwitch)
            return;
        // A slot with no children, or with only one inactive child, has nothing to move.
        if (slots[index].slot.childCount == 0 ||
            slots[index].slot.childCount == 1 && !slots[index].slot.GetChild(0).gameObject.activeSelf)
            return;
        canSwitch = false;
        bool canSwitchRotation = true;
        // Neighbors are tried in listed order, and the first empty one takes the token. If none is
        // empty, canSwitchRotation stays true, canSwitch reopens and the click does nothing.
        for (int i = 0; i < slots[index].neighbor.Length; i++)
        {
            if ( slots[index].neighbor[i].neighborSlot.childCount == 0 ||slots[index].neighbor[i].neighborSlot.childCount==1 && slots[index].neighbor[i].neighborSlot.GetChild(0).gameObject.activeSelf == false )
            {
                canSwitchRotation = false;
                // The slide target is the source slot's recorded localPos, applied in the
                // neighbor's local space once the token is reparented.
                localPosition = slots[index].localPos;
                // The active child is moved; when child 0 is inactive, child 1 is taken as the
                // active one.
                if (slots[index].slot.GetChild(0).gameObject.activeSelf)
                {
                    slots[index].slot.GetChild(0).parent = slots[index].neighbor[i].neighborSlot;
                }
                else
                {
                    slots[index].slot.GetChild(1).parent = slots[index].neighbor[i].neighborSlot;
                }
                slots[index].onTokenExit.InvokeEvents();
                StartCoroutine(GoToNewPos(index, i));
                break;
            }
        }
        if (canSwitchRotation)
        {
            canSwitch = true;
        }
    }
    IEnumerator GoToNewPos(int slotIndex,int neighbourIndex)
    {   
        InputManager.instance.DisableInputs();
        canClick = false;
        float elapsed = 0.0f;
        Transform objToMove;
        // After reparenting, the moved token is found again in the neighbor: it is child 0 if the
        // neighbor was empty, or child 1 behind an inactive child 0.
        if (slots[slotIndex].neighbor[neighbourIndex].neighborSlot.GetChild(0).gameObject.activeSelf)
        {
            objToMove = slots[slotIndex].neighbor[neighbourIndex].neighborSlot.GetChild(0);
        }
        else
        {
            objToMove = slots[slotIndex].neighbor[neighbourIndex].neighborSlot.GetChild(1);
        }
        // Parsed as (1/speed)*distance, so the duration is distance over speed; a distance of 2 at
        // speed 4 gives 0.5s.
        float time = 1 / speed*Vector3.Distance(objToMove.localPosition,localPosition);
        Vector3 startLocPos = objToMove.localPosition;
        onSlide.InvokeEvents();
        while (elapsed < time)
        {
            elapsed += Time.deltaTime;
            // elapsed/time can pass 1 on the last frame, but Vector3.Lerp clamps t, so the token
            // stops exactly on the target.
            objToMove.localPosition = Vector3.Lerp(startLocPos, localPosition, elapsed / time);
            yield return new WaitForEndOfFrame();
        }
        // The destination slot fires onTokenCorrectEnter whenever it has a correctToken set,
        // whichever token arrived.
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].slot == slots[slotIndex].neighbor[neighbourIndex].neighborSlot)
            {
                if(slots[i].correctToken == null)
                {
                    break;
                }
                slots[i].onTokenCorrectEnter.InvokeEvents();
                break;
            }
        }

        canClick = true;
        InputManager.instance.EnableInputs();
        WinCheck();
    }
    /// <summary>
    /// A slot fails if it is empty but expects a token, filled but expects none, or its first
    /// child's name differs from correctToken's name. The first failure reopens canSwitch and
    /// returns.
    /// </summary>
    private void WinCheck() {
        for (int i = 0; i < slots.Length; i++)
        {
            if ((slots[i].slot.childCount == 0 && slots[i].correctToken != null) || 
                (slots[i].slot.childCount > 0 && slots[i].correctToken == null) || 
                (slots[i].slot.childCount > 0 && slots[i].slot.GetChild(0).gameObject.name.Equals(slots[i].correctToken.name) == false)
                )
            {   
                canSwitch = true;
                return;
            }
        }
        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
        onFinish.InvokeEvents();
        // After a win canClick stays false and finishMinigame is set; ResetTokens checks both so
        // it does not reopen input after a win.
        canClick=false;
        finishMinigame = true;

    }

    public void ResetTokens()
    {
        onReset.InvokeEvents();
        canSwitch = false;
        // StopAllCoroutines can cut a slide or LateCheck short, so the input lock they held is
        // released here.
        StopAllCoroutines();
        if (!canClick && !finishMinigame)
        {
            canClick = true;
            InputManager.instance.EnableInputs();
        }
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].startingTokens != null)
            {
                // Each recorded starting token is reparented to its original slot and set to that
                // slot's localPos; tokens that were not recorded are left where they are.
                for (int j = 0; j < slots[i].startingTokens.Length; j++)
                {
                    slots[i].startingTokens[j].transform.parent = slots[i].slot;
                    slots[i].startingTokens[j].transform.localPosition = slots[i].localPos;
                }
            }

        }
        canSwitch = true;

    }
    [System.Serializable]
    public struct Neighbor
    {
        public Transform neighborSlot;
    }
    [System.Serializable]
    public struct Slot
    {
        public Transform slot;
        public GameObject correctToken;
        public GameObject[] startingTokens;
        public Vector3 localPos;
        public Neighbor[] neighbor;
        [Header("Events")]
        public BgEventSystem onTokenCorrectEnter;
        public BgEventSystem onTokenExit;

    }
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }
    /// <summary>
    /// Acts only while the controller reports the minigame active; includeEvents decides whether
    /// onFinish fires first.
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
