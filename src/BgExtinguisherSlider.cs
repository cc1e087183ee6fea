/*
 * Runs a hold-to-fill meter game. Pressing the extinguisher button starts CountHold, which darkens
 * one more meter section every timeToHold seconds while the button is held. Releasing starts
 * ReducePresureCo, which restores sections one by one every timeToReduceBar seconds. The two
 * coroutines share currentMeter and currentPower and hand control to each other through canCount,
 * which Pressed sets and Released clears. Releasing while the last section is current finishes the
 * game, and holding past it resets every section and the power sprite.
 */
using System.Collections;
using EasyButtons;
using UnityEngine;
using UnityEngine.Events;

public class BgExtinguisherSlider : MiniGameInputController
{

    public GameObject extinguisherButton;

    public float timeToHold = 0.8f;
    public float timeToReduceBar = 0.4f;

    /// <summary>
    /// One section of the meter. nextPowerSprite moves the power sprite one index when this section
    /// is reached or restored, and soundId lists the reactions played when it is reached.
    /// </summary>
    [System.Serializable]
    public struct Ext
    {

        public BgSpriteFader meter;        
        public bool nextPowerSprite;
        public string[] soundId;
    }

    [Space]
    public Ext[] meter;

    public BgSpriteFader[] power;
        

    [Space]
    public BgEventSystem onClick;
    public BgEventSystem onReducePressure;
    public BgEventSystem onFinish;




    private int currentPower;  // current bar that is on
    private int currentMeter;  // current meter that is on
    private bool canCount;
    private bool finished;
    private Camera mainCam;



    void Start()
    {
        mainCam = Camera.main;
    }
    

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        // Presses are ignored once Finish has run, and also when they hit no collider.
        if (finished || hitObject.collider == null)
            return;
        if (extinguisherButton == hitObject.collider.gameObject)
        {
            onClick.InvokeEvents();
            canCount = true;
            StartCoroutine(CountHold());
        }
    }

    IEnumerator CountHold()
    {                                                          
        bool over = false;
        float elapsed = 0;                                                 // timing       
        // The current section darkens at once, so the first section counts as reached before any
        // hold time passes.
        meter[currentMeter].meter.FadeOut(true);                        // darkens the hose section

        while (canCount)
        {
            elapsed += Time.deltaTime;

            // Example: with timeToHold 0.8 and four sections, index 1 darkens at 0.8 s, index 2 at
            // 1.6 s and index 3 at 2.4 s. At 3.2 s currentMeter becomes 4 and the meter overflows.
            if (elapsed >= timeToHold)
            {
                elapsed = 0;
                currentMeter++;
                if (currentMeter < meter.Length)
                {
                    for (int i = 0; i < meter[currentMeter].soundId.Length; i++)           //run through any sounds we may have play. usefull to layer sounds for better more hectic audio
                    {
                        ReactionController.instance.InvokeReaction(meter[currentMeter].soundId[i], ReactionObject.CompletionType.Normal);
                    }
                    meter[currentMeter].meter.FadeOut(true);                // if there is another meter continue.
                    if (meter[currentMeter].nextPowerSprite)
                    {
                        // The post-increment fades out the old power sprite and fades in the next
                        // one, so power needs one more entry than the number of flagged sections
                        // that can be reached.
                        power[currentPower++].FadeOut(true);
                        power[currentPower].FadeIn(true);
                    }
                    
                }
                else
                {
                    over = true;
                    break;
                }
            }


            yield return null;
        }
        // On overflow the loop has already exited, so every section and the power sprite return to
        // the start and further holding does nothing until a new press.
        if (over)
        {
            currentMeter = 0;
            power[currentPower].FadeOut(true);
            power[0].FadeIn(true);
            currentPower = 0;
            for (int i = meter.Length - 1; i >= 0; i--)
            {
                meter[i].meter.FadeIn(true);
            }
        }

    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        // Clearing canCount ends CountHold on its next frame and lets ReducePresureCo run until
        // the next press sets it again.
        canCount = false;
        if (finished)
            return;
        // Winning needs the release to happen while the last section is current. In the
        // four-section example above, that is between 2.4 s and 3.2 s of holding.
        if (currentMeter == meter.Length - 1)
        {
            Finish();
            return;
        }
        if (currentMeter >= 0)
        {
            StartCoroutine(ReducePresureCo());
        }
    }

    IEnumerator ReducePresureCo()
    {                                                                           // same as CountHold on how the timing works.
        onReducePressure.InvokeEvents();
        float elapsed = 0;
        // Steps back one section per timeToReduceBar. Each step restores the current section,
        // steps the power sprite back if that section advanced it, and then decrements. It stops
        // after restoring section 0, or as soon as a new press sets canCount.
        while (!canCount)
        {
            elapsed += Time.deltaTime;
            if (elapsed >= timeToReduceBar)
            {
                elapsed = 0;
                meter[currentMeter].meter.FadeIn(true);
                if (meter[currentMeter].nextPowerSprite)
                {
                    power[currentPower--].FadeOut(true);
                    power[currentPower].FadeIn(true);
                }
                if (currentMeter == 0)
                    break;
                else
                    currentMeter--;
            }
            yield return null;
        }
    }


    /// <summary>
    /// Sets finished so that later presses and releases are ignored, then reports the end to
    /// MinigameController if a MinigameObject sits on the same object.
    /// </summary>
    void Finish()
    {
        finished = true;
        onFinish.InvokeEvents();
        if (GetComponent<MinigameObject>() != null)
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
    /// Ends the game from outside through MinigameController. onFinish fires first when
    /// includeEvents is true, and nothing happens unless the controller reports an active game.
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
