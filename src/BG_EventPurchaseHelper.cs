/*
 * Marks the event with eventID as purchased and saves, so id 2 stops restarting.
 */
using UnityEngine;

public class BG_EventPurchaseHelper : MonoBehaviour
{
	public int eventID;

	public void Purchased()
	{
		BG_EventController.Instance.GetEventById(eventID).isPurchased = true;
		BG_EventController.Instance.SaveChanges();
	}
}
