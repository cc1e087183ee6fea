using UnityEngine;

/// <summary>
/// One language of the game. languageID names the file Resources/Localization/&lt;languageID&gt;
/// and is the name the game compares, e.g. "English" or "Korean".
/// </summary>
[CreateAssetMenu(fileName = "LanguagesSO", menuName = "CardTemplate/LanguagesSO", order = 5)]
public class LanguagesSO : ScriptableObject
{
    public string languageID;

    /// <summary>
    /// True for data/records/record files with id and line children; false for root/line files
    /// with an id attribute.
    /// </summary>
    public bool isNewXMLFormat;
}
