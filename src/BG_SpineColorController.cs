/*
 * Tints Spine skeletons by ID. Each SpineObjects entry links a skeleton to an ID, a default color
 * ID and an additive tint, and SpineColors maps color IDs to colors. A color can be set at once by
 * ID, or faded to a given color over 0.5 s by a coroutine. Disabling resets every skeleton to its
 * default color, while enabling does so only when applyDefaultOnEnable is set.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Spine.Unity;



public class BG_SpineColorController : MonoBehaviour
{
	public bool applyDefaultOnEnable;
	[ReadOnly]
	public bool isColored = false;

	public List<SpineObjects> spineObjects;
	public List<SpineColors> spineColors;

	private void OnEnable()
	{
		isColored = false;

		if (applyDefaultOnEnable)
		{
			foreach (SpineObjects so in spineObjects)
			{
				// Each skeleton's defaultColorID is looked up in spineColors to get the color
				// applied.
				so.spineObject.Skeleton.SetColor(spineColors.Find(x => x.spineColorID == so.defaultColorID).spineColor);
			}
		}
	}

	private void OnDisable()
	{
		isColored = false;

		foreach (SpineObjects so in spineObjects)
		{
			so.spineObject.Skeleton.SetColor(spineColors.Find(x => x.spineColorID == so.defaultColorID).spineColor);

		}
	}

	public void SetSpineColor(int objectID, int colorID)
	{
		// List.Find returns null when no entry has the ID, so an unknown object or color ID throws
		// here.
		spineObjects.Find(x => x.spineObjectID == objectID).spineObject.Skeleton.SetColor(spineColors.Find(y => y.spineColorID == colorID).spineColor);
	}

	public void SetSpineColor(int objectID, Color color)
	{
		StartCoroutine(SetSpineColorCO(spineObjects.Find(x => x.spineObjectID == objectID), color));
	}

	IEnumerator SetSpineColorCO(SpineObjects so , Color newColor)
	{
		Debug.Log(so.spineObject.name);
		float time = 0;
		float duration = 0.5f;
		Color oldColor = so.spineObject.Skeleton.GetColor();
		while (time < duration)
		{
			time += Time.deltaTime;
			// The target includes the object's additiveColor. Color.Lerp clamps its factor, so an
			// overshoot such as 0.52 / 0.5 still lands exactly on the target.
			Color c = Color.Lerp(oldColor, newColor + so.additiveColor ,time / duration);
			so.spineObject.Skeleton.SetColor(c);
			yield return new WaitForEndOfFrame();
		}
	}
}

[System.Serializable]
public class SpineObjects
{
	public SkeletonAnimation spineObject;
	public int spineObjectID;
	public int defaultColorID;
	public Color additiveColor;
}

[System.Serializable]
public class SpineColors
{
	public Color spineColor;
	public int spineColorID;
}
