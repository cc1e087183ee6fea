/*
 * Routes gameplay events from InteractableObjectEvents into the task collections of
 * level.taskCollection. Clicks, collects, drops, selections, minigames, keypads and shakes each
 * become a condition check by object name. Most handlers call CheckAndExecuteCondition, which
 * advances the first matching open condition or else undoes a completed one, and then call
 * RefreshTaskCollection, which recomputes task completion, collection activation and dependencies.
 * Read-only CheckCondition overloads answer in advance whether a collect or drop would be
 * accepted. Progress lives in flags on the collections, tasks and conditions, so Start resets them
 * before its first refresh.
 */
using Interfaces.Interactable;
using Interfaces.Inventory;
using UnityEngine;
using Interfaces.Tasks;
using UnityEngine.Events;

namespace Interfaces
{
    /// <summary>
    /// Scene-level controller reached through the static instance; the handlers it registers in
    /// Start are removed again in OnDestroy, so the subscriptions last only as long as this
    /// component.
    /// </summary>
    public class SingleLevelController : MonoBehaviour
    {
        /// <summary>
        /// Assigned both in Awake and in OnValidate; whichever of those ran last decides which
        /// component it points to.
        /// </summary>
        static public SingleLevelController instance;

        public SingleLevel level;
        /// <summary>
        /// Assigned only in OnValidate, which Unity calls in the editor, so it mirrors the level
        /// field as last validated; this class never sets it at runtime.
        /// </summary>
        static public SingleLevel staticLevel;

        /// <summary>
        /// The inventory item that is currently selected, or null when none is. InventorySelect
        /// toggles it, and InventoryDragStarted clears it when a different item starts being
        /// dragged.
        /// </summary>
        private InventoryObjectCollection selectedInventoryItem = null;

        /// <summary>
        /// True when the most recent match came from a collection's nonFlowConditions rather than
        /// from a task. The one-name CheckCondition and both CheckAndExecuteCondition overloads set
        /// it to false before they search.
        /// </summary>
        static public bool isCurrentConditionNonFlow = false;

        void OnValidate()
        {
            staticLevel = level;
            instance = this;
        }

        void Awake()
        {
            instance = this;
        }

        void ResetLevelStats()
        {
            // Progress is stored on the collections, tasks and conditions themselves, so it is
            // cleared before each run. Every collection is marked active here, and the
            // RefreshTaskCollection call that follows turns off those whose dependencies are not
            // finished yet.
            foreach (var tc in level.taskCollection)
            {
                tc.isActive = true;
                tc.isFinished = false;
                foreach (var task in tc.tasks)
                {
                    task.isCompleted = false;
                    foreach (var condition in task.conditions)
                    {
                        condition.completed = false;
                    }
                }
                foreach (var nonFlowCondition in tc.nonFlowConditions)
                {
                    nonFlowCondition.completed = false;
                }
            }
        }

        void Start()
        {
            // Fifteen listeners are added here and the same fifteen are removed in OnDestroy. A
            // handler added to one list must also be added to the other, or the event keeps a
            // listener pointing at this component after it is gone.
            InteractableObjectEvents.instance.interactableClicked.AddListener(InteractableClicked);
            InteractableObjectEvents.instance.interactableCollected.AddListener(InteractableCollected);
            InteractableObjectEvents.instance.interactableSelected.AddListener(InteractableSelected);
            InteractableObjectEvents.instance.interactableDeselected.AddListener(InteractableDeselected);
            InteractableObjectEvents.instance.interactableDroppedOn.AddListener(InteractableDropped);
            InteractableObjectEvents.instance.dropIsGood.AddListener(DropIsGood);
            InteractableObjectEvents.instance.completeMinigame.AddListener(MinigameCompleted);
            InteractableObjectEvents.instance.completeKeypad.AddListener(KeypadCompleted);
            InteractableObjectEvents.instance.interactableStayingInTime.AddListener(InteractableStayingInTime);
            InteractableObjectEvents.instance.interactableStayingOnMove.AddListener(InteractableStayingOnMove);
            InteractableObjectEvents.instance.inventoryDragStarted.AddListener(InventoryDragStarted);
            InteractableObjectEvents.instance.inventorySelect.AddListener(InventorySelect);
            InteractableObjectEvents.instance.assetCrafted.AddListener(AssetCrafted);
            InteractableObjectEvents.instance.objectShaken.AddListener(ObjectShaken);
            InteractableObjectEvents.instance.skipMinigame.AddListener(MinigameSkipped);

            // The reset must come before the refresh. The refresh derives task and collection
            // flags from the condition flags, so stale completed conditions from an earlier run
            // would otherwise count as done.
            ResetLevelStats();
            RefreshTaskCollection();
        }

