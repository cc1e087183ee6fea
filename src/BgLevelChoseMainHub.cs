/*
 * Switches the UI to the main hub dialog, asks LevelOrder to spawn the main hub level, and numbers
 * LevelOrder's levels from 1. PopulateLevelIndexes numbers the demo list when BgDayController
 * marks a demo and the default list otherwise. It does nothing without a LevelOrder on this
 * object.
 */
using UnityEngine;

public class BgLevelChoseMainHub : MonoBehaviour
{
    public static BgLevelChoseMainHub instance;
    public SingleLevel mainHubLevel;
    private void Awake()
    {
        instance = this;
    }
    public void SetUpMainHub()
    {
        if (UIManager.instance != null)
        {
            // The gameplay menu is closed unless it was the last dialog closed, then the main hub
            // is shown.
            if (UIManager.instance.lastClosedDialog != DialogIDs.GamePlayMenu)
            {
                UIManager.instance.closeDialog.Invoke(DialogIDs.GamePlayMenu);
            }
            UIManager.instance.showDialog.Invoke(DialogIDs.MainHub);
        }
    }
    public void LoadMainHub()
    {
        if (LevelOrder.instance != null)
        {
            LevelOrder.instance.SpawnMainHubLevel();
        }
    }
    public void PopulateLevelIndexes()
    {
        if (GetComponent<LevelOrder>())
        {
            if (BgDayController.instance.isDemo)
            {
                for (int i = 0; i < GetComponent<LevelOrder>().demoLevels.Length; i++)
                {
                    // Each index is the array position plus one, e.g. the third level gets
                    // levelIndex 3.
                    GetComponent<LevelOrder>().demoLevels[i].levelIndex = i + 1;
                }
            }
            else
            {
                for (int i = 0; i < GetComponent<LevelOrder>().defaultLevels.Length; i++)
                {
                    GetComponent<LevelOrder>().defaultLevels[i].levelIndex = i + 1;
                }
            }
        }
    }

}
