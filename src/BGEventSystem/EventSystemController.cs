/*
 * Singleton that loads every event tracker prefab through Addressables, restores saved progress
 * into instantiated copies, and writes that progress back through Serializer. Start starts the
 * asynchronous loads, then a coroutine waits for the pending count to reach zero before restoring
 * active events, building the available set and saving, so the saved-data steps see a filled
 * allEvents map. Task trackers subscribe to the static win, lose and coin delegates, which the
 * Handle methods raise; trackers call back into Save, FinishTask and FinishEvent as they progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BGEventSystem
{
    public class EventSystemController : MonoBehaviour
    {
        public delegate void EndGameEvent();

        /// <summary>
        /// Static so TaskTracker subclasses can subscribe without holding a controller reference;
        /// raised by HandleGameWinEvent and HandleGameLoseEvent.
        /// </summary>
        public static EndGameEvent _winGameEvent;
        public static EndGameEvent _loseGameEvent;
        public delegate void ResourceEvent();

        public static ResourceEvent _coinCollected;
        
        // Singleton instance
        public static EventSystemController Instance;

        /// <summary>
        /// Guards PullAllEvents: it switches to loading before the requests go out and falls back
        /// to unloaded when a request fails.
        /// </summary>
        private State loadState = State.unloaded;

        // Number of event definitions still loading.
        private int pendingLoads;

        // List of all events
        [SerializeField] private AssetReference[] allEventsRef;

        // A map of all available events, with their id as a key: [Available Events]
        [HideInInspector] private Dictionary<int, EventTracker> allEvents;

        // A map of all the events we're updating, with their id as a key: [In Progress Events]
        [HideInInspector] private Dictionary<int, EventTracker> activeEvents;

        // A map of all available events, with their id as a key: [Available Events]
        [HideInInspector] private Dictionary<int, EventTracker> availableEvents;

        private List<TaskTracker> taskTrackers;
        private List<EventTracker> eventTrackers;

        public bool gameWin;
        
        private void Awake()
        {
            // Set the Singleton instance if it doesn't exist
            if (Instance == null)
                Instance = this;
        }

        private void Start()
        {
            // Debug output: prints the current time formatted, then the same string parsed back
            // through DateConverter's pattern.
            print(DateConverter.GetDateString(DateTime.Now));
            print(DateConverter.GetDateFromString(DateConverter.GetDateString(DateTime.Now)));
            // Load progress on events
            activeEvents = new Dictionary<int, EventTracker>();
            // PullAllEvents starts asynchronous loads; saved data is read once they have finished.
            PullAllEvents();
            StartCoroutine(LoadSavedEventsWhenReady());
        }

        private IEnumerator LoadSavedEventsWhenReady()
        {
            // WaitUntil re-checks every frame; if PullAllEvents returned early, pendingLoads is
            // still zero and this passes at once.
            yield return new WaitUntil(() => pendingLoads == 0);
            // allEvents stays null when PullAllEvents bailed out, so an empty map keeps the later
            // lookups from throwing.
            if (allEvents == null)
                allEvents = new Dictionary<int, EventTracker>();
            LoadActiveEventData();
            LoadAvailableEvents();
            Save();
        }

        public void UpdateTrackers()
        {
        }

        // FETCH AND CREATE EVENT TRACKERS

        public void PullAllEvents()
        {
            // A call while the state is loading does nothing, so overlapping calls issue no
            // duplicate requests.
            if (loadState == State.unloaded || loadState == State.loadFailed)
            {
                if (allEvents == null && allEventsRef != null)
                {
                    foreach (AssetReference eventRef in allEventsRef)
                    {
                        // Checks every reference up front: one invalid key aborts before any
                        // request starts, leaving allEvents null and pendingLoads untouched.
                        if (!eventRef.RuntimeKeyIsValid())
                        {
                            return;
                        }
                    }
                    allEvents = new Dictionary<int, EventTracker>();
                    loadState = State.loading;
                    // Set to the full count before any request is issued, so the waiting coroutine
                    // cannot see zero while callbacks are still outstanding.
                    pendingLoads = allEventsRef.Length;
                    foreach (AssetReference eventRef in allEventsRef)
                    {
                        eventRef.LoadAssetAsync<EventTracker>().Completed += (obj) =>
                        {
                            // Decremented whatever the outcome, so failed loads still release the
                            // wait in LoadSavedEventsWhenReady.
                            pendingLoads--;
                            // Successful loads are keyed by the tracker's own ID; two assets
                            // sharing an ID make Dictionary.Add throw inside the callback.
                            if(obj.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
                                allEvents.Add(obj.Result.ID, obj.Result);
                            else
                                loadState = State.unloaded;
                        };
                    }
                }
            }
        }

        public void LoadActiveEventData()
        {
            // A null result is treated as no saved data, giving an empty set and no active events.
            var events = Serializer.LoadEvents<HashSet<EventData>>();
            if (events == null)
                events = new HashSet<EventData>();
            activeEvents = new Dictionary<int, EventTracker>();
            // Saved records whose id is absent from allEvents are skipped, and since Save writes
            // only activeEvents they drop out of the next save.
            foreach (EventData eventdata in events)
            {
                int id = eventdata.id;

                // Check if event exists in all available events
                if (allEvents.ContainsKey(id))
                {
                    // Works on a clone parented under the controller, so the prefab asset in
                    // allEvents keeps its configured values.
                    EventTracker eventtracker = CreateEventTrackerInstance(allEvents[id]);
                    eventtracker.IsClaimed = eventdata.isClaimed;
                    // The saved strings come from Save's GetDateString calls, so they parse with
                    // the same pattern; a malformed string throws here.
                    eventtracker.TimeStarted = DateConverter.GetDateFromString(eventdata.timeStarted);
                    eventtracker.CurrentTaskIndex = eventdata.currentTaskIndex;

                    // Matches tasks to saved records by ID, not position; a task with no saved
                    // record keeps the clone's initial values.
                    foreach (TaskTracker task in eventtracker.Tasks)
                    {
                        foreach (TaskData taskdata in eventdata.tasks)
                        {
                            if (task.ID == taskdata.id)
                            {
                                task.ProgressMade = taskdata.progress;
                                task.IsClaimed = taskdata.isClaimed;
                                task.TimeStarted = DateConverter.GetDateFromString(taskdata.timeStarted);
                                break;
                            }
                        }
                    }


                    // Add to dict of active events
                    activeEvents.Add(eventtracker.ID, eventtracker);
                    // Reapplies tracking flags now that CurrentTaskIndex holds the saved value;
                    // for a sequenced event saved at index 1 only the second task tracks.
                    activeEvents[id].SetActiveTasks();
                }
            }
        }

        // AVAILABLE EVENTS

        public void LoadAvailableEvents()
        {
            // Built from the prefab assets' IsAvailable flags, not from the instantiated copies.
            availableEvents = new Dictionary<int, EventTracker>();
            foreach (KeyValuePair<int, EventTracker> kvp in allEvents)
            {
                if (kvp.Value.IsAvailable)
                    availableEvents.Add(kvp.Key, kvp.Value);
            }
        }

        // SAVE EVENT DATA

        public void Save()
        {
            // Rebuilt from activeEvents on every call, so an event removed from that map is gone
            // from the stored data.
            HashSet<EventData> events = new HashSet<EventData>();

            foreach (KeyValuePair<int, EventTracker> kvp in activeEvents)
            {
                EventData eventdata = new EventData();
                eventdata.id = kvp.Key;
                // Times go through GetDateString so LoadActiveEventData can parse them back with
                // GetDateFromString.
                eventdata.timeStarted = DateConverter.GetDateString(kvp.Value.TimeStarted);
                eventdata.isClaimed = kvp.Value.IsClaimed;
                eventdata.currentTaskIndex = kvp.Value.CurrentTaskIndex;
                eventdata.tasks = new List<TaskData>();
                foreach (TaskTracker task in kvp.Value.Tasks)
                {
                    TaskData taskdata = new TaskData();
                    taskdata.id = task.ID;
                    taskdata.progress = task.ProgressMade;
                    taskdata.timeStarted = DateConverter.GetDateString(task.TimeStarted);
                    taskdata.isClaimed = task.IsClaimed;
                    eventdata.tasks.Add(taskdata);
                }
                events.Add(eventdata);
            }
            Serializer.SaveEvents<HashSet<EventData>>(events);
        }

        // ACTIVE EVENTS

        private EventTracker CreateEventTrackerInstance(EventTracker e)
        {
            // Clones become children of this object; ClearActiveEvents finds them by walking those
            // children.
            return Instantiate(e, transform);
        }

        // Assigns tracker to begin tracking their progress, and resets that progress
        public void StartEvent(EventTracker e)
        {
            // Exit if already started
            if (activeEvents.ContainsKey(e.ID)) return;
            // The returned copy is what gets stored and reset.
            e = CreateEventTrackerInstance(e);

            // Add to dict of active events
            activeEvents.Add(e.ID, e);

            // Reset all progress
            foreach (TaskTracker task in e.Tasks)
                task.ResetProgress();

            // Persists the new entry immediately so a restart restores it.
            Save();
        }

        /// <summary>
        /// The first Save records the claimed state; GiveRewards then removes the event and saves
        /// again, so the final stored data no longer holds it.
        /// </summary>
        public void FinishEvent(EventTracker e)
        {
            Save();

            GiveRewards(e);
        }

        /// <summary>
        /// Saves here, then GiveRewards saves once more before its placeholder reward; the task
        /// stays in its event's saved task list.
        /// </summary>
        public void FinishTask(TaskTracker task)
        {
            Save();

            GiveRewards(task);
        }

        // Give the appropriate rewards for completing events
        void GiveRewards(EventTracker e)
        {
            // Deactivated and removed from the map before the save so the event is gone from
            // stored data, and only then destroyed; callers must not use e afterwards.
            e.IsActive = false;
            activeEvents.Remove(e.ID);
            Save();
            e.DestroyEvent();
            //------------------------ FAKE REWARDS --------------------------//
            print("Giving fake rewards for event.");
            //----------------------------------------------------------------//
        }

        void GiveRewards(TaskTracker task)
        {
            Save();
            //------------------------ FAKE REWARDS --------------------------//
            print("Giving fake rewards for task.");
            //----------------------------------------------------------------//
        }

        /// <summary>
        /// Replacing the map and saving wipes stored progress before the clones are destroyed;
        /// every child is expected to carry an EventTracker, as a child without one makes
        /// GetComponent return null and the call throw.
        /// </summary>
        public void ClearActiveEvents()
        {
            activeEvents = new Dictionary<int, EventTracker>();
            Save();
            foreach (Transform child in transform)
                child.GetComponent<EventTracker>().DestroyEvent();
        }

        /// <summary>
        /// gameWin is set before subscribers run, so handlers can read the outcome; the
        /// null-conditional call makes having no subscribers harmless.
        /// </summary>
        public void HandleGameWinEvent()
        {
            gameWin = true;
            _winGameEvent?.Invoke();
        }

        public void HandleGameLoseEvent()
        {
            gameWin = false;
            _loseGameEvent?.Invoke();
        }

        public void HandleCoinEvent()
        {
            _coinCollected?.Invoke();
        }
        
        // TEST BUTTONS

        public void StartEvent1()
        {
            // Looks up by ID key 0, not by load order; throws KeyNotFoundException if no tracker
            // has that ID.
            StartEvent(allEvents[0]);
        }

        public void StartEvent2()
        {
            StartEvent(allEvents[1]);
        }

        public void StartEvent3()
        {
            StartEvent(allEvents[2]);
        }
    }
}
