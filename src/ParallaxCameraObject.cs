/*
 * Drags a camera sideways with the mouse. MouseDown must run first: it records the pointer's world
 * point, taken from the static camera, and the camera's position. MouseDrag then moves the camera
 * against the pointer's travel since that press, clamped between limitLeft and limitRight, while y
 * and z stay fixed.
 */
using UnityEngine;
using Interfaces.Interactable;

public class ParallaxCameraObject : InteractableObject
{
	public Transform cameraTransform;
	public float limitLeft;
	public float limitRight;
	Vector3 mouseStartPosition;
	Vector3 objectStartPosition;

	public override void MouseDown (Vector3 mousePosition)
	{
		mouseStartPosition = InteractionController.instance.staticCamera.ScreenToWorldPoint (mousePosition);
		objectStartPosition = cameraTransform.position;
	}

	public override void MouseDrag (Vector3 mousePosition)
	{
		base.MouseDrag (mousePosition);
		Vector3 mousePos = InteractionController.instance.staticCamera.ScreenToWorldPoint (mousePosition);
		// Subtracting the pointer's offset moves the camera the other way, so dragging 2 units
		// right shifts it 2 units left.
		Vector3 newPosition = objectStartPosition - (mousePos - mouseStartPosition);
		//limits
		newPosition.x = Mathf.Clamp(newPosition.x, limitLeft, limitRight);
		cameraTransform.position = new Vector3(newPosition.x, objectStartPosition.y, objectStartPosition.z);
	}
}
