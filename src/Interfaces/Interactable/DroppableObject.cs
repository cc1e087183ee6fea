/*
 * Handles a dragged object that is hidden whenever the mouse is released. Trigger hooks collect
 * overlapping collections and, for drop spots, fire named enter and exit UnityEvents on both
 * sides. MouseUp raises interactableDroppedOn for the first overlap that SingleLevelController
 * accepts. When nothing is accepted, it asks AssetBar to deselect. TriggerEvents is the
 * serializable entry that pairs an interactable name with its enter and exit events.
 */
using System;
using Interfaces.Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace Interfaces.Interactable
{
    public class DroppableObject : DraggableObject
    {
        [ReadOnly]
        public int amount = 1;

        public bool useEnterExitEvents;
        
        /// <summary>
        /// Overlapping collections in entry order; cleared on every release that finds any.
        /// </summary>
        public System.Collections.Generic.List<InteractableCollection> colliders = new System.Collections.Generic.List<InteractableCollection>();
        public System.Collections.Generic.List<TriggerEvents> triggerEvents = new System.Collections.Generic.List<TriggerEvents>();

        private void Start()
        {
            // Dragging starts inactive when an active CollectableObject shares this object, and
            // active otherwise.
            if (GetComponent<CollectableObject>() != null && GetComponent<CollectableObject>().isActive)
            {
                isActive = false;
            }
            else
            {
                isActive = true;
            }
        }

        public override void MouseUp(Vector3 mousePosition)
        {
            if (colliders.Count > 0)
            {
                for (int i = 0; i < colliders.Count; i++)
                {
                    // Only the first accepted overlap is reported; the object is then hidden
                    // without an asset bar deselection.
                    if (SingleLevelController.instance.IsDropGood(this, colliders[i].GetComponent<InteractableObject>()))
                    {
                        InteractableObjectEvents.instance.interactableDroppedOn.Invoke(this, colliders[i].GetComponent<DropSpotObject>());

                        colliders.Clear();
                        gameObject.SetActive(false);
                        return;
                    }
                }

                // No overlap was accepted, so the list is cleared to keep old overlaps out of the
                // next drag.
                colliders.Clear();
            }

            //not spot
            AssetBar.instance.Deselect(true);
            gameObject.SetActive(false);
        }

        public override void OnEnterTriggerInteractable(InteractableCollection trigger)
        {
            base.OnEnterTriggerInteractable(trigger);
            // While something is opened in ZoomZoneController, only colliderTag triggers count;
            // the base hook has already run.
            if ((ZoomZoneController.instance.isSomethingOpened()) && (trigger.tag != "colliderTag"))
            {
                return;   
            }

            colliders.Add(trigger);
            
            if (trigger.GetComponent<DropSpotObject>())
            {
                // Each side is checked against the other's name, so both the spot and this object
                // can react to the pairing.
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
            // Exits are ignored under the same zoom rule, so an overlap added before a zoom opened
            // stays listed until a later exit or release.
            colliders.Remove(trigger);
            
            if (trigger.GetComponent<DropSpotObject>())
            {
                trigger.GetComponent<DropSpotObject>().CheckTrigger(GetInteractableName(),false);
                CheckTrigger(trigger.GetComponent<DropSpotObject>().GetInteractableName(),false);
            }

        }
        
        /// <summary>
        /// Every entry whose name equals the argument fires its enter or exit event, and only when
        /// useEnterExitEvents is on.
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
    }
    
    /// <summary>
    /// Inspector entry: when the named interactable enters or leaves, onTriggerEnter or
    /// onTriggerExit is invoked; Equals makes the match exact and case-sensitive.
    /// </summary>
    [Serializable]
    public class TriggerEvents
    {
        public string interactableName;
        public UnityEvent onTriggerEnter;
        public UnityEvent onTriggerExit;
    }
}
