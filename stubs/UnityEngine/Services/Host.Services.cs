// Host controls for the services stand-ins (PlayerPrefs folder, screen, platform settings, Resources and
// AssetBundle registries), written for this project; part of the stand-in host class, not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    public static partial class Host
    {
        static string s_DataFolder;

        /// <summary>URLs passed to Application.OpenURL, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static int ScreenWidth { get; set; }
        public static int ScreenHeight { get; set; }
        public static float ScreenDpi { get; set; }
        /// <summary>Screen.safeArea; null means the whole screen.</summary>
        public static Rect? ScreenSafeArea { get; set; }
        public static ScreenOrientation ScreenOrientation { get; set; }
        public static SystemLanguage SystemLanguage { get; set; }
        public static NetworkReachability InternetReachability { get; set; }

        static readonly bool s_ServicesHooked = HookServices();

        /// <summary>Folder of PlayerPrefs.json and Application.persistentDataPath: env var UNITY_STANDIN_DATA, else "data" beside the program.</summary>
        public static string DataFolder
        {
            get
            {
                if (s_DataFolder == null)
                {
                    string path = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA");
                    s_DataFolder = Path.GetFullPath(string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "data") : path);
                }
                return s_DataFolder;
            }
        }

        /// <summary>Points the data folder at path and drops the in-memory prefs (as a restart does); they are read again from there.</summary>
        public static void SetDataFolder(string path)
        {
            s_DataFolder = Path.GetFullPath(path);
            ReloadPrefs();
        }

        /// <summary>Drops unsaved PlayerPrefs values; the next access reads PlayerPrefs.json again.</summary>
        public static void ReloadPrefs() => PlayerPrefs.Reload();

        /// <summary>Makes asset loadable by Resources.Load(path) (path without extension, as in Unity). Cleared by Reset.</summary>
        public static void RegisterResource(string path, Object asset) => Resources.registry[Resources.Normalize(path)] = asset;

        /// <summary>Makes AssetBundle.LoadFromFile(path) return a bundle holding assets. Cleared by Reset.</summary>
        public static void RegisterAssetBundle(string path, params Object[] assets) => AssetBundle.registry[path] = new AssetBundle(assets);

        static bool HookServices()
        {
            Resetting += ResetServices;
            Quitting += PlayerPrefs.Save;
            ResetServices();
            return true;
        }

        static void ResetServices()
        {
            ScreenWidth = 1920;
            ScreenHeight = 1080;
            ScreenDpi = 96f;
            ScreenSafeArea = null;
            ScreenOrientation = ScreenOrientation.LandscapeLeft;
            SystemLanguage = SystemLanguage.English;
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            OpenedUrls.Clear();
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Resources.registry.Clear();
            AssetBundle.registry.Clear();
        }
    }
}
