/*
 * Facade over SteamManager that the game calls for achievements, stats, Steam Deck detection and
 * shutdown.
 */
using Murder;
using Murder.Diagnostics;
using Road.Services;

namespace Road;

public class ThirdPartyManager
{
    private readonly SteamManager _steam = new();

    public void Initialize()
    {
        _steam.Initialize();
    }

    public void Update()
    {
        _steam.Update();
    }

    /// <summary>
    /// No achievements in the demo; an id already in the save returns false without calling Steam,
    /// and the id is saved only after Steam accepts it, so a failed unlock can be retried.
    /// </summary>
    public bool UnlockAchievement(string id)
    {
        if (RoadGame.DEMO)
        {
            return false;
        }

        var sv = SaveServices.GetOrCreateSave();

        if (sv.UnlockedAchievements.Contains(id))
        {
            return false;
        }

        bool success = _steam.UnlockAchievement(id);

        if (success)
        {
            sv.UnlockedAchievements.Add(id);
        }

        return success;
    }

    public bool RecordStat(string id, int value)
    {
        return _steam.RecordStat(id, value);
    }

    public bool IsRunningSteamDeck()
    {
        return _steam.IsSteamDeck();
    }

    public void Exit()
    {
        _steam.Exit();
    }
}
