/*
 * Events dialog content: each entry pairs a scene object with a window id, and on enable only the
 * one matching the controller's activeWindow is shown, which also clears the controller's
 * eventToShow flag. Window buttons call the public methods to close the dialog, start a level,
 * keep or reset streak progress, extend or end an event, or open the additive shop, and each hands
 * its state change to BG_EventController. While enabled it listens for BG_EventWindowHelper's
 * reopen signal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Economy;
using Economy.Items;
using Economy.Rewards;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class EventWindowsData
{
	public GameObject windowObject;

	public EventWindowsList windowId;
}
public class BG_EventsWindows : MonoBehaviour
{
	public delegate void CloseDialog();

	public delegate void PlayLevelEvent();

	public List<EventWindowsData> windows;

	public static event PlayLevelEvent OnPlayLevelEvent;

	public static event CloseDialog OnCloseDialog;

	private void OnEnable()
	{
		Debug.Log("Currently active window: " + BG_EventController.Instance.activeWindow);
		for (int i = 0; i < windows.Count; i++)
		{
			windows[i].windowObject.SetActive(value: false);
			// With activeWindow null the HasValue check fails, so every window stays hidden.
			if (BG_EventController.Instance.activeWindow.HasValue && BG_EventController.Instance.activeWindow == windows[i].windowId)
			{
				windows[i].windowObject.SetActive(value: true);
				BG_EventController.Instance.eventToShow = false;
			}
		}
		BG_EventWindowHelper.OnOpenEventWindow += ShowLastOpenedWindow;
	}

	private void OnDisable()
	{
		BG_EventWindowHelper.OnOpenEventWindow -= ShowLastOpenedWindow;
		Debug.Log("Currently active window: " + BG_EventController.Instance.activeWindow);
	}

	/// <summary>
	/// Unlike OnEnable, this shows the matching window without hiding the others.
	/// </summary>
	public void ShowLastOpenedWindow()
	{
		for (int i = 0; i < windows.Count; i++)
		{
			if (BG_EventController.Instance.activeWindow.HasValue && BG_EventController.Instance.activeWindow == windows[i].windowId)
			{
				windows[i].windowObject.SetActive(value: true);
			}
		}
	}

	public void HideEventWindows()
	{
		for (int i = 0; i < windows.Count; i++)
		{
			windows[i].windowObject.SetActive(value: false);
		}
	}

	public void CloseEventsDialogue()
	{
		BG_EventController.Instance.eventToShow = false;
		BG_EventController.Instance.RemoveActiveWindow();
		UIManager.instance.closeDialog.Invoke(DialogIDs.EventsDialog);
		UIManager.instance.showDialog.Invoke(DialogIDs.MainHub);
	}

	/// <summary>
	/// Keeps activeWindow and does not reopen the hub, unlike CloseEventsDialogue.
	/// </summary>
	public void CloseEventsDialogueOnly()
	{
		BG_EventController.Instance.eventToShow = false;
		UIManager.instance.closeDialog.Invoke(DialogIDs.EventsDialog);
	}

	public void PlayLevel()
	{
		CloseEventsDialogue();
		BG_EventController.Instance.PlayLevel();
	}

	private IEnumerator PlayLevelCoroutine()
	{
		yield return new WaitForSeconds(0.3f);
		OnPlayLevelEvent?.Invoke();
	}

	public void KeepProgressNoMistakes()
	{
		EconomyManager.instance.HasBalance(PurchasableItem.ItemType.Coins, 2000);
		// Clears the streak failure through KeepProgress; stage progress is kept.
		BG_EventController.Instance.KeepProgress(IngameEventType.LEVEL_STREAK);
	}

	public void NoMistakesReset()
	{
		BG_EventController.Instance.ResetNoMistakes();
	}

	public void ExtendEventDuration()
	{
		// A LEVEL_WIN_FIRST_TRY event must be configured. Clearing canBeExtended sends its next
		// expiry to the eventEnded branch, until ResetEventsData restores the default.
		BG_IngameEvent eventByIncrementType = BG_EventController.Instance.GetEventByIncrementType(EventIncrementCondition.LEVEL_WIN_FIRST_TRY);
		eventByIncrementType.canBeExtended = false;
		BG_EventController.Instance.ExtendEventDuration(eventByIncrementType.eventID);
		BG_EventController.Instance.SaveChanges();
	}

	public void EndEvent(int eventId)
	{
		Debug.Log("Ending event in events window");
		BG_EventController.Instance.EndEvent(eventId);
	}

	public void OpenAdditiveShop()
	{
		// Read by BG_EventWindowHelper.ShowLastOpenedWindow to return to the events dialog.
		BG_EventController.Instance.additiveShopOpen = true;
	}
}
