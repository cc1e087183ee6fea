/*
 * Draggable object that fires inspector-configured UnityEvents when it enters or leaves a trigger
 * whose interactableName matches an entry; every matching entry fires, so duplicate names fire
 * more than once.
 */
using System.Collections.Generic;
using BGEventSystem;
using Interfaces.Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace Interfaces.Interactable
{
    public class OnEnterExitInteractable : DraggableObject
    {
        public List<TriggerEvent> triggerEvents = new List<TriggerEvent>();

        /// <summary>
        /// Name comparison is exact and case-sensitive, per string.Equals.
        /// </summary>
        public override void OnEnterTriggerInteractable(InteractableCollection trigger)
        {
            for (int i = 0; i < triggerEvents.Count; i++)
            {
                if (trigger.interactableName.Equals(triggerEvents[i].interactableName))
                {
                    Debug.Log("Enter something = " + trigger.name);
                    triggerEvents[i].onEnterTrigger.Invoke();
                }
            }
        }

        public override void OnExitTriggerInteractable(InteractableCollection trigger)
        {
            for (int i = 0; i < triggerEvents.Count; i++)
            {
                if (trigger.interactableName.Equals(triggerEvents[i].interactableName))
                {
                    Debug.Log("Enter something = " + trigger.name);
                    triggerEvents[i].onExitTrigger.Invoke();
                }
            }
        }
    }
    
    /// <summary>
    /// Serializable so the triggerEvents list can be edited in the inspector.
    /// </summary>
    [System.Serializable] public class TriggerEvent
    {
        public string interactableName;
       public UnityEvent onEnterTrigger;
       public UnityEvent onExitTrigger;
    }
}
