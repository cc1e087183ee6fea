/*
 * Lets a dragged object report a drop on a drop spot, either when it enters the spot's trigger or
 * when the mouse is released over it. Trigger hooks from the InteractableObject base fill a list
 * of overlapping collections. MouseUp walks that list in order and raises interactableDroppedOn
 * for the first one SingleLevelController accepts. Entering or leaving a DropSpotObject also fires
 * named enter and exit UnityEvents on both sides through CheckTrigger.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Interfaces.Interactable
{
    public class DraggableOnDropObject : InteractableObject
    {
        public bool disableOnDrop;

        /// <summary>
        /// When set, the drop is judged in OnEnterTriggerInteractable and overlaps are never added
        /// to the list, so MouseUp finds nothing to test.
        /// </summary>
        public bool invokeOnEnter;
        public bool useEnterExitEvents;

        /// <summary>
        /// Collections currently overlapping this object, in the order they were entered; emptied
        /// after every release that finds any.
        /// </summary>
        public List<InteractableCollection> colliders = new List<InteractableCollection>();

        public List<TriggerEvents> triggerEvents = new List<TriggerEvents>();
        
        public override void MouseUp(Vector3 mousePosition)
        {
            // A BgInteractableObject on the same object with allowAction off blocks the release
            // entirely, and the overlap list is left untouched.
            if (GetComponent<BgInteractableObject>() && !GetComponent<BgInteractableObject>().allowAction) 
            {
                return;
            }
            
            if (colliders.Count > 0)
            {
                if (!invokeOnEnter)
                {
                    for (int i = 0; i < colliders.Count; i++)
                    {
                        // The first accepted collection wins, and later overlaps are not tested.
                        if (SingleLevelController.instance.IsDropGood(this, colliders[i].GetComponent<InteractableObject>()))
                        {
                            InteractableObjectEvents.instance.interactableDroppedOn.Invoke(this, colliders[i].GetComponent<DropSpotObject>());
                            colliders.Clear();
                            return;
                        }
                    }
                }
                
                // Reached with no accepted spot or in invokeOnEnter mode; the list is dropped so
                // old overlaps cannot count on the next release.
                colliders.Clear();
            }
        }

        public override void OnEnterTriggerInteractable(InteractableCollection trigger)
        {

            base.OnEnterTriggerInteractable(trigger);

            // While ZoomZoneController reports something opened, only triggers tagged colliderTag
            // are handled; the base hook above has already run.
            if ((ZoomZoneController.instance.isSomethingOpened()) && (trigger.tag != "colliderTag"))
            {
                return;
            }

            if (invokeOnEnter)
            {
                if (SingleLevelController.instance.IsDropGood(this, trigger.GetComponent<InteractableObject>()))
                {
                    // Raised on every accepted entry, so leaving and re-entering the same spot
                    // reports the drop again.
                    InteractableObjectEvents.instance.interactableDroppedOn.Invoke(this, trigger.GetComponent<DropSpotObject>());
                    Debug.Log("dropped on enter");
                }
            }
            else
            {
                colliders.Add(trigger);
            }

            if (trigger.GetComponent<DropSpotObject>())
            {
                // Both sides are told: the spot's events are matched against this object's name,
                // and this object's events against the spot's name.
                trigger.GetComponent<DropSpotObject>().CheckTrigger(GetInteractableName(),true);
                CheckTrigger(trigger.GetComponent<DropSpotObject>().GetInteractableName(),true);
            }
        }

        public override void OnExitTriggerInteractable(InteractableCollection trigger)
        {
            if ((ZoomZoneController.instance.isSomethingOpened()) && (trigger.tag != "colliderTag"))
            {
                return;
            }
            
            // Removing a collection that was never added, as in invokeOnEnter mode, changes
            // nothing.
            colliders.Remove(trigger);
            
            if (trigger.GetComponent<DropSpotObject>())
            {
                trigger.GetComponent<DropSpotObject>().CheckTrigger(GetInteractableName(),false);
                CheckTrigger(trigger.GetComponent<DropSpotObject>().GetInteractableName(),false);
            }
        }
        /// <summary>
        /// Fires every TriggerEvents entry whose interactableName equals the given name, choosing
        /// the enter or exit event by the flag; nothing happens unless useEnterExitEvents is on,
        /// and duplicate entries with one name all fire.
        /// </summary>
        public void CheckTrigger(string interactableName, bool enter = true)
        {
            if (useEnterExitEvents)
            {
                for (int i = 0; i < triggerEvents.Count; i++)
                {
                    if (triggerEvents[i].interactableName.Equals(interactableName))
                    {
                        if (enter)
                        {
                            triggerEvents[i].onTriggerEnter.Invoke();
                        }
                        else
                        {
                            triggerEvents[i].onTriggerExit.Invoke();
                        }
                    }
                }
            }
        }
        void OnDisable()
        {
        }
    }
}
