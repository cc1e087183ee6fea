/*
 * Serializable queue entry of one of three kinds; each constructor sets queueType and only the
 * field for its kind, leaving the other fields at their defaults.
 */
using System;
using UnityEngine;

[Serializable]
public class UIQueueData
{
    public UIQueueType queueType;
    public DialogIDs dialogID;
    public int tutorialID;

    public string cutsceneName;

    public UIQueueData(DialogIDs dialog)
    {
        this.dialogID = dialog;
        this.queueType = UIQueueType.SHOW_DIALOG;
    }
    
    public UIQueueData(int tutorial)
    {
        this.tutorialID = tutorial;
        this.queueType = UIQueueType.START_TUTORIAL;
    }
    
    /// <summary>
    /// playCutscene is not stored; the bool only gives this constructor its own signature.
    /// </summary>
    public UIQueueData(bool playCutscene, string cutsceneName)
    {
        this.queueType = UIQueueType.PLAY_CUTSCENE;
        this.cutsceneName = cutsceneName;
    }
}
