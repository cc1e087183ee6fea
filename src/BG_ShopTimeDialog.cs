/*
 * Plays feedback for shop buttons. A paid click checks the IAPButtonManager on the same object
 * and, if IAPManager can purchase its product, plays the click and coin particles and then the
 * named buy animation 0.3 s later. A free click skips the purchase check and the coin effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TMPro;

public class BG_ShopTimeDialog : MonoBehaviour
{
	public delegate void AdButtonShow(bool show);
	public static event AdButtonShow OnAdButtonShow;

	public ParticleSystem coinParticle;
	public ParticleSystem buttonClick;

	public Animator buyAnimation;

	public void ClickButton(string animationName)
	{
		StartCoroutine(LateClickButton(animationName));
	}

    public void ClickButtonFree(string animationName)
    {
		StartCoroutine(LateClickButtonFree(animationName));
	}

	IEnumerator LateClickButton(string animationName)
	{
		// With no IAPButtonManager attached, or when CanPurchase is false, nothing plays.
		if (GetComponent<IAPButtonManager>())
		{
			string productId = GetComponent<IAPButtonManager>().productId;
			if (IAPManager.Instance.CanPurchase(productId))
			{
				if (buttonClick != null)
					buttonClick.Play();

				if (coinParticle != null)
					coinParticle.Play();

				yield return new WaitForSeconds(0.3f);

				if (buyAnimation != null)
					buyAnimation.Play(animationName);
			}
		}
	}

	/// <summary>
	/// The free button's click: no product to afford, so the click plays at once and the buy
	/// animation 0.3 s later.
	/// </summary>
	IEnumerator LateClickButtonFree(string animationName)
	{
		if (buttonClick != null)
			buttonClick.Play();

		yield return new WaitForSeconds(0.3f);

		if (buyAnimation != null)
			buyAnimation.Play(animationName);
	}
}
