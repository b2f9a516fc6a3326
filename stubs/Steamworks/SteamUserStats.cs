// Stand-in for the Steam client's Steamworks.SteamUserStats (Steamworks): achievements and stats recorded in memory.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly HashSet<string> _achievements = new HashSet<string>();
        private static readonly Dictionary<string, int> _stats = new Dictionary<string, int>();

        public static bool SetAchievement(string pchName)
        {
            if (string.IsNullOrEmpty(pchName)) return false;
            _achievements.Add(pchName);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = !string.IsNullOrEmpty(pchName) && _achievements.Contains(pchName);
            return !string.IsNullOrEmpty(pchName);
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (string.IsNullOrEmpty(pchName)) return false;
            _stats[pchName] = nData;
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            // Any non-empty name succeeds, giving 0 when never set; Steam returns false for a stat
            // missing from the app's schema.
            if (string.IsNullOrEmpty(pchName)) return false;
            _stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool StoreStats() => true;
    }
}