        private void ObjectShaken(InteractableObject arg0)
        {
            // Unlike most handlers, this one calls no RefreshTaskCollection, so task state
            // reflects a shake only after the next refresh triggered by some other event.
            CheckAndExecuteCondition(ConditionEvent.Shaken, arg0.GetInteractableName());
        }

        public void Setup()
        {
            // Public way to restart progress for the current level. It does the same reset and
            // refresh as Start but does not register the listeners again.
            ResetLevelStats();
            RefreshTaskCollection();
        }

        void ResetCameraPosition()
        {
            CameraMoveController.instance.ResetCameraPostionAndZoomWithEvent();
        }

        void OnDestroy()
        {
            InteractableObjectEvents.instance.interactableClicked.RemoveListener(InteractableClicked);
            InteractableObjectEvents.instance.interactableCollected.RemoveListener(InteractableCollected);
            InteractableObjectEvents.instance.interactableSelected.RemoveListener(InteractableSelected);
            InteractableObjectEvents.instance.interactableDeselected.RemoveListener(InteractableDeselected);
            InteractableObjectEvents.instance.interactableDroppedOn.RemoveListener(InteractableDropped);
            InteractableObjectEvents.instance.dropIsGood.RemoveListener(DropIsGood);
            InteractableObjectEvents.instance.completeMinigame.RemoveListener(MinigameCompleted);
            InteractableObjectEvents.instance.completeKeypad.RemoveListener(KeypadCompleted);
            InteractableObjectEvents.instance.interactableStayingInTime.RemoveListener(InteractableStayingInTime);
            InteractableObjectEvents.instance.interactableStayingOnMove.RemoveListener(InteractableStayingOnMove);
            InteractableObjectEvents.instance.inventoryDragStarted.RemoveListener(InventoryDragStarted);
            InteractableObjectEvents.instance.inventorySelect.RemoveListener(InventorySelect);
            InteractableObjectEvents.instance.assetCrafted.RemoveListener(AssetCrafted);
            InteractableObjectEvents.instance.objectShaken.RemoveListener(ObjectShaken);
            InteractableObjectEvents.instance.skipMinigame.RemoveListener(MinigameSkipped);
        }
        private void InteractableClicked(InteractableObject arg0)
        {
            // Each single-object handler follows the same pattern: it tries to advance or undo one
            // condition for this name, then recomputes tasks and collections.
            CheckAndExecuteCondition(ConditionEvent.Clicked, arg0.GetInteractableName());
            RefreshTaskCollection();
        }

        private void MinigameCompleted(InteractableObject arg0)
        {
            CheckAndExecuteCondition(ConditionEvent.CompleteMiniGame, arg0.GetInteractableName());
            RefreshTaskCollection();
        }

        private void MinigameSkipped(InteractableObject arg0)
        {
            CheckAndExecuteCondition(ConditionEvent.MiniGameSkipped, arg0.GetInteractableName());
            RefreshTaskCollection();
        }

        private void KeypadCompleted(InteractableObject arg0)
        {
            CheckAndExecuteCondition(ConditionEvent.CompleteKeypad, arg0.GetInteractableName());
            RefreshTaskCollection();
        }

        public bool CollectibleClickPossible(InteractableObject arg0)
        {
            // Read-only check that other code can run before it allows a collect click; it changes
            // no condition flags.
            return IsCollectibleValid(arg0);
        }

        private void InteractableCollected(InteractableObject arg0)
        {
            // The object moves to the asset bar and the camera resets only when a Collected
            // condition for this name was actually completed or undone. Otherwise only the refresh
            // runs.
            if (CheckAndExecuteCondition(ConditionEvent.Collected, arg0.GetInteractableName()))
            {
                AssetBar.instance.MoveToAssetbar(arg0);
                ResetCameraPosition();
            }

            RefreshTaskCollection();
        }

