/*
 * Walks the level's tasks from coarse to fine to pick what to hint next. A hint group index
 * selects a list of task collections, and the first open collection in it gives its first
 * uncompleted task. That task in turn gives one condition. ShowHint starts the walk, and each step
 * falls back to the step above when it finds nothing; a group with no open collection advances the
 * index through HintFinished. Once a condition is shown, a flag makes Update poll it. On
 * completion, RefreshComleted updates task and collection state before the walk resumes at the
 * task step.
 */
using System.Collections.Generic;
using System.Linq;
using Interfaces.Tasks;
using UnityEngine;

public class HintController : MonoBehaviour
{
    /// <summary>
    /// Inspector-visible trace of the walk: the current group's collection names joined with
    /// arrows, and the names of the chosen collection, task and condition. They are written here
    /// but never read.
    /// </summary>
    public string currentTaskGroupNames;
    public string currentTaskCollectionName;
    public string currentTaskName;
    public string currentConditionName;
    
    /// <summary>
    /// Highest hintGroup value in the level, computed once in Start. It starts at 0, so negative
    /// group values never raise it.
    /// </summary>
    private int lastTaskGropIndex;
    /// <summary>
    /// Group being hinted. HintFinished raises it by one, and SetHintGroupDone only ever raises it.
    /// </summary>
    private int currentTaskGroupIndex;
    
    private List<TaskCollection> currentTaskGroup;
    private TaskCollection currentTaskCollection;
    private SingleTask currentTask;
    private TaskCondition currentCondition;
    
    /// <summary>
    /// Set once a condition hint is shown. While it is true, Update checks each frame whether the
    /// shown condition has been met.
    /// </summary>
    private bool lisenConditionCompleted;

    void Start()
    {
        GetLastTaskGroupIndex();
    }
    
    /// <summary>
    /// Takes the maximum hintGroup over the level's task collections; for example, groups 0, 2 and
    /// 1 give 2. ShowHint relies on this to tell when every group has been passed.
    /// </summary>
    void GetLastTaskGroupIndex()
    {
        foreach (var task in Interfaces.SingleLevelController.instance.level.taskCollection)
        {
            if (task.hintGroup > lastTaskGropIndex)
            {
                lastTaskGropIndex = task.hintGroup;
            }
        }
    }
    
    public void ShowHint()
    {
        Debug.Log("HINT ShowHint");
        // Group indices run from 0 to lastTaskGropIndex inclusive, so only an index past the last
        // group counts as all done.
        if (currentTaskGroupIndex > lastTaskGropIndex)
        {
            AllTasksDone();
            return;
        }

        currentTaskGroup = GetTaskGroupWithIndex(currentTaskGroupIndex);
        // An index with no collections is only logged and does not advance, so the same index is
        // tried again on the next call.
        if (currentTaskGroup.Count > 0)
        {
            ShowHintForCurrentTaskGroup();
        }
        else
        {
            Debug.LogError("No HintGroup with index " + currentTaskGroupIndex);
        }
        
    }

    /// <summary>
    /// Builds the group in hint order: for each collection in the group, its unfinished
    /// dependencies from other groups come first, then the collection itself. For example, if A is
    /// in group 1 and depends on unfinished B in group 0, the list is [B, A] and the trace is
    /// --&gt;B--&gt;A, so B is hinted before A.
    /// </summary>
    List<TaskCollection> GetTaskGroupWithIndex(int index)
    {
        Debug.Log("HINT GetTaskGroupWithIndex " + index);

        // The name trace is rebuilt from empty on every call.
        currentTaskGroupNames = "";
        List<TaskCollection> list = new List<TaskCollection>();
        foreach (var task in Interfaces.SingleLevelController.instance.level.taskCollection)
        {
            if (task.hintGroup == index)
            {
                foreach (var dependentTask in task.dependentTasks)
                {
                    if (dependentTask.hintGroup != index && dependentTask.isFinished == false)
                    {
                        currentTaskGroupNames += "-->" + dependentTask.taskCollectionName;
                        list.Add(dependentTask);
                    }
                }

                currentTaskGroupNames += "-->" + task.taskCollectionName;
                list.Add(task);
            }
        }

        return list;
    }

