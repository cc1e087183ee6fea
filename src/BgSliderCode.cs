/*
 * A handle is dragged sideways between the first and last of the positions and snaps to the
 * nearest one when released. Each drop on any position but the first adds that position's symbol
 * to a code and fires the next submit event. Once as many drops have been made as there are submit
 * events, the code is compared with correctCode. A match fires complete, blocks input and reports
 * the end to MinigameController; a mismatch slides the handle back, fires restart and clears the
 * code. Pressed, Holding and Released share the holding flag, which only a press on the handle
 * sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgSliderCode : MiniGameInputController
{
    public Transform handle;
    [ReadOnly]
    public Transform startPos;
    [ReadOnly]
    public Transform endPos;
    private bool holding;
    private Camera cam;
    private Vector3 mousePos;

    /// <summary>
    /// Matched only by the symbols of the last submitEvents.Length drops, joined in drop order.
    /// </summary>
    public string correctCode;
    private string currentCode;
    /// <summary>
    /// Holding clamps the handle using the first entry as the left stop and the last as the right
    /// stop, so the first entry's x must be less than the last's.
    /// </summary>
    public Slots[] positions;
    /// <summary>
    /// One event per drop in a round; the array length sets how many drops make a round.
    /// </summary>
    public BgEventSystem[] submitEvents;
    public BgEventSystem complete;
    public BgEventSystem restart;
    public BgEventSystem handleGrab;
    public BgEventSystem handleDrop;
    public float completeEventDuration;
    public float restartEventDuration;
    public AnimationsSlots[] animationDropEvents;
    /// <summary>
    /// Position in animationDropEvents for the next PlayAnimation call; wraps to 0 after the last
    /// entry.
    /// </summary>
    private int animationCounter;

    public bool CanPlay { get => canPlay; set => canPlay = value; }

    public bool canPlay = true;
    public bool canClick = true;

    [System.Serializable]
    public struct AnimationsSlots
    {
        public BgEventSystem animation;
        public float animationLength;
    }

    [System.Serializable]
    public struct Slots
    {
        public Transform location;
        public string symbol;
    }

    /// <summary>
    /// Drops made in the current round, from 0 up to submitEvents.Length, when CheckWin runs and
    /// the count goes back to 0.
    /// </summary>
    private int roundCounter;
    private Vector3 handleStartPos;

    void Start()
    {
        cam = Camera.main;
        startPos = positions[0].location;
        endPos = positions[positions.Length - 1].location;
        // Kept in local space so HandleToStart can return the handle here after a wrong code.
        handleStartPos = handle.transform.localPosition;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!canClick || !canPlay)
            return;

        // Only a press on the handle itself starts a drag; presses elsewhere leave holding false,
        // so Holding and Released do nothing.
        if (hitObject.transform == handle)
        {
            handleGrab.InvokeEvents();
            holding = true;
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (!holding)
            return;

        mousePos = cam.ScreenToWorldPoint(position);
        // Inside the range only x follows the pointer, keeping the handle's y and z; an x exactly
        // equal to either end matches no branch and the handle stays where it was.
        if (mousePos.x > startPos.position.x && mousePos.x < endPos.position.x)
            handle.position = new Vector3(mousePos.x, handle.position.y, handle.position.z);

        // Past either end the whole position is copied from that end's transform, y and z
        // included.
        if (mousePos.x < startPos.position.x)
            handle.position = startPos.position;
        if (mousePos.x > endPos.position.x)
            handle.position = endPos.position;
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (!holding)
            return;

        handleDrop.InvokeEvents();
        holding = false;
        // Snapping goes through FindNearTransform, which also submits the symbol for any position
        // other than the first.
        handle.position = FindNearTransform();
    }

    public Vector3 FindNearTransform()
    {
        // Starts from the full start-to-end span, with index 0 as the fallback; the strict < keeps
        // the earlier position on ties.
        var distance = Vector3.Distance(startPos.position, endPos.position);
        var index = 0;
        for (int i = 0; i < positions.Length; i++)
        {
            if(Vector3.Distance(handle.position, positions[i].location.position) < distance)
            {
                distance = Vector3.Distance(handle.position, positions[i].location.position);
                index = i;
            }
        }
        // A drop back on the first position counts as no answer, so it neither adds a symbol nor
        // uses up a round.
        if (index != 0)
        {
            SymbolSubmit(index);
        }
        return positions[index].location.position;
    }

    public void SymbolSubmit(int posIndex)
    {
        // Concatenating onto a null string in C# treats it as empty. With correctCode "AB" and two
        // submit events, drops on A then B give "AB", and the second drop brings roundCounter to
        // 2, which triggers CheckWin.
        currentCode += positions[posIndex].symbol;
        submitEvents[roundCounter].InvokeEvents();
        roundCounter++;
        if (roundCounter == submitEvents.Length)
        {
            CheckWin();
            roundCounter = 0;
        }
    }

    public void CheckWin()
    {
        if (currentCode == correctCode)
        {
            // Clearing canClick stops any further press from grabbing the handle after a win.
            canClick = false;
            complete.InvokeEvents();
            StartCoroutine(BlockClickFor(completeEventDuration));
            if (GetComponent<MinigameObject>())
                MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
        else
        {
            // Handle return, restart events and the input block all run over restartEventDuration.
            StartCoroutine(HandleToStart());
            restart.InvokeEvents();
            StartCoroutine(BlockClickFor(restartEventDuration));
            // Cleared so the next round starts a new code; roundCounter is reset by SymbolSubmit
            // after this returns.
            currentCode = "";
        }
    }

    public void PlayAnimation()
    {
        // Plays the drop animations in turn, blocking input for each one's own length.
        animationDropEvents[animationCounter].animation.InvokeEvents();
        StartCoroutine(BlockClickFor(animationDropEvents[animationCounter].animationLength));

        animationCounter++;
        if (animationCounter == animationDropEvents.Length)
            animationCounter = 0;
    }

    IEnumerator BlockClickFor(float seconds)
    {
        // Blocks input through InputManager for the whole game, not just this component, for the
        // given seconds.
        InputManager.instance.DisableInputs();
        yield return new WaitForSeconds(seconds);
        InputManager.instance.EnableInputs();
    }

    IEnumerator HandleToStart()
    {
        var currentPos = handle.transform.localPosition;
        var elapsed = 0f;
        while (elapsed < restartEventDuration)
        {
            elapsed += Time.deltaTime;

            // elapsed / restartEventDuration goes from about 0 to 1, so the handle reaches its
            // start position as the loop ends.
            handle.transform.localPosition = Vector3.Lerp(currentPos, handleStartPos, elapsed / restartEventDuration);

            yield return null;
        }
    }


    /********** MINIGAME INIT ***********/
    /// <summary>
    /// IF MINIGAME USES ANY TYPE OF REACTION OBJECT IT NEEDS THIS
    /// </summary>
    /// <param name="miniGameId">id of MINIGAME invoking event (NOT REACTION OBJECT)</param>
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    public void FinishMinigame(bool includeEvents)
    {
        // Acts only while a minigame is active; includeEvents fires complete before Finish.
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents) complete.InvokeEvents();
            MinigameController.instance.Finish();
        }
    }
    /******** END OF MINIGAME INIT *********/
}
