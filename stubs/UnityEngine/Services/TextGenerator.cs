// Stand-ins for UnityEngine.TextGenerator, TextGenerationSettings and UILineInfo, written for this project
// (not Unity's code). Layout is approximate: every character is half the font size wide, lines break at
// '\n' and, past generationExtents.x (when above 0), at the last space.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        public int fontSize;
        public Vector2 generationExtents;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
    }

    public class TextGenerator
    {
        readonly List<UILineInfo> lineList = new List<UILineInfo>();

        /// <summary>The lines of the last Populate (a List, as in Unity).</summary>
        public IList<UILineInfo> lines => lineList;

        public bool Populate(string str, TextGenerationSettings settings)
        {
            lineList.Clear();
            lineList.Add(new UILineInfo());
            float charWidth = CharWidth(settings);
            int start = 0;
            int space = -1;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '\n')
                {
                    space = -1;
                    start = i + 1;
                    lineList.Add(new UILineInfo { startCharIdx = start });
                    continue;
                }
                if (str[i] == ' ')
                {
                    space = i;
                }
                if (settings.generationExtents.x > 0f && (i - start + 1) * charWidth > settings.generationExtents.x && space >= start)
                {
                    start = space + 1;
                    space = -1;
                    lineList.Add(new UILineInfo { startCharIdx = start });
                }
            }
            return true;
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            int longest = 0;
            foreach (string line in str.Split('\n'))
            {
                longest = Mathf.Max(longest, line.Length);
            }
            return longest * CharWidth(settings);
        }

        static float CharWidth(TextGenerationSettings settings) => (settings.fontSize > 0 ? settings.fontSize : 14) * 0.5f;
    }
}
