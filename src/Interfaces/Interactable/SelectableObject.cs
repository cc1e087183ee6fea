/*
 * Toggles a selected flag on each click, raising interactableSelected when it turns on and
 * interactableDeselected when it turns off, without calling ClickableObject's click handling.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class SelectableObject : ClickableObject
    {
        public bool selected = false;

        public override void InteractableClicked()
        {
	        selected = !selected;
	        if (selected)
	        {
		        InteractableObjectEvents.instance.interactableSelected.Invoke(this);
	        }
	        else
	        {
		        InteractableObjectEvents.instance.interactableDeselected.Invoke(this);
	        }
        }
    }
}
