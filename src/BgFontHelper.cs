/*
 * Keeps this object's TextMeshProUGUI font matched to the current language. It subscribes to
 * LanguageManager.OnChangeLanguage while enabled. On enable it also applies the font once, after
 * LanguageManager.instance exists.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class BgFontHelper : MonoBehaviour
{
    void OnEnable()
    {
        LanguageManager.OnChangeLanguage += ChangeFont;
        StartCoroutine(WaitForLanguageManagerCoroutine());
    }

    void OnDisable()
    {
        LanguageManager.OnChangeLanguage -= ChangeFont;
    }

    IEnumerator WaitForLanguageManagerCoroutine()
    {
        // ChangeFont reads LanguageManager.instance, so the first call waits until that is set.
        yield return new WaitUntil(() => LanguageManager.instance != null);
        ChangeFont(LanguageManager.instance.gameLanguage);
    }

    public void ChangeFont(string language)
    {
        var t = GetComponent<TextMeshProUGUI>();
        // Nothing changes if the object has no TextMeshProUGUI.
        if (t != null)
        {
            // normalFont is the default; the checks below compare sTextContainer.currentLanguage
            // against exact strings and override it only for Korean, Chinese, Japanese, Polish and
            // Portugese.
            t.font = LanguageManager.instance.sTextContainer.normalFont;

            if (LanguageManager.instance.sTextContainer.currentLanguage == "Korean")
            {
                t.font = LanguageManager.instance.sTextContainer.koreanFont;
            }

            if (LanguageManager.instance.sTextContainer.currentLanguage == "Chinese")
            {
                t.font = LanguageManager.instance.sTextContainer.chineseFont;
            }

            if (LanguageManager.instance.sTextContainer.currentLanguage == "Japanese")
            {
                t.font = LanguageManager.instance.sTextContainer.japaneseFont;
            }

            if (LanguageManager.instance.sTextContainer.currentLanguage == "Polish")
            {
                t.font = LanguageManager.instance.sTextContainer.polishFont;
            }

            if (LanguageManager.instance.sTextContainer.currentLanguage == "Portugese")
            {
                t.font = LanguageManager.instance.sTextContainer.portugeseFont;
            }
        }
    }
}
