/*
 * Shifts this object on x by the camera's x movement since last frame times speedCoefficient, in
 * the camera's direction when the coefficient is positive.
 */
using UnityEngine;

public class ParallaxMove : MonoBehaviour {

	public Transform cameraTransform;
	public float speedCoefficient;

	Vector3 lastPosition;

	void Start () {
		lastPosition = cameraTransform.position;
	}
	
	void Update () 
	{
		Vector3 newPosition = transform.position;
		newPosition.x -= ((lastPosition - cameraTransform.position)*speedCoefficient).x;
		transform.position = newPosition;
		lastPosition = cameraTransform.position;
	}
}
