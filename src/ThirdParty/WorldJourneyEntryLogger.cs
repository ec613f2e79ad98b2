/*
 * One journey log entry: what kind of event it was and when, plus an optional position and
 * description.
 */
using System.Numerics;
using System.Text.Json.Serialization;
using Murder.Assets;
using Murder.Attributes;
using Murder.Data;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;

namespace Road.ThirdParty;

public class WorldJourneyEntryLogger
{
    public readonly JourneyKind Kind;
    public readonly double At;

    public readonly Vector2? Position;

    public readonly string Description;

    [JsonConstructor]
    public WorldJourneyEntryLogger(JourneyKind kind, Vector2? position, double at)
    {
        Kind = kind;
        Position = position;
        At = at;
    }
    
    /// <summary>
    /// A position-only entry is always of kind Position.
    /// </summary>
    public WorldJourneyEntryLogger(Vector2 position, double at) : this(JourneyKind.Position, position, at) { }
    /// <summary>
    /// Entries built without a position keep Position null.
    /// </summary>
    public WorldJourneyEntryLogger(JourneyKind kind, double at) : this(kind, null, at) { }

    /// <summary>
    /// Adds a description to an entry that has no position.
    /// </summary>
    public WorldJourneyEntryLogger(JourneyKind kind, double at, string description) : this(kind, null, at) 
    {
        Description = description;
    }
}