        private void InventorySelect(InventoryObjectCollection arg0)
        {
            // Clicking an inventory item toggles the selection. Example: with nothing selected,
            // clicking A fires Selected(A). Clicking A again fires Deselected(A). With A selected,
            // clicking B fires Deselected(A), Clicked(A) and Selected(B), and B becomes the
            // selection. No refresh is called in this handler.
            if (selectedInventoryItem == null)
            {
                selectedInventoryItem = arg0;
                if (CheckAndExecuteCondition(ConditionEvent.Selected, arg0.GetInteractableName()))
                {
                }
            }
            else if (selectedInventoryItem == arg0)
            {
                selectedInventoryItem = null;
                if (CheckAndExecuteCondition(ConditionEvent.Deselected, arg0.GetInteractableName()))
                {
                }
            }
            else
            {
                CheckAndExecuteCondition(ConditionEvent.Deselected, selectedInventoryItem.GetInteractableName());
                CheckAndExecuteCondition(ConditionEvent.Clicked, selectedInventoryItem.GetInteractableName());
                CheckAndExecuteCondition(ConditionEvent.Selected, arg0.GetInteractableName());
                selectedInventoryItem = arg0;
            }


            // Runs after the selection events in all three branches, so Selected or Deselected
            // conditions are tried before the Clicked ones for the same click.
            CheckAndExecuteCondition(ConditionEvent.Clicked, arg0.GetInteractableName());
        }

        private void InteractableSelected(InteractableObject arg0)
        {
            CheckAndExecuteCondition(ConditionEvent.Selected, arg0.GetInteractableName());
            RefreshTaskCollection();
        }

        private void InteractableDeselected(InteractableObject arg0)
        {
            CheckAndExecuteCondition(ConditionEvent.Deselected, arg0.GetInteractableName());
            RefreshTaskCollection();
        }

        private void InteractableDropped(InteractableObject arg0, InteractableObject arg1)
        {
            // Acceptance is decided by the read-only DroppedOn check. The condition itself is
            // executed through the dropIsGood event: its DropIsGood listener runs before the
            // refresh below because UnityEvent invocation is synchronous.
            if (IsDropGood(arg0, arg1))
            {
                bool moveObject = true;

                // A DontMoveDroppable component keeps the object where it is when it gets hidden.
                if (arg0.GetComponent<DontMoveDroppable>())
                    moveObject = false;

                // The dragged object is hidden when it has no DraggableOnDropObject, or when that
                // component sets disableOnDrop; otherwise it stays visible. The else branch hides
                // rejected drops the same way and differs only in not raising dropIsGood.
                if (arg0.GetComponent<DraggableOnDropObject>() == null || arg0.GetComponent<DraggableOnDropObject>().disableOnDrop)
                {
                    // Example: an object at (2, 3, 0) moves to (102, 103, 0) before it is
                    // deactivated.
                    if (moveObject)
                        arg0.transform.position += disabledPositionOffset;

                    arg0.gameObject.SetActive(false);
                }
                // This controller's own DropIsGood listener performs the DroppedOn execution; any
                // other listeners of dropIsGood receive the same dragged and target pair.
                InteractableObjectEvents.instance.dropIsGood.Invoke(arg0, arg1);
            }
            else
            {
                bool moveObject = true;

                if (arg0.GetComponent<DontMoveDroppable>())
                    moveObject = false;

                if (arg0.GetComponent<DraggableOnDropObject>() == null || arg0.GetComponent<DraggableOnDropObject>().disableOnDrop)
                {
                    if (moveObject)
                        arg0.transform.position += disabledPositionOffset;

                    arg0.gameObject.SetActive(false);
                }
            }

            RefreshTaskCollection();
        }

        private void DropIsGood(InteractableObject arg0, InteractableObject arg1)
        {
            // The first name is the dragged object and the second is the target. This handler does
            // no refresh of its own.
            CheckAndExecuteCondition(ConditionEvent.DroppedOn, arg0.GetInteractableName(), arg1.GetInteractableName());
        }

        private void InteractableStayingInTime(InteractableObject arg0, InteractableObject arg1)
        {
            // Both objects are needed to build the name pair. If either is missing, no condition
            // is tried, but the refresh still runs. The names come from each object's
            // InteractableCollection component, so both objects must carry one.
            if (arg0 != null && arg1 != null)
            {
                CheckAndExecuteCondition(ConditionEvent.StayInTime, arg0.GetComponent<InteractableCollection>().interactableName, arg1.GetComponent<InteractableCollection>().interactableName);
            }
            RefreshTaskCollection();
        }

