/*
 * Drags an object around a circle centred on pivotPosition, optionally limited to an arc and
 * optionally turned to face outward. MouseDown stores the radius, the cursor's angle and the
 * object's angle around the pivot. MouseDrag adds the angle the cursor has swept since the press
 * to the object's angle, so the object moves along the circle without snapping to the cursor. Once
 * the object leaves the arc, it stays put until its computed angle comes back within 50 degrees of
 * the bound it crossed.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class RotatableOnArcObject : InteractableObject
    {
        private Vector3 mouseStartPosition;

	    /// <summary>
	    /// Centre of the circle; Reset and ResetArc set it to the object's position, and MouseDown
	    /// replaces its z with the object's.
	    /// </summary>
	    public Vector3 pivotPosition;

	    /// <summary>
	    /// Arc bounds in degrees, measured clockwise from straight up from the pivot; arcAngle is
	    /// the end bound, not a span.
	    /// </summary>
	    public float arcStartAngle;
	    public float arcAngle = 45;

	    public bool rotateImage = true;
	    /// <summary>
	    /// When true, the arc bounds are ignored and the object can go all the way round.
	    /// </summary>
	    public bool allowFree = true;
	    
	    private float startAngle;
	    private float currentRotation;
	    private float currentAngle;

	    private float distanceFromPivot;

	    /// <summary>
	    /// Added to the rotation in radians, before the conversion to degrees.
	    /// </summary>
	    public float angleOffset;
	    /// <summary>
	    /// Set when a drag pushed past arcAngle or below arcStartAngle; only one of the two is set
	    /// at a time.
	    /// </summary>
	    private bool exitOnMax;
	    private bool exitOnMin;
	    
	    void Reset()
	    {
		    pivotPosition = this.transform.position;
		    arcStartAngle = 0f;
		    arcAngle = 45;
	    }

	    public void ResetArc()
	    {
		    pivotPosition = this.transform.position;
	    }

	    public override void MouseDown(Vector3 mousePosition)
	    {
		    
		    pivotPosition.z = transform.position.z;
		    distanceFromPivot = Vector3.Distance(transform.position, pivotPosition);
		    Debug.Log("distanceFromPivot: "+distanceFromPivot);

		    mouseStartPosition = InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
		    Vector3 mousePos = InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
		    // Both angles are the negated atan2 of pivot minus point; only their difference
		    // matters in MouseDrag.
		    startAngle = -Mathf.Atan2(pivotPosition.y - mousePos.y, pivotPosition.x - mousePos.x);

		    currentAngle = -Mathf.Atan2(pivotPosition.y - this.transform.position.y, pivotPosition.x - this.transform.position.x);
		    Debug.Log("currentAngle: "+currentAngle);
		    
		    // This gives the object's ordinary counter-clockwise angle about the pivot: an object
		    // at pivot + (1,0) yields -π, then π + π = 2π, the same as 0.
		    currentAngle = Mathf.PI - currentAngle;
	    }
	    public override void MouseDrag(Vector3 mousePosition)
        {
	        base.MouseDrag(mousePosition);
	        
	        Vector3 pos = InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
	        float angle = -Mathf.Atan2(pivotPosition.y - pos.y, pivotPosition.x - pos.x);

	        // With the pivot at the origin, the object at (1,0) and a press at (0,1), startAngle
	        // is π/2; dragging to (-1,0) gives angle 0, so the object moves to (0,1), the same
	        // quarter turn as the cursor.
	        float y = Mathf.Sin(startAngle - angle + currentAngle) * distanceFromPivot;
	        float x = Mathf.Cos(startAngle - angle + currentAngle) * distanceFromPivot;

	        // angleCalc + 90 is the object's angle clockwise from up: (0,1) gives 0 and (1,0)
	        // gives 90.
	        float angleCalc = -Mathf.Atan2(y, x) * Mathf.Rad2Deg;

			// Wraps the value so angleCalc + 90 stays between -180 and 180 before it is compared
			// with the bounds.
			if (angleCalc + 90 <= -180)
			{
				angleCalc += 360;
			}
			else if (angleCalc + 90 > 180)
			{
				angleCalc -= 360;
			}

	        if((angleCalc + 90 <= arcAngle && angleCalc + 90 >= arcStartAngle) || allowFree)
	        {
                float arcAngle1 = Mathf.Abs((angleCalc + 90) - arcAngle);
                float arcAngle2 = Mathf.Abs((angleCalc + 90) - arcStartAngle);

                // After the object has left the arc, positions more than 50 degrees from the
                // crossed bound return without moving it.
                if (exitOnMax || exitOnMin)
                {
                    Debug.Log("Min dist = " + arcAngle2 + " Max dist = " + arcAngle1);

                    if (exitOnMax && arcAngle1 < 50f)
                    {
                        Debug.Log("Enter on max");
                        exitOnMax = false;
                    }
                    else if (exitOnMin && arcAngle2 < 50f)
                    {
                        Debug.Log("Enter on min");
                        exitOnMin = false;
                    }
                    else
                    {
                        return;
                    }
                }

		        // z follows the parent's position, so the object needs a parent.
		        transform.position = new Vector3(
		        pivotPosition.x + x,
		        pivotPosition.y + y,
		        transform.parent.transform.position.z);
		        
		        if(rotateImage)
		        {
			        Vector3 diff = pivotPosition- transform.position;
			        
			        float rotZ = Mathf.Atan2( diff.y, diff.x);
			        
			        // Faces the object away from the pivot: atan2 points toward the pivot and the
			        // added 180 degrees turns it round.
			        transform.rotation = Quaternion.Euler(0, 0, ((rotZ + angleOffset) * Mathf.Rad2Deg) + 180);
                }
            }
	        else if (angleCalc + 90 > arcAngle)
	        {
		        // Only the flag for the bound crossed first is set.
		        if(!exitOnMin)
					exitOnMax = true;
	        }
	        else if (angleCalc + 90 < arcStartAngle)
	        {
                if(!exitOnMax)
		            exitOnMin = true;
	        }
        }
	    
    }
}
