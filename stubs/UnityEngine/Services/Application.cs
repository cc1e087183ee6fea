// Stand-in for UnityEngine.Application, SystemLanguage and NetworkReachability, written for this project
// (not Unity's code). Platform values come from the host (UnityStandIn.Host); OpenURL and Quit are recorded there.
using System.IO;
using UnityStandIn;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>The host's data folder, created on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Host.DataFolder);
                return Host.DataFolder;
            }
        }

        /// <summary>The read-only StreamingAssets folder beside the program.</summary>
        public static string streamingAssetsPath => Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets");

        public static bool isEditor => false;

        public static bool isPlaying => true;

        public static bool isMobilePlatform => false;

        public static SystemLanguage systemLanguage => Host.SystemLanguage;

        public static NetworkReachability internetReachability => Host.InternetReachability;

        public static void OpenURL(string url) => Host.OpenedUrls.Add(url);

        public static void Quit() => Host.QuitRequested = true;
    }

    /// <summary>Unity's order (scene data stores it by index).</summary>
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }
}
