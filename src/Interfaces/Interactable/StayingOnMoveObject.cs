/*
 * Raises interactableStayingOnMove while the object keeps overlapping a trigger, limited by real
 * time rather than game time.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class StayingOnMoveObject : DraggableObject
    {
        public float minimumTimeBetweenMoves;
        float timeOfLastMove;
        private DropSpotObject currentDropSpotTrigger;



        public override void OnStayTriggerInteractable(InteractableCollection trigger)
        {
            base.OnStayTriggerInteractable(trigger);
            Debug.Log(trigger.name);
            

            DropSpotObject dropSpotObject = trigger.GetComponent<DropSpotObject>();
            // A trigger that is not a drop spot leaves the previous spot in place, null if none
            // was ever touched, and the event still fires.
            if (dropSpotObject != null)
            {
                currentDropSpotTrigger = dropSpotObject;
            }

            // At most one event per minimumTimeBetweenMoves seconds: with 0.5 and the last event
            // at 10.0, a stay at 10.3 is skipped and one at 10.6 fires.
            if (Time.realtimeSinceStartup - timeOfLastMove > minimumTimeBetweenMoves)
            {
                timeOfLastMove = Time.realtimeSinceStartup;
                StayedInObject();
            }
        }
        
        void StayedInObject()
        {
            Debug.Log("StayedInObject");
            
            InteractableObjectEvents.instance.interactableStayingOnMove.Invoke(this, currentDropSpotTrigger);



        }
        
    }
}