    /// <summary>
    /// Picks the first open collection of the group. If it is the collection already being hinted,
    /// nothing restarts, so repeated ShowHint calls while a hint is pending have no effect.
    /// </summary>
    void ShowHintForCurrentTaskGroup()
    {
        TaskCollection curr = GetFirstUncompletedTaskCollection();
        if (curr != null && curr == currentTaskCollection)
        {
            Debug.LogError("UZEO ISTI TASK COLLECTION");
            return;
        }

        currentTaskCollection = curr;
        
        if (currentTaskCollection != null)
        {
            ShowHintForCurrentTaskCollection();
        }
        else
        {
            Debug.Log("<color=red>CurrentTaskCollection null</color>");
            // The group has no open collection left, so the index moves on. The next group is only
            // hinted on the next ShowHint call.
            HintFinished();
        }
    }

    TaskCollection GetFirstUncompletedTaskCollection()
    {
        Debug.Log("HINT GetFirstUncompletedTaskCollection");
        foreach (var taskCollection in currentTaskGroup)
        {
            // A collection must be both unfinished and active; inactive ones are skipped even when
            // unfinished.
            if (!taskCollection.isFinished && taskCollection.isActive)
            {
                currentTaskCollectionName = taskCollection.taskCollectionName;
                Debug.Log("HINT vracam " + currentTaskCollectionName);
                return taskCollection;
            }
        }
        Debug.Log("HINT vracam null");
        currentTaskCollectionName = "";
        return null;
    }
    
    void ShowHintForCurrentTaskCollection()
    {
        SingleTask curr = GetFirstUncompletedTask();
        // A repeat of the current task returns early; a null falls back to the group.
        if (curr != null && curr == currentTask)
        {
            Debug.LogError("UZEO ISTI TASK");
            return;
        }

        // The field is overwritten even with null, so a later search can pick the same task again
        // as a new one.
        currentTask = curr;
        Debug.Log("HINT ShowHintForTaskCollection currentTask " + (currentTask == null));
        
        if (currentTask != null)
        {
            ShowHintForSingleTask();
        }
        else
        {
            Debug.Log("<color=red>CurrentTask null</color>");
            ShowHintForCurrentTaskGroup();
        }
    }
    
    SingleTask GetFirstUncompletedTask()
    {
        Debug.Log("HINT GetFirstUncompletedTask");
        // A finished collection counts as having no open task, whatever its tasks' own flags say.
        if (currentTaskCollection.isFinished)
        {
            return null;
        }

        foreach (var task in currentTaskCollection.tasks)
        {
            if (!task.isCompleted)
            {
                currentTaskName = task.taskName;
                Debug.Log("HINT vracam " + currentTaskName);
                return task;
            }
        }
        
        currentTaskName = "";
        Debug.Log("HINT vracam null");
        return null;
    }
    
    /// <summary>
    /// Lowest step of the walk. A found condition is shown and then watched by Update; with none
    /// left, the walk climbs back to the collection to choose its next task.
    /// </summary>
    void ShowHintForSingleTask()
    {
        TaskCondition curr = GetFirstUncompletedCondition();
        if (curr != null && curr == currentCondition)
        {
            Debug.LogError("UZEO ISTI CONDITION");
            return;
        }

        currentCondition = curr;
        Debug.Log("HINT ShowHintForSingleTask currentCondition" + (currentCondition == null));
        
        if (currentCondition != null)
        {
            ShowHintForCondition();
        }
        else
        {
            Debug.Log("<color=red>CurrentCondition null</color>");
            ShowHintForCurrentTaskCollection();
        }
    }

    /// <summary>
    /// For AND tasks, returns the first incomplete condition. For OR tasks, one completed condition
    /// satisfies the task, so null is returned; otherwise the first condition stands for the whole
    /// task. For example, an OR task with [x, y] and neither done gives x, and once y is done it
    /// gives null.
    /// </summary>
    TaskCondition GetFirstUncompletedCondition()
    {
        Debug.Log("HINT GetFirstUncompletedCondition");
        if (currentTask.isCompleted)
        {
            return null;
        }

        if (currentTask.conditionLinkIsAnd)
        {
            Debug.Log("HINT " + currentTask.taskName + " conditionLinkIs AND");
            foreach (var condition in currentTask.conditions)
            {
                if (!condition.completed)
                {
                    Debug.Log("HINT vracam " + currentConditionName);
                    return condition;
                }
            }
            
            currentConditionName = "";
            Debug.Log("HINT vracam null");
            return null;
        }
        else
        {
            Debug.Log("HINT " + currentTask.taskName + " conditionLinkIs OR");
            foreach (var condition in currentTask.conditions)
            {
                if (condition.completed)
                {
                    currentConditionName = "";
                    Debug.Log("HINT vracam null");
                    return null;
                }
            }
            
            Debug.Log("HINT vracam " + currentConditionName);
            // Indexing the list directly means an OR task must have at least one condition.
            return currentTask.conditions[0];
        }
        
        
    }
    
