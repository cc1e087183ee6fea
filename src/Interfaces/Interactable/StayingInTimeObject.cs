/*
 * While the object is dragged and sits in a drop spot, raises interactableStayingInTime
 * repeatedly: once on entry, then every repeatTime seconds. Leaving that spot or releasing the
 * mouse stops the repeats.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class StayingInTimeObject : DraggableObject
    {
        public float repeatTime;

        private DropSpotObject currentDropSpotTrigger;
        public override void MouseUp(Vector3 mousePosition)
        {
            // Release stops the repeats but keeps the remembered spot.
            base.MouseUp(mousePosition);
            CancelInvoke("StayedInObject");

        }

        public override void OnEnterTriggerInteractable(InteractableCollection trigger)
        {
            base.OnEnterTriggerInteractable(trigger);
            DropSpotObject dropSpotObject = trigger.GetComponent<DropSpotObject>();
            if (dropSpotObject != null)
            {
                currentDropSpotTrigger = dropSpotObject;
                InvokeRepeating("StayedInObject", 0f, repeatTime);
                Debug.Log("OnEnterTriggerInteractable");
            }
        }

        public override void OnExitTriggerInteractable(InteractableCollection trigger)
        {
            DropSpotObject dropSpotObject = trigger.GetComponent<DropSpotObject>();
            // Exits from triggers other than the remembered spot are ignored, so passing another
            // collider does not stop the timer.
            if (dropSpotObject == null || dropSpotObject != currentDropSpotTrigger)
            {
                return;
            }
            CancelInvoke("StayedInObject");
            currentDropSpotTrigger = null;

        }
        
        void StayedInObject()
        {
            Debug.Log("StayedInObject");
            InteractableObjectEvents.instance.interactableStayingInTime.Invoke(this, currentDropSpotTrigger);
        }
    }
}
