// Stand-in for Steamworks.NET (Steamworks.SteamUserStats) and its sample SteamManager component (global),
// written for this project. Steam is not running: SteamManager.Initialized is false and every call fails.
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            return false;
        }

        public static bool SetStat(string pchName, int nData) => false;

        public static bool StoreStats() => false;
    }
}

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => false;
}
