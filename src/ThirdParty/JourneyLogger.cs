/*
 * Keeps a serializable log of world visits. Enter claims a visit slot for the world and, the first
 * time a world guid is seen, stores its localized name and its map size scaled by Grid.CellSize.
 * The Record overloads then attach entries to the visit from the latest Enter. Visit slots form a
 * ring indexed by _index, which wraps at LIMIT_WORLD.
 */
using Bang;
using Murder;
using Murder.Assets;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Services;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace Road.ThirdParty;

[Serializable]
public class JourneyLogger
{
    /// <summary>
    /// Ring position of the latest visit; while the list is still growing, it equals _visits.Count
    /// after each Enter.
    /// </summary>
    [Serialize] private int _index = 0;

    [Serialize] private readonly List<WorldJourneyLogger> _visits = new();
    [Serialize] private readonly Dictionary<Guid, WorldJourneyData> _worlds = new();

    public const string FileName = "journey.log";
    
    /// <summary>
    /// _index resets to 0 on reaching this value, and appends happen only when _index is at least
    /// Count, so the list never holds more than this many visits.
    /// </summary>
    private const int LIMIT_WORLD = 1024; 

    public JourneyLogger()
    {}

    public void Enter(World world, int day, int time)
    {
        var id = world.Guid();

        _index++;

        if (_index >= LIMIT_WORLD)
        {
            _index = 0;
        }
        
        // We can log the same level multiple times!
        if (_index >= _visits.Count)
        {
            // On a fresh logger the first Enter has _index at 1 and Count at 0, so it appends at
            // list position 0.
            _visits.Add(new(id, day, time));
        }
        else
        {
            _visits[_index] = new(id, day, time);
        }

        // World details are stored once per guid. If the asset or map lookup below fails, nothing
        // is stored and a later Enter tries again, but the visit above stays recorded.
        if (!_worlds.ContainsKey(id))
        {
            var asset = Game.Data.TryGetAsset<WorldAsset>(id);
            if (asset is null)
            {
                GameLogger.Error($"How did we enter a world without an asset: {id}");
                return;
            }

            var map = world.TryGetUniqueMap()?.Map;
            if (map is null)
            {
                GameLogger.Error($"Unable to find initialized map data for {asset.LocalizedWorldName}");
                return;
            }

            Vector2 size = new Vector2(map.Width, map.Height) * Grid.CellSize;
            _worlds[id] = new((string)asset.LocalizedWorldName, size); 
        }
    }

    public void Record(Vector2 position, double time)
    {
        Record(new WorldJourneyEntryLogger(position, time));
    }

    public void Record(JourneyKind kind, double time)
    {
        Record(new WorldJourneyEntryLogger(kind, time));
    }

    public void Record(JourneyKind kind, double time, string description)
    {
        Record(new WorldJourneyEntryLogger(kind, time, description));
    }

    /// <summary>
    /// Entries go to the slot of the most recent Enter, which is _index once it has wrapped.
    /// </summary>
    private void Record(WorldJourneyEntryLogger journey)
    {
        // Before any Enter there is no visit to attach to, so the entry is dropped with a warning.
        if (_visits.Count == 0)
        {
            GameLogger.Warning("Logging a visit without a world?");
            return;
        }

        // While the list is growing, _index equals Count, so this picks Count - 1, the newest
        // appended visit.
        int lastVisit = _index >= _visits.Count ? _visits.Count - 1 : _index;
        _visits[lastVisit].Log(journey);
    }
}
