/*
 * Shows one localized string in a UI Text, fetched by its tag from LanguageControllerNew, with
 * optional placeholder replacement and case change. On enable it reads the current text and scale
 * and registers as a listener, so later language changes reach it; on disable it unregisters.
 * Localize picks the language's font and keeps the raw text, so the SetReplaceText overloads can
 * reapply new values. It then replaces codes and changes case before writing the Text.
 */
using ZenroVex.Events;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One placeholder: every occurrence of code in the raw text is replaced with replaceText.
/// </summary>
[System.Serializable]
public class ReplaceText
{
    public string code;
    public string replaceText;
}

public class LocalizedText : MonoBehaviour
{
    public enum CaseChange { NO_CHANGE, TO_UPPERCASE, TO_LOWERCASE }

    public string xmlTag;
    private string finalText;
    private string originalText;
    public CaseChange changeCase = CaseChange.NO_CHANGE;

    [SerializeField]
    ReplaceText[] replaceTexts;

    public void SetReplaceText(int index, string newReplaseText)
    {
        replaceTexts[index].replaceText = newReplaseText;
        Localize(originalText);
    }

    public void SetReplaceText(int index, int newReplaseText)
    {
        replaceTexts[index].replaceText = newReplaseText.ToString();
        Localize(originalText);
    }

    public void SetReplaceText(string[] newTexts)
    {
        // Only the overlapping prefix is updated: with 3 slots and 2 new texts, the third slot
        // keeps its old value.
        int length = replaceTexts.Length < newTexts.Length ? replaceTexts.Length : newTexts.Length;
        for (int i = 0; i < length; i++)
        {
            replaceTexts[i].replaceText = newTexts[i];
        }

        Localize(originalText);
    }

    public void SetReplaceText(int[] newTexts)
    {
        int length = replaceTexts.Length < newTexts.Length ? replaceTexts.Length : newTexts.Length;
        for (int i = 0; i < length; i++)
        {
            replaceTexts[i].replaceText = newTexts[i].ToString();
        }

        Localize(originalText);
    }


    private void OnEnable()
    {
        // Fetches only when the controller exists and a tag is set; registration happens either
        // way.
        if (LanguageControllerNew.instance != null && !string.IsNullOrEmpty(xmlTag))
        { 
            SetScale(LanguageControllerNew.instance.ReturnScaleAttribute(xmlTag));
            Localize(LanguageControllerNew.instance.ReturnInnerText(xmlTag));
        }
        LanguageControllerNew.AddListener(this);
    }

    private void OnDisable()
    {
        LanguageControllerNew.RemoveListener(this);
    }

    public void ChangeTag(string newTag)
    {
        xmlTag = newTag;
        SetScale(LanguageControllerNew.instance.ReturnScaleAttribute(xmlTag));
        Localize(LanguageControllerNew.instance.ReturnInnerText(xmlTag));
    }

    public void Localize(string newText)
    {
        CheckFont();
        // Stores the text before replacement, so a later SetReplaceText starts from the
        // placeholders again.
        originalText = newText;
        if (replaceTexts.Length != 0)
            newText = ReplaceConstChars(newText);

        switch (changeCase)
        {
            case CaseChange.NO_CHANGE:
                break;
            case CaseChange.TO_UPPERCASE:
                newText = newText.ToUpper();
                break;
            case CaseChange.TO_LOWERCASE:
                newText = newText.ToLower();
                break;
        }
        finalText = newText;
        GetComponent<Text>().text = finalText;
    }

    /// <summary>
    /// The parsed number scales x and y while z stays 1; for example, "1.2" gives (1.2, 1.2, 1).
    /// </summary>
    public void SetScale(string scale)
    {
        float num = float.Parse(scale);
        transform.localScale = new Vector3(num, num, 1);
    }

    private string ReplaceConstChars(string oldText)
    {
        for (int i = 0; i < replaceTexts.Length; i++)
        {
            // Replacements run in array order, so a later code can also match text inserted by an
            // earlier one.
            oldText = oldText.Replace(replaceTexts[i].code, replaceTexts[i].replaceText);
        }

        return oldText;
    }

    private void CheckFont()
    {
        // Searches from index 1 because entry 0 is the fallback; the first entry whose language
        // matches wins.
        for (int i = 1; i < LanguageControllerNew.instance.fonts.Count; i++)
        {
            if (LanguageControllerNew.instance.fonts[i].language.Equals(LanguageControllerNew.language))
            {
                if (LanguageControllerNew.instance.fonts[i].font != GetComponent<Text>().font)
                {
                    GetComponent<Text>().font = LanguageControllerNew.instance.fonts[i].font;
                }

                return;
            }
        }
        // No entry matched the current language, so the default font is used.
        if (LanguageControllerNew.instance.fonts[0].font != GetComponent<Text>().font)
        {
            GetComponent<Text>().font = LanguageControllerNew.instance.fonts[0].font;
        }
    }
}
