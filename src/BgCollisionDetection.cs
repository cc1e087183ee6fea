/*
 * Turns 2D trigger and collision callbacks into configurable responses. Each enter, stay or exit
 * callback runs every CollisionEvent in the matching list whose name filter accepts the other
 * object; after that event's delay it fires reaction ids and the UnityEvent, and it can destroy
 * this object. Enter callbacks must first pass CheckIfVisible, react at once to a few tool objects
 * by name, and then wait until end of frame in a coroutine. With specificInteractions on,
 * currentlyInteractingWith locks the component to one partner by name: enter sets it only when it
 * is empty, stay needs a match, and exit clears it. An exit that arrives while the object is
 * inactive is stored in cev, with its collision or collider, so OnDisable can run it
 * synchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using MyBox;

[System.Serializable]
public class CollisionEvent
{
    /// <summary>
    /// An empty array accepts any other object. Otherwise the other GameObject's name must exactly
    /// equal one non-empty entry. Length is read without a null check, so the array must exist.
    /// </summary>
    [Tooltip("Specific Object That Will Trigger Collision Event")]
    public string[] specificObjects;
    public string[] specificObjectNameContaints;
    public bool changeSprite;
    /// <summary>
    /// Destroys this component's own GameObject, not the other one, after the event has been
    /// invoked.
    /// </summary>
    public bool destroySelf;
    public bool destroyOther;
    [ConditionalField("changeSprite", false, true)]
    public GameObject objectToChange;
    [ConditionalField("changeSprite", false, true)]
    public Sprite newSprite;
    [Space(20)]
    public float delayTime;
    public UnityEvent collisionEvent;
    /// <summary>
    /// Each id goes to ReactionController before collisionEvent is invoked. A null array is
    /// skipped.
    /// </summary>
    public string[] reactionId;

}

public class BgCollisionDetection : MonoBehaviour
{
    public bool specificInteractions;
    [ConditionalField("specificInteractions", false, true)]
    public string currentlyInteractingWith = "";
    /// <summary>
    /// When set, an exit stored while the object was inactive is run synchronously in OnDisable,
    /// with no delay.
    /// </summary>
    public bool invokeInstantIfObjectDissabled;

    [Tooltip("Check if there is collider in front of object")]
    public bool checkIfVisible;

    public List<CollisionEvent> collisionEnterEvents;
    public List<CollisionEvent> collisionStayEvents;
    public List<CollisionEvent> collisionExitEvents;

    /// <summary>
    /// cev, collision and collider hold the pending exit and its contact. InvokeEvents and
    /// InvokeTriggerEvent fill them only while the object is inactive, and OnDisable clears the two
    /// contact fields after using them.
    /// </summary>
    CollisionEvent cev;
    Collision2D collision;
    Collider2D collider;
    [HideInInspector]
    public bool activeCorrectCollision = false;

    /// <summary>
    /// Starts true so OnDisable does nothing before any exit has been stored. It is set false when
    /// an exit is stored, and true when an exit coroutine finishes its event.
    /// </summary>
    bool exitEventInvoked = true;

    private void OnDisable()
    {
        // The Collision2D form wins when both contact fields are set; otherwise the trigger
        // collider is used.
        if (invokeInstantIfObjectDissabled && !exitEventInvoked && cev != null)
        {
            if (collision!= null || collider != null)
            {
                if (collision != null)
                {
                    CollisionEventsInstant(cev, collision);
                }
                else
                {
                    TriggerEventsInstant(cev,collider);
                }

                collision = null;
                collider = null;
                activeCorrectCollision = false;
            }
        }
    }

    SoundItem randomVacuumSound;
    /// <summary>
    /// Limits the vacuum sound to once per second. Start sets it true.
    /// </summary>
    bool playVacuumSound;

    private void Start()
    {
        playVacuumSound = true;
    }
    /// <summary>
    /// Defers the accepted enter to end of frame, because the visibility test already ran in
    /// OnCollisionEnter2D. Under specificInteractions the enter is accepted only when no partner is
    /// locked, and the other object's name then becomes the lock.
    /// </summary>
    IEnumerator ILateCollisionInteraction(Collision2D collision)
    {
        if (checkIfVisible)
        {
            yield return new WaitForEndOfFrame();

            if (specificInteractions)
            {
                if (currentlyInteractingWith == "")
                {
                    activeCorrectCollision = true;
                    currentlyInteractingWith = collision.gameObject.name;

                    InvokeEvents(collisionEnterEvents, collision);
                }
            }
            else
            {
                    activeCorrectCollision = true;

                InvokeEvents(collisionEnterEvents, collision);

            }
        }
        else
        {
            yield return new WaitForEndOfFrame();
            if (specificInteractions)
            {
                if (currentlyInteractingWith == "")
                {
                    activeCorrectCollision = true;
                    currentlyInteractingWith = collision.gameObject.name;
                    InvokeEvents(collisionEnterEvents, collision);
                }
            }
            else
            {
                    activeCorrectCollision = true;
                InvokeEvents(collisionEnterEvents, collision);

            }
        }
    }

    /// <summary>
    /// Trigger counterpart of ILateCollisionInteraction, with the same lock rules, routed through
    /// InvokeTriggerEvent.
    /// </summary>
    IEnumerator ILateColliderInteraction(Collider2D collision)
    {
        if (checkIfVisible)
        {
            yield return new WaitForEndOfFrame();

            if (specificInteractions)
            {
                if (currentlyInteractingWith == "")
                {
                    activeCorrectCollision = true;
                    currentlyInteractingWith = collision.gameObject.name;
                    InvokeTriggerEvent(collisionEnterEvents, collision);
                }
            }
            else
            {
                    activeCorrectCollision = true;
                InvokeTriggerEvent(collisionEnterEvents, collision);

            }
        }
        else
        {
            yield return new WaitForEndOfFrame();

            if (specificInteractions)
            {
                if (currentlyInteractingWith == "")
                {
                    activeCorrectCollision = true;
                currentlyInteractingWith = collision.gameObject.name;
                    InvokeTriggerEvent(collisionEnterEvents, collision);
                }
            }
            else
            {
                    activeCorrectCollision = true;
                InvokeTriggerEvent(collisionEnterEvents, collision);

            }
        }
    }

    // Check if visible
    bool CheckIfVisible() 
    {
        // Visible means this object touches no collider from the interactable collection. With
        // checkIfVisible off, every contact counts as visible.
        if (checkIfVisible)
        {
            return !IsCollidingCheck();
        }
        else 
        {
            return true;
        }
        
    }

    bool IsCollidingCheck() 
    {
        // Stays false when the collection singleton is missing, the level is not loaded, or this
        // object has no Collider2D.
        bool col = false;

        if(BgInteractableCollection.instance != null && BgInteractableCollection.instance.levelLoaded)
        {
                if (GetComponent<Collider2D>() && BgInteractableCollection.instance!=null)
                {
                    for (int i = 0; i < BgInteractableCollection.instance.interactablsObjects.Count; i++)
                    {
                        // Returns on the first registered interactable whose Collider2D is
                        // touching this object's Collider2D. Interactables without a Collider2D
                        // are skipped.
                        if (BgInteractableCollection.instance.interactablsObjects[i].interactable.GetComponent<Collider2D>() && GetComponent<Collider2D>().IsTouching(BgInteractableCollection.instance.interactablsObjects[i].interactable.GetComponent<Collider2D>()))
                        {
                            col = true;
                            break;
                        }
                    }
                }
        }
       

        return col;
        }

    /// <summary>
    /// Static, so subscribers hear from every instance. It is raised with true when a trigger from
    /// an object named "Leafblower" passes the visibility check.
    /// </summary>
    public delegate void LeafblowerParticles(bool play);
    public static event LeafblowerParticles OnLeafblowerCollision;
    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (CheckIfVisible())
        {

            // Tool names must match exactly. These tool reactions fire immediately, while the list
            // events wait for end of frame.
            if (collision.gameObject.name == "Paint")
            {
                ColorPaintTool();
            }

            if (collision.gameObject.name == "Vacuum") 
            {
                PlayVacuumSound();
            }

            if (collision.gameObject.name == "Leafblower")
            {
                OnLeafblowerCollision?.Invoke(true);
            }

            StartCoroutine(ILateColliderInteraction(collision));
        }

    }

    public void OnTriggerStay2D(Collider2D collision)
    {
        // Unity calls this every physics step while the objects overlap, so each matching stay
        // event starts a new coroutine on every step.
        if (specificInteractions)
        {
            if (currentlyInteractingWith != "")
            {
                if (currentlyInteractingWith == collision.gameObject.name)
                    InvokeTriggerEvent(collisionStayEvents, collision);
            }
        }
        else
        {
            InvokeTriggerEvent(collisionStayEvents, collision);
        }
        
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        // Cleared on any exit, even one from an object other than the locked partner.
        activeCorrectCollision = false;
        

        if (specificInteractions)
        {
            if (currentlyInteractingWith != "")
            {
                if (currentlyInteractingWith == collision.gameObject.name)
                {

                    // The lock is cleared before the exit events run, so the next enter can lock a
                    // new partner.
                    currentlyInteractingWith = "";
                    InvokeTriggerEvent(collisionExitEvents, collision, true);
                }
            }
        }
        else
        {
            InvokeTriggerEvent(collisionExitEvents, collision, true);
        }
    }



    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (CheckIfVisible()) 
        {
            // Same tool handling as the trigger path, except that collisions never raise the
            // leafblower event.
            if (collision.gameObject.name == "Paint")
            {
                ColorPaintTool();
            }

            if (collision.gameObject.name == "Vacuum")
            {
                PlayVacuumSound();
            }

              StartCoroutine(ILateCollisionInteraction(collision));
        }

    }

    public void OnCollisionStay2D(Collision2D collision)
    {
        if (specificInteractions)
        {
            if (currentlyInteractingWith != "")
            {
                if (currentlyInteractingWith == collision.gameObject.name)
                    InvokeEvents(collisionStayEvents, collision);
            }
        }
        else
        {
            InvokeEvents(collisionStayEvents, collision);
        }
    }

    public void OnCollisionExit2D(Collision2D collision)
    {
        activeCorrectCollision = false;

        if (specificInteractions)
        {

            if (currentlyInteractingWith != "")
            {
                if (currentlyInteractingWith == collision.gameObject.name)
                {
                    currentlyInteractingWith = "";
                    InvokeEvents(collisionExitEvents, collision, true);
                }
            }
        }
        else
        {
            InvokeEvents(collisionExitEvents, collision, true);
        }
    }

    /// <summary>
    /// On an inactive object coroutines cannot start, so the first event naming the other object is
    /// saved for OnDisable instead of being run; events listed after it are skipped.
    /// </summary>
    void InvokeEvents(List<CollisionEvent> ce, Collision2D coll, bool exitEvent = false)
    {
        bool found = false;

        foreach (CollisionEvent ev in ce)
        {
            //if object is deactivated and we should send exit event to mark finish
            if (!found && !gameObject.activeInHierarchy && exitEvent)
            {
                for (int i = 0; i < ev.specificObjects.Length; i++)
                {
                    if (ev.specificObjects[i].Equals(coll.gameObject.name))
                    {
                        found = true;
                        cev = ev;
                        collision = coll;
                        exitEventInvoked = false;
                        break;
                    }
                }
            }
            else if (gameObject.activeInHierarchy)
                StartCoroutine(CollisionEvents(ev, coll, exitEvent));

        }
    }

    /// <summary>
    /// Trigger counterpart of InvokeEvents. It stores the pending contact in collider instead of
    /// collision.
    /// </summary>
    void InvokeTriggerEvent(List<CollisionEvent> ce, Collider2D col, bool exitEvent = false)
    {
        bool found = false;
        foreach (CollisionEvent ev in ce)
        {
            //if object is deactivated and we should send exit event to mark finish
            if (!found && !gameObject.activeInHierarchy && exitEvent)
            {
                for (int i = 0; i < ev.specificObjects.Length; i++)
                {
                    if (ev.specificObjects[i].Equals(col.gameObject.name))
                    {
                        found = true;
                        cev = ev;
                        this.collider = col;
                        exitEventInvoked = false;
                        break;
                    }
                }
            }
            else if (gameObject.activeInHierarchy)
                StartCoroutine(TriggerEvents(ev, col, exitEvent));
        }
    }

    /// <summary>
    /// Synchronous form used from OnDisable. It ignores delayTime and reactionId, leaves
    /// exitEventInvoked unchanged, and uses the same name filter as CollisionEvents.
    /// </summary>
    void CollisionEventsInstant(CollisionEvent ce, Collision2D coll) 
    {
        if (ce.specificObjects.Length != 0)
        {
            foreach (string s in ce.specificObjects)
            {
                if (s != "")
                {
                    if (s == coll.gameObject.name)
                    {
                        ce.collisionEvent.Invoke();

                        if (ce.destroySelf)
                        {
                            Destroy(gameObject);
                        }

                        break;
                    }
                }
            }
        }
        else
        {
            ce.collisionEvent.Invoke();

            if (ce.destroySelf)
            {
                Destroy(gameObject);
            }
        }
    }

    IEnumerator CollisionEvents(CollisionEvent ce, Collision2D coll, bool exitEvent)
    {
        bool canInvoke = false;

        // The filter passes on the first exact match and never matches an empty entry. With {"",
        // "Mop"} and another object named "Mop", the event passes; with {""}, no object passes.
        if (ce.specificObjects.Length != 0)
        {
            foreach (string s in ce.specificObjects)
            {
                if (s != "")
                {
                    if (s== coll.gameObject.name)
                    {
                        canInvoke = true;
                        break;
                       
                    }
                }
            }
        }
        else
        {
            canInvoke = true;
        }
        if (!canInvoke)
            yield break;
        

        float time = 0;
        while (time < ce.delayTime)
        {
            time += Time.deltaTime;
            yield return null;
        }

        if (ce.reactionId != null)
        {
            for (int i = 0; i < ce.reactionId.Length; i++)
            {
                // ReactionController.instance must exist whenever reaction ids are configured.
                ReactionController.instance.InvokeReaction(ce.reactionId[i], ReactionObject.CompletionType.Normal);
            }
        }



        ce.collisionEvent.Invoke();

        // Marks the pending exit as done, so OnDisable will not run it again.
        if (exitEvent)
        {
            exitEventInvoked = true;
        }

        if (ce.destroySelf)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Trigger form of CollisionEventsInstant, with the same filter and the same omissions.
    /// </summary>
    void TriggerEventsInstant(CollisionEvent ce, Collider2D coll)
    {
        if (ce.specificObjects.Length != 0)
        {
            foreach (string s in ce.specificObjects)
            {
                if (s != "")
                {
                    if (s == coll.gameObject.name)
                    {
                        ce.collisionEvent.Invoke();

                        if (ce.destroySelf)
                        {
                            Destroy(gameObject);
                        }

                        break;
                    }
                }
            }
        }
        else
        {
            ce.collisionEvent.Invoke();

            if (ce.destroySelf)
            {
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Trigger form of CollisionEvents, with the same filter, delay, reactions and completion
    /// steps.
    /// </summary>
    IEnumerator TriggerEvents(CollisionEvent ce, Collider2D coll, bool exitEvent)
    {
        bool canInvoke = false;
        if (ce.specificObjects.Length != 0)
        {
            foreach (string s in ce.specificObjects)
            {
                if (s != "")
                {
                    if (s == coll.gameObject.name)
                    {
                        canInvoke = true;
                        break;
                    }
                }
            }
        }
        else
        {
            canInvoke = true;

        }

        if (!canInvoke)
            yield break;



        float time = 0;
        while (time < ce.delayTime)
        {
            time += Time.deltaTime;
            yield return null;
        }

        if (ce.reactionId != null)
        {
            for (int i = 0; i < ce.reactionId.Length; i++)
            {
                ReactionController.instance.InvokeReaction(ce.reactionId[i], ReactionObject.CompletionType.Normal);
            }
        }


        ce.collisionEvent.Invoke();

        if (exitEvent)
        {
            exitEventInvoked = true;
        }

        if (ce.destroySelf)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Colours the paint tool only once. If its BG_SpineColorController is not yet marked
    /// isColored, it marks it and sets slots 0 and 1 to paintColor from the nearest
    /// BgInteractableObject on this object or one of its parents.
    /// </summary>
    void ColorPaintTool()
    {
        if (BgInteractableController.instance != null && BgInteractableController.instance.paint != null)
        {
            if (BgInteractableController.instance.paint.GetComponent<BG_SpineColorController>() && !BgInteractableController.instance.paint.GetComponent<BG_SpineColorController>().isColored)
            {
                BgInteractableController.instance.paint.GetComponent<BG_SpineColorController>().isColored = true;

                BgInteractableController.instance.paint.GetComponent<BG_SpineColorController>().SetSpineColor(0, GetComponentInParent<BgInteractableObject>().paintColor);
                 BgInteractableController.instance.paint.GetComponent<BG_SpineColorController>().SetSpineColor(1, GetComponentInParent<BgInteractableObject>().paintColor);

            }
        }
       
    }

    void PlayVacuumSound()
    {
        if (SoundManager.instance && playVacuumSound)
        {
            // The flag is cleared before the coroutine starts, so contacts within the next second
            // do not stack sounds.
            playVacuumSound = false;
            StartCoroutine(LatePlayVacuumSound());
        }
    }

    IEnumerator LatePlayVacuumSound() 
    {
        // Default used when there is no tools dialog. Otherwise one of the dialog's vacuumSounds
        // at index 0, 1 or 2 is picked, because the integer Random.Range excludes 3.
        SoundItem randomVacuumSound = SoundItem.vaccum_suck_01;

        if (BgToolsDialog.instance)
        {
            randomVacuumSound = BgToolsDialog.instance.vacuumSounds[Random.Range(0, 3)];
        }

        if (SoundManager.instance)
        {
            SoundManager.instance.PlaySound(randomVacuumSound);
        }
        // The sound becomes available again one second after it was played.
        yield return new WaitForSeconds(1);
        playVacuumSound = true;
    }
}
