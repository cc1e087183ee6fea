/*
 * Abstract base for one task: subclasses subscribe to the controller's static game delegates in
 * AddListeners and turn those signals into IncreaseProgress or ResetProgress calls. Awake
 * subscribes and OnDestroy unsubscribes, so the subscription lasts as long as the component.
 * Progress is added one frame late by a coroutine, clamped to the requirement, may trigger an
 * automatic claim and is saved each time. CompleteTask tells the controller and then the owning
 * EventTracker, which may advance its sequence or complete the event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts;
using BGEventSystem;
using UnityEngine;

namespace BGEventSystem
{
    /* This is an abstract class to define the general characteristics about a task. Derived classes will be 
     * designed to track certain kinds of events.
     */
    public abstract class TaskTracker : MonoBehaviour
    {
        public delegate void TaskActions();

        public static TaskActions _taskComplete;
        /// <summary>
        /// Raised on every ResetProgress from any task, since the delegate is static.
        /// </summary>
        public static TaskActions _taskReset;

        [SerializeField] private int id;                         // Task ID
        [SerializeField] private string taskName;                // Task Name
        /// <summary>
        /// Owning event; CompleteTask calls its TaskCompleted, so it must be assigned in the
        /// inspector.
        /// </summary>
        [SerializeField] private EventTracker eventTracker;
        [SerializeField] private float progressRequired;        // Required total progress to claim task
        [SerializeField] private bool autoClaim;                // Automatically claim this task as soon as its complete
        [SerializeField] private bool isVolatile;               // Has to be completed in one attempt (progress is reset on start)
        [SerializeField] private bool isTimeSensitive;          // Whether or not this task has a time limit (can be used in timed events, or by itself)

        [SerializeField] private TimeToComplete_struct timeToComplete;

        private bool isClaimed;
        private float progressMade;             // Progress towards task completion
        private DateTime timeStarted;
        /// <summary>
        /// Written by EventTracker.SetActiveTasks; until then it is false and increments are
        /// refused.
        /// </summary>
        private bool trackingEnabled;

        // Abstract methods to force children to define behaviors
        public abstract void AddListeners();
        public abstract void RemoveListeners();

        public int ID
        {
            get { return id; }
        }

        public string TaskName
        {
            get { return taskName; }
        }

        public float ProgressRequired
        {
            get { return progressRequired; }
        }

        public float ProgressMade
        {
            get { return progressMade; }
            set { progressMade = value; }
        }

        public bool IsComplete
        {
            // Reaching the requirement exactly counts; a requirement of 0 is complete from the
            // start.
            get { return progressMade >= progressRequired; }
        }

        public bool AutoClaim
        {
            get { return autoClaim; }
        }

        public bool IsClaimed
        {
            get { return isClaimed; }
            set { isClaimed = value; }
        }

        public bool IsVolatile
        {
            get { return isVolatile; }
        }

        public bool IsTimeSensitive
        {
            get { return isTimeSensitive; }
        }

        public bool TrackingEnabled
        {
            get { return trackingEnabled; }
            set { trackingEnabled = value; }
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
            get { return SecondsToTomplete + 60 * MinutesToComplete + 3600 * HoursToComplete + 86400 * DaysToComplete; }
        }

        public DateTime TimeStarted
        {
            get { return timeStarted; }
            set { timeStarted = value; }
        }

        public bool IsExpired
        {
            // With 90 seconds allowed, this turns true once 90 seconds have passed since
            // TimeStarted.
            get { return TimeStarted.AddSeconds(TimeToComplete) < DateTime.Now; }
        }

        public TaskState GetTaskState
        {
            get
            {
                if (IsClaimed)
                    return TaskState.Claimed;
                if (IsComplete)
                    return TaskState.Complete;
                // Skips the expiry test while TimeStarted still holds the default value, which
                // would otherwise read as long expired.
                if (IsTimeSensitive && TimeStarted != default(DateTime) && IsExpired)
                    return TaskState.Expired;
                if (TrackingEnabled)
                    return TaskState.Incomplete;
                return TaskState.Inactive;
            }
        }

        // Attempt to increases the Task's progress with the given amount
        public virtual void IncreaseProgress(float amount)
        {
            // Tasks without a time limit always proceed; time-limited ones proceed only before
            // expiry.
            if (!IsExpired || !IsTimeSensitive)
                StartCoroutine(IncreaseProgressCRTN(amount));
            else
                Debug.Log("Task " + TaskName + " has expired.");
        }

        IEnumerator IncreaseProgressCRTN(float amount)
        {
            // Only increase progress if tracking is enabled
            if (TrackingEnabled)
            {
                // The increment lands one frame later; TrackingEnabled was already read before
                // this wait.
                yield return null;
                ProgressMade += amount;
                // Clamp: with 5 required and 4 made, adding 3 gives 7, stored as 5.
                if (ProgressMade > ProgressRequired)
                    ProgressMade = ProgressRequired;
                print(String.Format("Progress of ({0}) increased to: {1}", TaskName, ProgressMade));

                CheckTaskComplete();
                // Saves after every accepted increment, including one that completes the task.
                EventSystemController.Instance.Save();
            }
            else
            {
                print("Tracking disabled for task: " + TaskName + ".");
            }

            yield return null;
        }

        private void OnDestroy()
        {
            // The static delegates would otherwise keep calling this component after it is
            // destroyed.
            RemoveListeners();
        }

        private void Awake()
        {
            AddListeners();
            // Volatile tasks start each instance from zero progress.
            if (IsVolatile)
            {
                print("Resetting progress on: " + TaskName);
                ResetProgress();
            }
        }

        public void ResetProgress()
        {
            // Clears progress only; claimed state and start time are left as they are.
            progressMade = 0;
            _taskReset?.Invoke();
        }

        // Claims the task if it is complete and configured to do so
        public bool CheckTaskComplete()
        {
            // Auto-claims once, when complete and not yet claimed; the return value reports
            // completion either way.
            if (IsComplete && AutoClaim && !IsClaimed)
                CompleteTask();

            return IsComplete;
        }

        public void CompleteTask()
        {
            print("Completed task: " + TaskName);
            // Claimed before the save so the flag is stored; FinishTask then saves again.
            IsClaimed = true;

            EventSystemController.Instance.Save();
            EventSystemController.Instance.FinishTask(this);

            // Runs last, after saving, so the event sees this task already claimed when it checks
            // completion.
            eventTracker.TaskCompleted();
        }

        public override string ToString()
        {
            return String.Format("Task Tracker: {0}\nProgress: {1}\n==============", TaskName, ProgressMade);
        }
    }
}
