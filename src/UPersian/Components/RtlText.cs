/*
 * UI Text whose getter lays out the stored string with the cached text generator at the current
 * rect size, cuts it at the generator's line starts, ends each line with a line break and passes
 * the result through the right-to-left fixer. Setting text stores the raw string, which BaseText
 * returns unshaped.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace UPersian.Components
{
    [AddComponentMenu("UI/RtlText")]
    public class RtlText : UnityEngine.UI.Text
    {
        public string BaseText => base.text;

        public override string text
        {
            get
            {
                var baseText = base.text;
                cachedTextGenerator.Populate(baseText, GetGenerationSettings(rectTransform.rect.size));
                // The cast gives null when the generator's lines are not a List, and the getter
                // then returns null.
                var lines = cachedTextGenerator.lines as System.Collections.Generic.List<UILineInfo>;
                if (lines == null) return null;
            
                var rtlText = "";

                for (int i = 0; i < lines.Count; i++)
                {
                    if (i < lines.Count - 1)
                    {
                        int start = lines[i].startCharIdx;
                        int length = lines[i + 1].startCharIdx - lines[i].startCharIdx;

                        rtlText += baseText.Substring(start, length);
                        // Adds a break only where wrapping, not an existing newline, ended the
                        // line, so "ab cd" wrapped into "ab " and "cd" becomes "ab \ncd".
                        if (rtlText.Length > 0 && rtlText[rtlText.Length - 1] != '\n' && rtlText[rtlText.Length - 1] != '\r')
                            rtlText += LineEnding;
                    }
                    else
                    {
                        rtlText += baseText.Substring(lines[i].startCharIdx);
                    }
                }

                return Utils.UPersianUtils.RtlFix(rtlText);
            }
            set => base.text = value;
        }

        protected char LineEnding = '\n';
    }
}
