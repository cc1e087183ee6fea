/*
 * Holds the current UI language and its parsed XML string table, and pushes text and scale to
 * every registered LocalizedText when the language changes. Awake restores the saved language, or
 * derives one from the device and saves it, then loads it through ChangeLanguage. ReturnInnerText
 * and ReturnScaleAttribute read single entries at /root/<tag> and need a document to be loaded
 * already.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Pairs a language name with the font LocalizedText uses for it; the first entry is the fallback.
/// </summary>
[System.Serializable]
public class LanguageFont
{
    public string language;
    public Font font;
}

public class LanguageControllerNew : MonoBehaviour
{
    public static LanguageControllerNew instance;
    public List<LanguageFont> fonts;
    public static string language;
    private XmlDocument xmlDocument;
    private static string parentPath = "/root/";
    /// <summary>
    /// Static so texts can register before this component wakes; it is created by whichever of
    /// AddListener or Awake runs first.
    /// </summary>
    private static List<LocalizedText> listeners;

    public static void AddListener(LocalizedText newListener)
    {
        if (listeners == null)
            listeners = new List<LocalizedText>();

        listeners.Add(newListener);
    }

    public static void RemoveListener(LocalizedText removeListener)
    {
        listeners.Remove(removeListener);
    }

    public LanguageControllerNew()
    {
        // Only the first constructed instance is kept as the static instance.
        instance = instance == null ? this : instance;
    }

    private void Awake()
    {
        if (listeners == null)
            listeners = new List<LocalizedText>();

        DontDestroyOnLoad(this);
        // GetString returns an empty string when the key was never saved, which marks a first run.
        language = PlayerPrefs.GetString("language");
        if (language.Equals(""))
        {
            language = GetLanguageFormDevice();
            PlayerPrefs.SetString("language", language);
        }

        ChangeLanguage(language);
    }

    public void SetOppositeLang()
    {
        // Toggles between the two: English becomes German, and any other language becomes English.
        string langToSet = language == "English" ? "German" : "English";
        
        ChangeLanguage(langToSet);
    }

    public void ChangeLanguage(string lang)
    {
        language = lang;

        xmlDocument = new XmlDocument();
        // With no resolver, external resources referenced by the file are not fetched.
        xmlDocument.XmlResolver = null;
        // Loads the TextAsset at Resources/Lokalization/<language>, so the language name must
        // match a file there; for example, German loads Lokalization/German.
        string dataAsJson = (Resources.Load("Lokalization/" + language) as TextAsset).text;
        xmlDocument.Load(new StringReader(dataAsJson));

        foreach (LocalizedText element in listeners)
        {
            element.SetScale(xmlDocument.SelectSingleNode(parentPath + element.xmlTag).Attributes.Item(0).Value);
            element.Localize(xmlDocument.SelectSingleNode(parentPath + element.xmlTag).InnerText);
        }
    }

    public string ReturnInnerText(string tag)
    {
        string path = parentPath + tag;
        string innerText = xmlDocument.SelectSingleNode(path).InnerText;
        return innerText;
    }

    public string ReturnScaleAttribute(string tag)
    {
        string path = parentPath + tag;
        Debug.Log("tag:" + tag);
        Debug.Log(xmlDocument.SelectSingleNode(path).InnerText);
        // Takes the node's first attribute whatever its name, so the scale must be listed first.
        string attribute = xmlDocument.SelectSingleNode(path).Attributes.Item(0).Value;
        return attribute;
    }

    /// <summary>
    /// The names returned here are used as resource file names; system languages not listed fall
    /// back to English.
    /// </summary>
    string GetLanguageFormDevice()
    {
        if (Application.systemLanguage == SystemLanguage.French)
            return "French";
        if (Application.systemLanguage == SystemLanguage.German)
            return "German";
        if (Application.systemLanguage == SystemLanguage.Italian)
            return "Italian";
        if (Application.systemLanguage == SystemLanguage.Portuguese)
            return "Portuguese";
        if (Application.systemLanguage == SystemLanguage.Russian)
            return "Russian";
        if (Application.systemLanguage == SystemLanguage.Spanish)
            return "Spanish";
        if (Application.systemLanguage == SystemLanguage.Turkish)
            return "Turkish";
        if (Application.systemLanguage == SystemLanguage.Japanese)
            return "Japanese";
        if (Application.systemLanguage == SystemLanguage.Korean)
            return "Korean";
        if (Application.systemLanguage == SystemLanguage.Czech)
            return "Czech";
        if (Application.systemLanguage == SystemLanguage.Polish)
            return "Polish";
        if (Application.systemLanguage == SystemLanguage.Swedish)
            return "Swedish";
        if (Application.systemLanguage == SystemLanguage.Danish)
            return "Danish";
        return "English";
    }
    private void OnValidate()
    {
        // Names the first font entry default, the fallback CheckFont uses when no later entry
        // matches.
        if (fonts.Count > 0)
        {
            fonts[0].language = "default";
        }
    }
}
