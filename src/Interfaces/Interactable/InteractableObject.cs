/*
 * Base for every interactable behaviour. All mouse hooks are empty except MouseDrag. Unity's 2D
 * trigger callbacks are forwarded to the trigger hooks with InteractableCollection arguments.
 * RequireComponent makes every such object carry the InteractableCollection that names it.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    [RequireComponent(typeof(InteractableCollection))]
    public abstract class InteractableObject : MonoBehaviour
    {
        public bool isActive = true;

        public virtual void MouseDown(Vector3 mousePosition)
        {
        }

        /// <summary>
        /// Overrides call this base so dragging still lets CameraMoveController check whether the
        /// camera should move.
        /// </summary>
        public virtual void MouseDrag(Vector3 mousePosition)
        {
            CameraMoveController.instance.CheckCameraMoveWithAssetDrag();
        }
        
        public virtual void MouseUp(Vector3 mousePosition)
        {
        }
        public virtual void OnEnterTriggerInteractable(InteractableCollection trigger)
        {

        }

        public virtual void OnStayTriggerInteractable(InteractableCollection trigger)
        {
            
        }

        public virtual void OnExitTriggerInteractable(InteractableCollection trigger)
        {

        }
        
        private void OnTriggerEnter2D(Collider2D other)
        {
            // Enter reacts to any collider with an InteractableCollection, while stay and exit
            // below react only to colliders that have an InteractableObject.
            if (other.GetComponent<InteractableCollection>() != null)
            {
                OnEnterTriggerInteractable(other.GetComponent<InteractableCollection>());
            }
        }
        
        private void OnTriggerStay2D(Collider2D other)
        {
            if (other.GetComponent<InteractableObject>() != null)
            {
                OnStayTriggerInteractable(other.GetComponent<InteractableCollection>());
            }
        }
        
        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.GetComponent<InteractableObject>() != null)
            {
                OnExitTriggerInteractable(other.GetComponent<InteractableCollection>());
            }
        }

        /// <summary>
        /// Reads the name from the required sibling InteractableCollection.
        /// </summary>
        public string GetInteractableName()
        {
            return GetComponent<InteractableCollection>().interactableName;
        }
    }
}
