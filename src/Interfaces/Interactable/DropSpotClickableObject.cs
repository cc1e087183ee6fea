/*
 * A clickable drop spot that logs each click and then passes it to ClickableObject's normal
 * handling.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Interfaces.Interactable
{
    public class DropSpotClickableObject : ClickableObject
    {
        public override void InteractableClicked()
        {
	        Debug.Log("InteractableClicked");
            base.InteractableClicked();
        }

        
    }
}
