/*
 * Constrains dragging to a straight segment between startPosition and endPosition. Start turns the
 * endpoints into axis limits and a line y = slope·x + intercept. MouseDown records where the
 * cursor and the object were. MouseDrag then moves the object by the cursor's offset, clamps one
 * axis to the segment and derives the other axis from the line. Start must run before any drag,
 * because the limits and the line are computed only there.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class DraggableOnLineObject : InteractableObject
    {
        /// <summary>
        /// x holds the slope and y the intercept of the line through the endpoints.
        /// </summary>
        Vector2 lineFormula;

        Vector2 xLimits;
        Vector2 yLimits;

        public Vector3 startPosition = new Vector3(-1,0,0);
        public Vector3 endPosition = new Vector3(1, 0, 0);

        /// <summary>
        /// Position applied by UpdatePositionInEditor; Reset seeds it from the transform.
        /// </summary>
        [HideInInspector]
        public Vector3 myCurrentPosition = new Vector3(0, 0, 0);

        public bool xIsPreferred;

        private Vector3 mouseStartPosition;
        private Vector3 objectStartPosition;

        void Reset()
        {
            //on add component
            Debug.Log("Reset");
            myCurrentPosition = transform.position;

            // A newly added component gets a horizontal segment reaching one unit either side of
            // the object.
            startPosition = myCurrentPosition - new Vector3(1, 0, 0);
            endPosition = myCurrentPosition + new Vector3(1, 0, 0);
            
        }

        void Start()
        {
	        xLimits.x = Mathf.Min(startPosition.x,endPosition.x);
	        xLimits.y = Mathf.Max(startPosition.x,endPosition.x);
	        yLimits.x = Mathf.Min(startPosition.y,endPosition.y);
	        yLimits.y = Mathf.Max(startPosition.y,endPosition.y);

	        // Equal x coordinates skip the division and use a fixed slope of 1000.
	        if((endPosition.x - startPosition.x) == 0)
	        {
		        Debug.Log("Proveriti sa Jovanom");
		        lineFormula.x = 1000;
	        }
	        else 
	        {
		        lineFormula.x = (endPosition.y - startPosition.y) / (endPosition.x - startPosition.x);
            }
	        
	        // The intercept comes from the end point: start (0,0) and end (2,1) give slope 0.5 and
	        // intercept 1 - 0.5·2 = 0.
	        lineFormula.y = endPosition.y - (lineFormula.x * endPosition.x);

	        Debug.Log(lineFormula.x);
	        Debug.Log(lineFormula.y);
        }


        public override void MouseDown(Vector3 mousePosition)
        {
            mouseStartPosition = InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
            objectStartPosition = transform.position;
        }
        public override void MouseDrag(Vector3 mousePosition)
        {
            base.MouseDrag(mousePosition);
	        Vector3 pos = InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
	        
	        // The object follows the cursor's movement since the press, not the cursor itself, so
	        // grabbing it off-centre does not make it jump.
	        Vector3 calcPos = objectStartPosition + (pos - mouseStartPosition);

	        // The clamped axis drives the other through y = slope*x + intercept; with a slope of 0
	        // the x branch is used, since the y branch would divide by zero.
	        if(xIsPreferred || lineFormula.x == 0)
	        {
		        // With the example line, a drag to x = 3 clamps to 2 and sets y = 1, the segment's
		        // end.
		        calcPos.x = Mathf.Clamp(calcPos.x,xLimits.x,xLimits.y);
		        calcPos.y = calcPos.x * lineFormula.x + lineFormula.y;
	        }
	        else
	        {
		        calcPos.y = Mathf.Clamp(calcPos.y,yLimits.x,yLimits.y);
		        calcPos.x = (calcPos.y - lineFormula.y) / lineFormula.x;
	        }
	        
	        // The object's own z is kept; only x and y follow the line.
	        transform.position = new Vector3(calcPos.x,calcPos.y,transform.position.z);

        }

        public void ReturnToStartPosition()
        {
	        // Returns to where the object stood at the last MouseDown, not to startPosition.
	        transform.position = objectStartPosition;
        }

        public void UpdatePositionInEditor()
        {
	        transform.position = myCurrentPosition;
        }
    }
}
