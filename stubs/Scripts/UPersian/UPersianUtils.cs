// Stand-in for UPersian.Utils.UPersianUtils (the UPersian plugin), written for this project (not its code).
// RtlFix puts each line that holds right-to-left letters into visual order: the line is reversed, while runs
// of other letters and digits keep their reading order. No letter shaping.
using System.Text;

namespace UPersian.Utils
{
    public static class UPersianUtils
    {
        public static string RtlFix(string str)
        {
            string[] lines = str.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = Visual(lines[i]);
            }
            return string.Join("\n", lines);
        }

        static bool IsRtl(char c) => (c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFEFF');

        static string Visual(string line)
        {
            bool rtl = false;
            foreach (char c in line)
            {
                rtl |= IsRtl(c);
            }
            if (!rtl)
            {
                return line;
            }
            StringBuilder result = new StringBuilder(line.Length);
            int i = line.Length - 1;
            while (i >= 0)
            {
                int start = i;
                while (start >= 0 && char.IsLetterOrDigit(line[start]) && !IsRtl(line[start]))
                {
                    start--;
                }
                if (start < i)
                {
                    result.Append(line, start + 1, i - start);
                    i = start;
                }
                else
                {
                    result.Append(line[i--]);
                }
            }
            return result.ToString();
        }
    }
}
