/*
 * Singleton holding three special-offer flags mirrored in PlayerPrefs as 1 or 0. Awake loads each
 * key if present and otherwise writes the inspector value as the first saved value. CheckCondition
 * runs when the streak event's first stage completes. It switches the offer on only while the
 * offer is off and has never been bought. SpecialOfferPurchased sets the one-time flag, so that
 * switch never happens again.
 */
using SELDELOR.ShopSystem.Core;
using UnityEngine;

public class BG_SpecialOfferController : MonoBehaviour
{
	public static BG_SpecialOfferController Instance;

	public bool specialOffer;
	public bool oneTimePurchase;
	public bool specialOfferAvailable;
	public bool isSpecialOfferPurchase;
	public BG_IAP_ProductObject specialOfferItem;

	private void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;

		if (PlayerPrefs.HasKey("SpecialOffer"))
			specialOffer = PlayerPrefs.GetInt("SpecialOffer") == 1 ? true : false;
		else
			PlayerPrefs.SetInt("SpecialOffer", specialOffer ? 1 : 0);

		if (PlayerPrefs.HasKey("SpecialOfferOneTimePurchase"))
			oneTimePurchase = PlayerPrefs.GetInt("SpecialOfferOneTimePurchase") == 1 ? true : false;
		else
			PlayerPrefs.SetInt("SpecialOfferOneTimePurchase", oneTimePurchase ? 1 : 0);

		if (PlayerPrefs.HasKey("SpecialOfferAvailable"))
			specialOfferAvailable = PlayerPrefs.GetInt("SpecialOfferAvailable") == 1 ? true : false;
		else
			PlayerPrefs.SetInt("SpecialOfferAvailable", specialOfferAvailable ? 1 : 0);
	}

	public void CheckCondition()
	{
		if (!specialOffer && !oneTimePurchase)
		{
			specialOffer = true;
			specialOfferAvailable = true;
			PlayerPrefs.SetInt("SpecialOffer", specialOffer ? 1 : 0);
			PlayerPrefs.SetInt("SpecialOfferAvailable", specialOfferAvailable ? 1 : 0);
		}
	}

	public void ResetOffer()
	{
		specialOffer = false;
		PlayerPrefs.SetInt("SpecialOffer", specialOffer ? 1 : 0);
		// Besides switching the offer off, this clears isCompleted on the event with id 2 and
		// leaves its other state as is.
		BG_EventController.Instance.GetEventById(2).isCompleted = false;
	}

	public void OfferEnabled()
	{
		// Clears both the offer and its availability but keeps oneTimePurchase, so CheckCondition
		// can turn the offer on again.
		specialOffer = false;
		specialOfferAvailable = false;
		PlayerPrefs.SetInt("SpecialOffer", specialOffer ? 1 : 0);
		PlayerPrefs.SetInt("SpecialOfferAvailable", specialOfferAvailable ? 1 : 0);
	}

	public void SpecialOfferPurchased()
	{
		oneTimePurchase = true;
		PlayerPrefs.SetInt("SpecialOfferOneTimePurchase", oneTimePurchase ? 1 : 0);

		specialOffer = false;
		PlayerPrefs.SetInt("SpecialOffer", specialOffer ? 1 : 0);
	}
}