    void ShowHintForCondition()
    {
        Debug.Log("HINT ShowHintForCondition currentCondition==null " + (currentCondition == null));
        
        // Every hint method receives this object's own transform, and each one only logs. Events
        // not listed here show nothing but are still watched, because the flag is set after the
        // switch.
        switch (currentCondition.conditionEvent)
        {
            case ConditionEvent.Clicked:
            case ConditionEvent.Collected:
            case ConditionEvent.Selected:
            case ConditionEvent.Deselected:
                ShowClickHint(transform);
                break;
            case ConditionEvent.DroppedOn:
                ShowDropHint(transform, transform);
                break;
            case ConditionEvent.StayInTime:
                ShowStayInTimeHint(transform, transform);
                break;
            case ConditionEvent.StayOnMove:
                ShowStayOnMoveHint(transform, transform);
                break;
        }

        lisenConditionCompleted = true;
    }
    
    void ShowClickHint(Transform position)
    {
        Debug.Log("HINT ShowClickHint");
    }

    void ShowDropHint(Transform position1, Transform position2)
    {
        Debug.Log("HINT ShowDropHint");
    }
    
    void ShowStayInTimeHint(Transform position1, Transform position2)
    {
        Debug.Log("HINT ShowStayInTimeHint");
    }
    
    void ShowStayOnMoveHint(Transform position1, Transform position2)
    {
        Debug.Log("HINT ShowStayOnMoveHint");
    }

    private void Update()
    {
        if (lisenConditionCompleted)
        {
            // The OR clause lets any completed condition end the watch, not only the one that was
            // shown.
            if (currentCondition.completed || (!currentTask.conditionLinkIsAnd && currentTask.conditions.Any(c => c.completed)))
            {
                lisenConditionCompleted = false;
                Debug.Log("HINT Condition completed");
                
                // Task and collection flags must be updated before the walk resumes; otherwise the
                // searches for the next condition and task would still see the old state.
                RefreshComleted();
                ShowHintForSingleTask();
            }
        }
    }

    /// <summary>
    /// An empty condition list makes the task complete for AND and incomplete for OR. The
    /// collection is then finished through FinishTask only when every one of its tasks is complete;
    /// otherwise its isFinished flag is cleared.
    /// </summary>
    void RefreshComleted()
    {
        bool isComplete;
        
        //provjeravamo jel task kompletiran, u zavismosti da li podusov u and or cons
        if (currentTask.conditionLinkIsAnd)
        {
            // ako je and onda se tu moze kompletirati jer vidjev da je zadnji compleatan
            isComplete = true;
            foreach (var condition in currentTask.conditions)
            {
                if (!condition.completed)
                {
                    isComplete = false;
                    break;
                }
            }
        }
        else
        {
            // ako je or onda se kompletira ako je bilo sta completitra 
            isComplete = false;
            foreach (var condition in currentTask.conditions)
            {
                if (condition.completed)
                {
                    isComplete = true;
                    break;
                }
            }
        }
        currentTask.isCompleted = isComplete;
        
        //provjeravamo jel task grupa kompletirana
        bool taskgroupIsFinished = true;
        foreach (var task in currentTaskCollection.tasks)
        {
            if (!task.isCompleted)
            {
                taskgroupIsFinished = false;
                break;
            }
        }

        if (taskgroupIsFinished)
        {
            currentTaskCollection.FinishTask(currentTaskCollection);
        }
        else
        {
            currentTaskCollection.isFinished = false;
        }
    }

    void AllTasksDone()
    {
        Debug.Log("HINT <color=blue>AllTasksDone</color>");
    }
    
    
    /// <summary>
    /// Only advances the index; it does not start the next group's hint.
    /// </summary>
    void HintFinished()
    {
        currentTaskGroupIndex++;
        Debug.Log("HINT <color=green>HintFinished</color>");
    }

    /// <summary>
    /// Only moves the index forward. With the index at 2, groupID 1 leaves it at 2, while groupID 4
    /// sets it to 4 and skips groups 2 and 3.
    /// </summary>
    public void SetHintGroupDone(int groupID)
    {
        Debug.Log("HINT SetHintGroupDone:" +  groupID);
        if (groupID > currentTaskGroupIndex)
        {
            currentTaskGroupIndex = groupID;
        }
    }
    
}
