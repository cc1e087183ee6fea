/*
 * Handles a click on an inventory bar item, which acts only while the input blocker is active. An
 * item with a ZoomZoneClickObject opens its zone through that object's click. Otherwise, a
 * collection that still needs pieces opens the zoom zone named after it at the item's position,
 * and a complete one is broadcast as an inventory selection. Neither zone opens when the zone of
 * that name is already the open one.
 */
using Interfaces.Interactable;
using UnityEngine;

namespace Interfaces.Inventory {
    public class SelectableInventoryObject : InventoryObject {
        private InventoryObjectCollection inventoryObjectCollection;
        private ZoomZoneClickObject zoomZoneClickObject;

        void Start () {
            inventoryObjectCollection = GetComponent<InventoryObjectCollection>();
            if (GetComponent<ZoomZoneClickObject>() != null) {
                zoomZoneClickObject = GetComponent<ZoomZoneClickObject>();
            }
        }

        public override void Click () {
            if (!InputManager.instance.isBlockerActive()) { return; }
            if (zoomZoneClickObject != null) {
                if (!isAlreadyOpened(zoomZoneClickObject.GetInteractableName())) {
                    zoomZoneClickObject.InteractableClicked();
                }
            } else {
                if (inventoryObjectCollection && inventoryObjectCollection.completeIndex > 0) {
                    if (!isAlreadyOpened(inventoryObjectCollection.interactableName)) {
                        ZoomZoneController.instance.FindZoomZoneAndOpen(inventoryObjectCollection.interactableName, transform.position, true);
                    }
                } else {
                    InteractableObjectEvents.instance.inventorySelect.Invoke(inventoryObjectCollection);
                }
            }
        }

        private bool isAlreadyOpened (string interactableName) {
            if (ZoomZoneController.instance.isSomethingOpened() && ZoomZoneController.instance.GetOpenedZoomZoneId().Equals(interactableName)) {
                return true;
            }
            return false;
        }
    }
}
