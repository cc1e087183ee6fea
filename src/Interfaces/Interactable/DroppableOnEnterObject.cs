/*
 * Reports a drop as soon as this dragged object touches any DropSpotObject, with no acceptance
 * check, by raising interactableDroppedOn on entry. Releasing the mouse only runs the
 * DraggableObject behaviour and logs.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class DroppableOnEnterObject : DraggableObject
    {
        private DropSpotObject currentDropSpotTrigger;
        public override void MouseUp(Vector3 mousePosition)
        {
            base.MouseUp(mousePosition);
            Debug.Log("Droped on spot");
        }

        public override void OnEnterTriggerInteractable(InteractableCollection trigger)
        {
            Debug.Log("Something entered");
            base.OnEnterTriggerInteractable(trigger);
            DropSpotObject dropSpotObject = trigger.GetComponent<DropSpotObject>();
            if (dropSpotObject != null)
            {
                currentDropSpotTrigger = dropSpotObject;
                ObjectDropped();
            }
        }

        public override void OnExitTriggerInteractable(InteractableCollection trigger)
        {
            // Cleared on any exit, even from a trigger that is not the remembered spot.
            currentDropSpotTrigger = null;
        }

        /// <summary>
        /// Sends this object together with the spot it just entered.
        /// </summary>
        void ObjectDropped()
        {
            InteractableObjectEvents.instance.interactableDroppedOn.Invoke(this, currentDropSpotTrigger);
        }
    }
}
