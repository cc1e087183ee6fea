/*
 * Offers two calls: one blocks input for a given duration through InputManager, and the other
 * enables whichever box and polygon 2D colliders exist on the BG_ZZTutorialHelper instance, doing
 * nothing when that instance is absent.
 */
using UnityEngine;

using TorbeNex.AdsSystem;
using TorbeNex.AdsSystem.Core;
using TorbeNex.AdsSystem.Editable;
using UnityEngine.UI;

public class BgUIManagerLevelHelper : MonoBehaviour
{
	public void BlockClickForDuration(float duration)
	{
		InputManager.instance.DisableInputsForDuration(duration);
	}

	public void EnableZZCollider()
    {
        if (BG_ZZTutorialHelper.instance != null)
        {
			var boxCollider = BG_ZZTutorialHelper.instance.GetComponent<BoxCollider2D>();

			if (boxCollider != null)
				boxCollider.enabled = true;

			var polygonCollider = BG_ZZTutorialHelper.instance.GetComponent<PolygonCollider2D>();

			if (polygonCollider != null)
				polygonCollider.enabled = true;
		}
	}
}
