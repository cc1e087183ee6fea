/*
 * Runs a timed-click game over ten lights. StartIfCan begins it, and CheckStatus picks one target
 * light per round. WaitCoroutine then blocks input for a pause, ShowCorrect flashes the target
 * green, and DartLightChange lights each light in turn until Pressed accepts a click. Hitting the
 * target advances round to a faster cycle, and any other click replays the same round at once.
 * canGuess stays false except while the cycle runs, so only that phase takes clicks.
 */
using System.Collections;
using UnityEngine;

public class BgDartsClick : MiniGameInputController {
    public GameObject[] lights = new GameObject[10];
    public bool clickedRight;
    private GameObject currentCorrect;
    private bool canGuess = true;
    private Coroutine activeCorutine;
    /// <summary>
    /// True only while WaitCoroutine holds InputManager disabled, so OnDisable knows it must
    /// re-enable input.
    /// </summary>
    private bool waitDisabledInputs;
    private int round = 0;
    public BgEventSystem startEvents;
    public BgEventSystem firstClick;
    public BgEventSystem secondClick;
    public BgEventSystem thirdClick;
    public BgEventSystem incorrect;

    public BgEventSystem completed;

    public bool canPlay = false;
    public Color green = new(0, 255, 0);
    public Color basic = new(255, 255, 255);
    public float secondsWaitAfterHit;
    /// <summary>
    /// Pause before the next flash: secondsWaitAfterHit after a correct hit, 0 after a miss, and 0
    /// in round 0 because the field starts at the float default.
    /// </summary>
    private float secondsSafe;
    private SpriteRenderer target1, target2, target3;


    /// <summary>
    /// Keeps each light on for stayTime seconds, stepping through indexes 0 to 9 and wrapping back
    /// to 0. It runs until clickedRight is set or Pressed stops it. At 0.2 s a full cycle takes
    /// about 2 s; at 0.05 s it takes about 0.5 s.
    /// </summary>
    private IEnumerator DartLightChange(float stayTime)
    {
        canGuess = true;
        float elapsed = 0f;
        int i = 0;
        while (!clickedRight)
        {
            elapsed = 0f;

            while (elapsed < stayTime)
            {
                elapsed += Time.deltaTime;
                lights[i].SetActive(true);
                yield return null;
            }
            lights[i].SetActive(false);
            if (i == 9) i = 0; else i += 1;
        }
    }
    public void EnableGameplay()
    {
        canPlay = true;
        StartIfCan();
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canGuess || !canPlay || hitObject.collider == null) return;
        Debug.Log("It's been clicked");
        // A collider on an inactive light is not hit by the raycast, so a hit here means the
        // target was lit when clicked.
        if (hitObject.collider.gameObject == currentCorrect)
        {
            canGuess = false;
            Debug.Log("It's been clicked CORRECT");
            disableAll();
            StopCoroutine(activeCorutine);
            round++;
            secondsSafe = secondsWaitAfterHit;
            CheckStatus();
        }
        else
        {
            canGuess = false;
            // A miss leaves round unchanged, so CheckStatus restarts the same target with no
            // pause.
            secondsSafe = 0;
            StopCoroutine(activeCorutine);
            Debug.Log("It's been clicked INCORRECT");
            incorrect.InvokeEvents();
            disableAll();
            CheckStatus();
        }
    }
    public void StartIfCan()
    {
        if (canPlay)
        {
            // Caches the renderers of lights 4, 2 and 9, the same targets CheckStatus picks, so
            // ShowCorrect can tint them.
            target1 = lights[4].transform.GetComponent<SpriteRenderer>();
            target2 = lights[2].transform.GetComponent<SpriteRenderer>();
            target3 = lights[9].transform.GetComponent<SpriteRenderer>();
            startEvents.InvokeEvents();
            CheckStatus();
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();
        disableAll();
        StopAllCoroutines();
        // Handles the object being disabled during WaitCoroutine's pause, which would otherwise
        // leave InputManager disabled.
        if (waitDisabledInputs)
        {
            waitDisabledInputs = false;
            InputManager.instance.EnableInputs();
        }
        canGuess = true;
    }
    private void CheckStatus()
    {
        // Round 0 targets light 4 at 0.2 s per light, round 1 light 2 at 0.1 s, and round 2 light
        // 9 at 0.05 s. Round 3 ends the game, and higher rounds do nothing.
        switch (round)
        {
            case 0:
                currentCorrect = lights[4];
                StartCoroutine(WaitCoroutine(secondsSafe, .2f, target1));
                break;
            case 1:
                //firstClick event
                firstClick.InvokeEvents();
                currentCorrect = lights[2];
                StartCoroutine(WaitCoroutine(secondsSafe, .1f, target2));
                break;
            case 2:
                //secondClick event
                secondClick.InvokeEvents();
                currentCorrect = lights[9];
                StartCoroutine(WaitCoroutine(secondsSafe, .05f, target3));
                break;
            case 3:
                //thirdClick event
                thirdClick.InvokeEvents();
                GameFinished();
                break;
        }
    }
    /// <summary>
    /// Flashes the target four times, 0.2 s on and 0.2 s off, for about 1.4 s in all. It then
    /// clears every light, restores the basic colour and starts the cycle at the given speed.
    /// </summary>
    private IEnumerator ShowCorrect(float time, SpriteRenderer spriteR)
    {
        canGuess = false;
        //green light == currentCorrect;
        spriteR.color = green;
        currentCorrect.SetActive(true);
        yield return new WaitForSeconds(.2f);
        currentCorrect.SetActive(false);
        yield return new WaitForSeconds(.2f);
        currentCorrect.SetActive(true);
        yield return new WaitForSeconds(.2f);
        currentCorrect.SetActive(false);
        yield return new WaitForSeconds(.2f);
        currentCorrect.SetActive(true);
        yield return new WaitForSeconds(.2f);
        currentCorrect.SetActive(false);
        yield return new WaitForSeconds(.2f);
        currentCorrect.SetActive(true);
        yield return new WaitForSeconds(.2f);
        currentCorrect.SetActive(false);
        disableAll();
        spriteR.color = basic;
        activeCorutine = StartCoroutine(DartLightChange(time));
    }

    private IEnumerator WaitCoroutine(float seconds, float speed, SpriteRenderer targetS)
    {
        canGuess = false;
        InputManager.instance.DisableInputs();
        waitDisabledInputs = true;
        yield return new WaitForSeconds(seconds);
        waitDisabledInputs = false;
        InputManager.instance.EnableInputs();
        StartCoroutine(ShowCorrect(speed, targetS));
    }
    private void disableAll()
    {
        for (int i = 0; i < 10; i++)
        {
            lights[i].SetActive(false);
        }
    }

    /// <summary>
    /// Reports the finish only when a MinigameObject sits on this GameObject.
    /// </summary>
    private void GameFinished()
    {
        completed.InvokeEvents();

        //turn off game
        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.IsMiniGameActive();
    }

    /// <summary>
    /// Acts only when the controller reports the minigame active; includeEvents decides whether
    /// completed fires first.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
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
