/*
 * Ends the regular story by closing the cutscene after 0.5 s. In the collectors edition only, it
 * also saves the profile's RegularGameFinish flag and swaps the main hub for the game complete
 * dialog.
 */
using UnityEngine;

public class BgBonusChapterTrigger : MonoBehaviour
{
    public void BonusChapterStory()
    {
        Debug.Log("Bonus chapter story");
        UIManager.instance.CloseDialogWithDelay(DialogIDs.CutsceneDialog, 0.5f);
        if(BgDayController.instance.isCollectorsEdition)
        {
            Debug.Log("Trigger bonus chapter story");
            PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "RegularGameFinish", true);
            UIManager.instance.closeDialog?.Invoke(DialogIDs.MainHub);
            UIManager.instance.showDialog?.Invoke(DialogIDs.GameCompleteDialog);
        }
    }
}
