// Stand-in for Steamworks.NET (Steamworks): achievements kept in memory and a UI language a host sets; no Steam client.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        static readonly HashSet<string> achieved = new HashSet<string>();

        /// <summary>Always succeeds; pbAchieved tells whether the achievement is set.</summary>
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = achieved.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            achieved.Add(pchName);
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            achieved.Remove(pchName);
            return true;
        }

        public static bool StoreStats() { return true; }

        /// <summary>Clears the achievements and restores the UI language.</summary>
        internal static void Reset()
        {
            achieved.Clear();
            SteamUtils.uiLanguage = SteamUtils.DefaultLanguage;
        }
    }

    public static class SteamUtils
    {
        internal const string DefaultLanguage = "english";

        /// <summary>Host-side: the Steam client's UI language ("english" until set).</summary>
        public static string uiLanguage { get; set; } = DefaultLanguage;

        public static string GetSteamUILanguage() { return uiLanguage; }
    }
}
