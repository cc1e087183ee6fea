using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using SubjectNerd.Utilities;

namespace Interfaces.Tasks
{
    /// <summary>
    /// Names another collection that this one finishes or marks to skip hints when this one
    /// completes.
    /// </summary>
    [System.Serializable]
    public class AutoFinishTasks
    {
        public TaskCollection autoFinishTask;
        public bool stayActive;
    }

    [CreateAssetMenu(fileName = "TaskCollection", menuName = "Tasks/Collection", order = 1)]
    public class TaskCollection : ScriptableObject
    {
        /// <summary>
        /// Name of the task collection, displayed in Task-Bar-Hint
        /// </summary>
        public string taskCollectionName;

        public string reactionID;

        /// <summary>
        /// In a above list the tasks that need to be completed
        /// </summary>
        [Reorderable] public List<SingleTask> tasks;

        /// <summary>
        /// If a level is active, the tasks are enables.
        /// </summary>
        public bool isActive;

        /// <summary>
        /// If all tasks in this collection are completed, then it is set to finished
        /// </summary>
        public bool isFinished;

        public bool taskDependencyIsAnd = true;

        /// <summary>
        /// Special conditions that are independent to the normal conditions, so no "and"-chain is used here
        /// </summary>
        [Reorderable] public List<TaskCondition> nonFlowConditions;

        /// <summary>
        /// Define a dependency of this task to another, so the next level gets only active when the dependency task is completed
        /// </summary>
        [Reorderable] public List<TaskCollection> dependentTasks;

        [Reorderable] public List<AutoFinishTasks> autoFinishTasks;

        /// <summary>
        /// To get some setting about which hints are shown
        /// </summary>
        public int hintGroup = 0;

        public bool skipHint = false;

        /// <summary>
        /// stayActive only suppresses hints for the target. Otherwise the target is finished and
        /// deactivated, and its task and condition flags are set to completed. That stops its own CheckTasks
        /// from reactivating it while its isFinished stays true.
        /// </summary>
        void FinishAutoTasks()
        {
            for (int i = 0; i < autoFinishTasks.Count; i++)
            {
                if (autoFinishTasks[i].autoFinishTask != null)
                {
                    if (autoFinishTasks[i].stayActive)
                    {
                        autoFinishTasks[i].autoFinishTask.skipHint = true;
                    }
                    else
                    {
                        FinishTask(autoFinishTasks[i].autoFinishTask);
                        autoFinishTasks[i].autoFinishTask.isActive = false;
                        for (int j = 0; j < autoFinishTasks[i].autoFinishTask.tasks.Count; j++)
                        {
                            autoFinishTasks[i].autoFinishTask.tasks[j].isCompleted = true;
                            for (int k = 0; k < autoFinishTasks[i].autoFinishTask.tasks[j].conditions.Count; k++)
                            {
                                autoFinishTasks[i].autoFinishTask.tasks[j].conditions[k].completed = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns early if already finished, so the reaction fires once. It invokes this
        /// collection's reactionID, not that of taskCollection.
        /// </summary>
        public void FinishTask(TaskCollection taskCollection)
        {
            if (taskCollection.isFinished)
                return;

            taskCollection.isFinished = true;

            if (ReactionController.instance)
            {
                ReactionController.instance.InvokeReaction(reactionID, ReactionObject.CompletionType.Normal);
            }
        }

        /// <summary>
        /// Check if all tasks are finished and check dependency
        /// </summary>
        public void CheckTasks()
        {
            // An empty collection acts as a gate: it finishes as soon as its dependencies finish.
            if (tasks.Count == 0)
            {
                if (AreDependantTasksFinished())
                {
                    FinishAutoTasks();
                    FinishTask(this);
                }

                return;
            }


            bool tasksAreFinished = true;

            for (int i = 0; i < tasks.Count; i++)
            {
                if (!tasks[i].isCompleted)
                {
                    tasksAreFinished = false;
                }
            }

            if (tasksAreFinished)
            {
                FinishTask(this);
                FinishAutoTasks();
                isActive = false;
            }
            else
            {
                // Not all tasks are done, so isFinished is cleared again. This lets an undone
                // condition reopen a finished collection. Activity then follows the dependency
                // check.
                isFinished = false;

                if (AreDependantTasksFinished())
                {
                    isActive = true;
                    return;
                }

                isActive = false;
            }
        }

        /// <summary>
        /// Unlike FinishTask, this deactivates this collection rather than tc.
        /// </summary>
        public void FinishTaskForce(TaskCollection tc)
        {
            if (tc.isFinished)
                return;

            tc.isFinished = true;
            isActive = false;

            if (ReactionController.instance)
            {
                ReactionController.instance.InvokeReaction(reactionID, ReactionObject.CompletionType.Normal);
            }
        }

        public void SkipHintForce(TaskCollection tc)
        {
            if (!tc.skipHint)
            {
                tc.skipHint = true;
            }
        }

        /// <summary>
        /// With AND an empty dependency list means finished, so such a collection is active from
        /// the start. With OR an empty list means never finished.
        /// </summary>
        public bool AreDependantTasksFinished()
        {
            if (taskDependencyIsAnd)
                return dependentTasks.All(depTask => depTask.isFinished);

            return dependentTasks.Any(t => t.isFinished);
        }

        public static TaskCollection CreateNew(SingleLevel.Worlds currentWorld, string levelName)
        {
            return null;
        }

        public static TaskCollection CreateNew(int level, int index)
        {
            return null;
        }

        public static TaskCollection CopyToNew(SingleLevel.Worlds currentWorld, string levelName, TaskCollection tcFrom)
        {
            return null;
        }
        public static TaskCollection CopyToNew(int level, int index, TaskCollection tcFrom)
        {
            return null;
        }

        /// <summary>
        /// Copies all serialized fields through a JSON round trip.
        /// </summary>
        void CopyFrom(TaskCollection tcFrom)
        {
            JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(tcFrom), this);
        }

        public void DeleteCollection()
        {
            
        }

        public void SaveData(string path)
        {
            
        }

        public void LoadData(string path)
        {
           
        }
    }
}
