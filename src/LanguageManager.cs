using System;
using UnityEngine;

/// <summary>
/// Owns the text container, switches the game language and looks texts up by their XML id. The
/// choice is saved in PlayerPrefs and picked again on the next start.
/// </summary>
public class LanguageManager : MonoBehaviour
{
    public static LanguageManager instance;

    public ScriptableTextContainer sTextContainer;

    /// <summary>
    /// Used on the first start, when no language has been saved yet.
    /// </summary>
    public GameDetails.GameDetails gameDetails;

    public string gameLanguage = "";

    /// <summary>
    /// Raised after every switch with the new language id.
    /// </summary>
    public static event Action<string> OnChangeLanguage;

    /// <summary>
    /// The key LanguageControllerNew also saves its language under.
    /// </summary>
    private const string LanguageKey = "language";

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Saved choice first, then the device or predefined language from GameDetails, then the
    /// first language of the container. A name the container does not list falls through.
    /// </summary>
    void Start()
    {
        string language = PlayerPrefs.GetString(LanguageKey, "");

        if (!HasLanguage(language) && gameDetails != null)
        {
            language = gameDetails.useSystemLanguageOnFirstEntry
                ? Application.systemLanguage.ToString()
                : gameDetails.predefinedLanguage.ToString();
        }

        if (!HasLanguage(language) && sTextContainer.languagesSos.Count > 0)
        {
            language = sTextContainer.languagesSos[0].languageID;
        }

        SwitchToLanguage(language);
    }

    bool HasLanguage(string language)
    {
        for (int i = 0; i < sTextContainer.languagesSos.Count; i++)
        {
            if (sTextContainer.languagesSos[i].languageID == language)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Loads the language's XML into every text asset, which refreshes the registered LocalizeMe
    /// components. An id that the container does not list leaves the texts as they are.
    /// </summary>
    public void SwitchToLanguage(string language)
    {
        if (!HasLanguage(language))
        {
            return;
        }

        sTextContainer.LoadTextFromXMLString(language);
        gameLanguage = language;
        PlayerPrefs.SetString(LanguageKey, language);
        OnChangeLanguage?.Invoke(language);
    }

    /// <summary>
    /// Text of the asset whose numberInXML is id, in the current language; "" when none has it.
    /// </summary>
    public string GetLocalizedTextById(int id)
    {
        for (int i = 0; i < sTextContainer.scriptableTexts.Count; i++)
        {
            if (sTextContainer.scriptableTexts[i].numberInXML == id)
            {
                return sTextContainer.scriptableTexts[i].textData;
            }
        }

        return "";
    }
}
