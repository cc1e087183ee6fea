// Stand-in for ArabicSupport.ArabicFixer (the Arabic Support plugin), written for this project (not its code).
// Fix gives the text in visual order (as UPersianUtils.RtlFix does), without letter shaping.
namespace ArabicSupport
{
    public static class ArabicFixer
    {
        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers) => UPersian.Utils.UPersianUtils.RtlFix(str);
    }
}
