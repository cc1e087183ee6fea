/*
 * Runs a directional code puzzle in which left, right, up and down presses light up marks on a row
 * of code objects, two different directions per object. Pressed maps the hit button to a child
 * index and passes it to CodeChange, which lights that child, counts presses and moves to the next
 * object after every second press. After the second press on the last object, CheckIfWin checks
 * whether every object in correctActiveOnes is lit. If so the game is marked won; otherwise
 * DisableAllCodes clears every mark and, after a delay, restarts from the first object. Each
 * accepted press starts WaitTime, which blocks input for the joypad animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgJoystickCode : MiniGameInputController
{
    /// <summary>
    /// Cleared at the start of each handled press and set again by WaitTime or DisableAllCodes
    /// after their delays, or at once when the press is ignored, so only one press is processed at
    /// a time.
    /// </summary>
    private bool canClick = true;
    public GameObject leftButton, rightButton, upButton, downButton;
    /// <summary>
    /// Holds the first button of the current pair, so the same direction cannot fill both slots of
    /// one code object.
    /// </summary>
    private GameObject lastClicked;
    /// <summary>
    /// Together with clickAmount this tracks progress: the index of the code object being filled
    /// and how many of its two presses are done (0 or 1 between calls).
    /// </summary>
    private int activeCodeObject;
    public Transform[] codeObjects;
    public bool[] checks;
    private int clickAmount;
    public bool isWon;
    /// <summary>
    /// The marks that must all be lit for a win; marks left out of this list do not affect the
    /// check.
    /// </summary>
    public GameObject[] correctActiveOnes;

    public BgEventSystem completed;

    public BgEventSystem upClicked;
    public BgEventSystem downClicked;
    public BgEventSystem leftClicked;
    public BgEventSystem rightClicked;

    public BgEventSystem wrongCode;

    public float joypadAnimationDuration, wrongCodeAnimationDuration;




    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canClick || hitObject.collider == null)
            return;

        if (isWon)
            return;
        Debug.Log("It's clicked!");
        canClick = false;
        if (hitObject.collider.gameObject == leftButton)
        {
            // A repeat of the pair's first button is ignored, e.g. left then left lights nothing
            // new, while left then up lights children 0 and 2.
            if (lastClicked == leftButton)
            {
                canClick = true;
                return;
            }

            lastClicked = leftButton;
            leftClicked.InvokeEvents();
            StartCoroutine(WaitTime(joypadAnimationDuration));
            // Child indices follow the branch order: left 0, right 1, up 2, down 3.
            CodeChange(0);
        }
        else if (hitObject.collider.gameObject == rightButton)
        {
            if (lastClicked == rightButton)
            {
                canClick = true;
                return;
            }

            lastClicked = rightButton;
            rightClicked.InvokeEvents();
            StartCoroutine(WaitTime(joypadAnimationDuration));
            CodeChange(1);

        }
        else if (hitObject.collider.gameObject == upButton)
        {
            if (lastClicked == upButton)
            {
                canClick = true;
                return;
            }

            lastClicked = upButton;
            upClicked.InvokeEvents();
            StartCoroutine(WaitTime(joypadAnimationDuration));
            CodeChange(2);

        }
        else if (hitObject.collider.gameObject == downButton)
        {
            if (lastClicked == downButton)
            {
                canClick = true;
                return;
            }

            lastClicked = downButton;
            downClicked.InvokeEvents();

            StartCoroutine(WaitTime(joypadAnimationDuration));
            CodeChange(3);

        }
        else
            canClick = true;
    }

    public void CodeChange(int side)
    {
        codeObjects[activeCodeObject].GetChild(side).gameObject.SetActive(true);
        Debug.Log("Promenio je cod!");
        clickAmount += 1;
        // The win check runs before the pair counter is reset, so it sees the last object's second
        // mark.
        if (activeCodeObject == codeObjects.Length - 1 && clickAmount == 2)
        {
            CheckIfWin();
        }

        if (clickAmount == 2)
        {
            lastClicked = null;
            clickAmount = 0;

            // After the last object this index points past the end of the array; DisableAllCodes
            // sets it back to 0 after its delay.
            activeCodeObject += 1;

        }
    }

    public void CheckIfWin()
    {
        int activeCode = 0;
        for (int i = 0; i < correctActiveOnes.Length; i++)
        {

            if (correctActiveOnes[i].activeSelf == true)
            {
                activeCode += 1;
                Debug.Log("Correct at " + i.ToString());
            }
        }

        // The nonzero test means an empty correctActiveOnes never counts as a win.
        if (activeCode == correctActiveOnes.Length && activeCode != 0)
        {
            IsWon();
        }
        else
        {
            StartCoroutine(DisableAllCodes());
        }

    }

    public void IsWon()
    {

        // Re-enables input because a press also started WaitTime, which disabled it.
        InputManager.instance.EnableInputs();
        isWon = true;
        Debug.Log("won!");
        completed.InvokeEvents();
        if (GetComponent<MinigameObject>())
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());

    }

    IEnumerator DisableAllCodes()
    {
        wrongCode.InvokeEvents();

        for (int i = 0; i < codeObjects.Length; i++)
        {
            // Clears children 0 to 3, so every code object needs at least four children.
            for (int j = 0; j < 4; j++)
            {
                codeObjects[i].GetChild(j).gameObject.SetActive(false);
            }
        }

        // The reset waits for the wrong-code animation; canClick stays false until then, so
        // presses are ignored.
        yield return new WaitForSeconds(wrongCodeAnimationDuration);
        lastClicked = null;
        activeCodeObject = 0;
        clickAmount = 0;
        canClick = true;
    }

    IEnumerator WaitTime(float waitSeconds)
    {

        Debug.Log("It has started waiting");
        // Input stays disabled for the whole wait and is enabled again only after it ends.
        InputManager.instance.DisableInputs();
        yield return new WaitForSeconds(waitSeconds);


        Debug.Log("It has ended waiting");
        canClick = true;
        InputManager.instance.EnableInputs();
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    public void FinishMinigame(bool includeEvents)
    {
        // Finishing happens only while a minigame is active, and includeEvents controls whether
        // the completion events are raised first.
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
                completed.InvokeEvents();   
            MinigameController.instance.Finish();
        }
    }
}
