/*
 * Tells a tap from a pan for pointer input on level objects. MouseDown records where and when the
 * press started. MouseDrag voids the click once the pointer strays too far or the press lasts too
 * long, and hands movement to camera panning. MouseUp fires InteractableClicked only if the click
 * stayed valid, which broadcasts it through the shared interactableClicked event unless the
 * object's DropSpotObject claims it as a drop.
 */
using Interfaces;
using UnityEngine;

namespace Interfaces.Interactable {
    public abstract class ClickableObject : InteractableObject {
        /// <summary>
        /// This is a squared-distance limit: a drag more than about 44.7 units (the square root of
        /// 2000) from the press point ends the click.
        /// </summary>
        private static float minMagnitude = 2000f;
        private static float minSecounds = 0.8f;

        private float timeOfMouseDown;

        private Vector3 positionOfMouseDown;
        private bool clickIsValid;

        public override void MouseDown (Vector3 mousePosition) {
            base.MouseDown (mousePosition);
            this.positionOfMouseDown = mousePosition;
            this.timeOfMouseDown = Time.realtimeSinceStartup;
            this.clickIsValid = true;
        }

        public override void MouseDrag (Vector3 mousePosition) {
            base.MouseDrag (mousePosition);
            Vector3 differenceVector = mousePosition - this.positionOfMouseDown;
            // Once false, clickIsValid stays false until the next MouseDown, so every later drag
            // event of this press pans.
            if (!this.clickIsValid || differenceVector.sqrMagnitude > minMagnitude || Time.realtimeSinceStartup - this.timeOfMouseDown > minSecounds) {
                this.clickIsValid = false;
            }

            if (!this.clickIsValid) {
                ActLikePan ();
            }

        }

        public override void MouseUp (Vector3 mousePosition) {
            base.MouseUp (mousePosition);
            if (this.clickIsValid) {
                InteractableClicked ();
            }
        }

        public virtual void InteractableClicked () {
            if (!CheckDropClickConflict ()) {
                InteractableObjectEvents.instance.interactableClicked.Invoke (this);
            }
        }

        protected bool CheckDropClickConflict () {
            DropSpotObject dropSpotObject = GetComponent<DropSpotObject> ();
            if (!dropSpotObject) {
                return false;
            }
            // The click is held back when the drop spot flags a conflict, or when the asset
            // selected in the bar would be a good drop here; the flag is cleared so the conflict
            // holds back only one click.
            if (dropSpotObject.dropspotAndClickableConflict || (AssetBar.instance.selected && SingleLevelController.instance.IsDropGood (AssetBar.instance.GetAssetInInteractables (AssetBar.instance.selected).GetComponent<InteractableObject> (), dropSpotObject))) {
                dropSpotObject.dropspotAndClickableConflict = false;
                return true;
            }
            return false;
        }

        public virtual void ActLikePan () {
            InputManager.instance.MoveWithInput ();
        }
    }
}
