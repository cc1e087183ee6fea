/*
 * Tracks story progress as an ordered list of days, each holding ordered tasks, and stores done
 * flags in PlayerPrefs under keys that begin with the active profile name. Awake sets the static
 * instance, resets stored flags for a profile without an "introShown" key, then loads day flags
 * before task flags, because task loading relies on currentDay. The current day and the current
 * task are always the first entries whose isDone is false. FinishTask completes one task per call,
 * finishes the day once every task is done, then a coroutine waits for the main hub, and for an
 * upgrade if one was started, before activating the next task. Cutscene playback is started
 * through delayed coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Economy;
using Economy.Inventory;
using UnityEngine;
using UnityEngine.Events;

public class BgDayController : MonoBehaviour
{
	/// <summary>
	/// Signature for OnAchievementIncrement handlers: the goal type and how much to add to it.
	/// </summary>
	public delegate void AchievementIncrement(GoalType goalType, int amount);

	public delegate void FinishDay();

	/// <summary>
	/// Speaker identities used by DialogueSequence and CharacterAnimationChange.
	/// </summary>
	public enum Characters
	{
		Ana,
		Beth,
		Ross,
		Mark,
		Francesko,
		Polly,
		Global,
		Brian,
		Sophie
	}

	/// <summary>
	/// Set in Awake, so it refers to whichever controller ran Awake most recently.
	/// </summary>
	public static BgDayController instance;

	public List<BgDay> days;

	/// <summary>
	/// First day whose isDone is false, or null once every day is done; GetCurrentDay,
	/// LoadDaysProgress and FinishCurrentDay overwrite it.
	/// </summary>
	[SerializeField]
	[ReadOnly]
	private BgDay currentDay;

	[Space(30f)]
	public UnityAction activateTaskAction;

	/// <summary>
	/// OnEnable replaces this with a new empty UnityEvent on every enable, so listeners must be
	/// added after that.
	/// </summary>
	public UnityEvent onCutscenePlay;

	/// <summary>
	/// Awake replaces this with a new empty UnityEvent, so only listeners added after Awake receive
	/// it; LateActivateNewTask raises it.
	/// </summary>
	public UnityEvent onCutsceneFinish;

	[HideInInspector]
	public bool isCutscenePlaying;

	public UserInventory userInventory;

	/// <summary>
	/// Set by FinishTask for a task with upgradeOnTaskDone; LateActivateNewTask then waits for
	/// afterTaskUpgradeDone and clears both flags.
	/// </summary>
	private bool waitForUpgradeDone;
	private bool afterTaskUpgradeDone;

	public AchievementController achievementController;

	public BG_EventController eventController;

	public DayStreak dayStreakController;

	public bool cutscenePlaying;

	public bool isCollectorsEdition;

	public bool isDemo;

	public bool useSteamAchievements;

	[Space(10f)]
	public List<RewardGroup> rewardList;

	/// <summary>
	/// Set at the end of LoadTasksProgress; PlayAfterIntroCutsceneCo waits on it before reading the
	/// current task.
	/// </summary>
	public bool tasksLoaded;

    [HideInInspector]
	public bool isDemoDone;

	[HideInInspector]
	public bool isStandardEditionDone;

	[HideInInspector]
	public bool isCEDone;

	public static event AchievementIncrement OnAchievementIncrement;

	private void Awake()
	{
        instance = this;
        onCutsceneFinish = new UnityEvent();
		Debug.Log("Check if first time player");
		// A profile without the "introShown" key gets every stored day and task flag written as
		// false before loading.
		if (!PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "introShown"))
		{
			Debug.Log("Reset days and tasks");
			ResetDaysAndTasks();
		}
		Debug.Log("Loading days and tasks");
		LoadDaysProgress();
		LoadTasksProgress();
    }

	private void OnEnable()
	{
		onCutscenePlay = new UnityEvent();
		// Subscribing here and unsubscribing in OnDisable keeps one handler registration per
		// enabled period.
		BgUpgradeDialog.OnUpgradeDone += AfterTaskUpgradeDone;
	}

	private void OnDisable()
	{
		BgUpgradeDialog.OnUpgradeDone -= AfterTaskUpgradeDone;
	}

	public void ActivateNewTask()
	{
			activateTaskAction?.Invoke();
    }

	public void ResetAllLevels()
	{
		// Locks only the level set for the running edition: demoLevels when isDemo is set,
		// defaultLevels otherwise; does nothing when no LevelOrder exists.
		if (!(LevelOrder.instance != null))
		{
			return;
		}
		if (instance.isDemo)
		{
			if (LevelOrder.instance.demoLevels.Length <= 0)
			{
				return;
			}
			for (int i = 0; i < LevelOrder.instance.demoLevels.Length; i++)
			{
				LevelOrder.instance.demoLevels[i].levelState = SingleLevel.LevelState.Locked;
			}
		}
		else
		{
			if (LevelOrder.instance.defaultLevels.Length <= 0)
			{
				return;
			}
			for (int j = 0; j < LevelOrder.instance.defaultLevels.Length; j++)
			{
				LevelOrder.instance.defaultLevels[j].levelState = SingleLevel.LevelState.Locked;
			}
		}
	}

	public void ResetDaysAndTasks()
	{
		for (int i = 0; i < days.Count; i++)
		{
			// Day keys are "<profile>currentDay_<dayID>"; task keys are
			// "<profile><dayID>_<taskDescription>_<taskID>", for example profile "P", day 2,
			// description "Fix", ID 3 gives "P2_Fix_3". The load and finish methods build the same
			// strings, so the formats must stay identical.
			PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "currentDay_" + days[i].dayID, false);
			foreach (BgTasks task in days[i].tasks)
			{
				PlayerPrefsX.SetBool(string.Concat(BG_ProfileData.Instance.profileName + days[i].dayID, "_", task.taskDescription, "_", task.taskID), false);
			}
		}
	}

	public void ResetCutscenesAndDialogues()
	{
		// Clears in-memory flags only: each day, task, task cutscene dialogue with its sequences,
		// and each additional cutscene element with its dialogue and sequences. Nothing is written
		// to PlayerPrefs.
		foreach (BgDay day in days)
		{
			day.isDone = false;
			foreach (BgTasks task in day.tasks)
			{
				task.isDone = false;
				if (!(task.cutscene != null))
				{
					continue;
				}
				// When a dialogue exists this branch handles the additional cutscene elements and
				// continues, so the loop further down runs only for cutscenes without a main
				// dialogue; both paths clear the same element flags.
				if (task.cutscene.dialogue != null)
				{
					task.cutscene.dialogue.isDone = false;
					if (task.cutscene.dialogue.sequences.Count > 0)
					{
						foreach (DialogueSequence sequence in task.cutscene.dialogue.sequences)
						{
							sequence.isDone = false;
						}
					}
					if (task.cutscene.additinalCutscene.Count <= 0)
					{
						continue;
					}
					{
						foreach (CutsceneElement item in task.cutscene.additinalCutscene)
						{
							item.isDone = false;
							if (item.cutsceneDialogue != null)
							{
								item.cutsceneDialogue.isDone = false;
							}
							if (!(item.cutsceneDialogue != null) || item.cutsceneDialogue.sequences.Count <= 0)
							{
								continue;
							}
							foreach (DialogueSequence sequence in item.cutsceneDialogue.sequences)
							{
								sequence.isDone = false;
							}
						}
						continue;
					}
				}
				if (task.cutscene.additinalCutscene.Count <= 0)
				{
					continue;
				}
				foreach (CutsceneElement item2 in task.cutscene.additinalCutscene)
				{
					item2.isDone = false;
					if (item2.cutsceneDialogue != null)
					{
						item2.cutsceneDialogue.isDone = false;
					}
					if (!(item2.cutsceneDialogue != null) || item2.cutsceneDialogue.sequences.Count <= 0)
					{
						continue;
					}
					foreach (DialogueSequence sequence3 in item2.cutsceneDialogue.sequences)
					{
						sequence3.isDone = false;
					}
				}
			}
		}
	}

	public void ResetSaveData()
	{
		Debug.Log("<color=orange>Data Cleared!</color>");
		// Deletes every PlayerPrefs key, for all profiles, before the in-memory progress is
		// cleared the same way ResetCutscenesAndDialogues does it.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		foreach (BgDay day in days)
		{
			day.isDone = false;
			foreach (BgTasks task in day.tasks)
			{
				task.isDone = false;
				if (!(task.cutscene != null))
				{
					continue;
				}
				if (task.cutscene.dialogue != null)
				{
					task.cutscene.dialogue.isDone = false;
					if (task.cutscene.dialogue.sequences.Count > 0)
					{
						foreach (DialogueSequence sequence in task.cutscene.dialogue.sequences)
						{
							sequence.isDone = false;
						}
					}
					if (task.cutscene.additinalCutscene.Count <= 0)
					{
						continue;
					}
					{
						foreach (CutsceneElement item in task.cutscene.additinalCutscene)
						{
							item.isDone = false;
							if (item.cutsceneDialogue != null)
							{
								item.cutsceneDialogue.isDone = false;
							}
							if (!(item.cutsceneDialogue != null) || item.cutsceneDialogue.sequences.Count <= 0)
							{
								continue;
							}
							foreach (DialogueSequence sequence in item.cutsceneDialogue.sequences)
							{
								sequence.isDone = false;
							}
						}
						continue;
					}
				}
				if (task.cutscene.additinalCutscene.Count <= 0)
				{
					continue;
				}
				foreach (CutsceneElement item2 in task.cutscene.additinalCutscene)
				{
					item2.isDone = false;
					if (item2.cutsceneDialogue != null)
					{
						item2.cutsceneDialogue.isDone = false;
					}
					if (!(item2.cutsceneDialogue != null) || item2.cutsceneDialogue.sequences.Count <= 0)
					{
						continue;
					}
					foreach (DialogueSequence sequence3 in item2.cutsceneDialogue.sequences)
					{
						sequence3.isDone = false;
					}
				}
			}
		}
		// Unlike ResetAllLevels, this locks both the default and the demo level sets.
		if (LevelOrder.instance != null)
		{
			if (LevelOrder.instance.defaultLevels.Length > 0)
			{
				for (int i = 0; i < LevelOrder.instance.defaultLevels.Length; i++)
				{
					LevelOrder.instance.defaultLevels[i].levelState = SingleLevel.LevelState.Locked;
				}
			}
			if (LevelOrder.instance.demoLevels.Length > 0)
			{
				for (int j = 0; j < LevelOrder.instance.demoLevels.Length; j++)
				{
					LevelOrder.instance.demoLevels[j].levelState = SingleLevel.LevelState.Locked;
				}
			}
		}
		// Fixed starting balances, saved through SaveInventoryInEditor before achievements, events
		// and daily reward data are reset.
		userInventory.coinsBalance = 99999;
		userInventory.hintsBalance = 3;
		userInventory.skipsBalance = 1;
		userInventory.starsBalance = 0;
		userInventory.timeBalance = 3;
		userInventory.levelsBeforeAd = 1;
		userInventory.adsCountdown = 1;
		userInventory.currentEnergy = 100;
		userInventory.adsAreRemoved = false;
		userInventory.SaveInventoryInEditor();
		achievementController.ResetAchievements();
		eventController.ResetEventsData();
		dayStreakController.ClearDailyRewardData();
	}

	public void UpdateCutsceneDialogueChanges()
	{
		Debug.Log("<color=orange>Cutscene Dialogues Updated!</color>");
		foreach (BgDay day in days)
		{
			foreach (BgTasks task in day.tasks)
			{
				if (!(task.cutscene != null))
				{
					continue;
				}
				if (task.cutscene.dialogue != null)
				{
					// Clears isDone only on each task cutscene's main dialogue; sequence flags and
					// additional cutscene elements are left as they are.
					task.cutscene.dialogue.isDone = false;
					if (task.cutscene.dialogue.sequences.Count > 0)
					{
						foreach (DialogueSequence sequence in task.cutscene.dialogue.sequences)
						{
							_ = sequence;
						}
					}
					if (task.cutscene.additinalCutscene.Count <= 0)
					{
						continue;
					}
					{
						foreach (CutsceneElement item in task.cutscene.additinalCutscene)
						{
							if (!(item.cutsceneDialogue != null) || item.cutsceneDialogue.sequences.Count <= 0)
							{
								continue;
							}
							foreach (DialogueSequence sequence in item.cutsceneDialogue.sequences)
							{
								_ = sequence;
							}
						}
						continue;
					}
				}
				if (task.cutscene.additinalCutscene.Count <= 0)
				{
					continue;
				}
				foreach (CutsceneElement item2 in task.cutscene.additinalCutscene)
				{
					if (!(item2.cutsceneDialogue != null) || item2.cutsceneDialogue.sequences.Count <= 0)
					{
						continue;
					}
					foreach (DialogueSequence sequence3 in item2.cutsceneDialogue.sequences)
					{
						_ = sequence3;
					}
				}
			}
		}
	}

	public void FindLargeTextures()
	{
	}

	private void LoadDaysProgress()
	{
		Debug.Log("Load days progress");
		// An empty days list returns here and leaves currentDay unchanged.
		if (days.Count <= 0)
		{
			return;
		}
		Debug.Log("Load days progress before intro check");
		if (!PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "introShown"))
		{
			// For a profile without "introShown", every task key is removed so LoadTasksProgress
			// reads each task as not done.
			foreach (BgDay day in instance.days)
			{
				foreach (BgTasks task in day.tasks)
				{
					PlayerPrefs.DeleteKey(BG_ProfileData.Instance.profileName + day.dayID + "_" + task.taskDescription + "_" + task.taskID);
				}
			}
		}
		Debug.Log("Go through all the days");
		foreach (BgDay day in days)
		{
			Debug.Log("Checking day: " + day.dayID);
			// A missing day key is written as false so later loads find it; an existing one
			// supplies isDone.
			if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "currentDay_" + day.dayID))
			{
				day.isDone = PlayerPrefsX.GetBool(BG_ProfileData.Instance.profileName + "currentDay_" + day.dayID);
			}
			else
			{
				day.isDone = false;
				PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "currentDay_" + day.dayID, day.isDone);
			}
		}
		// Must run after the flags above are read, since GetCurrentDay picks the first day still
		// not done.
		currentDay = GetCurrentDay();
		Debug.Log("Set day " + (currentDay != null ? currentDay.dayID.ToString() : "none"));
	}

	public static event FinishDay OnDayFinish;
	/// <summary>
	/// Marks the current day done in memory and storage, then advances currentDay to the next
	/// unfinished day in list order.
	/// </summary>
	public void FinishCurrentDay()
	{
		Debug.Log("Finishing current day");
		if (currentDay == null)
		{
			return;
		}
		currentDay.isDone = true;
		PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "currentDay_" + currentDay.dayID, true);
		currentDay = null;
		foreach (BgDay day in days)
		{
			if (!day.isDone)
			{
				currentDay = day;
				break;
			}
		}
		// With no day left, the day-complete dialog is scheduled 0.5 seconds later and the main
		// hub is closed; otherwise the dialog is shown at once.
		if (currentDay == null)
		{
			UIManager.instance.ShowDialogWithDelay(DialogIDs.DayCompleteDialog, 0.5f);
			UIManager.instance.closeDialog.Invoke(DialogIDs.MainHub);
		}
		if (currentDay == null)
		{
			if (days.Count <= 2 && days.Count <= 1)
			{
				UIManager.instance.ShowDialogWithDelay(DialogIDs.DayCompleteDialog, 0.5f);
				UIManager.instance.closeDialog.Invoke(DialogIDs.MainHub);
			}
		}
		else
		{
			UIManager.instance.showDialog.Invoke(DialogIDs.DayCompleteDialog);
		}
		// Raised after either branch, followed by a reset of the special offer.
		OnDayFinish?.Invoke();
        BG_SpecialOfferController.Instance.ResetOffer();
	}
    

	/// <summary>
	/// Recomputes currentDay as a side effect. Example: days A (done), B, C (not done) gives B; an
	/// empty list or all days done gives null.
	/// </summary>
	public BgDay GetCurrentDay()
	{
		currentDay = null;
		if (days.Count > 0)
		{
			foreach (BgDay day in days)
			{
				if (!day.isDone)
				{
					currentDay = day;
					break;
				}
			}
		}
		return currentDay;
	}

	/// <summary>
	/// Reads each task flag of every unfinished day; tasks still open that have a cutscene get all
	/// dialogue, sequence and additional cutscene flags cleared so they replay from the start.
	/// </summary>
	private void LoadTasksProgress()
	{
		if (days.Count <= 0)
		{
			return;
		}

        foreach (BgDay day in days)
		{
			if (!day.isDone)
			{
				// An unfinished day with no tasks, or a null currentDay, ends the method here
				// before tasksLoaded is set.
				if (day.tasks.Count <= 0 || currentDay == null)
				{
					return;
				}
				foreach (BgTasks task in day.tasks)
				{
					if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + day.dayID + "_" + task.taskDescription + "_" + task.taskID))
					{
						// Uses this class's GetBool, which counts only a stored 1 as true.
						task.isDone = GetBool(BG_ProfileData.Instance.profileName + day.dayID + "_" + task.taskDescription + "_" + task.taskID);
					}
					else
					{
						task.isDone = false;
					}
					if (task.isDone || !(task.cutscene != null))
					{
						continue;
					}
					if (task.cutscene.dialogue != null)
					{
						task.cutscene.dialogue.isDone = false;
						if (task.cutscene.dialogue.sequences.Count > 0)
						{
							foreach (DialogueSequence sequence in task.cutscene.dialogue.sequences)
							{
								sequence.isDone = false;
							}
						}
						if (task.cutscene.additinalCutscene.Count <= 0)
						{
							continue;
						}
						{
							foreach (CutsceneElement item in task.cutscene.additinalCutscene)
							{
								item.isDone = false;
								if (item.cutsceneDialogue != null)
								{
									item.cutsceneDialogue.isDone = false;
								}
								if (!(item.cutsceneDialogue != null) || item.cutsceneDialogue.sequences.Count <= 0)
								{
									continue;
								}
								foreach (DialogueSequence sequence in item.cutsceneDialogue.sequences)
								{
									sequence.isDone = false;
								}
							}
							continue;
						}
					}
					if (task.cutscene.additinalCutscene.Count <= 0)
					{
						continue;
					}
					foreach (CutsceneElement item2 in task.cutscene.additinalCutscene)
					{
						item2.isDone = false;
						if (item2.cutsceneDialogue != null)
						{
							item2.cutsceneDialogue.isDone = false;
						}
						if (!(item2.cutsceneDialogue != null) || item2.cutsceneDialogue.sequences.Count <= 0)
						{
							continue;
						}
						foreach (DialogueSequence sequence3 in item2.cutsceneDialogue.sequences)
						{
							sequence3.isDone = false;
						}
					}
				}
			}
		}
		Debug.Log("finished loading tasks");
		tasksLoaded = true;
	}

	/// <summary>
	/// Completes at most one task per call: the first unfinished task of the current day.
	/// </summary>
	public void FinishTask(string invoker)
	{
		if (days.Count <= 0)
		{
			return;
		}
		if (!GetCurrentDay().isDone)
		{
			if (GetCurrentDay().tasks.Count <= 0 || currentDay == null)
			{
				return;
			}
			// The inventory is saved before the task flag changes.
			EconomyManager.instance.inventory.SaveInventory();
			foreach (BgTasks task in GetCurrentDay().tasks)
			{
				if (task.isDone)
				{
					continue;
				}
				if (task.upgradeOnTaskDone)
				{
					waitForUpgradeDone = true;
					// GetCurrentTask still returns this same task here, since it is the first
					// unfinished one and its isDone is not yet set, so this compares
					// upgradeAfterTask with the task's own day and ID.
					if ((bool)UIManager.instance && GetCurrentDay().dayID == task.upgradeAfterTask.dayID && GetCurrentTask().taskID == task.upgradeAfterTask.taskID && BgUpgradesCollection.instance != null)
					{
						if ((bool)UIManager.instance)
						{
							UIManager.instance.CloseDialogWithDelay(DialogIDs.MainHub, 1.8f);
						}
						BgUpgradesCollection.instance.UpgradeObjectFromCutscene(task.upgradeAfterTask.upgradeName);
					}
				}
				BgTimelineController.instance.cutsceneSkip = false;
				task.isDone = true;
				// Persists the task flag with the same key format used by ResetDaysAndTasks and
				// LoadTasksProgress; "playTaskAnimation" is also set for later reading.
				PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + GetCurrentDay().dayID + "_" + task.taskDescription + "_" + task.taskID, true);
				PlayerPrefsX.SetBool("playTaskAnimation", true);
				if (BG_Cutscene_ProgressSave.instance != null)
				{
					BG_Cutscene_ProgressSave.instance.SaveCutsceneAssetsList();
				}
				break;
			}
			// Checked after the break above, so the day finishes on the call that completes its
			// last task.
			bool allTasksDone = true;
			foreach (BgTasks task in GetCurrentDay().tasks)
			{
				if (!task.isDone)
				{
					allTasksDone = false;
				}
			}
			if (allTasksDone)
			{
				FinishCurrentDay();
			}
		}
		// Reached also when the current day was already done, so the follow-up coroutine runs in
		// that case too.
		StartCoroutine(LateActivateNewTask());
	}

	/// <summary>
	/// Waits until the main hub exists and is enabled, then for a pending upgrade, before raising
	/// onCutsceneFinish and activating the next task.
	/// </summary>
	private IEnumerator LateActivateNewTask()
	{
		yield return new WaitUntil(() => BgMainHubDialog.instance != null);
		yield return new WaitUntil(() => BgMainHubDialog.instance.isMainHubEnabled);
		if (waitForUpgradeDone)
		{
			yield return new WaitUntil(() => afterTaskUpgradeDone);
			// Both flags are cleared so the next task does not inherit this wait.
			waitForUpgradeDone = false;
			afterTaskUpgradeDone = false;
		}
		onCutsceneFinish?.Invoke();
		isCutscenePlaying = false;
		// The short pause separates the cutscene-finish event from the asset save and task
		// activation below.
		yield return new WaitForSeconds(0.1f);
		if (BG_Cutscene_ProgressSave.instance != null)
		{
			BG_Cutscene_ProgressSave.instance.SaveCutsceneAssetsList();
		}
		ActivateNewTask();
		// The condition reads the current task on every pass, so when that task is neither the
		// after-intro cutscene nor free, the notification fires once for each unfinished day.
		foreach (BgDay day in days)
		{
			if (day.isDone || GetCurrentTask().isAfterIntroCutscene || GetCurrentTask().taskPrice == 0)
			{
				continue;
			}
			BgMainHubDialog.instance.taskNotificationButton.GetComponent<Animator>().SetTrigger("ShowDialog");
			SoundManager.instance.PlaySound(SoundItem.notification_new_task);
		}
	}

	/// <summary>
	/// Reads the cached currentDay without recomputing it; returns null when there is no current
	/// day or all of its tasks are done.
	/// </summary>
	public BgTasks GetCurrentTask()
	{
		BgTasks result = null;
		if (currentDay == null)
		{
			return result;
		}
		foreach (BgTasks task in currentDay.tasks)
		{
			if (!task.isDone)
			{
				result = task;
				break;
			}
		}
		return result;
	}

	public void PlayCutscene(float delay)
	{
		StartCoroutine(LatePlayCutscene(delay));
	}

	/// <summary>
	/// When no day remains, a list of exactly one day marks the demo as done and any other count
	/// marks the standard edition as done; both show DemoDialog.
	/// </summary>
	public void DayCompleteContinueButtonClick(float delay)
	{
		if (GetCurrentDay() != null)
		{
			PlayCutscene(delay);
		}
		else if ((bool)UIManager.instance)
		{
			if (instance.days.Count == 1)
			{
				isDemoDone = true;
				UIManager.instance.showDialog.Invoke(DialogIDs.DemoDialog);
			}
			else
			{
				isStandardEditionDone = true;
				UIManager.instance.showDialog?.Invoke(DialogIDs.DemoDialog);
			}
		}
	}

	public void StartLatePlayCutscene(float delay)
	{
		StartCoroutine(LatePlayCutscene(delay));
	}

	/// <summary>
	/// After the delay, regular tasks play their own cutscene while bonus chapter tasks set the
	/// chapter ID and open ExtraStoryDialog. The main hub is closed 0.3 seconds later if it is
	/// still active.
	/// </summary>
	private IEnumerator LatePlayCutscene(float delay)
	{
		yield return new WaitForSeconds(delay);
		// The analytics event is logged only for the after-intro cutscene of day 1.
		if (GetCurrentTask().isAfterIntroCutscene && GetCurrentDay().dayID == 1)
		{
			FirebaseAnalyticsEvents.LogDependentEvent("cutscene_play_" + GetCurrentDay().dayID + "_" + GetCurrentTask().taskID, FirebaseAnalyticsEvents.LogType.FtuOnly, FirebaseAnalyticsEvents.Suffix._imp, false);
		}
		if (!GetCurrentTask().isBonusChapterTask)
		{
			GetCurrentTask().cutscene.PlayCutscene();
		}
		else
		{
			BgBonusChapterController.Instance.currentChapterID = GetCurrentTask().bonusChapterID;
			UIManager.instance.showDialog.Invoke(DialogIDs.ExtraStoryDialog);
		}
		yield return new WaitForSeconds(0.3f);
		if (UIManager.instance != null && (bool)BgMainHubDialog.instance && BgMainHubDialog.instance.gameObject.activeInHierarchy)
		{
			UIManager.instance.closeDialog.Invoke(DialogIDs.MainHub);
		}
	}

	public void PlayAfterIntroCutscene(float delay)
	{
		StartCoroutine(PlayAfterIntroCutsceneCo(delay));
	}

	/// <summary>
	/// Waits for task loading and a current task, then plays the after-intro cutscene if that task
	/// is still open, otherwise shows the main hub.
	/// </summary>
	private IEnumerator PlayAfterIntroCutsceneCo(float delay)
	{
		Debug.Log("Play after intro cutscene co");
		yield return new WaitUntil(() => tasksLoaded);
		Debug.Log("Play after intro tasks loaded");
		yield return new WaitUntil(() => GetCurrentTask() != null);
		Debug.Log("Play after intro current task in not null");
		if (GetCurrentTask().isAfterIntroCutscene && !GetCurrentTask().isDone)
		{
			Debug.Log("Play first cutscene");
			UIManager.instance.cutsceneBlocker = true;
			PlayCutscene(delay);
		}
		else
		{
			UIManager.instance.showDialog?.Invoke(DialogIDs.MainHub);
		}
	}

	/// <summary>
	/// A false result is ignored, so LateActivateNewTask keeps waiting until an upgrade reports
	/// true.
	/// </summary>
	public void AfterTaskUpgradeDone(bool isDone)
	{
		if (isDone)
		{
			afterTaskUpgradeDone = true;
		}
	}

	/// <summary>
	/// Stores 1 or 0; GetBool returns true only for 1, and a missing key reads as the default 0, so
	/// false.
	/// </summary>
	public static void SetBool(string key, bool state)
	{
		PlayerPrefs.SetInt(key, state ? 1 : 0);
	}

	public static bool GetBool(string key)
	{
		if (PlayerPrefs.GetInt(key) == 1)
		{
			return true;
		}
		return false;
	}
}
