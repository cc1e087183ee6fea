/*
 * On enable, writes finish flags for the current profile to PlayerPrefs and shows the matching
 * finish text. The demo flag is always set; the other flags depend on BgDayController's edition
 * settings.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class BgDemoDialog : MonoBehaviour
{
    public TextMeshProUGUI text;

    public ScriptableText demo, standard, collectors;

    private void OnEnable()
    {
        Debug.Log("Setting demo finish");
        // Each key is the profile name plus a suffix, so every profile keeps its own flags.
        PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "DemoFinish", true);
        if (BgDayController.instance.isCollectorsEdition)
            PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "CollectorsFinish", true);

        if (!BgDayController.instance.isCollectorsEdition && !BgDayController.instance.isDemo)
            PlayerPrefsX.SetBool(BG_ProfileData.Instance.profileName + "StandardFinish", true);

        SetFinishScreenText();
    }

    public void OnContinueButtonClicl() 
    {
    }

    public void SetFinishScreenText()
    {
        // The three checks run in order and each one overwrites the text, so when several
        // done-flags are set the last match wins. A non-null ScriptableText replaces the built-in
        // string.
        if (BgDayController.instance.isDemoDone)
        {
            text.SetText("Thank you for playing  Cleaning Queens Demo");
            if (demo.textData != null)
            {
                text.SetText(demo.textData);
            }
        }

        if (BgDayController.instance.isStandardEditionDone)
        {
            text.SetText("Thank you for playing  Cleaning Queens");
            if (standard.textData != null)
            {
                text.SetText(standard.textData);
            }
        }

        if (BgDayController.instance.isCEDone)
        {
            text.SetText("Thank you for playing  Cleaning Queens Collectors Edition");
            if (collectors.textData != null)
            {
                text.SetText(collectors.textData);
            }
        }
    }
}
