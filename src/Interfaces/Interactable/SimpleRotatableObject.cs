/*
 * Rotates an object about its z axis to follow the cursor in screen space. It keeps the same angle
 * between its right axis and the cursor that it had when pressed.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class SimpleRotatableObject : InteractableObject
    {
        
        private Vector3 myPosition;
        private float angleOffset;
	    
	    public override void MouseDown(Vector3 mousePosition)
	    {
            base.MouseDown(mousePosition);
            myPosition = InteractionController.instance.interactionCamera.WorldToScreenPoint(transform.position);

            Vector3 mouse = Input.mousePosition - myPosition;
            // Example: a right axis at 0 degrees and a press at 90 give an offset of -90, so
            // moving the cursor to 180 turns the object to 90; both methods read
            // Input.mousePosition rather than the passed position.
            angleOffset = (Mathf.Atan2(transform.right.y, transform.right.x) - Mathf.Atan2(mouse.y, mouse.x)) * Mathf.Rad2Deg;
        }

        public override void MouseDrag(Vector3 mousePosition)
        {
            base.MouseDrag(mousePosition);
            Vector3 mouse = Input.mousePosition - myPosition;
            float angle = Mathf.Atan2(mouse.y, mouse.x) * Mathf.Rad2Deg;
            transform.eulerAngles = new Vector3(0f, 0f, angle + angleOffset);
        }
    }
}
