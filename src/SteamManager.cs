/*
 * Thin wrapper over Steamworks that remembers whether SteamAPI.Init succeeded; if it did not, each
 * later call does nothing and the bool methods return false, so the game runs without Steam.
 */
using Murder.Diagnostics;
using Steamworks;

namespace Road;

public class SteamManager
{
    private bool _initialized = false;

    public void Initialize()
    {
        _initialized = SteamAPI.Init();
        if (!_initialized)
        {
            GameLogger.Warning($"Unable to initialize steam client.");
        }
    }

    public void Update()
    {
        if (!_initialized)
        {
            return;
        }

        SteamAPI.RunCallbacks();
    }

    public bool UnlockAchievement(string id)
    {
        if (!_initialized)
        {
            return false;
        }

        // Stats are stored to Steam only after a successful set, which commits the achievement.
        bool success = SteamUserStats.SetAchievement(id);
        if (success)
        {
            GameLogger.Log($"Completed achievement: {id}!");
            SteamUserStats.StoreStats();
        }

        return success;
    }

    public bool RecordStat(string id, int value)
    {
        if (!_initialized)
        {
            return false;
        }

        // Same pattern as achievements: StoreStats follows only a successful SetStat.
        bool success = SteamUserStats.SetStat(id, value);
        if (success)
        {
            GameLogger.Log($"Recorded stat: {id} to {value}!");
            SteamUserStats.StoreStats();
        }

        return success;
    }

    public bool IsSteamDeck()
    {
        if (!_initialized)
        {
            return false;
        }

        return SteamUtils.IsSteamRunningOnSteamDeck();
    }

    public void Exit()
    {
        if (!_initialized)
        {
            return;
        }

        SteamAPI.Shutdown();
        
    }
}
