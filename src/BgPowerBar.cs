/*
 * Runs a timing minigame: the children of barObjectsParent switch on one at a time up to the last,
 * then off one at a time back to the first, and this repeats until a press lands. A press on
 * clickObject is judged only by whether correctActiveBar is active at that moment. On success the
 * bars clear, correct events fire, the game is marked won and input is blocked for CorrectWait. On
 * a miss the bars clear, incorrect events fire, input is blocked for IncorrectWait and filling
 * restarts from the first bar. barCounter is the position shared by the fill and drain coroutines,
 * and StartMove needs the step time that Start computes.
 */
using System.Collections;
using UnityEngine;

public class BgPowerBar : MiniGameInputController
{
    public bool canPlay;
    public Transform clickObject;
    public Transform barObjectsParent;
    public GameObject correctActiveBar;
    private int barObjectsAmount;
    public float loadFullBarTime;
    private float barAppearTime;
    private int barCounter;
    private bool canClick = true;
    public float CorrectWait;
    public float IncorrectWait;

    public BgEventSystem correct;
    public BgEventSystem incorrect;

    public bool CanPlay { get => canPlay; set => canPlay = value; }

    private void Start()
    {
        barObjectsAmount = barObjectsParent.childCount;
        // Time per bar step: for example, loadFullBarTime 2 with 4 children gives 0.5 s per bar,
        // so a full fill takes 2 s and a fill plus drain takes 4 s.
        barAppearTime = loadFullBarTime / barObjectsAmount;
    }

    public void StartMove ()
    {
        StartCoroutine(IncreaseBars());
    }
   
    private IEnumerator IncreaseBars()
    {
        // Each step starts a new coroutine instead of looping, so only StopAllCoroutines halts the
        // cycle.
        barObjectsParent.GetChild(barCounter).gameObject.SetActive(true);
        yield return new WaitForSeconds(barAppearTime);
        // With 4 bars the counter runs 0 to 3, then draining starts at index 3 and hides that bar
        // first.
        if (barCounter != barObjectsAmount - 1)
        {
            barCounter++;
            StartCoroutine(IncreaseBars());
        }
        else
            StartCoroutine(DecreaseBars());
    }

    private IEnumerator DecreaseBars()
    {
        barObjectsParent.GetChild(barCounter).gameObject.SetActive(false);
        yield return new WaitForSeconds(barAppearTime);
        // After bar 0 is hidden, the cycle switches back to filling from bar 0.
        if (barCounter == 0)
            StartCoroutine(IncreaseBars());
        else
        {
            barCounter -= 1;
            StartCoroutine(DecreaseBars());
        }
    }

    private IEnumerator BlockInputForSeconds(float seconds)
    {
        canClick = false;
        InputManager.instance.DisableInputs();
        yield return new WaitForSeconds(seconds);
        InputManager.instance.EnableInputs();
        canClick = true;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        // Presses that hit no collider are ignored.
        if (!canClick || hitObject.collider == null)
            return;

        if (!canPlay)
            return;

        canClick = false;

        if (hitObject.collider.transform == clickObject)
        {
            if (correctActiveBar.activeSelf)
            {
                DisableAllBars();
                correct.InvokeEvents();
                GameWon();
                // The chain is stopped before the input block starts, so StopAllCoroutines does
                // not cancel the block.
                StopAllCoroutines();
                // Resetting to 0 makes any later fill begin at the first bar.
                barCounter = 0;
                StartCoroutine(BlockInputForSeconds(CorrectWait));
            }
            else
            {
                DisableAllBars();
                incorrect.InvokeEvents();
                // Stopping comes first, so the block and the restarted fill started next are not
                // cancelled.
                StopAllCoroutines();
                barCounter = 0;
                StartCoroutine(BlockInputForSeconds(IncorrectWait));
                StartCoroutine(IncreaseBars());
            }
        }

        canClick = true;
    }

    public void DisableAllBars()
    {
        for (int i = 0; i < barObjectsAmount; i++)
            barObjectsParent.GetChild(i).gameObject.SetActive(false);
    }

    public void GameWon()
    {
        // Once canPlay is false, Pressed returns early; SetEndFinish is called only when a
        // MinigameObject sits on the same object.
        canPlay = false;
        if (GetComponent<MinigameObject>())
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }

    /// <summary>
    /// Skip attempt overriden method
    /// </summary>
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);

        MinigameController.instance.IsMiniGameActive();
    }
    /// <summary>
    /// Finish minigame, this function is needed for static bg event system
    /// </summary>
    /// <param name="includeEvents">Include event system invocation</param>
    public void FinishMinigame(bool includeEvents)
    {
        // Finish is called only while the controller reports an active minigame; includeEvents
        // only adds a log line.
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
                Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
            MinigameController.instance.Finish();
        }
    }
}
