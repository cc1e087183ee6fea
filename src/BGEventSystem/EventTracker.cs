/*
 * Describes one event as a list of TaskTracker components plus inspector settings, and derives its
 * state from those tasks and the clock. Tasks report back through TaskCompleted, which advances
 * the sequence index when tasks must be done in order and then checks for completion.
 * CompleteEvent marks the event claimed, unsubscribes its tasks and hands it to
 * EventSystemController, which saves, removes and destroys it. Also declares two serializable
 * UnityEvent subclasses so the inspector can store events with a bool or float argument.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using BGEventSystem;
using UnityEngine;

namespace BGEventSystem
{
    [System.Serializable]
    public class GameplayWinEvent : UnityEngine.Events.UnityEvent<bool>
    {
    }

    [System.Serializable]
    public class GameplayCollectionEvent : UnityEngine.Events.UnityEvent<float>
    {
    }

    public class EventTracker : MonoBehaviour
    {
        [SerializeField] private int id;
        [SerializeField] private string eventName;
        [SerializeField] private List<TaskTracker> tasks;
        [SerializeField] private bool isAvailable;
        [SerializeField] private bool autoComplete;
        [SerializeField] private bool completeInSequence;
        /// <summary>
        /// Split into days, hours, minutes and seconds; TimeToComplete folds them into a single
        /// count of seconds.
        /// </summary>
        [SerializeField] private TimeToComplete_struct timeToComplete;
        private bool isActive;
        private bool isClaimed;
        private DateTime timeStarted;
        private int currentTaskIndex;
        /// <summary>
        /// Must match DateConverter.TimeFormat, since TimeExpires parses it on every read.
        /// </summary>
        [SerializeField] private string timeExpires = "22.2.2222. 10.10.10";

        public int ID
        {
            get { return id; }
        }

        public string EventName
        {
            get { return eventName; }
        }

        public List<TaskTracker> Tasks
        {
            get { return tasks; }
        }

        public bool IsAvailable
        {
            get { return isAvailable; }
            set { isAvailable = value; }
        }

        public bool AutoComplete
        {
            get { return autoComplete; }
        }

        public bool CompleteInSequence
        {
            get { return completeInSequence; }
        }

        public int CurrentTaskIndex
        {
            get { return currentTaskIndex; }
            set { currentTaskIndex = value; }
        }

        public DateTime TimeExpires
        {
            get { return DateConverter.GetDateFromString(timeExpires); }
        }

        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        public bool IsClaimed
        {
            get { return isClaimed; }
            set { isClaimed = value; }
        }

        public DateTime TimeStarted
        {
            get { return timeStarted; }
            set { timeStarted = value; }
        }

        /// <summary>
        /// True only when every task is claimed, not merely at its required progress; an empty task
        /// list counts as complete.
        /// </summary>
        public bool IsComplete
        {
            get
            {
                foreach (TaskTracker task in tasks)
                {
                    if (!task.IsClaimed)
                        return false;
                }

                return true;
            }
        }

        public int DaysToComplete
        {
            get { return timeToComplete.days; }
        }

        public int HoursToComplete
        {
            get { return timeToComplete.hours; }
        }

        public int MinutesToComplete
        {
            get { return timeToComplete.minutes; }
        }

        public int SecondsToTomplete
        {
            get { return timeToComplete.seconds; }
        }

        public int TimeToComplete
        {
            get
            {
                // For 1 day, 2 hours, 3 minutes and 4 seconds: 4 + 180 + 7200 + 86400 = 93784.
                return SecondsToTomplete + 60 * MinutesToComplete + 3600 * HoursToComplete + 86400 * DaysToComplete;
            }
        }

        public bool IsExpired
        {
            // Compares local time against the parsed expiry; a malformed timeExpires makes this
            // throw.
            get { return DateTime.Now > TimeExpires; }
        }

        public EventState GetEventState
        {
            get
            {
                // Checks run in priority order: an event that is both complete and expired reports
                // Complete, and a claimed one reports Claimed whatever else holds.
                if (IsClaimed)
                    return EventState.Claimed;
                if (IsComplete)
                    return EventState.Complete;
                if (IsExpired)
                    return EventState.Expired;
                if (IsActive)
                    return EventState.Incomplete;
                return EventState.Inactive;
            }
        }

        private void Start()
        {
            // Applies tracking flags once the tracker is live, from whatever CurrentTaskIndex
            // holds at that point.
            SetActiveTasks();
        }
        
        public void TaskCompleted()
        {
            //If in sequence, up the sequence tracker
            if (CompleteInSequence)
            {
                // After the last task the index passes the end, so SetActiveTasks enables none of
                // them.
                CurrentTaskIndex++;
                SetActiveTasks();
            }

            CheckEventComplete();
        }

        public bool CheckEventComplete()
        {
            // Claims only when autoComplete is set and not already claimed; otherwise completion
            // is just reported to the caller.
            if (IsComplete && AutoComplete && !IsClaimed)
            {
                CompleteEvent();
            }

            return IsComplete;
        }

        public void CompleteEvent()
        {
            print("Completed event: " + EventName);

            // Set before the save so the claimed flag is stored.
            IsClaimed = true;

            foreach (TaskTracker t in tasks)
            {
                // Unsubscribes every task so later win or loss signals feed no more progress into
                // them.
                t.RemoveListeners();
            }

            EventSystemController.Instance.Save();
            // FinishEvent ends by destroying this GameObject, so nothing should run on this
            // tracker after the call.
            EventSystemController.Instance.FinishEvent(this);
        }

        public void SetActiveTasks()
        {
            if (CompleteInSequence)
            {
                for (int i = 0; i < tasks.Count; i++)
                {
                    // With three tasks and CurrentTaskIndex 1, only tasks[1] tracks; every other
                    // task is switched off.
                    tasks[i].TrackingEnabled = i == CurrentTaskIndex;
                }
            }
            else
            {
                foreach (TaskTracker t in tasks)
                {
                    t.TrackingEnabled = true;
                }
            }
        }

        // CLEANUP

        public void DestroyEvent()
        {
            // Unity performs the destruction at the end of the current frame.
            Destroy(gameObject);
        }

        public override string ToString()
        {
            string s = string.Format("================================\n" +
                                     "Event Tracker: {0}\n" +
                                     "Available: {1}\n" +
                                     "================================\n" +
                                     "Tasks:\n",
                EventName, IsAvailable);
            foreach (TaskTracker t in Tasks)
            {
                s += t.ToString() + "\n";
            }

            return s;
        }
    }
}
