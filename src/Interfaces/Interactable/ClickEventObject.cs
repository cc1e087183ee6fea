/*
 * Filters clicks on background objects before the base click handling runs. When the object's
 * BgInteractableObject forbids action, the click counts as a misclick and stops there. An allowed
 * click resets the misclick count. A BgCreateMask whose collider is enabled but which cannot be
 * clicked also swallows the click.
 */
using DG.Tweening;
using Interfaces.InteractableEvents._Events.ActionsToPerform;
using UnityEngine;

namespace Interfaces.Interactable {
    public class ClickEventObject : ClickableObject {

        public override void InteractableClicked () {
            if (GetComponent<BgInteractableObject> ()) {
                if (!GetComponent<BgInteractableObject> ().allowAction) {
                    if (BgMisclickController.instance) {
                        Debug.Log ("<color=orange>ClickEventObject: </color> " + this.gameObject.name + " added to misclick count");
                        BgMisclickController.instance.AddToMisclick ();
                    }
                    return;
                }
                if (BgMisclickController.instance) {
                    BgMisclickController.instance.ResetMisclickCount ();
                }
                if (GetComponent<BgCreateMask>() && GetComponent<Collider2D>().enabled && !GetComponent<BgCreateMask>().canClick) {
                    return;
                }
            }
            base.InteractableClicked ();
        }
    }
}
