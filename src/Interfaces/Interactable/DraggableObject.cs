/*
 * Lets a level object follow the pointer while it is dragged. MouseDown records the pointer's
 * world position through the interaction camera and the object's start position, disables the
 * exit-zoom button and fires the background collection's click action. MouseDrag moves the object
 * by the pointer's world offset and keeps its own z. MouseUp re-enables the button and hides the
 * object unless it also carries a DroppableObject or DraggableOnDropObject. A BgInteractableObject
 * that forbids action stops all three.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Interfaces.Interactable {
    public class DraggableObject : InteractableObject {

        private Vector3 mouseStartPosition;
        private Vector3 objectStartPosition;

        /// <summary>
        /// The object starts inactive when a CollectableObject on it is active at Start, and active
        /// otherwise.
        /// </summary>
        private void Start () {
            if (GetComponent<CollectableObject> () != null && GetComponent<CollectableObject> ().isActive) {
                this.isActive = false;
            } else {
                isActive = true;
            }
        }

        public override void MouseDown (Vector3 mousePosition) {
            if (GetComponent<BgInteractableObject> ()) {
                if (!GetComponent<BgInteractableObject> ().allowAction) {
                    if(BgMisclickController.instance){
                            Debug.Log ("<color=orange>DraggableObject: </color> " + this.gameObject.name + " added to misclick count");
                    }
                    return;
                }
                if(BgMisclickController.instance){
                                                BgMisclickController.instance.ResetMisclickCount ();
                }
            }
            if (BgInteractableCollection.instance) {
                BgInteractableCollection.instance.onInteractableClickAction.Invoke ();
            }
            if (GameplayScreen.instance) {
                GameplayScreen.instance.exitZoomZoneButton.interactable = false;
            }
            mouseStartPosition = Interactable.InteractionController.instance.interactionCamera.ScreenToWorldPoint (mousePosition);
            objectStartPosition = this.transform.position;
        }

        public override void MouseUp (Vector3 mousePosition) {
            if (GetComponent<BgInteractableObject> () && !GetComponent<BgInteractableObject> ().allowAction) {
                return;
            }
            if (GameplayScreen.instance) {
                GameplayScreen.instance.exitZoomZoneButton.interactable = true;
            }
            if (!GetComponent<DroppableObject> () && !GetComponent<DraggableOnDropObject> ()) {
                this.gameObject.SetActive(false);
            }
        }

        public override void MouseDrag (Vector3 mousePosition) {
            if (GetComponent<BgInteractableObject> () && !GetComponent<BgInteractableObject> ().allowAction) {
                return;
            }
            base.MouseDrag (mousePosition);
            Vector3 mouseWorldPosition = Interactable.InteractionController.instance.interactionCamera.ScreenToWorldPoint (mousePosition);
            // Moving by the offset keeps the grab point under the pointer: pressing at world (1,1)
            // on an object at (3,2) and dragging to (2,4) puts it at (4,5).
            var temp = objectStartPosition + (mouseWorldPosition - mouseStartPosition);
            this.transform.position = new Vector3 (temp.x, temp.y, transform.position.z);
        }

        public void ReturnToStartPosition () {
            Debug.Log ("ReturnToStartPosition");
            this.transform.position = objectStartPosition;
        }
    }
}
