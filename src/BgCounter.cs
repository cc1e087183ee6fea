/*
 * Keeps an integer counter that counts down toward zero and, within limits, back up, firing
 * configured event lists on each change, on exact values and on reaching zero. Each event entry
 * with a delay of exactly zero runs synchronously; any other delay runs it through a
 * WaitForSeconds coroutine. Either way, the reaction ids fire before the UnityEvent. The current
 * value is seeded from the starting value once, in Awake or lazily by the first change call, and
 * Start fires the exact-value events for that seeded value. A decrease that reaches zero also
 * reports the attached MinigameObject to MinigameController when onCounterFinishMG is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CounterObject
{
    public int startingCounterValue;
    [ReadOnly]
    public int currentCounterValue;
    /// <summary>
    /// With this set, increases have no upper bound. Either way, decreases never take the value
    /// below zero.
    /// </summary>
    [Tooltip("Allow increase counter to go above starting counter value.")]
    public bool canGoOwer;
    [Space]
    [Header("Events")]
    public List<CounterValueTrigger> OnSpecificValue;
    [Space(10)]
    public List<EventToInvoke> OnCounterDecrese;
    [Space(10)]
    public List<EventToInvoke> OnCounterIncrese;
    [Space(10)]
    public List<EventToInvoke> OnCounterComplete;
    /// <summary>
    /// Seconds of disabled input when a decrease reaches zero. Zero or less skips the block.
    /// </summary>
    public float blockClickOnCounterComplete;
}

[System.Serializable]
public class EventToInvoke 
{
    /// <summary>
    /// Exactly 0 runs synchronously. Any other value, including a negative one, goes through a
    /// coroutine.
    /// </summary>
    public float delayTime;
    public UnityEngine.Events.UnityEvent eventToTrigger;
    public string[] reactionId;
}

[System.Serializable]
public class CounterValueTrigger 
{
    public int value;
    public float disableInputForTime;
    public List<EventToInvoke> eventToInvoke;
}

public class BgCounter : MiniGameInputController
{
   

    public CounterObject counter;

    public bool onCounterFinishMG = true;

    /// <summary>
    /// When canInteract is false, both change methods still seed the start value but then return
    /// without changing anything.
    /// </summary>
    public bool CanInteract
    {
        get
        {
            return canInteract;
        }

        set
        {
            canInteract = value;
        }
    }

    public bool canInteract = true;

    private void SetCounterStartValue()
    {
        // The guard keeps later calls from overwriting a value that has already changed.
        // ResetCounter bypasses it.
        if (startValSet)
            return;

        startValSet = true;
        counter.currentCounterValue = counter.startingCounterValue;
    }

    bool  startValSet = false;

    public void Awake()
    {
        SetCounterStartValue();
    }

    void Start()
    {
        // Fires the entry that matches the seeded value. For example, startingCounterValue 5 with
        // an entry for 5 fires at scene start.
        if (counter.OnSpecificValue.Count != 0)
        {
            for (int i = 0; i < counter.OnSpecificValue.Count; i++)
            {
                if (counter.OnSpecificValue[i].value == counter.currentCounterValue)
                {
                    if (counter.OnSpecificValue[i].disableInputForTime > 0)
                    {
                        InputManager.instance.DisableInputsForDuration(counter.OnSpecificValue[i].disableInputForTime);
                    }

                    for (int j = 0; j < counter.OnSpecificValue[i].eventToInvoke.Count; j++)
                    {
                        if (counter.OnSpecificValue[i].eventToInvoke[j].delayTime == 0)
                        {
                            EventInvokeInstant(counter.OnSpecificValue[i].eventToInvoke[j]);
                        }
                        else
                        {
                            StartCoroutine(EventInvoke(counter.OnSpecificValue[i].eventToInvoke[j]));
                        }
                    }

                    break;
                }
            }
        }
    }

    public void DecreseCounter() 
    {
        SetCounterStartValue();

        if (!canInteract) {
            return;
        }

        // With canGoOwer set, a call at zero passes this check, changes nothing, and still refires
        // any exact-value entry for 0 below.
        if (counter.currentCounterValue == 0 && !counter.canGoOwer)
        {
            return;
        }

        if (counter.currentCounterValue > 0)
        {
              counter.currentCounterValue--;

              foreach (EventToInvoke eti in counter.OnCounterDecrese)
              {
                  
                  if (eti.delayTime == 0)
                  {
                      EventInvokeInstant(eti);
                  }
                  else
                  {
                      StartCoroutine(EventInvoke(eti));
                  }
              }

              // For example, going from 1 to 0 runs OnCounterDecrese, the input block,
              // OnCounterComplete and CompleteCounter in that order, and then the exact-value
              // entry for 0.
              if (counter.currentCounterValue == 0)
              {
                  if (counter.blockClickOnCounterComplete > 0)
                  {
                      InputManager.instance.DisableInputsForDuration(counter.blockClickOnCounterComplete);
                  }

                  foreach (EventToInvoke eti in counter.OnCounterComplete)
                  {
                      if (eti.delayTime == 0)
                      {
                          EventInvokeInstant(eti);
                      }
                      else
                      {
                          StartCoroutine(EventInvoke(eti));
                      }
                  }

                  CompleteCounter();
              }
          
        }
        
        if (counter.OnSpecificValue.Count != 0)
        {
            for (int i = 0; i < counter.OnSpecificValue.Count; i++)
            {
                if (counter.OnSpecificValue[i].value == counter.currentCounterValue)
                {
                    if (counter.OnSpecificValue[i].disableInputForTime > 0)
                    {
                        InputManager.instance.DisableInputsForDuration(counter.OnSpecificValue[i].disableInputForTime);
                    }

                    for (int j = 0; j < counter.OnSpecificValue[i].eventToInvoke.Count; j++)
                    {


                        if (counter.OnSpecificValue[i].eventToInvoke[j].delayTime == 0)
                        {
                            EventInvokeInstant(counter.OnSpecificValue[i].eventToInvoke[j]);
                        }
                        else
                        {
                            StartCoroutine(EventInvoke(counter.OnSpecificValue[i].eventToInvoke[j]));
                        }
                    }

                    break;
                }
            }
        }
    }

    public void IncreseCounter()
    {
        SetCounterStartValue();

        if (!canInteract)
        {
            return;
        }

        if (counter.canGoOwer)
        {
            counter.currentCounterValue++;

            foreach (EventToInvoke eti in counter.OnCounterIncrese)
            {
                if (eti.delayTime == 0)
                {
                    EventInvokeInstant(eti);
                }
                else
                {
                    
                    StartCoroutine(EventInvoke(eti));
                }
            }
        }
        else
        {
            // Without canGoOwer, the cap is startingCounterValue. With a start of 3, a value of 2
            // rises to 3, and 3 stays at 3.
            if (counter.currentCounterValue < counter.startingCounterValue)
            {
                counter.currentCounterValue++;

                foreach (EventToInvoke eti in counter.OnCounterIncrese)
                {
                    if (eti.delayTime == 0)
                    {
                        EventInvokeInstant(eti);
                    }
                    else
                    {
                        StartCoroutine(EventInvoke(eti));
                    }
                }
            }
        }

        // This also runs when an increase was refused at the cap, so an entry for
        // startingCounterValue refires on every capped call.
        if (counter.OnSpecificValue.Count != 0)
        {
            for (int i = 0; i < counter.OnSpecificValue.Count; i++)
            {
                if (counter.OnSpecificValue[i].value == counter.currentCounterValue)
                {
                    if (counter.OnSpecificValue[i].disableInputForTime > 0)
                    {
                        InputManager.instance.DisableInputsForDuration(counter.OnSpecificValue[i].disableInputForTime);
                    }

                    for (int j = 0; j < counter.OnSpecificValue[i].eventToInvoke.Count; j++)
                    {


                        if (counter.OnSpecificValue[i].eventToInvoke[j].delayTime == 0)
                        {
                            EventInvokeInstant(counter.OnSpecificValue[i].eventToInvoke[j]);
                        }
                        else
                        {
                            StartCoroutine(EventInvoke(counter.OnSpecificValue[i].eventToInvoke[j]));
                        }
                    }

                    break;
                }
            }
        }
    }


    IEnumerator EventInvoke(EventToInvoke eti) 
    {
         // WaitForSeconds uses scaled time, so a Time.timeScale of 0 stalls the event.
         yield return new WaitForSeconds(eti.delayTime);
        if (eti.reactionId != null)
        {
            for (int i = 0; i < eti.reactionId.Length; i++)
            {
                ReactionController.instance.InvokeReaction(eti.reactionId[i], ReactionObject.CompletionType.Normal);
            }
        }

        eti.eventToTrigger.Invoke();
    }

    void EventInvokeInstant(EventToInvoke eti)
    {
        if (eti.reactionId != null)
        {
            for (int i = 0; i < eti.reactionId.Length; i++)
            {
                ReactionController.instance.InvokeReaction(eti.reactionId[i], ReactionObject.CompletionType.Normal);
            }
        }

        eti.eventToTrigger.Invoke();
    }

    public void ResetCounter() 
    {
        // Restores the starting value without firing any events.
        counter.currentCounterValue = counter.startingCounterValue;
    }

    public void SetCounterToSpecificValue(int val) 
    {
        // Accepts any value, including negative ones or values above the start. Only the
        // exact-value entries fire; the decrease, increase and complete lists do not, even when
        // val is 0.
        counter.currentCounterValue = val;

        if (counter.OnSpecificValue.Count != 0)
        {
            for (int i = 0; i < counter.OnSpecificValue.Count; i++)
            {
                if (counter.OnSpecificValue[i].value == val)
                {
                    if (counter.OnSpecificValue[i].disableInputForTime > 0)
                    {
                        InputManager.instance.DisableInputsForDuration(counter.OnSpecificValue[i].disableInputForTime);
                    }

                    for (int j = 0; j < counter.OnSpecificValue[i].eventToInvoke.Count; j++)
                    {
                        if (counter.OnSpecificValue[i].eventToInvoke[j].delayTime == 0)
                        {
                            EventInvokeInstant(counter.OnSpecificValue[i].eventToInvoke[j]);
                        }
                        else
                        {
                            StartCoroutine(EventInvoke(counter.OnSpecificValue[i].eventToInvoke[j]));
                        }
                    }

                    break;
                }
            }
        }
    }

    public void CompleteCounter() 
    {
        // Does nothing without a MinigameObject on this GameObject. CheckAndChangeTool runs before
        // the finish is reported.
        if (!GetComponent<MinigameObject>())
            return;

        CheckAndChangeTool();

        if (onCounterFinishMG)
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }

    /// <summary>
    /// Ends the active minigame directly and can fire OnCounterComplete first. The counter value is
    /// left as it is, and nothing happens when no minigame is active.
    /// </summary>
    public void FinishMinigame(bool includeEvents) 
    {
        if (!GetComponent<MinigameObject>())
            return;

        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                foreach (EventToInvoke eti in counter.OnCounterComplete)
                {
                    if (eti.delayTime == 0)
                    {
                        EventInvokeInstant(eti);
                    }
                    else
                    {
                        StartCoroutine(EventInvoke(eti));
                    }
                }
            }

            MinigameController.instance.Finish();
        }
    }

    public void CheckAndChangeTool() 
    {
    }
}
