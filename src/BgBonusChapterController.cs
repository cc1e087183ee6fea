/*
 * Stores the bonus chapter id for BgExtraStoryController to read, then opens the extra story
 * dialog.
 */
using UnityEngine;

public class BgBonusChapterController : MonoBehaviour
{
    public static BgBonusChapterController Instance;
    
    public int currentChapterID;
    public bool extraStoryChapterDone = false;

    private void Awake()
    {
        Instance = this;
    }

    public void ShowFirstBonusChapterDialog()
    {
        Instance.currentChapterID = 0;
        UIManager.instance.showDialog.Invoke(DialogIDs.ExtraStoryDialog);
    }
    
    public void ShowFirstBonusChapterDialogCQ2()
    {
        // Chapter 5 is outside 0–4, so the story dialog shows Ana instead of Beth.
        Instance.currentChapterID = 5;
        UIManager.instance.showDialog.Invoke(DialogIDs.ExtraStoryDialog);
    }
}
