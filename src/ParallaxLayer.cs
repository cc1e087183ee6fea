/*
 * Scales and places a layer each frame from the main camera's zoom and position to give a parallax
 * effect. Start must run first, because it takes referenceSize from the camera's size at that
 * moment.
 */
using UnityEngine;

public class ParallaxLayer : MonoBehaviour
{
	public float xParallax = 0.2f;
	public float yParallax = 0.2f;
	public float sizeParallax = 0.2f;
	private Camera camera;
	private float referenceSize = 6.2f;

	void Start ()
	{
		camera = Camera.main;
		referenceSize = camera.orthographicSize;
	}

	void LateUpdate ()
	{
		// With referenceSize 5, a zoom-out to 10 and sizeParallax 0.2 this gives (2 - 1) * 0.2 + 1
		// = 1.2.
		float newSize = (camera.orthographicSize / referenceSize - 1f) * sizeParallax + 1f;
		transform.localScale = CalculateScale (newSize);
		transform.position = CalculatePosition (newSize, camera.transform.position);
	}

	public Vector3 CalculateScale (float newSize)
	{
		Vector3 temp = transform.localScale;
		temp.x = newSize;
		temp.y = newSize;
		return temp;
	}

	public Vector3 CalculatePosition (float newSize, Vector3 cameraPosition)
	{
		Vector3 temp = transform.position;
		// When newSize is 1 this reduces to cameraPosition.x * xParallax, so a layer with 0.2 sits
		// at a fifth of the camera's x.
		temp.x = cameraPosition.x * (1f - newSize + newSize * xParallax);
		temp.y = cameraPosition.y * (1f - newSize + newSize * yParallax);
		return temp;
	}
}
