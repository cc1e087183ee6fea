/*
 * Keeps the runtime state of every configured in-game event, saves it as JSON in PlayerPrefs, and
 * decides which event windows, dialogs and hub icons appear. LoadEvents must run first: it
 * restores saved state and subtracts the time spent away, or writes the configured values as the
 * first save; until then SaveChanges writes nothing. CheckForUnlockedEvents starts events whose
 * conditions hold, then CheckForActiveEvents sets pending flags and the active window, which
 * ShowEventDialogue later opens. Update ticks timed events once a second and broadcasts countdown
 * text and time-outs through static events that icons and dialogs subscribe to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Economy;
using Economy.Items;
using Economy.Rewards;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BG_EventController : MonoBehaviour
{
	public delegate void EnableEventIcon(bool show);

	public delegate void EventRewardToCollect(int id);

	public delegate void PlayLevelEvent();

	/// <summary>
	/// Carries the formatted countdown together with the event id, so each icon can ignore other
	/// events' times.
	/// </summary>
	public delegate void RemainingTime(string time, int eventId);

	/// <summary>
	/// Set by the first instance to wake; any later copy destroys its own game object in Awake.
	/// </summary>
	public static BG_EventController Instance;
	/// <summary>
	/// Configured events, in an order that also keys the save data: LoadFromJson matches saved
	/// entries by index.
	/// </summary>
	public List<BG_IngameEvent> allEvents;

	/// <summary>
	/// Raised with true or false by ShowIconsCoroutine for level-streak events, and with false by
	/// EventTimeOut.
	/// </summary>
	public static event EnableEventIcon OnEnableLevelsInRowEvent;

	/// <summary>
	/// Raised with true while the id 2 event is active with time left, and with false when it times
	/// out.
	/// </summary>
	public static event EnableEventIcon OnEnableSpecialOfferEvent;

	public static event EnableEventIcon OnEnableDailyOfferEvent;

	public static event RemainingTime OnRemainingTimeChange;

	/// <summary>
	/// Raised once for each completed stage whose reward is still uncollected.
	/// </summary>
	public static event EventRewardToCollect OnEventRewardToCollect;

	/// <summary>
	/// Raised by PlayLevelCoroutine only after the main hub reports it is enabled.
	/// </summary>
	public static event PlayLevelEvent OnPlayLevelEvent;

	/// <summary>
	/// Nullable: null means no window is chosen. BG_EventsWindows shows the window whose id equals
	/// this. When several events call SetActiveWindow in one CheckForActiveEvents pass, the last
	/// call wins.
	/// </summary>
	public EventWindowsList? activeWindow;

	/// <summary>
	/// Pending request for the events dialog; cleared by NoMoreEventsToShow and by BG_EventsWindows
	/// when a window is shown or closed.
	/// </summary>
	public bool eventToShow;

	/// <summary>
	/// Gates the draining of dialogsToOpen in ShowEventDialogue.
	/// </summary>
	public bool dialogToOpen;

	/// <summary>
	/// Created on the first CheckForUnlockedEvents call; ShowEventDialogue reads it only while
	/// dialogToOpen is set.
	/// </summary>
	public Queue<DialogIDs> dialogsToOpen;

	public bool dailyOfferDialogToShow;

	/// <summary>
	/// Records the dialog id most recently chosen by CheckForActiveEvents.
	/// </summary>
	public DialogIDs dialogToShow;

	/// <summary>
	/// Update does nothing until this is set, either on load or when an event is activated.
	/// </summary>
	public bool startEventTimer;

	public GameObject additiveShopGO;

	[HideInInspector]
	public bool isEventReward;

	[HideInInspector]
	public int collectRewardIndex;

	/// <summary>
	/// Set by LoadFromJson or the default path of LoadEvents; SaveChanges returns early until then.
	/// </summary>
	private bool isEventDataLoaded;

	/// <summary>
	/// Seconds between the saved last-played time and now, computed on load. CheckForActiveEvents
	/// offers an extension only when this is under 86400 (one day).
	/// </summary>
	[HideInInspector]
	public long timePassedSinceLastTime;

	/// <summary>
	/// Set by BG_EventsWindows.OpenAdditiveShop; BG_EventWindowHelper clears it when it reopens the
	/// events dialog.
	/// </summary>
	public bool additiveShopOpen;

	/// <summary>
	/// Accumulates frame time; Update resets it after each one-second tick.
	/// </summary>
	private float timer;

	public RewardableItem currentReward;

	private void Awake()
	{
		// Keeps the first instance as Instance.
		if ((UnityEngine.Object)Instance != (UnityEngine.Object)null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			Instance = this;
		}
	}

	/// <summary>
	/// Precondition: the key must hold a number written from DateTime.ToBinary. Example: away 3600
	/// s, an active event with 7200 s left drops to 3600; if it was away longer the value goes
	/// negative, which CheckForActiveEvents treats as expired.
	/// </summary>
	private void CalculatePassedTime()
	{
		DateTime lastPlayedTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("LastPlayedDateTime")));
		long secondsAway = (int)(DateTime.Now - lastPlayedTime).TotalSeconds;
		timePassedSinceLastTime = secondsAway;
		for (int i = 0; i < allEvents.Count; i++)
		{
			if (allEvents[i].isActive)
			{
				allEvents[i].remainingDuration -= secondsAway;
			}
		}
		// Restarts the per-second countdown after loading.
		startEventTimer = true;
	}

	/// <summary>
	/// LEVEL_REACHED events start once, when the last completed level reaches activateAtLevel; the
	/// started flag keeps them from restarting, and only ResetEventsData clears it here. CUSTOM
	/// events are handled by id and never set started.
	/// </summary>
	public void CheckForUnlockedEvents()
	{
		if (dialogsToOpen == null)
		{
			dialogsToOpen = new Queue<DialogIDs>();
		}
		for (int i = 0; i < allEvents.Count; i++)
		{
			switch (allEvents[i].startingCondition)
			{
			case EventStartingCondition.LEVEL_REACHED:
				if (LevelOrder.instance.GetLastCompletedLevel() >= allEvents[i].activateAtLevel && !allEvents[i].isActive && !allEvents[i].started && !allEvents[i].isCompleted)
				{
					allEvents[i].isActive = true;
					allEvents[i].started = true;
					// The countdown restarts from the configured full duration.
					allEvents[i].remainingDuration = allEvents[i].eventDuration;
					startEventTimer = true;
					SaveChanges();
				}
				break;
			case EventStartingCondition.CUSTOM:
				// Id 2 starts only if it is a one-time purchase not yet bought and the special
				// offer controller reports an offer available.
				if (allEvents[i].eventID == 2 && !allEvents[i].isActive && allEvents[i].isOneTimePurchase && !allEvents[i].isPurchased && BG_SpecialOfferController.Instance.specialOffer && BG_SpecialOfferController.Instance.specialOfferAvailable)
				{
					allEvents[i].isActive = true;
					allEvents[i].remainingDuration = allEvents[i].eventDuration;
					startEventTimer = true;
					SaveChanges();
					BG_SpecialOfferController.Instance.OfferEnabled();
				}
				// Id 3 starts when the daily offer has not been shown and a level was started this
				// session.
				if (allEvents[i].eventID == 3 && !allEvents[i].isActive && !BG_DailyOfferController.Instance.dailyOfferShown && BG_LevelStreakController.Instance.levelStartedThisSession)
				{
					Debug.Log("Setting daily offer to active");
					allEvents[i].isActive = true;
					allEvents[i].remainingDuration = allEvents[i].eventDuration;
					startEventTimer = true;
					BG_DailyOfferController.Instance.StartDailyOffer();
					SaveChanges();
				}
				break;
			}
		}
		// Always followed by the active-event pass, so newly started events get their intro at
		// once.
		CheckForActiveEvents();
	}

	/// <summary>
	/// Runs several independent checks per event; each can overwrite activeWindow, so for one event
	/// a later check (failure, expiry, outro) replaces the intro window chosen earlier.
	/// </summary>
	public void CheckForActiveEvents()
	{
		for (int i = 0; i < allEvents.Count; i++)
		{
			// Non-gameplay events get their intro here, routed to their own dialog, to the daily
			// offer flag, or to the events dialog; marking introDone keeps the later intro check
			// from repeating it.
			if (allEvents[i].isNonGameplayEvent && allEvents[i].isActive && !allEvents[i].introDone)
			{
				if (allEvents[i].isSeperateDialog && allEvents[i].dialog != DialogIDs.DailyOfferDialog)
				{
					allEvents[i].introDone = true;
					SaveChanges();
					dialogToOpen = true;
					dialogToShow = allEvents[i].dialog;
				}
				else if (allEvents[i].isSeperateDialog && allEvents[i].dialog == DialogIDs.DailyOfferDialog)
				{
					allEvents[i].introDone = true;
					SaveChanges();
					dailyOfferDialogToShow = true;
				}
				else
				{
					allEvents[i].introDone = true;
					SaveChanges();
					eventToShow = true;
				}
			}
			// showOnOpen marks an event as announced during this run; OnApplicationQuit clears it,
			// so active events with id 1, 2 or 3 are announced again on the next start.
			if (allEvents[i].isActive && !allEvents[i].showOnOpen)
			{
				if (allEvents[i].eventID == 1)
				{
					SetActiveWindow(allEvents[i].introWindow);
					eventToShow = true;
					allEvents[i].showOnOpen = true;
				}
				if (allEvents[i].eventID == 2)
				{
					dialogToOpen = true;
					// Both offer ids enqueue their dialog, so they open in allEvents order when
					// both are active.
					dialogsToOpen.Enqueue(allEvents[i].dialog);
					dialogToShow = allEvents[i].dialog;
					allEvents[i].showOnOpen = true;
				}
				if (allEvents[i].eventID == 3)
				{
					dialogToOpen = true;
					dialogsToOpen.Enqueue(allEvents[i].dialog);
					dialogToShow = allEvents[i].dialog;
					allEvents[i].showOnOpen = true;
				}
			}
			// First intro for gameplay events: choose the intro window and persist introDone.
			if (allEvents[i].isActive && !allEvents[i].introDone)
			{
				Debug.Log("Check for active events : intro not done");
				SetActiveWindow(allEvents[i].introWindow);
				allEvents[i].introDone = true;
				SaveChanges();
				eventToShow = true;
			}
			else if (allEvents[i].isActive && allEvents[i].introDone && !allEvents[i].showOnOpen)
			{
				SetActiveWindow(allEvents[i].introWindow);
				eventToShow = true;
			}
			// A failed streak shows the streakEnded window, unless the additive shop's game object
			// is active in the hierarchy.
			if (allEvents[i].isActive && allEvents[i].isFailed && !additiveShopGO.activeInHierarchy)
			{
				Debug.Log("Check for active events : step failed");
				SetActiveWindow(allEvents[i].streakEnded);
				eventToShow = true;
			}
			// Strictly below zero; Update's time-out fires at zero or below, so a value of exactly
			// zero is handled there.
			if (allEvents[i].isActive && allEvents[i].remainingDuration < 0 && allEvents[i].isTimedEvent)
			{
				// Example: an extendable event that expired while the player was away 3000 s shows
				// eventExpired; away 90000 s, it ends instead.
				if (allEvents[i].canBeExtended && timePassedSinceLastTime < 86400)
				{
					Debug.Log("Check for active events : event can be extended");
					SetActiveWindow(allEvents[i].eventExpired);
					eventToShow = true;
				}
				else
				{
					Debug.Log("Check for active events : event expired");
					SetActiveWindow(allEvents[i].eventEnded);
					allEvents[i].isActive = false;
					allEvents[i].outroDone = true;
					SaveChanges();
					// Id 2 ends without raising the events dialog.
					if (allEvents[i].eventID != 2)
					{
						eventToShow = true;
					}
				}
			}
			// Outro for an event completed after starting; within this file started is set only by
			// the LEVEL_REACHED path.
			if (!allEvents[i].isActive && allEvents[i].isCompleted && !allEvents[i].outroDone && allEvents[i].started)
			{
				Debug.Log("Check for active events : event is over");
				SetActiveWindow(allEvents[i].eventEnded);
				eventToShow = true;
				allEvents[i].outroDone = true;
				Debug.Log("Ending event in event controller");
				EndEvent(allEvents[i].eventID);
				SaveChanges();
			}
		}
		CheckIconsToShow();
	}

	public void CheckIconsToShow()
	{
		StartCoroutine(ShowIconsCoroutine());
	}

	private IEnumerator ShowIconsCoroutine()
	{
		// Waits for the hub so its icon listeners are subscribed before the events are raised.
		yield return new WaitUntil(() => BgMainHubDialog.instance.isMainHubEnabled);
		for (int i = 0; i < allEvents.Count; i++)
		{
			// Level-streak icons follow isActive both ways; the offer icons below are only shown
			// here, and hiding them happens in EventTimeOut.
			if (allEvents[i].isActive && allEvents[i].incrementCondition == EventIncrementCondition.LEVEL_WIN_FIRST_TRY)
			{
				OnEnableLevelsInRowEvent?.Invoke(show: true);
			}
			else if (!allEvents[i].isActive && allEvents[i].incrementCondition == EventIncrementCondition.LEVEL_WIN_FIRST_TRY)
			{
				OnEnableLevelsInRowEvent?.Invoke(show: false);
			}
			if (allEvents[i].isActive && allEvents[i].isNonGameplayEvent && allEvents[i].remainingDuration > 0)
			{
				if (allEvents[i].eventID == 2)
				{
					OnEnableSpecialOfferEvent?.Invoke(show: true);
				}
				if (allEvents[i].eventID == 3)
				{
					OnEnableDailyOfferEvent?.Invoke(show: true);
				}
			}
		}
	}

	private void Update()
	{
		if (!startEventTimer)
		{
			return;
		}
		timer += Time.deltaTime;
		// Strictly over one second; the leftover fraction is dropped when timer resets, so a tick
		// takes at least one second.
		if (!(timer > 1f))
		{
			return;
		}
		for (int i = 0; i < allEvents.Count; i++)
		{
			if (allEvents[i].isActive && allEvents[i].isTimedEvent)
			{
				// One second off each active timed event per tick; at zero or below EventTimeOut
				// runs with its id.
				allEvents[i].remainingDuration--;
				if (allEvents[i].remainingDuration <= 0)
				{
					Debug.Log("Event timed out");
					EventTimeOut(allEvents[i].eventID);
				}
			}
		}
		// Broadcasts countdown text for every active event, timed or not, after the decrements.
		for (int j = 0; j < allEvents.Count; j++)
		{
			if (allEvents[j].isActive)
			{
				CalculateRemainingTime(allEvents[j].remainingDuration, allEvents[j].eventID);
			}
		}
		timer = 0f;
	}

	/// <summary>
	/// Formats seconds for display. Example: 90061 s gives 1d 1h 1m 1s; the day branch shows "1d
	/// 1h" because the hour count 1 is at least 1. 7500 s gives 2h 5m.
	/// </summary>
	private void CalculateRemainingTime(long remainingSeconds, int eventId)
	{
		int totalMinutes = (int)remainingSeconds / 60;
		int totalHours = totalMinutes / 60;
		int days = totalHours / 24;
		int hours = totalHours - days * 24;
		int minutes = totalMinutes - (hours * 60 + days * 24 * 60);
		int seconds = (int)remainingSeconds - (minutes * 60 + hours * 60 * 60 + days * 24 * 60 * 60);
		if (days >= 1)
		{
			// Equivalent to hours >= 1. When it fails, minutes show instead: 86700 s gives 1445
			// minutes, 24 hours, 1 day, 0 hours, 5 minutes, so "1d 5m".
			if (totalHours - days * 24 >= 1)
			{
				string time = days + "d " + hours + "h";
				OnRemainingTimeChange?.Invoke(time, eventId);
			}
			else
			{
				string time = days + "d " + minutes + "m";
				OnRemainingTimeChange?.Invoke(time, eventId);
			}
		}
		else if (hours >= 1)
		{
			string time = hours + "h " + minutes + "m";
			OnRemainingTimeChange?.Invoke(time, eventId);
		}
		else
		{
			// Negative input also lands here, since division truncates toward zero: -30 s gives
			// "0m -30s".
			string time = minutes + "m " + seconds + "s";
			OnRemainingTimeChange?.Invoke(time, eventId);
		}
	}

	/// <summary>
	/// Returns every saved field to its starting value, with canBeExtended restored from its
	/// default; showOnOpen is left as is, and nothing is written until the next SaveChanges.
	/// </summary>
	public void ResetEventsData()
	{
		Debug.Log("<color=red>Reset Events Data!</color>");
		for (int i = 0; i < allEvents.Count; i++)
		{
			allEvents[i].remainingDuration = 0L;
			allEvents[i].isActive = false;
			allEvents[i].started = false;
			allEvents[i].introDone = false;
			allEvents[i].outroDone = false;
			allEvents[i].isFailed = false;
			allEvents[i].isCompleted = false;
			allEvents[i].isPurchased = false;
			allEvents[i].canBeExtended = allEvents[i].canBeExtendedDefault;
			if (allEvents[i].eventStages.Count <= 0)
			{
				continue;
			}
			for (int j = 0; j < allEvents[i].eventStages.Count; j++)
			{
				allEvents[i].eventStages[j].isCompleted = false;
				allEvents[i].eventStages[j].rewardCollected = false;
				allEvents[i].eventStages[j].current = 0;
			}
		}
	}

	/// <summary>
	/// Linear scan that keeps the last match, or null when none matches;
	/// BG_EventsWindows.ExtendEventDuration uses the result without a null check.
	/// </summary>
	public BG_IngameEvent GetEventByIncrementType(EventIncrementCondition condition)
	{
		BG_IngameEvent result = null;
		for (int i = 0; i < allEvents.Count; i++)
		{
			if (allEvents[i].incrementCondition == condition)
			{
				result = allEvents[i];
			}
		}
		return result;
	}

	/// <summary>
	/// Keeps the last event with this id, or null; BG_EventPurchaseHelper dereferences the result,
	/// so the id must be configured.
	/// </summary>
	public BG_IngameEvent GetEventById(int id)
	{
		BG_IngameEvent result = null;
		for (int i = 0; i < allEvents.Count; i++)
		{
			if (allEvents[i].eventID == id)
			{
				result = allEvents[i];
			}
		}
		return result;
	}

	public void SetActiveWindow(EventWindowsList window)
	{
		activeWindow = window;
	}

	public void RemoveActiveWindow()
	{
		activeWindow = null;
	}

	/// <summary>
	/// Opens what CheckForActiveEvents left pending: the events dialog, the queued offer dialogs and
	/// the daily offer. The dialogs clear their own flags when shown or closed.
	/// </summary>
	public void ShowEventDialogue()
	{
		if (eventToShow)
		{
			UIManager.instance.showDialog.Invoke(DialogIDs.EventsDialog);
		}
		while (dialogToOpen && dialogsToOpen.Count > 0)
		{
			UIManager.instance.showDialog.Invoke(dialogsToOpen.Dequeue());
		}
		if (dailyOfferDialogToShow)
		{
			UIManager.instance.showDialog.Invoke(DialogIDs.DailyOfferDialog);
		}
	}

	public void NoMoreEventsToShow()
	{
		eventToShow = false;
	}

	public void NoMoreEventDialogsToShow()
	{
		dialogToOpen = false;
	}

	public void NoMoreDailyOfferToShow()
	{
		dailyOfferDialogToShow = false;
	}

	/// <summary>
	/// Unlike BG_EventsWindows.CloseEventsDialogue, leaves eventToShow and activeWindow unchanged.
	/// </summary>
	public void CloseEventsDialogue()
	{
		UIManager.instance.closeDialog.Invoke(DialogIDs.EventsDialog);
		UIManager.instance.showDialog.Invoke(DialogIDs.MainHub);
	}

	/// <summary>
	/// For LEVEL_STREAK events, stages not yet completed and still below target drop to zero
	/// progress; completed stages keep theirs. The failure flag is cleared so the streakEnded
	/// window stops appearing.
	/// </summary>
	public void ResetNoMistakes()
	{
		for (int i = 0; i < allEvents.Count; i++)
		{
			if (allEvents[i].eventType != IngameEventType.LEVEL_STREAK)
			{
				continue;
			}
			for (int j = 0; j < allEvents[i].eventStages.Count; j++)
			{
				if (!allEvents[i].eventStages[j].isCompleted && allEvents[i].eventStages[j].current < allEvents[i].eventStages[j].target)
				{
					allEvents[i].eventStages[j].current = 0;
				}
			}
			allEvents[i].isFailed = false;
		}
		SaveChanges();
	}

	/// <summary>
	/// Only ids 2 and 3 are deactivated and marked completed here; other timed events stay active,
	/// and a matching level-streak event only has its icon hidden.
	/// </summary>
	public void EventTimeOut(int eventID)
	{
		for (int i = 0; i < allEvents.Count; i++)
		{
			if (allEvents[i].isActive && allEvents[i].incrementCondition == EventIncrementCondition.LEVEL_WIN_FIRST_TRY && allEvents[i].eventID == eventID)
			{
				Debug.Log("hide b_2");
				OnEnableLevelsInRowEvent?.Invoke(show: false);
			}
			if (!allEvents[i].isActive || !allEvents[i].isNonGameplayEvent)
			{
				continue;
			}
			if (allEvents[i].eventID == 2 && allEvents[i].eventID == eventID)
			{
				OnEnableSpecialOfferEvent?.Invoke(show: false);
				allEvents[i].isActive = false;
				allEvents[i].isCompleted = true;
			}
			if (allEvents[i].eventID == 3 && allEvents[i].eventID == eventID)
			{
				OnEnableDailyOfferEvent?.Invoke(show: false);
				allEvents[i].isActive = false;
				allEvents[i].isCompleted = true;
			}
		}
		SaveChanges();
	}

	/// <summary>
	/// Clears the failure flag for every event of this type while keeping stage progress.
	/// </summary>
	public void KeepProgress(IngameEventType eventType)
	{
		for (int i = 0; i < allEvents.Count; i++)
		{
			if (allEvents[i].eventType == eventType)
			{
				allEvents[i].isFailed = false;
			}
		}
		SaveChanges();
	}

	/// <summary>
	/// Adds one day to every event with this id. Example: -120 s left becomes 86280 s.
	/// canBeExtended is left to the caller.
	/// </summary>
	public void ExtendEventDuration(int id)
	{
		for (int i = 0; i < allEvents.Count; i++)
		{
			if (allEvents[i].eventID == id)
			{
				Debug.Log("Extending event duration eventID: " + allEvents[i].eventID);
				allEvents[i].remainingDuration += 86400L;
			}
		}
		SaveChanges();
	}

	/// <summary>
	/// Deactivates and completes every event with this id; CheckForActiveEvents calls it when a
	/// completed event's outro is shown.
	/// </summary>
	public void EndEvent(int id)
	{
		for (int i = 0; i < allEvents.Count; i++)
		{
			if (allEvents[i].eventID == id)
			{
				allEvents[i].isActive = false;
				allEvents[i].isCompleted = true;
			}
			if (allEvents[i].isActive && allEvents[i].incrementCondition == EventIncrementCondition.LEVEL_WIN_FIRST_TRY && allEvents[i].eventID == id)
			{
				Debug.Log("hide b_3");
				OnEnableLevelsInRowEvent?.Invoke(show: false);
			}
			if (!allEvents[i].isActive || !allEvents[i].isNonGameplayEvent || allEvents[i].eventID != id)
			{
				continue;
			}
			if (allEvents[i].eventID == 2 && allEvents[i].eventID == id)
			{
				allEvents[i].isActive = false;
				allEvents[i].isCompleted = true;
				OnEnableSpecialOfferEvent?.Invoke(show: false);
			}
			if (allEvents[i].eventID == 3 && allEvents[i].eventID == id)
			{
				allEvents[i].isActive = false;
				allEvents[i].isCompleted = true;
				OnEnableSpecialOfferEvent?.Invoke(show: false);
			}
		}
		SaveChanges();
	}

	public void LoadEvents()
	{
		// Saved data wins over the configured values, and the time away is then subtracted.
		if (PlayerPrefs.HasKey("LocalEvents"))
		{
			Debug.Log("Has key Local events");
			LoadFromJson(PlayerPrefs.GetString("LocalEvents"));
			CalculatePassedTime();
			return;
		}
		// First run: the configured values become the first save. The field list here, in
		// SaveChanges and in LoadFromJson must stay in step.
		Debug.Log("Doesnt have Local events, setting event values to default");
		EventDataHolderWrapper eventDataHolderWrapper = new EventDataHolderWrapper();
		eventDataHolderWrapper.events = new List<EventDataHolder>();
		for (int i = 0; i < allEvents.Count; i++)
		{
			BG_IngameEventSerialization ingameEventSerialization = new BG_IngameEventSerialization();
			ingameEventSerialization.introDone = allEvents[i].introDone;
			ingameEventSerialization.outroDone = allEvents[i].outroDone;
			ingameEventSerialization.isActive = allEvents[i].isActive;
			ingameEventSerialization.started = allEvents[i].started;
			ingameEventSerialization.isFailed = allEvents[i].isFailed;
			ingameEventSerialization.isCompleted = allEvents[i].isCompleted;
			ingameEventSerialization.canBeExtended = allEvents[i].canBeExtended;
			ingameEventSerialization.remainingDuration = allEvents[i].remainingDuration;
			ingameEventSerialization.isPurchased = allEvents[i].isPurchased;
			ingameEventSerialization.stages = new List<BG_IngameEventStageSerialization>();
			for (int j = 0; j < allEvents[i].eventStages.Count; j++)
			{
				BG_IngameEventStageSerialization bG_IngameEventStageSerialization = new BG_IngameEventStageSerialization();
				bG_IngameEventStageSerialization.isCompleted = allEvents[i].eventStages[j].isCompleted;
				bG_IngameEventStageSerialization.rewardCollected = allEvents[i].eventStages[j].rewardCollected;
				bG_IngameEventStageSerialization.current = allEvents[i].eventStages[j].current;
				bG_IngameEventStageSerialization.target = allEvents[i].eventStages[j].target;
				ingameEventSerialization.stages.Add(bG_IngameEventStageSerialization);
			}
			eventDataHolderWrapper.events.Add(new EventDataHolder
			{
				ingameEvent = ingameEventSerialization
			});
			isEventDataLoaded = true;
		}
		string value = JsonUtility.ToJson(eventDataHolderWrapper);
		PlayerPrefs.SetString("LocalEvents", value);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Rewrites the whole list in allEvents order on every call; stage targets are saved too, so
	/// after a load the saved targets replace the configured ones.
	/// </summary>
	public void SaveChanges()
	{
		if (!isEventDataLoaded)
		{
			return;
		}
		EventDataHolderWrapper eventDataHolderWrapper = new EventDataHolderWrapper();
		eventDataHolderWrapper.events = new List<EventDataHolder>();
		for (int i = 0; i < allEvents.Count; i++)
		{
			BG_IngameEventSerialization ingameEventSerialization = new BG_IngameEventSerialization();
			ingameEventSerialization.introDone = allEvents[i].introDone;
			ingameEventSerialization.outroDone = allEvents[i].outroDone;
			ingameEventSerialization.isActive = allEvents[i].isActive;
			ingameEventSerialization.started = allEvents[i].started;
			ingameEventSerialization.isFailed = allEvents[i].isFailed;
			ingameEventSerialization.isCompleted = allEvents[i].isCompleted;
			ingameEventSerialization.canBeExtended = allEvents[i].canBeExtended;
			ingameEventSerialization.remainingDuration = allEvents[i].remainingDuration;
			ingameEventSerialization.isPurchased = allEvents[i].isPurchased;
			ingameEventSerialization.stages = new List<BG_IngameEventStageSerialization>();
			for (int j = 0; j < allEvents[i].eventStages.Count; j++)
			{
				BG_IngameEventStageSerialization bG_IngameEventStageSerialization = new BG_IngameEventStageSerialization();
				bG_IngameEventStageSerialization.isCompleted = allEvents[i].eventStages[j].isCompleted;
				bG_IngameEventStageSerialization.rewardCollected = allEvents[i].eventStages[j].rewardCollected;
				bG_IngameEventStageSerialization.current = allEvents[i].eventStages[j].current;
				bG_IngameEventStageSerialization.target = allEvents[i].eventStages[j].target;
				ingameEventSerialization.stages.Add(bG_IngameEventStageSerialization);
			}
			eventDataHolderWrapper.events.Add(new EventDataHolder
			{
				ingameEvent = ingameEventSerialization
			});
		}
		string value = JsonUtility.ToJson(eventDataHolderWrapper);
		PlayerPrefs.SetString("LocalEvents", value);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Saved entries are matched to allEvents by index. allEvents must not be reordered; events
	/// beyond the end of the saved list keep their configured defaults.
	/// </summary>
	private void LoadFromJson(string json)
	{
		Debug.Log("Load events data from json");
		EventDataHolderWrapper eventDataHolderWrapper = JsonUtility.FromJson<EventDataHolderWrapper>(json);
		for (int i = 0; i < allEvents.Count && i < eventDataHolderWrapper.events.Count; i++)
		{
			allEvents[i].introDone = eventDataHolderWrapper.events[i].ingameEvent.introDone;
			allEvents[i].outroDone = eventDataHolderWrapper.events[i].ingameEvent.outroDone;
			allEvents[i].isActive = eventDataHolderWrapper.events[i].ingameEvent.isActive;
			allEvents[i].started = eventDataHolderWrapper.events[i].ingameEvent.started;
			allEvents[i].isFailed = eventDataHolderWrapper.events[i].ingameEvent.isFailed;
			allEvents[i].isCompleted = eventDataHolderWrapper.events[i].ingameEvent.isCompleted;
			allEvents[i].canBeExtended = eventDataHolderWrapper.events[i].ingameEvent.canBeExtended;
			allEvents[i].remainingDuration = eventDataHolderWrapper.events[i].ingameEvent.remainingDuration;
			allEvents[i].isPurchased = eventDataHolderWrapper.events[i].ingameEvent.isPurchased;
			// Walks the saved stage count, so each event needs at least as many configured stages
			// as were saved.
			for (int j = 0; j < eventDataHolderWrapper.events[i].ingameEvent.stages.Count; j++)
			{
				allEvents[i].eventStages[j].isCompleted = eventDataHolderWrapper.events[i].ingameEvent.stages[j].isCompleted;
				allEvents[i].eventStages[j].rewardCollected = eventDataHolderWrapper.events[i].ingameEvent.stages[j].rewardCollected;
				allEvents[i].eventStages[j].current = eventDataHolderWrapper.events[i].ingameEvent.stages[j].current;
				allEvents[i].eventStages[j].target = eventDataHolderWrapper.events[i].ingameEvent.stages[j].target;
			}
		}
		isEventDataLoaded = true;
	}

	public void RewardsToCollect()
	{
		for (int i = 0; i < allEvents.Count; i++)
		{
			for (int j = 0; j < allEvents[i].eventStages.Count; j++)
			{
				// Fires once per stage, so an event with two completed, uncollected stages raises
				// its id twice.
				if (allEvents[i].eventStages[j].isCompleted && !allEvents[i].eventStages[j].rewardCollected)
				{
					OnEventRewardToCollect?.Invoke(allEvents[i].eventID);
				}
			}
		}
	}

	public void PlayLevel()
	{
		StartCoroutine(PlayLevelCoroutine());
	}

	/// <summary>
	/// Waits for the hub to be enabled so its listeners receive OnPlayLevelEvent;
	/// BG_EventsWindows.PlayLevel closes the events dialog and reopens the hub first.
	/// </summary>
	private IEnumerator PlayLevelCoroutine()
	{
		yield return new WaitUntil(() => BgMainHubDialog.instance.isMainHubEnabled);
		OnPlayLevelEvent?.Invoke();
	}

	/// <summary>
	/// Clears the per-run announcement flag on every event, then writes the final state.
	/// </summary>
	private void OnApplicationQuit()
	{
		for (int i = 0; i < allEvents.Count; i++)
		{
			allEvents[i].showOnOpen = false;
		}
		SaveChanges();
	}
}
