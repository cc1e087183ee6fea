/*
 * Runs a whack-a-mole game: one slot's mole at a time rises by moveLength and sinks again, and
 * then another slot, never the same one twice in a row, is chosen. Pressed handles the start
 * button, hits and misses. A hit stops the current MoveUpDown coroutine, adds hitPoints and starts
 * the next mole unless the score has reached maxPoints. A miss subtracts hitPoints, and
 * UpdateScore draws the score with one digit object per character. EnableGameplay must run before
 * presses are accepted and before OnDisable restores the scene.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class BgWhacMole : MiniGameInputController
{
    [Serializable]
    public struct WhackSlot
    {
        public Transform moleObject;
        public BgEventSystem moleClicked;
    }

    public GameObject startButton;
    private BoxCollider2D startButtonCol;

    public float moveTime;
    public float moveLength;

    public int hitPoints;
    /// <summary>
    /// The game is won only when pointsCounter equals this exactly, so it has to be reachable in
    /// steps of hitPoints.
    /// </summary>
    public int maxPoints; 
    [SerializeField]
    private int pointsCounter;
    private bool won;
    /// <summary>
    /// -1 means no mole has been chosen yet, so the first pick may be any slot.
    /// </summary>
    private int lastActiveNum = -1;
    private bool canPlay;

    public Text scoreTextBox;

    public BgEventSystem completed;
    public BgEventSystem startClicked;
    public BgEventSystem missedClick;

    private int randomNum;
    /// <summary>
    /// Resting position of the active mole, used to snap it back when it is hit or when the object
    /// is disabled.
    /// </summary>
    private Vector3 activeMoleStartPosition;

    public WhackSlot[] whackSlot;
    private WhackSlot activeMoleSlot;

    /// <summary>
    /// Handle of the running MoveUpDown, kept so a hit can stop the mole mid-motion.
    /// </summary>
    private Coroutine moveCoroutine;


    public GameObject[] numbersFont;

    /// <summary>
    /// Length of time input stays disabled after a hit, so one press cannot count for several
    /// moles.
    /// </summary>
    public float blockClickAfterHitDuration;


    public void EnableGameplay()
    {
        canPlay = true;
        startButtonCol = startButton.GetComponent<BoxCollider2D>();
        // Gives OnDisable a mole to restore even if no mole has been chosen yet.
        activeMoleSlot.moleObject = whackSlot[0].moleObject;
    }

    public override void OnDisable()
    {
        base.OnDisable();

        // Puts the mole back at rest and re-enables the start button, so a later run begins from a
        // clean board.
        activeMoleSlot.moleObject.transform.localPosition = activeMoleStartPosition;
        startButtonCol.enabled = true;
    }

    public void StartGame()
    {
        EnableGameplay();
        ChooseActiveMole();
        scoreTextBox.text = pointsCounter.ToString() + " / " + maxPoints.ToString();
    }   

    /// <summary>
    /// Chooses a Mole on Slot Position to make active
    /// </summary>
    private void ChooseActiveMole()
    {
        activeMoleSlot = whackSlot[RandomNumber()];
        activeMoleStartPosition = activeMoleSlot.moleObject.localPosition;
        moveCoroutine = StartCoroutine(MoveUpDown());
    }

    /// <summary>
    /// Get a random num but not the active num last time
    /// </summary>
    public int RandomNumber()
    {
        // UnityEngine.Random.Range with int arguments excludes the upper bound, so the result is 0
        // to whackSlot.Length - 1.
        if (lastActiveNum == -1)
        {
            randomNum = UnityEngine.Random.Range(0, whackSlot.Length);
        }
        else
        { 
            // Rerolls until the result differs from the previous slot, so the same hole never
            // appears twice in a row.
            do
            {
                randomNum = UnityEngine.Random.Range(0, whackSlot.Length);

            } while (randomNum == lastActiveNum);
        }

        lastActiveNum = randomNum;
        return randomNum;
    }

    private void MoleObjectClicked()
    {
        StartCoroutine(BlockClickFor(blockClickAfterHitDuration));

        activeMoleSlot.moleClicked.InvokeEvents();

        // The mole is snapped back because its coroutine was stopped mid-motion in Pressed.
        activeMoleSlot.moleObject.transform.localPosition = activeMoleStartPosition;
        pointsCounter+= hitPoints;
        UpdateScore();
        CheckIfWon();
        // After a win no new mole is chosen, so the game stays still.
        if (won)
        {
            return;
        }
        ChooseActiveMole();
    }

    /// <summary>
    /// Missed a click, take away points
    /// </summary>
    private void MoleObjectMissClick()
    {
        if (won)
        {
            return;
        }
        else
        {
            missedClick.InvokeEvents();
        }

        // A miss at zero costs nothing; otherwise hitPoints is subtracted.
        if (pointsCounter != 0)
        {
            pointsCounter -= hitPoints;
        }
        UpdateScore();
    }

    private void CheckIfWon()
    {
        // Exact equality: with hitPoints 10 and maxPoints 50, the fifth net hit wins.
        if (pointsCounter == maxPoints)
        {
            won = true;
        }
        else
        {
            return; // Not valid win yet
        }

        completed.InvokeEvents();
        won = true;

        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    /// <summary>
    /// Moving the active thing down and up, then choose a new random num
    /// </summary>

    IEnumerator MoveUpDown()
    {
        // A random pause of up to half a second before the mole rises.
        float waitTime = UnityEngine.Random.Range(0, 0.5f);

        yield return new WaitForSeconds(waitTime);

        float elapsed = 0;

        // Rereads the resting position after the delay, so the mole rises from where it currently
        // sits.
        activeMoleStartPosition = activeMoleSlot.moleObject.localPosition;     
        Vector3 upPosition = activeMoleSlot.moleObject.localPosition + new Vector3(0, moveLength, 0);

        while (elapsed < moveTime)
        {
            elapsed += Time.deltaTime;
            activeMoleSlot.moleObject.transform.localPosition = Vector3.Lerp(activeMoleStartPosition, upPosition, elapsed / moveTime);

            yield return null;
        }     
        elapsed = 0;

        while (elapsed < moveTime)
        {
            elapsed += Time.deltaTime;
            activeMoleSlot.moleObject.transform.localPosition = Vector3.Lerp(upPosition, activeMoleStartPosition, elapsed / moveTime);

            yield return null;
        }
        // Chains straight into the next mole, which starts a new coroutine and replaces
        // moveCoroutine.
        ChooseActiveMole();
    }

    /// <summary>
    /// Used to block clicking after an mole got hit, not to be able to hit multiple times at once
    /// </summary>

    IEnumerator BlockClickFor(float seconds)
    {
        InputManager.instance.DisableInputs();
        yield return new WaitForSeconds(seconds);
        InputManager.instance.EnableInputs();
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!canPlay || hitObject.collider == null)
        {
            return;
        }

        if (won)
        {
            return;
        }

        // Check for clicked start button
        if (hitObject.collider.gameObject == startButton)
        {
            Debug.Log("Start button clicked");
            // Starts the first mole and then disables the button's collider, so it cannot start a
            // second mole loop.
            ChooseActiveMole();
            scoreTextBox.text = pointsCounter.ToString() + " / " + maxPoints.ToString();
            startClicked.InvokeEvents();
            startButtonCol.enabled = false;
            return;
        }

        // Any collider other than the start button or the active mole counts as a miss.
        if (hitObject.collider.gameObject == activeMoleSlot.moleObject.transform.gameObject)
        {
            StopCoroutine(moveCoroutine);
            MoleObjectClicked();
        }
        else
        {
            MoleObjectMissClick();
        }
    }

    private void UpdateScore()
    {
        // Overwrites the "score / max" text set at start with the bare score.
        scoreTextBox.text = pointsCounter.ToString();

        string score = pointsCounter.ToString();

        // Pads with zeros to one character per digit object, so 50 becomes 0050 with four
        // digit objects.
        if(pointsCounter < 1000)
        {
            // The existing padding gives 120 as "0120" with four digit objects.
            score = score.PadLeft(numbersFont.Length, '0'); 
        }

        if (pointsCounter == 0)
        {
            // Zero is forced to four digits whatever the number of digit objects.
            score = "0000";
        }

        // Disable all before enabling
        for (int i = 0; i < numbersFont.Length; i++)
        {
            // Each digit object is expected to have ten children, where child n shows the digit n.
            for (int j = 0; j < 10; j++)
            {
                numbersFont[i].transform.GetChild(j).gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < numbersFont.Length; i++)
        {
            string num = score.Substring(i, 1); // Convert string to int before
            // Character i of the padded score selects which child of digit object i is shown.
            numbersFont[i].transform.GetChild(int.Parse(num)).gameObject.SetActive(true);
        }
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    public void FinishMinigame(bool includeEvents)
    {
        // Acts only while the controller reports an active minigame; includeEvents decides whether
        // completed listeners run.
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                completed.InvokeEvents();
            }
            MinigameController.instance.Finish();
        }
    }
}
