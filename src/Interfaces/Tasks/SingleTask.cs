using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

namespace Interfaces.Tasks
{
    /// <summary>
    /// Holds a single Task with name, done state and a collection of needed conditions to be done
    /// </summary>
    [Serializable]
    public class SingleTask
    {
        /// <summary>
        /// Name of the task to appear in Task-Bar
        /// </summary>
        public string taskName;
        /// <summary>
        /// ID for reaction objects 
        /// </summary>
        public string reactionID;
        /// <summary>
        /// Used to fold this task for better overview
        /// </summary>
        public bool foldTask;
        /// <summary>
        /// Task is done if all conditions are done
        /// </summary>
        public bool isCompleted;
        /// <summary>
        /// Conditions are single steps to be done in a connected order to finish a task
        /// To finish a task, call the condition events
        /// </summary>
        public List<TaskCondition> conditions;
        public string zoomZone = "";

        /// <summary>
        /// Chain conditions is set on default to "and", to change it to "or", just uncheck the checkbox ;)
        /// </summary>
        public bool conditionLinkIsAnd = true;

        /// <summary>
        /// Each new task starts with one empty condition, so a freshly created task is never
        /// vacuously complete.
        /// </summary>
        public SingleTask()
        {
            taskName = "Task Name";
            isCompleted = false;
            conditions = new List<TaskCondition>();
            conditions.Add(new TaskCondition());
        }

        public SingleTask(string newName)
        {
            taskName = newName;
            isCompleted = false;
            conditions = new List<TaskCondition>();
            conditions.Add(new TaskCondition());
        }

        /// <summary>
        /// Checks the single conditions and refreshes the completed state
        /// To finish a task, you need to complete all conditions
        /// </summary>
        public void CheckConditions()
        {
            // The reaction or hint fires only on the transition to completed. Later calls while
            // still complete do nothing, and losing a condition clears isCompleted again.
            bool allConditionsFinished = AreAllConditionFinished();
            if (!isCompleted && allConditionsFinished)
            {
                if (ReactionController.instance)
                {
                    ReactionController.instance.InvokeReaction(reactionID, ReactionObject.CompletionType.Normal);
                }
                else
                {
                    Debug.Log("Check Conditions");
                    HintManager.instance.TasksChanged();
                }
            }

            isCompleted = allConditionsFinished;
        }

        /// <summary>
        /// With AND an empty list counts as finished. With OR an empty list never counts as
        /// finished.
        /// </summary>
        bool AreAllConditionFinished()
        {
            if (conditionLinkIsAnd)
                return conditions.All(t => t.completed);
            return conditions.Any(t => t.completed);
        }
    }
}
