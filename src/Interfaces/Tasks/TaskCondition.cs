/*
 * Holds one task goal, matched against reported interaction events by event kind and one or two
 * interactable names. The CheckAndExecute methods count amount down on each match. When amount
 * falls below 1, they mark the condition completed and fire its normal reaction through
 * ReactionController. The CheckAndUndone methods reset amount to 1, clear completed and fire the
 * undone reaction. CheckCondition only compares and changes nothing, and every method returns true
 * on any match, whether or not the goal was just reached.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Interfaces.Tasks {
    [System.Serializable]
    public class TaskCondition {
        public int amount = 1;

        public bool completed;
        public ConditionEvent conditionEvent;
        public List<string> interactableNames;
        public bool showPointerHint = true;
        public string reactionID;
        [Tooltip("Moze da se odmarkira isFinished tj ponasa se kao toggle. U nekim trenucima je ispunjen, u nekim nije")]
        public bool canBeUnfinished = false;

        /// <summary>
        /// A new instance is a Collected condition with one name slot, so the single-name checks
        /// can read element 0.
        /// </summary>
        public TaskCondition () {
            conditionEvent = ConditionEvent.Collected;
            interactableNames = new List<string> ();
            interactableNames.Add ("");
        }

        public bool CheckCondition (ConditionEvent condition, string interactableName0) {
            if (interactableNames[0] == interactableName0 && condition == conditionEvent) {
                return true;
            }
            return false;
        }

        public bool CheckCondition (ConditionEvent condition, string interactableName0, string interactableName1) {
            if (interactableNames[0] == interactableName0 && interactableNames[1] == interactableName1 && condition == conditionEvent) {
                return true;
            }
            return false;
        }

        public bool CheckAndExecuteCondition (ConditionEvent condition, string interactableName0) {
            if (interactableNames.Count == 0) {
                return false;
            }
            if (interactableNames[0] == interactableName0 && condition == conditionEvent) {
                // Each match counts once. With amount 3, the third matching event brings it to 0
                // and fires the reaction; further matches push it below zero and fire the reaction
                // again.
                this.amount--;
                if (this.amount < 1) {
                    ExecuteNormalActions ();
                    return true;
                }
                return true;
            }
            return false;
        }

        public bool CheckAndUndoneCondition (ConditionEvent condition, string interactableName0) {
            if (interactableNames.Count == 0) {
                return false;
            }
            if (interactableNames[0] == interactableName0 && condition == conditionEvent) {
                ExecuteUndoneActions ();
                return true;
            }
            return false;
        }

        public bool CheckAndExecuteCondition (ConditionEvent condition, string interactableName0, string interactableName1) {
            // The two-name form needs both names in the listed order, and a list with fewer than
            // two names never matches.
            if (interactableNames.Count < 2) {
                return false;
            }
            if (interactableNames[0] == interactableName0 && interactableNames[1] == interactableName1 && condition == conditionEvent) {
                this.amount--;
                if (this.amount < 1) {
                    ExecuteNormalActions ();
                    return true;
                }
                return true;
            }
            return false;
        }

        public bool CheckAndUndoneCondition (ConditionEvent condition, string interactableName0, string interactableName1) {
            if (interactableNames.Count < 2) {
                return false;
            }
            if (interactableNames[0] == interactableName0 && interactableNames[1] == interactableName1 && condition == conditionEvent) {
                ExecuteUndoneActions ();
                return true;
            }
            return false;
        }

        private void ExecuteNormalActions () {
            this.completed = true;
            if (ReactionController.instance) {
                ReactionController.instance.InvokeReaction (reactionID, ReactionObject.CompletionType.Normal);
            }
        }

        private void ExecuteUndoneActions () {
            // Resetting amount to 1 means the next match completes the condition again, whatever
            // amount was first configured.
            this.amount = 1;
            if (this.completed == true) {
                this.completed = false;
            }
            if (ReactionController.instance) {
                ReactionController.instance.InvokeReaction (reactionID, ReactionObject.CompletionType.Undone);
            }
        }
    }

}
