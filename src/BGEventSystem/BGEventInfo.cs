using System;
using System.Collections.Generic;

namespace BGEventSystem
{
    public enum EventType
    {
        MowerRace,
        Beat5LevelsInARow
    }

    /// <summary>
    /// The numbering is explicit and differs from TaskState. Expired is 0 here but 4 there, so
    /// never cast between the two state enums.
    /// </summary>
    public enum EventState
    {
        Expired                 = 0,
        Inactive                = 1,
        Incomplete              = 2,
        Complete                = 3,
        Claimed                 = 4,
    }

    /// <summary>
    /// Within this namespace, this State hides the global State enum of the same name.
    /// </summary>
    public enum State
    {
        loaded          = 0,
        loading         = 1,
        unloaded        = 2,
        loadFailed      = 3
    }

    [Serializable]
    public struct EventData
    {
        public int id;                          //Event ID
        public bool isClaimed;                //If final reward for the event is claimed           
        /// <summary>
        /// Meant to index into tasks, but nothing here keeps it within the list's bounds.
        /// </summary>
        public int currentTaskIndex;            //Which task an event is currently at
        /// <summary>
        /// In a default EventData this list is null, not empty.
        /// </summary>
        public List<TaskData> tasks;            //Tasklist
        /// <summary>
        /// Kept as a string, so it has to be parsed before any time arithmetic. It is null in a
        /// default struct.
        /// </summary>
        public string timeStarted;              //When an event was started
    }

    public enum TaskType
    {
        WinNInARow          = 0,
        Win                 = 1,
        GetCoins            = 2
    }
    [Serializable]
    public struct TaskData
    {
        public int id;                          //Task ID
        /// <summary>
        /// A float, so counts compared against it are subject to floating-point rounding.
        /// </summary>
        public float progress;                    //Task progress
        public bool isClaimed;                  //If task reward is claimed
        public string timeStarted;
    }
    public enum TaskState
    {
        Inactive                = 0,
        Incomplete              = 1,
        Complete                = 2,
        Claimed                 = 3,
        Expired                 = 4
    }
}
