/*
 * Day asset holding an ID, a done flag and its ordered list of tasks. Each BgTasks entry carries
 * display text, price, art and an optional cutscene, plus optional upgrade or bonus-chapter data
 * that the Inspector shows only while its own flag is on.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Day", menuName = "ScriptableObjects/Day", order = 5)]
public class BgDay : ScriptableObject
{
    public int dayID;
    [ReadOnly]
    public bool isDone;

    [Space(10)]
    public List<BgTasks> tasks;
}

[System.Serializable]
public class BgTasks
{
    [Header("Daily Task")]
    public int taskID;
    public string taskName = "Next Task";
    public string taskDescription = "Task Description";
    public int taskPrice = 1;
    public ScriptableText localizedText;
    public Sprite taskSprite;
    public BgCutscenes cutscene;
    public bool isAfterIntroCutscene = false;
    public bool isFinishDayCutscene = false;

    [ReadOnly]
    public bool isDone;

    public bool upgradeOnTaskDone = false;
    [MyBox.ConditionalField("upgradeOnTaskDone", false)]
    public BgUpgradeAfterTask upgradeAfterTask;

    public bool isBonusChapterTask = false;
    [MyBox.ConditionalField("isBonusChapterTask", false)]
    public int bonusChapterID;
}
