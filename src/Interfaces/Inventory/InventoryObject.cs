/*
 * Base for inventory bar items that turns Unity UI pointer events into Click, Press and Release
 * calls for subclasses. Each handler ignores every button but the left one and does nothing while
 * isAcitve is false. RequireComponent makes Unity add an InventoryObjectCollection next to it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Interfaces.Inventory {
    [RequireComponent (typeof (InventoryObjectCollection))]
    public abstract class InventoryObject : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {
        public bool isAcitve = true;

        public virtual void Click () { }

        public virtual void Press () { }

        public virtual void Release () { }

        public void OnPointerClick (PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left) { return; }
            if (!isAcitve) { return; }
            Click ();
        }

        public void OnPointerDown (PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left) { return; }
            if (!isAcitve) { return; }
            Press ();
        }

        public void OnPointerUp (PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left) { return; }
            if (!isAcitve) { return; }
            Release ();
        }
    }
}
