/*
 * Starts a drag out of the inventory bar when the player presses an item and moves the pointer far
 * enough. Press records the pointer's world position and turns camera zoom off. Update clears the
 * pressed state when the left button comes up and otherwise tests for a drag each frame. Release
 * turns zoom back on when no zoom zone is open. A drag starts at most once per press and only for
 * a complete collection.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Interfaces.Inventory {
    public class DraggableInventoryObject : InventoryObject {

        public float fromAssetBarScale = 1;
        private bool selected;

        private bool isDragging;
        private Vector3 mouseStartPosition;
        private InventoryObjectCollection inventoryObjectCollection;

        void Start () {
            inventoryObjectCollection = GetComponent<InventoryObjectCollection> ();
        }

        public override void Press () {
            base.Press ();
            mouseStartPosition = Interactable.InteractionController.instance.interactionCamera.ScreenToWorldPoint (Input.mousePosition);
            selected = true;
            SetZoom (false);

        }

        public override void Release () {
            base.Release ();
            if (ZoomZoneController.instance && !ZoomZoneController.instance.isSomethingOpened ()) {
                SetZoom (true);
            }
        }

        void SetZoom (bool b) {
            if (CameraMoveController.instance != null) {
                CameraMoveController.instance.SetZoomEnabled (b);
            }
        }

        void Update () {
            if (Input.GetMouseButtonUp (0)) {
                selected = false;
                isDragging = false;
            }
            Drag ();
        }

        public void Drag () {
            if (!selected || isDragging) { return; }
            if (Input.GetMouseButton (0)) {
                Vector3 mousePosition = Interactable.InteractionController.instance.interactionCamera.ScreenToWorldPoint (Input.mousePosition);
                // Only leftward movement counts: the start x minus the current x must exceed
                // InventoryController.dragThreshold, so dragging right or straight up or down
                // never starts a drag.
                var distanceInWorld = this.mouseStartPosition.x - mousePosition.x;
                if (distanceInWorld > InventoryController.dragThreshold) {
                    if (inventoryObjectCollection.isComplete ()) {
                        isDragging = true;
                        StartedDragging ();
                    }
                }
            }
        }

        void StartedDragging () {
            Interactable.InteractableObjectEvents.instance.inventoryDragStarted.Invoke (inventoryObjectCollection);
        }
    }
}
