using UnityEngine;

/// <summary>
/// Grants READ_DIALOGUES once for each finished day in which no dialogue was skipped.
/// </summary>
public class DialogueReaderHelper : MonoBehaviour
{
    //singleton
    public static DialogueReaderHelper Instance;

    public delegate void AchievementIncrement(GoalType goalType, int amount);

    public static event AchievementIncrement OnAchievementIncrement;

    public bool anyDialogueSkipped;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        // The skip flag is stored per profile, so a skip made before quitting still blocks that
        // day's increment after a restart.
        if(PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "DialogueReaderSkip"))
        {
            anyDialogueSkipped = PlayerPrefs.GetInt(BG_ProfileData.Instance.profileName + "DialogueReaderSkip") == 0 ? false : true;
        }
        else
        {
            PlayerPrefs.SetInt(BG_ProfileData.Instance.profileName + "DialogueReaderSkip", 0);
        }
    }

    private void OnEnable()
    {
        BgCharacterDialogueDialog.OnDialogueSkipped += DialogueSkipped;
        BgDayController.OnDayFinish += EndOfDayReset;
    }

    private void OnDisable()
    {
        BgCharacterDialogueDialog.OnDialogueSkipped -= DialogueSkipped;
        BgDayController.OnDayFinish -= EndOfDayReset;
    }

    /// <summary>
    /// this method sets the variable 'anyDialogueSkipped' to true, which blocks a possible achievement increment
    /// </summary>
    void DialogueSkipped()
    {
        anyDialogueSkipped = true;
    }

    /// <summary>
    /// The End of Day event is utilized to set anyDialogueskipped back to false. 
    /// This is neccesary, because if it remained true, an achievement would never be granted.
    /// </summary>
    void EndOfDayReset()
    {
        Debug.Log("End of day, check reader achievement");
        // The increment is sent before the reset. The reset always runs, so the next day starts
        // with no skips.
        if(!anyDialogueSkipped)
        {
            OnAchievementIncrement?.Invoke(GoalType.READ_DIALOGUES, 1);
        }
        anyDialogueSkipped = false;
    }
    /// <summary>
    /// Saved on quit so the current day's skip state carries over to the next launch.
    /// </summary>
    private void OnApplicationQuit()
    {
        PlayerPrefs.SetInt(BG_ProfileData.Instance.profileName + "DialogueReaderSkip", anyDialogueSkipped ? 1 : 0);
    }
}