        private void InteractableStayingOnMove(InteractableObject arg0, InteractableObject arg1)
        {
            if (arg0 != null && arg1 != null)
            {
                CheckAndExecuteCondition(ConditionEvent.StayOnMove, arg0.GetComponent<InteractableCollection>().interactableName, arg1.GetComponent<InteractableCollection>().interactableName);
            }
            RefreshTaskCollection();
        }

        private void InventoryDragStarted(InventoryObjectCollection arg0)
        {
            // Starting to drag a different item ends the current selection with Deselected and
            // Clicked events, as switching the selection does in InventorySelect. Dragging the
            // selected item itself keeps it selected.
            if (selectedInventoryItem != null && selectedInventoryItem != arg0)
            {
                CheckAndExecuteCondition(ConditionEvent.Deselected, selectedInventoryItem.GetInteractableName());
                CheckAndExecuteCondition(ConditionEvent.Clicked, selectedInventoryItem.GetInteractableName());
                selectedInventoryItem = null;
            }

            InteractionController.instance.StartDraggingFromInventory(arg0);
        }

        private void AssetCrafted(InventoryObjectCollection arg0)
        {

        }

        public bool IsDropGood(InteractableObject arg0, InteractableObject arg1)
        {
            // Returns false when either object is null; otherwise it returns the read-only
            // DroppedOn answer for this dragged and target pair.
            if (arg0 != null && arg1 != null)
            {
                return CheckCondition(ConditionEvent.DroppedOn, arg0.GetInteractableName(), arg1.GetInteractableName());
            }
            return false;
        }

        bool IsCollectibleValid(InteractableObject arg0)
        {
            // Reads the name from the InteractableCollection component rather than from
            // GetInteractableName, so the object must carry that component.
            return CheckCondition(ConditionEvent.Collected, arg0.GetComponent<InteractableCollection>().interactableName);
        }

        /// <summary>
        /// Offset added to a dropped object's position just before it is hidden; see
        /// InteractableDropped.
        /// </summary>
        Vector3 disabledPositionOffset = new Vector3(100, 100, 0);

        /// <summary>
        /// Refresh all the necessary stuff that is relevant for checking each tasks.
        /// Will be called after each condition check to refresh data
        /// </summary>
        public void RefreshTaskCollection()
        {
            // First pass: each task recomputes isCompleted from its conditions, then its
            // collection updates isFinished and isActive. Collections are visited in array order,
            // so a collection whose dependency sits later in the array is judged before that
            // dependency has finished.
            for (int i = 0; i < level.taskCollection.Length; i++)
            {
                for (int j = 0; j < level.taskCollection[i].tasks.Count; j++)
                {
                    level.taskCollection[i].tasks[j].CheckConditions();
                }
                level.taskCollection[i].CheckTasks();
            }

            // The second pass catches that case. Example: collection 0 depends on collection 1. In
            // the first pass 0 is set inactive and then 1 finishes; here 0 sees 1 finished and
            // becomes active again.
            for (int i = 0; i < level.taskCollection.Length; i++)
            {
                level.taskCollection[i].CheckTasks();
            }

            // Runs after both passes, so the hint manager sees the final flags.
            HintManager.instance.IsFinishLevelNext();
        }

        /*
          CHECK CONDITIONS AND UNDONE
        */

