/*
 * Keeps this object on a chosen corner of a sprite and records how far that corner has moved from
 * where it started. Start snaps to the corner and stores startPosition. Update repeats the same
 * corner math each frame, writes worldPosition, and widens maxMovement and minMovement to the
 * largest and smallest offsets seen per axis.
 */
using UnityEngine;

public class WorldPointTracker : MonoBehaviour
{
	public enum Corner
	{
		top_right,
		top_left,
		bot_right,
		bot_left
	}

	public SpriteRenderer sprite;
	public Corner corner;

	/// <summary>
	/// Set once in Start; every movement offset is measured from it.
	/// </summary>
	public Vector3 startPosition;

	public Vector3 worldPosition;

	public Vector3 maxMovement;

	public Vector3 minMovement;

	void Start ()
	{
		Vector3 newPosition = sprite.transform.position;

		if (corner == Corner.top_right || corner == Corner.bot_right) 
		{
			// Half the scaled width, offset from the sprite's transform position. With
			// lossyScale.x 2 and size.x 3 the point lands 3 units right. It falls on the true
			// corner only when the pivot is centered and there is no rotation.
			newPosition.x += (sprite.transform.lossyScale.x * sprite.size.x) / 2f;
		} 
		else 
		{
			newPosition.x -= (sprite.transform.lossyScale.x * sprite.size.x) / 2f;
		}

		if (corner == Corner.top_right || corner == Corner.top_left) 
		{
			newPosition.y += (sprite.transform.lossyScale.y * sprite.size.y) / 2f;
		} 
		else 
		{
			newPosition.y -= (sprite.transform.lossyScale.y * sprite.size.y) / 2f;
		}

		transform.position = newPosition;
		// Taken after the snap, so the first Update sees zero movement.
		startPosition = transform.position;
	}

	void Update ()
	{
		Vector3 newPosition = sprite.transform.position;

		if (corner == Corner.top_right || corner == Corner.bot_right) 
		{
			newPosition.x += (sprite.transform.lossyScale.x * sprite.size.x) / 2f;
		} 
		else 
		{
			newPosition.x -= (sprite.transform.lossyScale.x * sprite.size.x) / 2f;
		}

		if (corner == Corner.top_right || corner == Corner.top_left) 
		{
			newPosition.y += (sprite.transform.lossyScale.y * sprite.size.y) / 2f;
		} 
		else 
		{
			newPosition.y -= (sprite.transform.lossyScale.y * sprite.size.y) / 2f;
		}

		transform.position = newPosition;

		worldPosition = newPosition;

		Vector3 worldMovement = worldPosition - startPosition;

		// The extremes begin at their serialized values and only widen. From zero, a corner that
		// goes 1.5 right and later 0.5 left of start leaves maxMovement.x 1.5 and minMovement.x
		// -0.5. z is not tracked.
		if (worldMovement.x > maxMovement.x) 
		{
			maxMovement.x = worldMovement.x;
		}

		if (worldMovement.y > maxMovement.y) 
		{
			maxMovement.y = worldMovement.y;
		}

		if (worldMovement.x < minMovement.x) 
		{
			minMovement.x = worldMovement.x;
		}

		if (worldMovement.y < minMovement.y) 
		{
			minMovement.y = worldMovement.y;
		}
	}
}
