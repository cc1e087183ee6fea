/*
 * Fills a text label with the tutorial for the current minigame each time this object is enabled.
 * It acts only when HOLevelOrder reports a minigame level. It then matches the loaded level's name
 * against the tags Mg_01 through Mg_07 and picks the ScriptableText assigned for that tag. The
 * label ends up holding the string LanguageManager returns for that entry's numberInXML. Each
 * tutorial field needs an Inspector assignment for every minigame whose level can load here.
 */
using TMPro;
using UnityEngine;

public class BgMinigameHelp : MonoBehaviour
{
    public TextMeshProUGUI text;
    public ScriptableText Mg01Tutorial;
    public ScriptableText Mg02Tutorial;
    public ScriptableText Mg03Tutorial;
    public ScriptableText Mg04Tutorial;
    public ScriptableText Mg05Tutorial;
    public ScriptableText Mg06Tutorial;
    public ScriptableText Mg07Tutorial;

    void OnEnable()
    {
        // Outside minigame levels the label keeps whatever text it already had.
        if(HOLevelOrder.instance.IsMgLevel() == true)
        {
            // The checks are separate ifs, not else-if, so a name holding two tags would run both
            // blocks and the later one's text would stay; for example a level named Mg_03_b
            // matches only the Mg_03 block.
            if (LevelManager.instance.singleLevel.name.Contains("Mg_01"))
            {
                Debug.Log("Minigame no 1, set text");
                (text as TMP_Text).SetText(Mg01Tutorial.textData);
                (text as TMP_Text).SetText(LanguageManager.instance.GetLocalizedTextById(Mg01Tutorial.numberInXML));
            }

            if (LevelManager.instance.singleLevel.name.Contains("Mg_02"))
            {
                Debug.Log("Minigame no 2, set text");
                (text as TMP_Text).SetText(Mg02Tutorial.textData);
                (text as TMP_Text).SetText(LanguageManager.instance.GetLocalizedTextById(Mg02Tutorial.numberInXML));
            }

            if (LevelManager.instance.singleLevel.name.Contains("Mg_03"))
            {
                Debug.Log("Minigame no 3, set text");
                (text as TMP_Text).SetText(Mg03Tutorial.textData);
                (text as TMP_Text).SetText(LanguageManager.instance.GetLocalizedTextById(Mg03Tutorial.numberInXML));
            }

            if (LevelManager.instance.singleLevel.name.Contains("Mg_04"))
            {
                Debug.Log("Minigame no 4, set text");

                (text as TMP_Text).SetText(Mg04Tutorial.textData);
                (text as TMP_Text).SetText(LanguageManager.instance.GetLocalizedTextById(Mg04Tutorial.numberInXML));
            }

            if (LevelManager.instance.singleLevel.name.Contains("Mg_05"))
            {
                Debug.Log("Minigame no 5, set text");

                (text as TMP_Text).SetText(Mg05Tutorial.textData);
                (text as TMP_Text).SetText(LanguageManager.instance.GetLocalizedTextById(Mg05Tutorial.numberInXML));
            }

            if (LevelManager.instance.singleLevel.name.Contains("Mg_06"))
            {
                Debug.Log("Minigame no 6, set text");

                (text as TMP_Text).SetText(Mg06Tutorial.textData);
                (text as TMP_Text).SetText(LanguageManager.instance.GetLocalizedTextById(Mg06Tutorial.numberInXML));
            }

            if (LevelManager.instance.singleLevel.name.Contains("Mg_07"))
            {
                Debug.Log("Minigame no 7, set text");

                (text as TMP_Text).SetText(Mg07Tutorial.textData);
                (text as TMP_Text).SetText(LanguageManager.instance.GetLocalizedTextById(Mg07Tutorial.numberInXML));
            }
        }
    }
}
