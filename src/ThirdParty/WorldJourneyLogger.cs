/*
 * Records one journey through a world on a given day and time in a list capped at 512 * 1024 =
 * 524288 slots; after that, the write index resets to 0 and entries are overwritten from the
 * start. Both the list and the index are serialized, so logging resumes where it stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text.Json.Serialization;
using Bang;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;

namespace Road.ThirdParty;

public class WorldJourneyLogger
{
    [GameAssetId<WorldAsset>]
    public readonly Guid World;
    public readonly int Day;
    public readonly int Time;

    [Serialize]
    private int _index; // Keep where we are

    private const int LIMIT_LOGS = 512 * 1024;
    [Serialize]
    private readonly List<WorldJourneyEntryLogger> _logs = new();

    [JsonConstructor]
    public WorldJourneyLogger(Guid world, int day, int time)
    {
        World = world;
        Day = day;
        Time = time;
    }

    public void Log(WorldJourneyEntryLogger log)
    {
        var lastLog = _logs.LastOrDefault();

        // A Talk right after an Interaction at the same position replaces that Interaction, and
        // Talk entries do not advance the index; any other entry does.
        if (lastLog is not null && log.Kind == JourneyKind.Talk)
        {
            if (lastLog.Kind == JourneyKind.Interaction)
            {
                if (lastLog.Position == log.Position)
                {
                    _logs.RemoveAt(_logs.Count - 1);
                }
            }
        }
        else
        {
            _index++;
        }

        if (_index >= LIMIT_LOGS)
        {
            // Reset when we reach the limits fully.
            _index = 0;
        }

        // While the list is still growing, the entry is appended: the first entry raises _index
        // from 0 to 1 and lands at slot 0.
        if (_index >= _logs.Count)
        {
            _logs.Add(log);
        }
        else
        {
            _logs[_index] = log;
        }
    }
}

public class WorldJourneyData
{
    public readonly string Name;
    public readonly Vector2 Size;

    [JsonConstructor]
    public WorldJourneyData(string name, Vector2 size)
    {
        Name = name;
        Size = size;
    }
}
