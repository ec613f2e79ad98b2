// Stand-in for the Steamworks C# binding (namespace Steamworks), written from this game's calls.
// Steam is not running here: Init returns false, and the other calls do nothing and report failure.
namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool Init() => false;
        public static void RunCallbacks() { }
        public static void Shutdown() { }
    }

    public static class SteamUserStats
    {
        public static bool SetAchievement(string name) => false;
        public static bool SetStat(string name, int data) => false;
        public static bool StoreStats() => false;
    }

    public static class SteamUtils
    {
        public static bool IsSteamRunningOnSteamDeck() => false;
    }
}
