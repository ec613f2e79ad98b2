// Stand-in for the Steamworks C# binding (namespace Steamworks), written from this game's calls.
// A running client with no servers: Init succeeds, achievements and stats are kept in memory and
// each call answers from what is kept; Shutdown ends the client.
namespace Steamworks
{
    public static class SteamAPI
    {
        internal static bool Running { get; private set; }

        public static bool Init() => Running = true;
        public static void RunCallbacks() { }
        public static void Shutdown()
        {
            Running = false;
            SteamUserStats.Clear();
        }
    }

    public static class SteamUserStats
    {
        private static readonly HashSet<string> _achievements = new();
        private static readonly Dictionary<string, int> _stats = new();
        private static readonly object _lock = new();

        /// <summary>Unlocks <paramref name="name"/>; false when the client is not running or the name is empty.</summary>
        public static bool SetAchievement(string name)
        {
            if (!SteamAPI.Running || string.IsNullOrEmpty(name)) return false;
            lock (_lock) _achievements.Add(name);
            return true;
        }

        /// <summary>Sets the stat <paramref name="name"/> to <paramref name="data"/>; false when the client is not running or the name is empty.</summary>
        public static bool SetStat(string name, int data)
        {
            if (!SteamAPI.Running || string.IsNullOrEmpty(name)) return false;
            lock (_lock) _stats[name] = data;
            return true;
        }

        /// <summary>What was set stays in memory: storing succeeds while the client runs and has something kept.</summary>
        public static bool StoreStats()
        {
            lock (_lock) return SteamAPI.Running && (_achievements.Count > 0 || _stats.Count > 0);
        }

        internal static void Clear()
        {
            lock (_lock)
            {
                _achievements.Clear();
                _stats.Clear();
            }
        }
    }

    public static class SteamUtils
    {
        /// <summary>This client never runs on a Steam Deck.</summary>
        public static bool IsSteamRunningOnSteamDeck() => false;
    }
}