        public bool CheckCondition(ConditionEvent condition, string interactableName0)
        {
            // Read-only counterpart of CheckAndExecuteCondition. It stays within active,
            // unfinished collections and incomplete tasks, and it accepts either an open condition
            // or a completed one marked canBeUnfinished. The first condition whose CheckCondition
            // accepts the event ends the search. Because of that scope, it can answer false for an
            // undo that CheckAndExecuteCondition would perform in a finished or inactive
            // collection.
            isCurrentConditionNonFlow = false;
            for (int i = 0; i < level.taskCollection.Length; i++)
            {
                if (!level.taskCollection[i].isFinished && level.taskCollection[i].isActive)
                {
                    for (int j = 0; j < level.taskCollection[i].tasks.Count; j++)
                    {
                        if (!level.taskCollection[i].tasks[j].isCompleted)
                        {
                            for (int k = 0; k < level.taskCollection[i].tasks[j].conditions.Count; k++)
                            {
                                if (!level.taskCollection[i].tasks[j].conditions[k].completed && level.taskCollection[i].tasks[j].conditions[k].CheckCondition(condition, interactableName0))
                                {
                                    return true;
                                }
                                if (level.taskCollection[i].tasks[j].conditions[k].completed && level.taskCollection[i].tasks[j].conditions[k].canBeUnfinished && level.taskCollection[i].tasks[j].conditions[k].CheckCondition(condition, interactableName0))
                                {
                                    return true;
                                }
                            }
                        }
                    }

                    for (int j = 0; j < level.taskCollection[i].nonFlowConditions.Count; j++)
                    {
                        if (!level.taskCollection[i].nonFlowConditions[j].completed && level.taskCollection[i].nonFlowConditions[j].CheckCondition(condition, interactableName0))
                        {
                            isCurrentConditionNonFlow = true;
                            return true;
                        }
                        if (level.taskCollection[i].nonFlowConditions[j].completed && level.taskCollection[i].nonFlowConditions[j].canBeUnfinished && level.taskCollection[i].nonFlowConditions[j].CheckCondition(condition, interactableName0))
                        {
                            isCurrentConditionNonFlow = true;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public bool CheckCondition(ConditionEvent condition, string interactableName0, string interactableName1)
        {
            // Same search as the one-name overload, but for a dragged and target name pair. Unlike
            // that overload, it leaves isCurrentConditionNonFlow as it was.
            for (int i = 0; i < level.taskCollection.Length; i++)
            {
                if (!level.taskCollection[i].isFinished && level.taskCollection[i].isActive)
                {
                    for (int j = 0; j < level.taskCollection[i].tasks.Count; j++)
                    {
                        if (!level.taskCollection[i].tasks[j].isCompleted)
                        {
                            for (int k = 0; k < level.taskCollection[i].tasks[j].conditions.Count; k++)
                            {
                                if (!level.taskCollection[i].tasks[j].conditions[k].completed && level.taskCollection[i].tasks[j].conditions[k].CheckCondition(condition, interactableName0, interactableName1))
                                {
                                    return true;
                                }
                                if (level.taskCollection[i].tasks[j].conditions[k].completed && level.taskCollection[i].tasks[j].conditions[k].canBeUnfinished && level.taskCollection[i].tasks[j].conditions[k].CheckCondition(condition, interactableName0, interactableName1))
                                {
                                    return true;
                                }
                            }
                        }
                    }

                    for (int j = 0; j < level.taskCollection[i].nonFlowConditions.Count; j++)
                    {
                        if (!level.taskCollection[i].nonFlowConditions[j].completed && level.taskCollection[i].nonFlowConditions[j].CheckCondition(condition, interactableName0, interactableName1))
                        {
                            return true;
                        }
                        if (level.taskCollection[i].nonFlowConditions[j].completed && level.taskCollection[i].nonFlowConditions[j].canBeUnfinished && level.taskCollection[i].nonFlowConditions[j].CheckCondition(condition, interactableName0, interactableName1))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public bool CheckAndExecuteCondition(ConditionEvent condition, string interactableName0)
        {
            // The search order decides which condition an event advances: collections in array
            // order, then tasks in list order, then each task's conditions, then the collection's
            // nonFlowConditions. The loop stops at the first open condition whose own
            // CheckAndExecuteCondition returns true. So if two tasks both wait for Clicked on the
            // same name, one click reaches only the earlier one.
            isCurrentConditionNonFlow = false;
            for (int i = 0; i < level.taskCollection.Length; i++)
            {
                if (!level.taskCollection[i].isFinished && level.taskCollection[i].isActive)
                {
                    for (int j = 0; j < level.taskCollection[i].tasks.Count; j++)
                    {
                        if (!level.taskCollection[i].tasks[j].isCompleted)
                        {
                            for (int k = 0; k < level.taskCollection[i].tasks[j].conditions.Count; k++)
                            {
                                if (!level.taskCollection[i].tasks[j].conditions[k].completed && level.taskCollection[i].tasks[j].conditions[k].CheckAndExecuteCondition(condition, interactableName0))
                                {
                                    return true;
                                }
                            }
                        }
                    }

                    for (int j = 0; j < level.taskCollection[i].nonFlowConditions.Count; j++)
                    {
                        if (!level.taskCollection[i].nonFlowConditions[j].completed && level.taskCollection[i].nonFlowConditions[j].CheckAndExecuteCondition(condition, interactableName0))
                        {
                            isCurrentConditionNonFlow = true;
                            return true;
                        }
                    }
                }
            }

            // Reached only when no open condition took the event. This pass scans every
            // collection, whether finished or inactive, and every task regardless of isCompleted,
            // so completed conditions marked canBeUnfinished get a chance to be undone. Again, the
            // first one that accepts ends the search.
            for (int i = 0; i < level.taskCollection.Length; i++)
            {
                for (int j = 0; j < level.taskCollection[i].tasks.Count; j++)
                {
                    for (int k = 0; k < level.taskCollection[i].tasks[j].conditions.Count; k++)
                    {
                        if (level.taskCollection[i].tasks[j].conditions[k].completed && level.taskCollection[i].tasks[j].conditions[k].canBeUnfinished && level.taskCollection[i].tasks[j].conditions[k].CheckAndUndoneCondition(condition, interactableName0))
                        {
                            return true;
                        }
                    }
                }

                for (int j = 0; j < level.taskCollection[i].nonFlowConditions.Count; j++)
                {
                    if (level.taskCollection[i].nonFlowConditions[j].completed && level.taskCollection[i].nonFlowConditions[j].canBeUnfinished && level.taskCollection[i].nonFlowConditions[j].CheckAndUndoneCondition(condition, interactableName0))
                    {
                        isCurrentConditionNonFlow = true;
                        return true;
                    }
                }
            }

            return false;
        }

        public bool CheckAndExecuteCondition(ConditionEvent condition, string interactableName0, string interactableName1)
        {
            // Two-name version used for DroppedOn, StayInTime and StayOnMove. It follows the same
            // forward-then-undo order as the one-name overload.
            isCurrentConditionNonFlow = false;
            for (int i = 0; i < level.taskCollection.Length; i++)
            {
                if (!level.taskCollection[i].isFinished && level.taskCollection[i].isActive)
                {
                    for (int j = 0; j < level.taskCollection[i].tasks.Count; j++)
                    {
                        if (!level.taskCollection[i].tasks[j].isCompleted)
                        {
                            for (int k = 0; k < level.taskCollection[i].tasks[j].conditions.Count; k++)
                            {
                                if (!level.taskCollection[i].tasks[j].conditions[k].completed && level.taskCollection[i].tasks[j].conditions[k].CheckAndExecuteCondition(condition, interactableName0, interactableName1))
                                {
                                    return true;
                                }
                            }
                        }
                    }

                    for (int j = 0; j < level.taskCollection[i].nonFlowConditions.Count; j++)
                    {
                        if (!level.taskCollection[i].nonFlowConditions[j].completed && level.taskCollection[i].nonFlowConditions[j].CheckAndExecuteCondition(condition, interactableName0, interactableName1))
                        {
                            isCurrentConditionNonFlow = true;
                            return true;
                        }
                    }
                }
            }

            for (int i = 0; i < level.taskCollection.Length; i++)
            {
                for (int j = 0; j < level.taskCollection[i].tasks.Count; j++)
                {
                    for (int k = 0; k < level.taskCollection[i].tasks[j].conditions.Count; k++)
                    {
                        if (level.taskCollection[i].tasks[j].conditions[k].completed && level.taskCollection[i].tasks[j].conditions[k].canBeUnfinished && level.taskCollection[i].tasks[j].conditions[k].CheckAndUndoneCondition(condition, interactableName0, interactableName1))
                        {
                            return true;
                        }
                    }
                }

                for (int j = 0; j < level.taskCollection[i].nonFlowConditions.Count; j++)
                {
                    if (level.taskCollection[i].nonFlowConditions[j].completed && level.taskCollection[i].nonFlowConditions[j].canBeUnfinished && level.taskCollection[i].nonFlowConditions[j].CheckAndUndoneCondition(condition, interactableName0, interactableName1))
                    {
                        isCurrentConditionNonFlow = true;
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
